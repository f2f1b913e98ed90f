namespace ErpEntityLibrary
{
    public partial class CiftlikHayvanTurleri { }
}
