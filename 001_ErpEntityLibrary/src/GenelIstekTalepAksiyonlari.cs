namespace ErpEntityLibrary
{
    public partial class GenelIstekTalepAksiyonlari { }
}
