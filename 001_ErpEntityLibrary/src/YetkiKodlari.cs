namespace ErpEntityLibrary
{
    public partial class YetkiKodlari { }
}
