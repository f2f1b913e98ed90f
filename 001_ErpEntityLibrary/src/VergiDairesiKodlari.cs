namespace ErpEntityLibrary
{
    public partial class VergiDairesiKodlari { }
}
