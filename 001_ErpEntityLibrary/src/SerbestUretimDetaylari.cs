namespace ErpEntityLibrary
{
    public partial class SerbestUretimDetaylari { }
}
