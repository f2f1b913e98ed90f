namespace ErpEntityLibrary
{
    public partial class UretimIsEmriAsamalari { }
}
