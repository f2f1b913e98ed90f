namespace ErpEntityLibrary
{
    public partial class DestekTalepAksiyonlari { }
}
