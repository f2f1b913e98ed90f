namespace ErpEntityLibrary
{
    public partial class UretimReceteleri { }
}
