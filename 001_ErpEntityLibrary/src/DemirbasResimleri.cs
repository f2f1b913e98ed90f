namespace ErpEntityLibrary
{
    public partial class DemirbasResimleri { }
}
