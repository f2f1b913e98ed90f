namespace ErpEntityLibrary
{
    public partial class UretimKaliteKontrolSonucDetaylari { }
}
