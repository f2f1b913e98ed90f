namespace ErpEntityLibrary
{
    public partial class IsTanimAsamalari { }
}
