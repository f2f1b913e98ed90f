namespace ErpEntityLibrary
{
    public partial class HarcirahHCetveliYurtIci { }
}
