namespace ErpEntityLibrary
{
    public partial class VaryantDetaylari { }
}
