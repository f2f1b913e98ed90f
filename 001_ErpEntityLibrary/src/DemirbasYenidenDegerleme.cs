namespace ErpEntityLibrary
{
    public partial class DemirbasYenidenDegerleme { }
}
