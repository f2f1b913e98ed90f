namespace ErpEntityLibrary
{
    public partial class ReportsLayoutWeb { }
}
