namespace ErpEntityLibrary
{
    public partial class BtoBSlaytlari { }
}
