namespace ErpEntityLibrary
{
    public partial class ZiraatSicilResimleri { }
}
