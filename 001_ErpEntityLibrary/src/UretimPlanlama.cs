namespace ErpEntityLibrary
{
    public partial class UretimPlanlama { }
}
