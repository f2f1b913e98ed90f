namespace ErpEntityLibrary
{
    public partial class SevkiyatTurleri { }
}
