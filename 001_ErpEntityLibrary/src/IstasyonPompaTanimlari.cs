namespace ErpEntityLibrary
{
    public partial class IstasyonPompaTanimlari { }
}
