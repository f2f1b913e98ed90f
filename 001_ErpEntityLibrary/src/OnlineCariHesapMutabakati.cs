namespace ErpEntityLibrary
{
    public partial class OnlineCariHesapMutabakati { }
}
