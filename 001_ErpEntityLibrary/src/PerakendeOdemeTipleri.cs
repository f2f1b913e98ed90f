namespace ErpEntityLibrary
{
    public partial class PerakendeOdemeTipleri { }
}
