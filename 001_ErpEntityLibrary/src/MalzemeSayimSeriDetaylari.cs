namespace ErpEntityLibrary
{
    public partial class MalzemeSayimSeriDetaylari { }
}
