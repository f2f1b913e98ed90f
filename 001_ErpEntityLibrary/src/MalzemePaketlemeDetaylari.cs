namespace ErpEntityLibrary
{
    public partial class MalzemePaketlemeDetaylari { }
}
