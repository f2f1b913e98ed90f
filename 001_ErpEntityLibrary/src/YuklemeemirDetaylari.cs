namespace ErpEntityLibrary
{
    public partial class YuklemeemirDetaylari { }
}
