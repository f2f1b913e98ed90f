namespace ErpEntityLibrary
{
    public partial class EmailEngineTimer { }
}
