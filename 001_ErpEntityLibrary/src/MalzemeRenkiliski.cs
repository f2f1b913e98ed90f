namespace ErpEntityLibrary
{
    public partial class MalzemeRenkiliski { }
}
