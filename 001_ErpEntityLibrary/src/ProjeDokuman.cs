namespace ErpEntityLibrary
{
    public partial class ProjeDokuman { }
}
