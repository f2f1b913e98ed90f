namespace ErpEntityLibrary
{
    public partial class UretimKaliteKontrolDetaylari { }
}
