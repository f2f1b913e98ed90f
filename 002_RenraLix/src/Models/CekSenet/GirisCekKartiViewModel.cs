/*
 * Carries one GirisCek card for display or editing. Every value type is nullable, so absent
 * columns or unfilled form fields stay null instead of becoming zero, false or DateTime.MinValue,
 * and code reading the card must handle null on each of them.
 */
using System;

namespace RenraLix.Models.CekSenet
{
    public class GirisCekKartiViewModel
    {
       
        /// <summary>
        /// Id is long, wider than the int ids in the bordro and request types, so copying it into
        /// an int field needs an explicit conversion that can overflow for large values.
        /// </summary>
        public long Id { get; set; }
       
        public short? Tur { get; set; }
       
        public short? Durumu { get; set; }
        public int? CariId { get; set; }
       
        public string CariAdi { get; set; }
     
        public int? ProjeId { get; set; }
      
        public DateTime? GirisTarihi { get; set; }
        
        public DateTime? Vade { get; set; }
       
        public string No { get; set; }
        
        public string SeriNo { get; set; }
        
        public string Ozelkod { get; set; }
        
        public string Aciklama { get; set; }
        
        public string BorcluAdi { get; set; }
       
        public string BorcluVkno { get; set; }
        
        public string Banka { get; set; }
        
        public int? BankaId { get; set; }
        
        public string BankaHesap { get; set; }
        
        public string BankaIban { get; set; }
        
        public string OdemeYeri { get; set; }
        
        public decimal? Tutar { get; set; }
        
        public decimal? DovizTutar { get; set; }
        
        public int? DovizTuru { get; set; }
        
        /// <summary>
        /// DovizTuruYazi is a separate text, and nothing here keeps it in step with the DovizTuru
        /// number.
        /// </summary>
        public string DovizTuruYazi { get; set; }

        public decimal? DovizKuru { get; set; }
        
        public bool? GizliBelge { get; set; }
    }
}
