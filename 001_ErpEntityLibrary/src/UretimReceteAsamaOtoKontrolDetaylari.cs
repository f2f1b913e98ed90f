namespace ErpEntityLibrary
{
    public partial class UretimReceteAsamaOtoKontrolDetaylari { }
}
