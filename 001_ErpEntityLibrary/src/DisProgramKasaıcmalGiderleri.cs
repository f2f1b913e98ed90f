namespace ErpEntityLibrary
{
    public partial class DisProgramKasaıcmalGiderleri { }
}
