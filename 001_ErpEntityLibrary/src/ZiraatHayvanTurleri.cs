namespace ErpEntityLibrary
{
    public partial class ZiraatHayvanTurleri { }
}
