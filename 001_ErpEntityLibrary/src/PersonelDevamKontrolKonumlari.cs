namespace ErpEntityLibrary
{
    public partial class PersonelDevamKontrolKonumlari { }
}
