namespace ErpEntityLibrary
{
    public partial class SozlesmeHedefleri { }
}
