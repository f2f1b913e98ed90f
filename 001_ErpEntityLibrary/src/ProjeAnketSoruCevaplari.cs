namespace ErpEntityLibrary
{
    public partial class ProjeAnketSoruCevaplari { }
}
