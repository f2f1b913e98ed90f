namespace ErpEntityLibrary
{
    public partial class MerchZiyaret { }
}
