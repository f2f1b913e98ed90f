namespace ErpEntityLibrary
{
    public partial class SicilKartResimleri { }
}
