namespace ErpEntityLibrary
{
    public partial class CariGorusmeToplantiZiyaretler { }
}
