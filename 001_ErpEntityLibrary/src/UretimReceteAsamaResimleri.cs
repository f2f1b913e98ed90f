namespace ErpEntityLibrary
{
    public partial class UretimReceteAsamaResimleri { }
}
