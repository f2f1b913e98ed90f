namespace ErpEntityLibrary
{
    public partial class YemekCekTurleri { }
}
