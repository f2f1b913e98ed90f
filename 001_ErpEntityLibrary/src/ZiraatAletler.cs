namespace ErpEntityLibrary
{
    public partial class ZiraatAletler { }
}
