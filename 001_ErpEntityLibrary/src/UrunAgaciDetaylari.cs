namespace ErpEntityLibrary
{
    public partial class UrunAgaciDetaylari { }
}
