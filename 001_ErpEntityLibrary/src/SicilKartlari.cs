namespace ErpEntityLibrary
{
    public partial class SicilKartlari { }
}
