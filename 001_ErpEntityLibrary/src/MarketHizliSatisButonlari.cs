namespace ErpEntityLibrary
{
    public partial class MarketHizliSatisButonlari { }
}
