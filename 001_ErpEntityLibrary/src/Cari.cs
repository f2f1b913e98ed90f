/*
 * Entity for one Cari record keyed by CariId. It carries Tel, Adres, Risk, Efatura, EIrsaliye,
 * Sahis and Ozelkod values, and the same partial class also nests the CariHareketTuru enum from
 * Cari.Turler.cs. Nullability is mixed: Turu is a plain short, while PlasiyerId, DovizTuru and
 * SabitFiyatSira are nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Cari
    {
        [Key]
        public int CariId { get; set; }
        public string SirketKodu { get; set; }
        public bool? PotansiyelMusteri { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string TckNo { get; set; }
        public string VergiNo { get; set; }
        public string Tel1 { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int EkleyenKullaniciId { get; set; }
        public DateTime EklemeZamani { get; set; }
        public string DuzeltenKullaniciAdiSoyadi { get; set; }
        public int DuzeltenKullaniciId { get; set; }
        public DateTime DuzeltmeZamani { get; set; }
        public string SahisAdi { get; set; }
        public string SahisSoyadi { get; set; }
        public bool? Aktif { get; set; }
        public string Adres { get; set; }
        public string Ulke { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// RutGunu, SevkGunu and BildirimGunu are non-nullable, with SevkGunu a decimal rather than
        /// an int, so each reads 0 when not assigned.
        /// </summary>
        public int RutGunu { get; set; }
        public bool MobilSatisdaGunuGecInsiyatifi { get; set; }
        public bool MobilSatisRiskInsiyatifli { get; set; }
        /// <summary>
        /// Risklimit is a plain decimal, so an unassigned value reads the same 0 as a limit
        /// explicitly set to 0.
        /// </summary>
        public decimal Risklimit { get; set; }
        public short RiskDavranim { get; set; }
        public string BolumKodu { get; set; }
        public string Ozelkod1 { get; set; }
        /// <summary>
        /// Efatura and EIrsaliye are bool?, while EfaturaSenaryo is int? and EIrsaliyeSenaryo a
        /// plain int, so the two senaryo members differ in whether they can be null.
        /// </summary>
        public bool? Efatura { get; set; }
        public string EfaturaGbEtiketi { get; set; }
        public string EfaturaPkEtiketi { get; set; }
        public int? EfaturaSenaryo { get; set; }
        public string EfaturaSenaryoText { get; set; }
        public int? PlasiyerId { get; set; }
        public string GrupKodu { get; set; }
        public string VergiDaire { get; set; }
        public short Turu { get; set; }
        public int SirketTuru { get; set; }
        public string Ilgili { get; set; }
        /// <summary>
        /// DovizTuru is int? here but short? on BelgeDetaylari and CariHareketleri, so copying it
        /// there needs an explicit cast.
        /// </summary>
        public int? DovizTuru { get; set; }
        public int EIrsaliyeSenaryo { get; set; }
        public string EIrsaliyeSenaryoText { get; set; }
        public decimal SevkGunu { get; set; }
        public int BildirimGunu { get; set; }
        public int HesapKapatmaTipi { get; set; }
        public string SahisCinsiyet { get; set; }
        public string OdemeTipiYazi { get; set; }
        public bool MobildenKayitEdildi { get; set; }
        public bool? IletisimOnayi { get; set; }
        public string Tel2 { get; set; }
        public string CepTel { get; set; }
        public string AltGrupKodu { get; set; }
        public string Ozelkod2 { get; set; }
        public string Ozelkod3 { get; set; }
        public string Ozelkod4 { get; set; }
        public string Ozelkod5 { get; set; }
        public bool? EIrsaliye { get; set; }
        public string OdemeKodu { get; set; }
        public string SahisMeslek { get; set; }
        public int? SabitFiyatSira { get; set; }
    }
}
