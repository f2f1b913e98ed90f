namespace ErpEntityLibrary
{
    public partial class ZiraatSiciller { }
}
