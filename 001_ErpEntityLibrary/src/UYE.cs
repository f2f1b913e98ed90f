namespace ErpEntityLibrary
{
    public partial class UYE { }
}
