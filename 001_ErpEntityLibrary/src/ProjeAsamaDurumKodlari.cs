namespace ErpEntityLibrary
{
    public partial class ProjeAsamaDurumKodlari { }
}
