namespace ErpEntityLibrary
{
    public partial class FİyatSozlesmeDetaylari { }
}
