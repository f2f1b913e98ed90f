namespace ErpEntityLibrary
{
    public partial class KullaniciMenuAracDurumlari { }
}
