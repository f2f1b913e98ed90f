namespace ErpEntityLibrary
{
    public partial class DemirBasZimmetleri { }
}
