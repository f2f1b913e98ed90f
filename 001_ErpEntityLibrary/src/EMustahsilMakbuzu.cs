namespace ErpEntityLibrary
{
    public partial class EMustahsilMakbuzu { }
}
