/*
 * Holds four shipping models: an e-dispatch listing row, the full dispatch note read model, and
 * records for carrier firms and carrier staff. The read model gathers totals, currency, status
 * text, an invoicing link, dates, account and branch contact details, the representative, the
 * warehouse, e-dispatch fields and carrier names. Many of its e-dispatch and carrier members have
 * internal setters, so only this assembly fills them.
 */
using System;

namespace RenraLix.Models.Irsaliye
{
    /// <summary>
    /// Listing row for an e-dispatch document. It carries the counterparty identity, amounts,
    /// currency, scenario text and status on the GİB side.
    /// </summary>
    public class EIrsaliyeViewModel
    {
        public string TypeCode { get; set; }
        public string UUID { get; set; }
        public decimal VergiDahilFiyat { get; set; }
        public decimal VergiHaricFiyat { get; set; }
        public DateTime? TarihSaat { get; set; }
        public string Vkno { get; set; }
        public string Unvan { get; set; }
        public string DovizTuru { get; set; }
        public string IrsaliyeNo { get; set; }
        /// <summary>
        /// A text field with an internal setter, unlike the numeric scenario on the request and on
        /// the read model.
        /// </summary>
        public string Senaryo { get; internal set; }
        public bool GibeGonderildi { get; set; }
        public string DurumKodu { get; set; }
        public string DurumYazi { get; set; }
        public int BasariDurumu { get; set; }
    }

    public class IrsaliyeViewModel
    {
        #region Irsaliye

        public int Id { get; set; }
        public string No { get; set; }
        public string Aciklama { get; set; }
        public bool Eirsaliye { get; set; }
        public int Durumu { get; set; }

        /// <summary>
        /// All four totals are stored as given, and none is derived from another in this class.
        /// </summary>
        public decimal GenelToplam { get; set; }
        public decimal ToplamBrut { get; set; }
        public decimal ToplamNet { get; set; }
        public decimal ToplamKdv { get; set; }

        public string DovizTuruYazi { get; set; }
        public decimal DovizKuru { get; set; }
        /// <summary>
        /// Numeric currency code, with its display text held separately in DovizTuruYazi; the two
        /// are set independently.
        /// </summary>
        public int DovizTuru { get; set; }
        public decimal GenelToplamDovizli { get; set; }

        public int Turu { get; set; }
        public string TuruYazi { get; set; }
        public string DurumYazi { get; set; }
        public bool FaturalanmaDurumu { get; set; }
        /// <summary>
        /// Nullable, so an uninvoiced note can carry null; nothing here ties its value to
        /// FaturalanmaDurumu.
        /// </summary>
        public int? FaturaId { get; set; }
        public bool FaturalanmayacakSevkAmacli { get; set; }
        public int FotografSayisi { get; set; }

        /// <summary>
        /// All three dates are nullable.
        /// </summary>
        public DateTime? Tarih { get; set; }
        public DateTime? Vade { get; set; }
        public DateTime? SevkTarihi { get; set; }

        public string CariAdi { get; set; }
        public string CariKodu { get; set; }
        public int CariId { get; set; }

        public string Adres { get; set; }
        public string SubeAdi { get; set; }
        public string Ulke { get; set; }
        public string Tel1 { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public string Email { get; set; }
        public string VergiDaire { get; set; }
        public string VergiNo { get; set; }
        public string TckNo { get; set; }

        public string PlasiyerAdi { get; set; }
        public int? PlasiyerId { get; set; }

        public string AmbarAdi { get; set; }
        public string AmbarKodu { get; set; }
        /// <summary>
        /// A string, unlike the other id fields in this model.
        /// </summary>
        public string AmbarId { get; set; }
        public int EirsaliyeSenaryo { get; internal set; }
        public string EirsaliyeSenaryoText { get; internal set; }
        public bool GizliBelge { get; set; }
        public string EirsaliyeDurumKodu { get; internal set; }
        public string EirsaliyeDurumYazi { get; internal set; }
        public int EirsaliyeTipi { get; internal set; }
        public string EirsaliyeTipiText { get; internal set; }
        /// <summary>
        /// Carrier ids are nullable here but plain ints on the request. TasiciPersonelId is spelled
        /// differently from TasiyiciPersonelAdi, so any mapping must use the exact names.
        /// </summary>
        public int? TasiyiciFirmaId { get; internal set; }
        public int? TasiciPersonelId { get; internal set; }
        public string TasiyiciFirmaAdi { get; internal set; }
        public string TasiyiciPersonelAdi { get; internal set; }
        public bool GibeGonderildi { get; internal set; }

        #endregion
    }

    /// <summary>
    /// Carrier firm record. Aktif is a nullable bool, and OnTanimliTasiciPersonelKodu refers to a
    /// staff member by code.
    /// </summary>
    public class TasiyiciFirmaDto
    {
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adres { get; set; }
        public string Adi { get; set; }
        public bool? Aktif { get; set; }
        public string CepTel { get; set; }
        public string VergiNo { get; set; }
        public string VergiDaire { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public string OnTanimliTasiciPersonelKodu { get; set; }
    }

    /// <summary>
    /// Carrier staff record. Aktif, Dara and OnTanimliCariId are non-nullable, so unset values read
    /// false or 0.
    /// </summary>
    public class TasiyiciPersonelDto
    {
        public int Id { get; set; }
        public string TckNo { get; set; }
        public string Adi { get; set; }
        public string Soyadi { get; set; }
        public string Tel { get; set; }
        public string Plaka { get; set; }
        public bool Aktif { get; set; }
        public decimal Dara { get; set; }
        public int OnTanimliCariId { get; set; }
    }
}
