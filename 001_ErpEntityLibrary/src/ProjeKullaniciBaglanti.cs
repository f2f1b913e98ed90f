namespace ErpEntityLibrary
{
    public partial class ProjeKullaniciBaglanti { }
}
