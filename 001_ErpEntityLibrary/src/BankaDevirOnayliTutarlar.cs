namespace ErpEntityLibrary
{
    public partial class BankaDevirOnayliTutarlar { }
}
