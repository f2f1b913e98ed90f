namespace ErpEntityLibrary
{
    public partial class TedaviHistory { }
}
