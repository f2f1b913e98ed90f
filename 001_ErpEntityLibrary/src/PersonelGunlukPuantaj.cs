namespace ErpEntityLibrary
{
    public partial class PersonelGunlukPuantaj { }
}
