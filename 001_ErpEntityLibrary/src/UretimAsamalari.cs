namespace ErpEntityLibrary
{
    public partial class UretimAsamalari { }
}
