namespace ErpEntityLibrary
{
    public partial class ProjeDegerKatki { }
}
