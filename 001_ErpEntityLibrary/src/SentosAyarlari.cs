namespace ErpEntityLibrary
{
    public partial class SentosAyarlari { }
}
