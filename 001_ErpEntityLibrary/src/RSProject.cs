namespace ErpEntityLibrary
{
    public partial class RSProject { }
}
