namespace ErpEntityLibrary
{
    public partial class HizmetGruplari { }
}
