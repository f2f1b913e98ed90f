namespace ErpEntityLibrary
{
    public partial class DemirbasFaydaliOmur { }
}
