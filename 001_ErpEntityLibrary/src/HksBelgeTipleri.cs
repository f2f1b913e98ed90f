namespace ErpEntityLibrary
{
    public partial class HksBelgeTipleri { }
}
