namespace ErpEntityLibrary
{
    public partial class CariCrmAramaKayitlari { }
}
