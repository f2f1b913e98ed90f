namespace ErpEntityLibrary
{
    public partial class TopluMesajAlicilar { }
}
