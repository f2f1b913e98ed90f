namespace ErpEntityLibrary
{
    public partial class UretimReceteDetaylari { }
}
