namespace ErpEntityLibrary
{
    public partial class HarcirahYurtDisiLimit { }
}
