namespace ErpEntityLibrary
{
    public partial class MezbaaHayvanTurleri { }
}
