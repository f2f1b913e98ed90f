namespace ErpEntityLibrary
{
    public partial class PersonelPuantajOnayDetay { }
}
