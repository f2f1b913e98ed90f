namespace ErpEntityLibrary
{
    public partial class SerbestUretimDokuman { }
}
