namespace ErpEntityLibrary
{
    public partial class ProjeAsamalari { }
}
