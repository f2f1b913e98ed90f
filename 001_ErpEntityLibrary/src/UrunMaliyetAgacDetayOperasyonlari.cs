namespace ErpEntityLibrary
{
    public partial class UrunMaliyetAgacDetayOperasyonlari { }
}
