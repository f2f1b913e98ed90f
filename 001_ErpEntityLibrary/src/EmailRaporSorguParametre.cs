namespace ErpEntityLibrary
{
    public partial class EmailRaporSorguParametre { }
}
