namespace ErpEntityLibrary
{
    public partial class PersonelGunlukPuantajOzeti { }
}
