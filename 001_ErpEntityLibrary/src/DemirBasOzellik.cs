namespace ErpEntityLibrary
{
    public partial class DemirBasOzellik { }
}
