namespace ErpEntityLibrary
{
    public partial class TasinmazDokuman { }
}
