/*
 * List row for one work-order operation, combining material, operation, station, planner and
 * customer names with quantity, status code and text, and dates. Miktar is nullable while
 * TamamlananMiktar is not, so a missing Miktar reads as null but an absent TamamlananMiktar reads
 * as 0.
 */
using System;

namespace RenraLix.Models.Uretim
{
    public class UrunAgacIsEmirOperasyonViewModel
    {
        public int Id { get; set; }
        public int MalzemeId { get; set; }
        public string MalzemeKodu { get; set; }
        public string MalzemeAdi { get; set; }
        public string OperasyonAdi { get; set; }
        public decimal? Miktar { get; set; }
        public string Birim { get; set; }
        public int Durumu { get; set; }
        public string DurumuSozel { get; set; }
        public DateTime? TerminTarihi { get; set; }
        public string IstasyonAdi { get; set; }
        public string Planlayan { get; set; }
        public string CariAdi { get; set; }
        public string UrunAgacAdi { get; set; }
        public int UrunAgacId { get; set; }
        public string Aciklama { get; set; }
        public string IsEmriNo { get; set; }
        public decimal TamamlananMiktar { get; set; }
        public int UretimSeriDavranimi { get; set; }
        public string PlanlamaNo { get; set; }
        public DateTime? Tarih { get; set; }

        /// <summary>
        /// These four have internal setters: the station and machine ids and the two flags can only
        /// be set within this assembly.
        /// </summary>
        public int IstasyonId { get; internal set; }
        public int MakineId { get; internal set; }
        public bool TeknikServisTakipli { get; internal set; }
        public bool SeriNoZorunlu { get; internal set; }
    }
}
