namespace ErpEntityLibrary
{
    public partial class ZiraatAletTurleri { }
}
