namespace ErpEntityLibrary
{
    public partial class BelgeMasrafDagitma { }
}
