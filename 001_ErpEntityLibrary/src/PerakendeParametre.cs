namespace ErpEntityLibrary
{
    public partial class PerakendeParametre { }
}
