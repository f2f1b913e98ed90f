namespace ErpEntityLibrary
{
    public partial class WebSonGezilenUrunler { }
}
