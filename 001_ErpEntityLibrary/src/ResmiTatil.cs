namespace ErpEntityLibrary
{
    public partial class ResmiTatil { }
}
