namespace ErpEntityLibrary
{
    public partial class MalzemeSayimDetaylari { }
}
