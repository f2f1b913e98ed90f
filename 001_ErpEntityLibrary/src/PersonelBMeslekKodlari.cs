namespace ErpEntityLibrary
{
    public partial class PersonelBMeslekKodlari { }
}
