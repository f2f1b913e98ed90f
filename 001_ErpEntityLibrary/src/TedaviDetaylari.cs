namespace ErpEntityLibrary
{
    public partial class TedaviDetaylari { }
}
