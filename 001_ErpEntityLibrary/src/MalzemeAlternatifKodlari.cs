namespace ErpEntityLibrary
{
    public partial class MalzemeAlternatifKodlari { }
}
