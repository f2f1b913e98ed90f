namespace ErpEntityLibrary
{
    public partial class UretimAgaciMasrafMerkeziBaglanti { }
}
