namespace ErpEntityLibrary
{
    public partial class UretimReceteAsamalariDokumanBelge { }
}
