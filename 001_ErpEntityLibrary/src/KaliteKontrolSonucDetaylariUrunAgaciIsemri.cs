namespace ErpEntityLibrary
{
    public partial class KaliteKontrolSonucDetaylariUrunAgaciIsemri { }
}
