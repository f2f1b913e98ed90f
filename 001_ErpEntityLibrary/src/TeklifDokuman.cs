namespace ErpEntityLibrary
{
    public partial class TeklifDokuman { }
}
