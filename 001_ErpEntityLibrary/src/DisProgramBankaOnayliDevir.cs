namespace ErpEntityLibrary
{
    public partial class DisProgramBankaOnayliDevir { }
}
