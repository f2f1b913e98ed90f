namespace ErpEntityLibrary
{
    public partial class DisTicaretIhracatFisleri { }
}
