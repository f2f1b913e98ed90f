namespace ErpEntityLibrary
{
    public partial class CariTicariIslemGruplari { }
}
