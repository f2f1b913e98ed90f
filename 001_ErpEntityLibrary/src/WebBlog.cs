namespace ErpEntityLibrary
{
    public partial class WebBlog { }
}
