namespace ErpEntityLibrary
{
    public partial class IsTanimDurumlari { }
}
