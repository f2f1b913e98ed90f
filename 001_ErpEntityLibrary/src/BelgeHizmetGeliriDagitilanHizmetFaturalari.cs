namespace ErpEntityLibrary
{
    public partial class BelgeHizmetGeliriDagitilanHizmetFaturalari { }
}
