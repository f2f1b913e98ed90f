namespace ErpEntityLibrary
{
    public partial class RiskAnalizDetayi { }
}
