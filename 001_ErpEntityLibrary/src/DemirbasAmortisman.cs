namespace ErpEntityLibrary
{
    public partial class DemirbasAmortisman { }
}
