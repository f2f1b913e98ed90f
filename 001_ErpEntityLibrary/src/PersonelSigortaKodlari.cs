namespace ErpEntityLibrary
{
    public partial class PersonelSigortaKodlari { }
}
