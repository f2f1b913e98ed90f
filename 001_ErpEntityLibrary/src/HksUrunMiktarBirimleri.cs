namespace ErpEntityLibrary
{
    public partial class HksUrunMiktarBirimleri { }
}
