namespace ErpEntityLibrary
{
    public partial class FiyatFarklariDetaylari { }
}
