namespace ErpEntityLibrary
{
    public partial class FiyatFarklari { }
}
