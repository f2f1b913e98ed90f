namespace ErpEntityLibrary
{
    public partial class EkVergiKodlari { }
}
