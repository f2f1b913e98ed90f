namespace ErpEntityLibrary
{
    public partial class MezbaaKarkasTurleri { }
}
