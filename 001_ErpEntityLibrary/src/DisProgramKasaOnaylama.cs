namespace ErpEntityLibrary
{
    public partial class DisProgramKasaOnaylama { }
}
