namespace ErpEntityLibrary
{
    public partial class DisTicaretihracatFisBelgeleri { }
}
