namespace ErpEntityLibrary
{
    public partial class CiftlikYemDusumDetaylari { }
}
