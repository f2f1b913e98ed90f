namespace ErpEntityLibrary
{
    public partial class PlakaKayitliAraclar { }
}
