namespace ErpEntityLibrary
{
    public partial class MezbaaGenelParametre { }
}
