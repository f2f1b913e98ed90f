namespace ErpEntityLibrary
{
    public partial class DokumanYonetimBelgeleri { }
}
