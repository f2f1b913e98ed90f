namespace ErpEntityLibrary
{
    public partial class ZiraatIslemler { }
}
