namespace ErpEntityLibrary
{
    public partial class MobilRaporSorguParametre { }
}
