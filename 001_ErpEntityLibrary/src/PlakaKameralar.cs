namespace ErpEntityLibrary
{
    public partial class PlakaKameralar { }
}
