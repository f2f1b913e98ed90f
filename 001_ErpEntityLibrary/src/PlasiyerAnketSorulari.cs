namespace ErpEntityLibrary
{
    public partial class PlasiyerAnketSorulari { }
}
