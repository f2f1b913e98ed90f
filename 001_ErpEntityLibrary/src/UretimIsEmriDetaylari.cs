namespace ErpEntityLibrary
{
    public partial class UretimIsEmriDetaylari { }
}
