namespace ErpEntityLibrary
{
    public partial class Sonkullaninanlar { }
}
