namespace ErpEntityLibrary
{
    public partial class DisProgramCariOnaylama { }
}
