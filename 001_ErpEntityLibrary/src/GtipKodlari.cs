namespace ErpEntityLibrary
{
    public partial class GtipKodlari { }
}
