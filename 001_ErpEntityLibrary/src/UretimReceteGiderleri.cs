namespace ErpEntityLibrary
{
    public partial class UretimReceteGiderleri { }
}
