namespace ErpEntityLibrary
{
    public partial class DisTicaretTeslimSekli { }
}
