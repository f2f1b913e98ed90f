namespace ErpEntityLibrary
{
    public partial class CariVadeFarkiHesaplamaKalemleri { }
}
