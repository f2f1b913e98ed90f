namespace ErpEntityLibrary
{
    public partial class KullaniciMenuKullanimi { }
}
