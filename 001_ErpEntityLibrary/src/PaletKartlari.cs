namespace ErpEntityLibrary
{
    public partial class PaletKartlari { }
}
