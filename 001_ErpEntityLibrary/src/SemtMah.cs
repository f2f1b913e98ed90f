namespace ErpEntityLibrary
{
    public partial class SemtMah { }
}
