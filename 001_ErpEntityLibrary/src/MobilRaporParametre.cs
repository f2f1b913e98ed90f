namespace ErpEntityLibrary
{
    public partial class MobilRaporParametre { }
}
