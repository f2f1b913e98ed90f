namespace ErpEntityLibrary
{
    public partial class DisTicaretithalatFisBelgeleri { }
}
