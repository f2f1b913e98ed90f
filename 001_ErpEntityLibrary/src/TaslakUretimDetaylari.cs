namespace ErpEntityLibrary
{
    public partial class TaslakUretimDetaylari { }
}
