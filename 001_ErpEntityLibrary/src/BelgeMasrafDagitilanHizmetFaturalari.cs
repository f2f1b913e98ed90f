namespace ErpEntityLibrary
{
    public partial class BelgeMasrafDagitilanHizmetFaturalari { }
}
