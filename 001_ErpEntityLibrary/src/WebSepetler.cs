namespace ErpEntityLibrary
{
    public partial class WebSepetler { }
}
