/*
 * Read model for one construction production entry. It holds type and account names, description,
 * unit price, quantity, stored total, project, date and an optional Base64 image.
 */
using System;

namespace RenraLix.Models.Insaat
{
    public class InsaatImalatlariViewModel
    {
        public int Id { get; set; }
        public string ImalatTurAdi { get; set; }
        public string CariAdi { get; set; }
        public string Aciklama { get; set; }
        public decimal BirimFiyat { get; set; }
        public decimal Miktar { get; set; }
        /// <summary>
        /// ToplamTutar is a stored value, and nothing in this class multiplies the price by the
        /// quantity.
        /// </summary>
        public decimal ToplamTutar { get; set; }
        public int ProjeId { get; set; }
        public string ResimBase64 { get; set; }
        public DateTime Tarih { get; set; }
    }
}
