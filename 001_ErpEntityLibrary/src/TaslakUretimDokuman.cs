namespace ErpEntityLibrary
{
    public partial class TaslakUretimDokuman { }
}
