namespace ErpEntityLibrary
{
    public partial class PersonelTakvimliPuantajDetay { }
}
