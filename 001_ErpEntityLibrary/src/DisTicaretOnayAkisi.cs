namespace ErpEntityLibrary
{
    public partial class DisTicaretOnayAkisi { }
}
