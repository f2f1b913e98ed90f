/*
 * Pairs a view model and a request for CrmFirsat records. The request makes both ids and HedefCiro
 * nullable so partial input stays null. It sends the attachment as Ek, while the view exposes it
 * as EkBase64 and has internal setters on its cari and location members.
 */
using System.ComponentModel.DataAnnotations;

namespace RenraLix.Models.Crm
{
    public class CrmFirsatViewModel
    {
        public int Id { get; set; }
        public int PotansiyelMusteriId { get; set; }
        public string FırsatKonusu { get; set; }
        public string Detay { get; set; }
        public string EkBase64 { get; set; }
        public decimal HedefCiro { get; set; }
        
        public string CariAdi { get; internal set; }
        public int CariHesapId { get; internal set; }
        public string KonumLan { get; internal set; }
        public string KonumLat { get; internal set; }
    }

    public class CrmFirsatRequest
    {
        public int Id { get; set; }
        public int? PotansiyelMusteriId { get; set; }
        public int? CariHesapId { get; set; }
        public string FırsatKonusu { get; set; }
        public string Detay { get; set; }
        public string Ek { get; set; }
        public decimal? HedefCiro { get; set; }
        /// <summary>
        /// KayitliCari is independent of which of the two nullable ids is set, and nothing in this
        /// type ties them together.
        /// </summary>
        public bool KayitliCari { get; set; }
        public string KonumLan { get; set; }
        public string KonumLat { get; set; }
    }
}
