namespace ErpEntityLibrary
{
    public partial class MenuSemasi { }
}
