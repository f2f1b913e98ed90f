namespace ErpEntityLibrary
{
    public partial class PlanliOdemeFisi { }
}
