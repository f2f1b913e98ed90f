namespace ErpEntityLibrary
{
    public partial class HalOperasyonFisDetaySevkPaletler { }
}
