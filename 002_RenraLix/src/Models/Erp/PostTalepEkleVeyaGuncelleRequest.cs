/*
 * Add-or-update input for one request document. It holds header fields plus a single item's
 * material, account, price, quantity, unit and project.
 */
using System;

namespace RenraLix.Models.Erp
{
    public class PostTalepEkleVeyaGuncelleRequest
    {
        public int Id { get; set; }
        public string No { get; set; }
        public DateTime Tarih { get; set; }
        public string AmbarKodu { get; set; }
        public string Aciklama { get; set; }
        public string KalemAciklama { get; set; }
        public int MalzemeId { get; set; }
        public int CariId { get; set; }
        /// <summary>
        /// Fiyat is nullable, so a missing price is different from a price of zero.
        /// </summary>
        public decimal? Fiyat { get; set; }
        public decimal Miktar { get; set; }
        public string Brm { get; set; }
        public int BrmSira { get; set; }
        /// <summary>
        /// Explicitly starts at 0, the same value an int defaults to.
        /// </summary>
        public int ProjeId { get; set; } = 0;
    }
}
