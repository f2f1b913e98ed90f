namespace ErpEntityLibrary
{
    public partial class ZiraatIlIlceler { }
}
