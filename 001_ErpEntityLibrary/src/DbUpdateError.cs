namespace ErpEntityLibrary
{
    public partial class DbUpdateError { }
}
