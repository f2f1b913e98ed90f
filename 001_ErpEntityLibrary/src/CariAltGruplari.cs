namespace ErpEntityLibrary
{
    public partial class CariAltGruplari { }
}
