namespace ErpEntityLibrary
{
    public partial class HksUretimSekilleri { }
}
