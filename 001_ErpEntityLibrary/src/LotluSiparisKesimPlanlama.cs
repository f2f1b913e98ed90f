namespace ErpEntityLibrary
{
    public partial class LotluSiparisKesimPlanlama { }
}
