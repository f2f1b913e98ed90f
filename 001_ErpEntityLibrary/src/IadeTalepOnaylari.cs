namespace ErpEntityLibrary
{
    public partial class IadeTalepOnaylari { }
}
