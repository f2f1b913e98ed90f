namespace ErpEntityLibrary
{
    public partial class IndirimTalepOnayDetaylari { }
}
