namespace ErpEntityLibrary
{
    public partial class MakineDurmalari { }
}
