namespace ErpEntityLibrary
{
    public partial class MobilRaporSorgu { }
}
