namespace ErpEntityLibrary
{
    public partial class TeklifSablonDetaylari { }
}
