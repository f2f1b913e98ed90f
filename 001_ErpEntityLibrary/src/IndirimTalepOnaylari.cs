namespace ErpEntityLibrary
{
    public partial class IndirimTalepOnaylari { }
}
