namespace ErpEntityLibrary
{
    public partial class KapasiteRaporlari { }
}
