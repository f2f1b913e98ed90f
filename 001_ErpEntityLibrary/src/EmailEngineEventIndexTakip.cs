namespace ErpEntityLibrary
{
    public partial class EmailEngineEventIndexTakip { }
}
