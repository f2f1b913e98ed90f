namespace ErpEntityLibrary
{
    public partial class PersonelHareketFisleri { }
}
