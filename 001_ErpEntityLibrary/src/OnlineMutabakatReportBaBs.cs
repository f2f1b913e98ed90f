namespace ErpEntityLibrary
{
    public partial class OnlineMutabakatReportBaBs { }
}
