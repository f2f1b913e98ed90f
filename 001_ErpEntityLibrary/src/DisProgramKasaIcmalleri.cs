namespace ErpEntityLibrary
{
    public partial class DisProgramKasaIcmalleri { }
}
