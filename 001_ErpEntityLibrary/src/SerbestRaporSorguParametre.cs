namespace ErpEntityLibrary
{
    public partial class SerbestRaporSorguParametre { }
}
