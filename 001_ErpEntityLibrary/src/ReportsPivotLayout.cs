namespace ErpEntityLibrary
{
    public partial class ReportsPivotLayout { }
}
