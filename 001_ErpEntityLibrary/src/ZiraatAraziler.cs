namespace ErpEntityLibrary
{
    public partial class ZiraatAraziler { }
}
