namespace ErpEntityLibrary
{
    public partial class GibdeKayitliKullanicilarEirsaliye { }
}
