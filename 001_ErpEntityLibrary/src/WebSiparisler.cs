namespace ErpEntityLibrary
{
    public partial class WebSiparisler { }
}
