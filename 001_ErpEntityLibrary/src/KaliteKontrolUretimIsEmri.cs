namespace ErpEntityLibrary
{
    public partial class KaliteKontrolUretimIsEmri { }
}
