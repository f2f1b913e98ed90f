namespace ErpEntityLibrary
{
    public partial class TBL_MOBIL_AMBAR { }
}
