namespace ErpEntityLibrary
{
    public partial class WebBlogYorumlari { }
}
