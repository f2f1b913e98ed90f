namespace ErpEntityLibrary
{
    public partial class TvPanel { }
}
