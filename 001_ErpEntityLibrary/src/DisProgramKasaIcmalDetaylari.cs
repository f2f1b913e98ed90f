namespace ErpEntityLibrary
{
    public partial class DisProgramKasaIcmalDetaylari { }
}
