namespace ErpEntityLibrary
{
    public partial class MarketLokasyonMobileKullaniciBaglanti { }
}
