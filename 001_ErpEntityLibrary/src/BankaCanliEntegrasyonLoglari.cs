namespace ErpEntityLibrary
{
    public partial class BankaCanliEntegrasyonLoglari { }
}
