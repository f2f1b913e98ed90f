namespace ErpEntityLibrary
{
    public partial class EntegrasyonMayaParametre { }
}
