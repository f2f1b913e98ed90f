namespace ErpEntityLibrary
{
    public partial class EticaretEntegrasyonAyarlari { }
}
