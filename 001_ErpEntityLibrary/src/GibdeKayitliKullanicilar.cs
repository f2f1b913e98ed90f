namespace ErpEntityLibrary
{
    public partial class GibdeKayitliKullanicilar { }
}
