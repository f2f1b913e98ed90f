namespace ErpEntityLibrary
{
    public partial class IadeTalepOnayDetaylari { }
}
