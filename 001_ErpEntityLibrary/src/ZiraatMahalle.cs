namespace ErpEntityLibrary
{
    public partial class ZiraatMahalle { }
}
