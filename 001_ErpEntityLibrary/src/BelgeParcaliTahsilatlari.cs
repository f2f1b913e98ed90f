namespace ErpEntityLibrary
{
    public partial class BelgeParcaliTahsilatlari { }
}
