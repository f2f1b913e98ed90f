namespace ErpEntityLibrary
{
    public partial class BelgeHizmetDagitma { }
}
