namespace ErpEntityLibrary
{
    public partial class MarketTeshir { }
}
