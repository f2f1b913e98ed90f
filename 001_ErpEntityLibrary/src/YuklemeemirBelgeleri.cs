namespace ErpEntityLibrary
{
    public partial class YuklemeemirBelgeleri { }
}
