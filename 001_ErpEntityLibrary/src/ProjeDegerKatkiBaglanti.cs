namespace ErpEntityLibrary
{
    public partial class ProjeDegerKatkiBaglanti { }
}
