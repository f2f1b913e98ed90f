namespace ErpEntityLibrary
{
    public partial class TalepDokuman { }
}
