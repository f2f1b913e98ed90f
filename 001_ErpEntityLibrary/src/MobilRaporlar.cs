namespace ErpEntityLibrary
{
    public partial class MobilRaporlar { }
}
