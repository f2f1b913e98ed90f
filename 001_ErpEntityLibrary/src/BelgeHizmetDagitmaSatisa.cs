namespace ErpEntityLibrary
{
    public partial class BelgeHizmetDagitmaSatisa { }
}
