namespace ErpEntityLibrary
{
    public partial class DisTicaretIthalatFisleri { }
}
