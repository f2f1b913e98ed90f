namespace ErpEntityLibrary
{
    public partial class IsTanimDokuman { }
}
