namespace ErpEntityLibrary
{
    public partial class Modules { }
}
