namespace ErpEntityLibrary
{
    public partial class TeknikServisFisResimleri { }
}
