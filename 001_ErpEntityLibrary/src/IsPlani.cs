namespace ErpEntityLibrary
{
    public partial class IsPlani { }
}
