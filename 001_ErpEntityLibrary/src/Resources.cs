namespace ErpEntityLibrary
{
    public partial class Resources { }
}
