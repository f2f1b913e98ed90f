namespace ErpEntityLibrary
{
    public partial class WebSiparisDetaylari { }
}
