namespace ErpEntityLibrary
{
    public partial class PaketlemeDetaylari { }
}
