namespace ErpEntityLibrary
{
    public partial class DataKodParametre { }
}
