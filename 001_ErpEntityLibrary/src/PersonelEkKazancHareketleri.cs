namespace ErpEntityLibrary
{
    public partial class PersonelEkKazancHareketleri { }
}
