namespace ErpEntityLibrary
{
    public partial class WebMalzemeYorumlari { }
}
