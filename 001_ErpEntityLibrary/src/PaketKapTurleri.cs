namespace ErpEntityLibrary
{
    public partial class PaketKapTurleri { }
}
