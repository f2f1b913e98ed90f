namespace ErpEntityLibrary
{
    public partial class MerchPlanlama { }
}
