/*
 * Read model for one sales contract: a header with optional customer fields, plus two child lists
 * in the same object graph, one of payment-plan rows and one of item lines.
 * SozlesmeOdemePlaniDetay is also the row type of
 * PostTeklifdenSozlesmeOlusturRequest.OdemePlanlari, so changing it changes both the request and
 * this view shape.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Models.Teklif
{
    public class SatisSozlesmeViewModel
    {
        public int Id { get; set; }
        public string SozlesmeNo { get; set; }
        public DateTime SozlesmeTarihi { get; set; }
        public string Aciklama { get; set; }
        /// <summary>
        /// CariId is nullable, so a contract with no linked account carries null here rather than
        /// 0.
        /// </summary>
        public int? CariId { get; set; }
        public string CariAdi { get; set; }
        public string DurumYazi { get; set; }
        public string Tel { get; set; }
        public string Meslek { get; set; }
        public string Email { get; set; }
        public int TeklifId { get; set; }
        /// <summary>
        /// Neither list has an initializer, so both are null until assigned.
        /// </summary>
        public List<SozlesmeOdemePlaniDetay> OdemePlanlari { get; set; }
        public List<SatisSozlesmeDetayViewModel> Detaylar { get; set; }
    }

    public class SozlesmeOdemePlaniDetay
    {
        public int Id { get; set; }
        public int TaksitNo { get; set; }
        public DateTime Vade { get; set; }
        public string OdemeKodu { get; set; }
        public decimal DovizTutar { get; set; }
        public int DovizTuru { get; set; }
        public string OdemeTipAdi { get; set; }
        public string Aciklama { get; set; }
    }

    public class SatisSozlesmeDetayViewModel
    {
        public int Id { get; set; }
        public int? MalzemeId { get; set; }
        public string MalzemeKodu { get; set; }
        public string MalzemeAdi { get; set; }
        public decimal Miktar { get; set; }
        public int DovizTuru { get; set; }
        public decimal DovizKuru { get; set; }
        public decimal DovizliFiyat { get; set; }
        public decimal DovizliTutar { get; set; }
        public decimal Tutar { get; set; }
    }
}
