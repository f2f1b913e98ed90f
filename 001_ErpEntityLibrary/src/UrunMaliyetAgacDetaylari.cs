namespace ErpEntityLibrary
{
    public partial class UrunMaliyetAgacDetaylari { }
}
