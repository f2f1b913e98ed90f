namespace ErpEntityLibrary
{
    public partial class BelgeHistory { }
}
