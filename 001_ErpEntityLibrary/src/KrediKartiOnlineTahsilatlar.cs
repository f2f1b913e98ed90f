namespace ErpEntityLibrary
{
    public partial class KrediKartiOnlineTahsilatlar { }
}
