/*
 * Pairs a view model and a request for actions on a CrmGorusme. The request adds a KayitliCari
 * flag. Olusturan and CariAdi exist only on the view and, like its location strings, have internal
 * setters that only this assembly can use.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RenraLix.Models.Crm
{
    public class CrmGorusmeAksiyonViewModel
    {
        public int Id { get; set; }
        public DateTime? Tarih { get; set; }
        public int? CrmGorusmeId { get; set; }
        public int? CariId { get; set; }
        public string AksiyonTipi { get; set; }
        public string Aciklama { get; set; }
        /// <summary>
        /// No validation attributes are applied, so GorusmeMemnuniyeti has no enforced range and
        /// any int or null is accepted.
        /// </summary>
        public int? GorusmeMemnuniyeti { get; set; }
        public string Olusturan { get; internal set; }
        
        public string CariAdi { get; internal set; }
        public string KonumLan { get; internal set; }
        public string KonumLat { get; internal set; }
    }

    public class CrmGorusmeAksiyonRequest
    {
        public int Id { get; set; }
        public DateTime? Tarih { get; set; }
        public int? CrmGorusmeId { get; set; }
        public int? CariId { get; set; }
        public string AksiyonTipi { get; set; }
        public string Aciklama { get; set; }
        public int? GorusmeMemnuniyeti { get; set; }
        public bool KayitliCari { get; set; }
        public string KonumLan { get; set; }
        public string KonumLat { get; set; }
    }
}
