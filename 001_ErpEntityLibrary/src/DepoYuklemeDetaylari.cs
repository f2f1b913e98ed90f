namespace ErpEntityLibrary
{
    public partial class DepoYuklemeDetaylari { }
}
