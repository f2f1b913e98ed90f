namespace ErpEntityLibrary
{
    public partial class CariResimleri { }
}
