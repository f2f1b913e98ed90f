namespace ErpEntityLibrary
{
    public partial class PostaKodlari { }
}
