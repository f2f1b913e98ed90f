namespace ErpEntityLibrary
{
    public partial class GorevZamaniSonCalisma { }
}
