namespace ErpEntityLibrary
{
    public partial class PaletHareket { }
}
