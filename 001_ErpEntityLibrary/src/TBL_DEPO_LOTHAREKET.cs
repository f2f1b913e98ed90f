namespace ErpEntityLibrary
{
    public partial class TBL_DEPO_LOTHAREKET { }
}
