/*
 * Holds one record as a mutable set of auto-properties with no logic: an integer key, text fields,
 * optional dates and numbers, and two raw byte arrays.
 */
using System;

namespace ErpEntityLibrary
{
    public class EBeyannameler
    {
       
        public int Id { get; set; }         
        public string SirketKodu { get; set; }
        public DateTime? Baslangic { get; set; }
        public DateTime? Bitis { get; set; }
        public string BeyannameTuru { get; set; }
        public string Aciklama { get; set; }
        public int? DonemTipi { get; set; } 
        public string Tip { get; set; }
        public string Ay { get; set; }
        public string Yil { get; set; }
        public string VergiDairesiKodu { get; set; }
        /// <summary>
        /// Durumu and DurumYazi are set separately, and nothing here keeps the number and its text
        /// in agreement.
        /// </summary>
        public int? Durumu { get; set; }
        public string DurumYazi { get; set; }
        public string Kaydeden { get; set; }
        public DateTime? KayitTarihi { get; set; }
        public string Degistiren { get; set; }
        public DateTime? DegistirmeTarihi { get; set; }

        /// <summary>
        /// The array is stored by reference with no size or content check, so a caller's later
        /// changes to it show here too.
        /// </summary>
        public byte[] XmlData { get; set; }

        public byte[] Pdf { get; set; } 
    }
}
