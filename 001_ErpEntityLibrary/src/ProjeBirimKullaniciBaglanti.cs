namespace ErpEntityLibrary
{
    public partial class ProjeBirimKullaniciBaglanti { }
}
