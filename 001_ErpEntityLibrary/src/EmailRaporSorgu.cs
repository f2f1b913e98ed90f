namespace ErpEntityLibrary
{
    public partial class EmailRaporSorgu { }
}
