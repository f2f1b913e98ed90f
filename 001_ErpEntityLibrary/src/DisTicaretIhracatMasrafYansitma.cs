namespace ErpEntityLibrary
{
    public partial class DisTicaretIhracatMasrafYansitma { }
}
