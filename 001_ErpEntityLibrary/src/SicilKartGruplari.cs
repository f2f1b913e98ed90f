namespace ErpEntityLibrary
{
    public partial class SicilKartGruplari { }
}
