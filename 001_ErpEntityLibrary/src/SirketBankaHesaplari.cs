namespace ErpEntityLibrary
{
    public partial class SirketBankaHesaplari { }
}
