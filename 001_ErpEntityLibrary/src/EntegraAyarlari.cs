namespace ErpEntityLibrary
{
    public partial class EntegraAyarlari { }
}
