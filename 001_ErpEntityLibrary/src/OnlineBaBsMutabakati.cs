namespace ErpEntityLibrary
{
    public partial class OnlineBaBsMutabakati { }
}
