namespace ErpEntityLibrary
{
    public partial class PersonelGunlukPuantajKaydi { }
}
