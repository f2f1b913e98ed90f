namespace ErpEntityLibrary
{
    public partial class DisProgramFirmaHedefleri { }
}
