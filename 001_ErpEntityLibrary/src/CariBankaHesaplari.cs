namespace ErpEntityLibrary
{
    public partial class CariBankaHesaplari { }
}
