namespace ErpEntityLibrary
{
    public partial class ProjeAnketSoruBaglanti { }
}
