namespace RenraLix.Models.Invoice
{
    /// <summary>
    /// E-Fatura onay / red isteği
    /// </summary>
    public class PutEFaturaDurumGuncelleRequest
    {
        /// <summary>
        /// Identifies the e-invoice by number and not by id.
        /// </summary>
        public string FaturaNo { get; set; }
        public bool Onaylandi { get; set; }
    }
}
