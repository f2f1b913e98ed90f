namespace ErpEntityLibrary
{
    public partial class MuhasebeBaglantiKodlari { }
}
