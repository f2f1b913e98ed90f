namespace ErpEntityLibrary
{
    public partial class DemirbasBelgeleri { }
}
