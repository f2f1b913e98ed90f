namespace ErpEntityLibrary
{
    public partial class WebSSSorular { }
}
