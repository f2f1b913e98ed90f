namespace RenraLix.Models.Invoice
{
    /// <summary>
    /// Yil and Ay together identify a month, since Ay alone repeats across years.
    /// </summary>
    public class FaturaAyOzetiDto
    {
        public int Yil { get; set; }
        public int Ay { get; set; }
        public decimal ToplamGelenNetTutar { get; set; }
        public decimal ToplamGidenNetTutar { get; set; }
    }
}
