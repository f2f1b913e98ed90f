namespace ErpEntityLibrary
{
    public partial class CariHesapGaleriResimleri { }
}
