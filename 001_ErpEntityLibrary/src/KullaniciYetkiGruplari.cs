namespace ErpEntityLibrary
{
    public partial class KullaniciYetkiGruplari { }
}
