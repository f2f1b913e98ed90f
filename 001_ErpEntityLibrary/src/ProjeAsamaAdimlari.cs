namespace ErpEntityLibrary
{
    public partial class ProjeAsamaAdimlari { }
}
