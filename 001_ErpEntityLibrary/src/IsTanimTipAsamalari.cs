namespace ErpEntityLibrary
{
    public partial class IsTanimTipAsamalari { }
}
