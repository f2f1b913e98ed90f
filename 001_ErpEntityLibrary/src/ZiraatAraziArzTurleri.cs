namespace ErpEntityLibrary
{
    public partial class ZiraatAraziArzTurleri { }
}
