namespace ErpEntityLibrary
{
    public partial class HksBildirimTurleri { }
}
