namespace ErpEntityLibrary
{
    public partial class DashboardYetkileri { }
}
