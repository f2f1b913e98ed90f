namespace ErpEntityLibrary
{
    public partial class PlasiyerTahsilatAlamamaNedeni { }
}
