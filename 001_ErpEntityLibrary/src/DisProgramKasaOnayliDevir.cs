namespace ErpEntityLibrary
{
    public partial class DisProgramKasaOnayliDevir { }
}
