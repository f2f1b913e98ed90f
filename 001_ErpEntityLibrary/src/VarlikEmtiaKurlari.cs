namespace ErpEntityLibrary
{
    public partial class VarlikEmtiaKurlari { }
}
