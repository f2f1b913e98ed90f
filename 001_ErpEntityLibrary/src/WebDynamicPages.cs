namespace ErpEntityLibrary
{
    public partial class WebDynamicPages { }
}
