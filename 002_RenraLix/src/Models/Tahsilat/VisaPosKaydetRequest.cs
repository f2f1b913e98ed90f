namespace RenraLix.Models.Tahsilat
{
    /// <summary>
    /// Visa POS kaydet/düzenle isteği modeli.
    /// </summary>
    public class VisaPosKaydetRequest
    {
        /// <summary>POS kodu.</summary>
        public string Kodu { get; set; }

        /// <summary>POS adı.</summary>
        public string Adi { get; set; }
    }
}
