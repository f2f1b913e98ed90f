namespace ErpEntityLibrary
{
    public partial class UretimDetaylari { }
}
