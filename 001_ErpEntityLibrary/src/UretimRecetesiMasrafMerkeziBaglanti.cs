namespace ErpEntityLibrary
{
    public partial class UretimRecetesiMasrafMerkeziBaglanti { }
}
