namespace ErpEntityLibrary
{
    public partial class KullaniciSonIslemTuru { }
}
