namespace ErpEntityLibrary
{
    public partial class PerakedenGelenBelgeTahsilati { }
}
