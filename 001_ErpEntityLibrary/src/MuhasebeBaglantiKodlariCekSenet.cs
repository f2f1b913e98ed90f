namespace ErpEntityLibrary
{
    public partial class MuhasebeBaglantiKodlariCekSenet { }
}
