namespace ErpEntityLibrary
{
    public partial class SozlesmeDetaylari { }
}
