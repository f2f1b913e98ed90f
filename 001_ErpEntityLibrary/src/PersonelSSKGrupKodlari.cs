namespace ErpEntityLibrary
{
    public partial class PersonelSSKGrupKodlari { }
}
