namespace ErpEntityLibrary
{
    public partial class KrediKartiKesinlesmisOdemeler { }
}
