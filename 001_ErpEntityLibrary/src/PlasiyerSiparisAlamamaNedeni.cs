namespace ErpEntityLibrary
{
    public partial class PlasiyerSiparisAlamamaNedeni { }
}
