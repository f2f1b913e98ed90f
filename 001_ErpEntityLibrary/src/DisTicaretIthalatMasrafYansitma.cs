namespace ErpEntityLibrary
{
    public partial class DisTicaretIthalatMasrafYansitma { }
}
