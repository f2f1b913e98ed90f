namespace ErpEntityLibrary
{
    public partial class KullaniciYetkiKodlari { }
}
