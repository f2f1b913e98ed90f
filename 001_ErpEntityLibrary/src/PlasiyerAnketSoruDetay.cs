namespace ErpEntityLibrary
{
    public partial class PlasiyerAnketSoruDetay { }
}
