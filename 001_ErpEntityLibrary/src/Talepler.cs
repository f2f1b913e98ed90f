/*
 * Data holder for one Talepler row keyed by Id, holding the requested item, quantity and unit,
 * requester ids, and approval fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Talepler
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        /// <summary>
        /// OnaylananMiktar and TalepMiktari are independent non-nullable decimals; nothing here
        /// limits the approved value to the requested one.
        /// </summary>
        public decimal OnaylananMiktar { get; set; }
        public string Aciklama { get; set; }
        public int AmbarId { get; set; }
        public string Birim { get; set; }
        public int IsteyenCariId { get; set; }
        public string KalemAciklama { get; set; }
        public int MalzemeId { get; set; }
        public string No { get; set; }
        public int TalepEdenKullaniciId { get; set; }
        public decimal? TalepFiyat { get; set; }
        public DateTime? Tarih { get; set; }
        public decimal TalepMiktari { get; set; }
        public int BrmSira { get; set; }
        /// <summary>
        /// BrmCarpan is nullable while BrmSira is not, so a unit multiplier may be missing even
        /// when BrmSira is set.
        /// </summary>
        public decimal? BrmCarpan { get; set; }
        public int Turu { get; set; }
        public int ProjeId { get; set; }
        public bool? Onaylandi { get; set; }
        public string Onaylayan { get; set; }
        public decimal? OnayliFiyat { get; set; }
        /// <summary>
        /// OnayZamani is non-nullable while Onaylandi is bool?, so a row whose Onaylandi is null
        /// still holds default(DateTime) here.
        /// </summary>
        public DateTime OnayZamani { get; set; }
    }
}
