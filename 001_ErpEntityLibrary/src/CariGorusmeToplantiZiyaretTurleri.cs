namespace ErpEntityLibrary
{
    public partial class CariGorusmeToplantiZiyaretTurleri { }
}
