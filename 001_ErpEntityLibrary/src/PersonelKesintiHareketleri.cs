namespace ErpEntityLibrary
{
    public partial class PersonelKesintiHareketleri { }
}
