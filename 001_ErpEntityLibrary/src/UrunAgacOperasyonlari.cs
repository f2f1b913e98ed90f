namespace ErpEntityLibrary
{
    public partial class UrunAgacOperasyonlari { }
}
