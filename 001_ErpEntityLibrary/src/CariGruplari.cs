namespace ErpEntityLibrary
{
    public partial class CariGruplari { }
}
