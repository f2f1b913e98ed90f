namespace ErpEntityLibrary
{
    public partial class IsPlaniMain { }
}
