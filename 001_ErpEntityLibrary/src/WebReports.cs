namespace ErpEntityLibrary
{
    public partial class WebReports { }
}
