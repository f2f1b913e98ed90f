namespace ErpEntityLibrary
{
    public partial class EmailEngineEvent { }
}
