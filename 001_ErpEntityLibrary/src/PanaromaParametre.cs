namespace ErpEntityLibrary
{
    public partial class PanaromaParametre { }
}
