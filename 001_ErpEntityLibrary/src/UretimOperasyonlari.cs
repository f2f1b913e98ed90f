namespace ErpEntityLibrary
{
    public partial class UretimOperasyonlari { }
}
