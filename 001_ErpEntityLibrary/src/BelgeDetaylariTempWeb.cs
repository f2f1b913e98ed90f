namespace ErpEntityLibrary
{
    public partial class BelgeDetaylariTempWeb { }
}
