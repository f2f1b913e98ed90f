namespace ErpEntityLibrary
{
    public partial class PaletFisleri { }
}
