namespace ErpEntityLibrary
{
    public partial class UretimOtoKontrolSonucDetaylari { }
}
