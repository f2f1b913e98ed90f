/*
 * One report row keyed by Kodu and Adi, with decimal amounts NetTutar, GenelTutar and
 * BeklenenSiparisNet and integer counts Nokta and UrunCesidi.
 */
namespace RenraLix.Models.Teklif
{
    /// <summary>
    /// Satış stoklu/stoksuz raporu görünüm modeli.
    /// </summary>
    public class SatisYonetimViewModel
    {
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public decimal NetTutar { get; set; }
        public decimal GenelTutar { get; set; }
        public decimal BeklenenSiparisNet { get; set; }
        public int Nokta { get; set; }
        public int UrunCesidi { get; set; }
    }
}
