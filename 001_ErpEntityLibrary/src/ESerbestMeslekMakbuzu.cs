namespace ErpEntityLibrary
{
    public partial class ESerbestMeslekMakbuzu { }
}
