namespace ErpEntityLibrary
{
    public partial class DisTicaretTasimaTipi { }
}
