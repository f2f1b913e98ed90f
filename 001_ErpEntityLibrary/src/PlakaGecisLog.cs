namespace ErpEntityLibrary
{
    public partial class PlakaGecisLog { }
}
