namespace RenraLix.Models.Tahsilat
{
    /// <summary>
    /// Ödeme tipi referans modeli.
    /// </summary>
    public class OdemeTipiViewModel
    {
        /// <summary>
        /// Payment type lookup row.
        /// </summary>
        public int ID { get; set; }
        public string OdemeKodu { get; set; }
        public string Aciklama { get; set; }
    }
}
