namespace ErpEntityLibrary
{
    public partial class PersonelOzelKodlari { }
}
