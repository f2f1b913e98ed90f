namespace ErpEntityLibrary
{
    public partial class DisTicaretPackingDetails { }
}
