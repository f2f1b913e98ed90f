namespace ErpEntityLibrary
{
    public partial class RiskAnalizTakibi { }
}
