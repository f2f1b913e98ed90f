namespace ErpEntityLibrary
{
    public partial class HalOperasyonFisDetaylari { }
}
