namespace ErpEntityLibrary
{
    public partial class EmailEngineEventSorguParametre { }
}
