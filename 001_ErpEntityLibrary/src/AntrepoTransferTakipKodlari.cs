namespace ErpEntityLibrary
{
    public partial class AntrepoTransferTakipKodlari { }
}
