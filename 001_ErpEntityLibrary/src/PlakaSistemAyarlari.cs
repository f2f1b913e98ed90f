namespace ErpEntityLibrary
{
    public partial class PlakaSistemAyarlari { }
}
