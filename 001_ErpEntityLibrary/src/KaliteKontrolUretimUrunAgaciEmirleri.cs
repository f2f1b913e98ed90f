namespace ErpEntityLibrary
{
    public partial class KaliteKontrolUretimUrunAgaciEmirleri { }
}
