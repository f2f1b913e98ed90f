namespace ErpEntityLibrary
{
    public partial class PersonelDevamKontrolMerkezKayitlari { }
}
