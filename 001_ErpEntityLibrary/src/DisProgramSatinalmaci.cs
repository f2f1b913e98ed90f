namespace ErpEntityLibrary
{
    public partial class DisProgramSatinalmaci { }
}
