namespace ErpEntityLibrary
{
    public partial class OnlineCariHesapExtreGonderim { }
}
