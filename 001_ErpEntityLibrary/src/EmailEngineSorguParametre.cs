namespace ErpEntityLibrary
{
    public partial class EmailEngineSorguParametre { }
}
