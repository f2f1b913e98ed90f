namespace ErpEntityLibrary
{
    public partial class SantralGorusmeKayitlari { }
}
