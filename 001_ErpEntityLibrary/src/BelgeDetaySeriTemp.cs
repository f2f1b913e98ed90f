namespace ErpEntityLibrary
{
    public partial class BelgeDetaySeriTemp { }
}
