namespace ErpEntityLibrary
{
    public partial class KrediKartiOnlineTahsilatIstekleri { }
}
