namespace ErpEntityLibrary
{
    public partial class DisProgramBankaOnaylama { }
}
