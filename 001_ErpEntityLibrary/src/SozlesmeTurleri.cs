namespace ErpEntityLibrary
{
    public partial class SozlesmeTurleri { }
}
