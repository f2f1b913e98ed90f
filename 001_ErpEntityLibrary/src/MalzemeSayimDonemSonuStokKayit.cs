namespace ErpEntityLibrary
{
    public partial class MalzemeSayimDonemSonuStokKayit { }
}
