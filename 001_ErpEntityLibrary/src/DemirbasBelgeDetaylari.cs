namespace ErpEntityLibrary
{
    public partial class DemirbasBelgeDetaylari { }
}
