namespace ErpEntityLibrary
{
    public partial class UretimReceteAsamalari { }
}
