namespace ErpEntityLibrary
{
    public partial class GorevZamanlari { }
}
