namespace ErpEntityLibrary
{
    public partial class ProjeAnketSorulari { }
}
