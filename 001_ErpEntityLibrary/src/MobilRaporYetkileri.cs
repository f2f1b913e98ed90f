namespace ErpEntityLibrary
{
    public partial class MobilRaporYetkileri { }
}
