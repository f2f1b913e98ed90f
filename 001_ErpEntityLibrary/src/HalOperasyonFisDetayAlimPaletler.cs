namespace ErpEntityLibrary
{
    public partial class HalOperasyonFisDetayAlimPaletler { }
}
