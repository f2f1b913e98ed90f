namespace ErpEntityLibrary
{
    public partial class CariDokumanBelge { }
}
