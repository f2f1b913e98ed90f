/*
 * Plain data holders for offers and orders, document headers and rows, account movements, incoming
 * invoice and dispatch lines, and credit card summaries, with no logic of their own, so every
 * value is whatever the filling code put there. Header classes carry their rows in a list property
 * (TeklifSiparisModel.Detaylar, Belge.BelgeDetaylari), and row classes carry MalzemeOzellik lists
 * plus selected option detail ids. None of these lists is initialized, so each stays null until a
 * caller assigns it. Properties with internal setters can be read anywhere but assigned only from
 * code in the same assembly.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Utilities
{
    /// <summary>
    /// An option answer with its extra sale and purchase price, each with its own currency field.
    /// </summary>
    /// <summary>Quantity total of one unit, the account statement's unit row under the offer report's name.</summary>
    public class BirimToplamlari : Helpers.CariExtreHelper.BirimToplamSatir
    {
    }

    /// <summary>
    /// One answer to an option question, grouped by OzellikSetId, with an extra sale price and an
    /// extra purchase price; each price has its own int currency field, so the two can be in
    /// different currencies.
    /// </summary>
    public class MalzemeOzellik
    {
        public int Id { get; set; }
        public int OzellikSetId { get; set; }
        public string OzellikSoru { get; set; }
        public string OzellikSecimi { get; set; }
        public decimal ExtraFiyat { get; set; }
        public int ExtraFiyatDovizTuru { get; set; }
        public decimal ExtraFiyatAlim { get; set; }
        public int ExtraFiyatAlimDovizTuru { get; set; }
    }

    /// <summary>
    /// Header of an offer or order. Dates such as Tarih, Vade and OnayZamani are strings, and coded
    /// values (Turu, GerceklesmeDurumu, Durumu, DovizTuru) sit beside a matching Yazi text that
    /// nothing here derives from the code, so both must be filled to stay consistent.
    /// </summary>
    public class TeklifSiparisModel
    {
        public List<TeklifSiparisDetaylari> Detaylar { get; set; }
        public int Id { get; set; }
        public string No { get; set; }
        public string CariAdi { get; set; }
        public int CariId { get; set; }
        public int AdayCariId { get; set; }
        public string AdayCariAdi { get; set; }
        /// <summary>
        /// The only internal setter in this class: outside the assembly the flag can be read but
        /// not assigned, so a caller there cannot set it alongside CariId or AdayCariId.
        /// </summary>
        public bool AdayCariMi { get; internal set; }
        public short Turu { get; set; }
        public string TuruYazi { get; set; }
        public string Tarih { get; set; }
        public string Vade { get; set; }
        public string Aciklama { get; set; }
        public bool Onaylandi { get; set; }
        public string OnayZamani { get; set; }
        public string OnaylayanKullaniciAdi { get; set; }
        public int GerceklesmeDurumu { get; set; }
        public string GerceklesmeDurumuYazi { get; set; }
        public int OdemeTipId { get; set; }
        public int Durumu { get; set; }
        public string DurumYazi { get; set; }
        public short DovizTuru { get; set; }
        public decimal DovizKuru { get; set; }
        public string DovizTuruYazi { get; set; }
        public decimal ToplamKdv { get; set; }
        public decimal GenelToplamDovizli { get; set; }
        public decimal GenelToplam { get; set; }
        public decimal ToplamBrut { get; set; }
        public decimal ToplamNet { get; set; }
        public decimal ToplamIsk { get; set; }
        public string PlasiyerAdi { get; set; }
        public int PlasiyerId { get; set; }
        public string AmbarAdi { get; set; }
        public string AmbarKodu { get; set; }
        public int AmbarId { get; set; }
        public bool GizliBelge { get; set; }
        public decimal ToplamNetDovizli { get; set; }
        public bool SozlesmeOlustu { get; set; }
        public int SozlesmeId { get; set; }
        public string Ozelkod { get; set; }
    }

    /// <summary>
    /// One row of an offer or order, linked back to its header by SiparisId; unlike the header,
    /// Tarih is a nullable DateTime, so a row may carry no date.
    /// </summary>
    public class TeklifSiparisDetaylari
    {
        /// <summary>
        /// Starts at 10 unless assigned, whereas BelgeDetay.TevfikatPayda has no initializer and
        /// starts at 0, so copying between the two types without setting it changes the value.
        /// </summary>
        public decimal TevfikatPayda { get; set; } = 10;

        public int Id { get; set; }
        public int SiparisId { get; set; }
        public int CariId { get; set; }
        public string CariAdi { get; set; }
        public string FisNo { get; set; }
        public decimal GerceklesenMiktar { get; set; }
        public decimal KalanMiktar { get; set; }
        public decimal Net { get; set; }
        public decimal Kdv { get; set; }
        public decimal KdvOran { get; set; }
        public decimal Brut { get; set; }
        public int MalzemeId { get; set; }
        public int TeknikServisMalzemeId { get; set; }
        public string SeriNo { get; set; }
        public string MalzemeKod { get; set; }
        public string MalzemeAd { get; set; }
        /// <summary>
        /// Three discount fields per row; FaturaKalemDto and IrsaliyeKalemDto also carry Isk4,
        /// which has no counterpart in this row type.
        /// </summary>
        public decimal Isk1 { get; set; }
        public decimal Isk2 { get; set; }
        public decimal Isk3 { get; set; }
        public decimal IskTutar { get; set; }
        public decimal GenelTutar { get; set; }
        public decimal Miktar { get; set; }
        public string Brm { get; set; }
        public int BrmSira { get; set; }
        public decimal BrmCarpan { get; set; }
        public decimal AnaMiktari { get; set; }
        public string Aciklama { get; set; }
        public string DetayAciklama { get; set; }
        public int OdemeTipId { get; set; }
        public DateTime? Tarih { get; set; }
        public decimal DovizKuru { get; set; }
        public decimal DovBrmFiyati { get; set; }
        public decimal BrmFiyati { get; set; }
        public decimal NetFiyat { get; set; }
        public decimal NetDovizli { get; set; }
        public string DovizTuruYazi { get; set; }
        public string AmbarKodu { get; set; }
        public string AmbarAdi { get; set; }
        public int PlasiyerId { get; set; }
        public string PlasiyerAdi { get; set; }
        public string TevkifatKodu { get; set; }
        public decimal TevfikatPay { get; set; }
        public string KdvMuafiyetKodu { get; set; }
        /// <summary>
        /// This id list and Ozellikler both start null, so a row with no selection may hold null or
        /// an empty list and readers must handle both.
        /// </summary>
        public List<int> SecilenOzellikDetayIdler { get; set; }
        public int MalzemeSeriNoId { get; set; }
        public List<MalzemeOzellik> Ozellikler { get; set; }
    }


    /// <summary>
    /// Document header holding customer address, tax and contact data, totals in local and foreign
    /// currency, and e-document and transport fields, with its rows in BelgeDetaylari.
    /// </summary>
    public class Belge
    {
        public List<BelgeDetay> BelgeDetaylari { get; set; }
        public int OdemeTuru { get; set; }
        public string Tarih { get; set; }
        public string No { get; set; }
        public string CariAdi { get; set; }
        public string CariKodu { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public string Adres { get; set; }
        public string Email { get; set; }
        public string Ulke { get; set; }
        public short Turu { get; set; }
        public string DurumYazi { get; set; }
        public string TuruYazi { get; set; }
        public string Tel1 { get; set; }
        public string Tel2 { get; set; }
        public string WebSite { get; set; }
        public string VergiDaire { get; set; }
        public string SahisAdi { get; set; }
        public string SahisSoyadi { get; set; }
        public string SubeAdi { get; set; }
        public string VergiNo { get; set; }
        public string TckNo { get; set; }
        public string EfaturaSenaryoText { get; set; }
        public decimal GenelToplam { get; set; }
        public decimal ToplamBrut { get; set; }
        public decimal ToplamNet { get; set; }
        public decimal ToplamIsk { get; set; }
        public string EfaturaTipiText { get; set; }
        public int Id { get; set; }
        public string IrsaliyeNo { get; set; }
        /// <summary>
        /// Not nullable, so a document that never had this date holds DateTime.MinValue rather than
        /// null, unlike IadeFaturaTarihi below.
        /// </summary>
        public DateTime IrsaliTarih { get; set; }
        public string Vade { get; set; }
        public string Aciklama { get; set; }
        public string MuafiyetKodu { get; set; }
        public string MuafiyetAciklama { get; set; }
        public decimal ToplamKdv { get; set; }
        public short DovizTuru { get; set; }
        public string DovizTuruYazi { get; set; }
        public decimal DovizKuru { get; set; }
        public decimal GenelToplamDovizli { get; set; }

        public string SaticiKodu { get; set; }
        public string SaticiAdi { get; set; }
        public string EirsaliyeTipiText { get; set; }
        public string SoforAdi { get; set; }
        public string TasiyiciVkno { get; set; }
        public string TasiyiciPlaka { get; set; }
        public string EIrsaliyePkEtiketi { get; set; }

        public bool UrunBagilAktif { get; set; }

        /// <summary>
        /// These five and the block from Efatura onward have internal setters, while GibeGonderildi
        /// and EBelgeDurumu stay public, so only code in this assembly can fill the internal ones.
        /// </summary>
        public string PlasiyerAdi { get; internal set; }
        public int PlasiyerId { get; internal set; }
        public string AmbarAdi { get; internal set; }
        public string AmbarKodu { get; internal set; }
        public bool GizliBelge { get; internal set; }

        public bool GibeGonderildi { get; set; }
        public string EBelgeDurumu { get; set; }

        public bool Efatura { get; internal set; }
        /// <summary>
        /// Nullable, so it has three states: true, false, or null when nothing set it; a plain
        /// truth test needs GetValueOrDefault or an explicit comparison.
        /// </summary>
        public bool? KdvMuafiyetVar { get; internal set; }
        public string KdvMuafiyetKodu { get; internal set; }

        public int EfaturaTipi { get; internal set; }
        /// <summary>
        /// Null when no scenario value was set; EfaturaSenaryoText is a separate public string and
        /// is not derived from this number here.
        /// </summary>
        public int? EfaturaSenaryo { get; internal set; }
        public DateTime? IadeFaturaTarihi { get; internal set; }
        public string IadeFaturaNo { get; internal set; }
        /// <summary>
        /// Typed as object, so readers must cast or call ToString and be ready for null.
        /// </summary>
        public object OdemeNotu { get; internal set; }
        public string OdemeIban { get; internal set; }
    }

    /// <summary>
    /// One document row; it mirrors most of TeklifSiparisDetaylari but adds VAT-included unit
    /// prices in local and foreign currency, and its warehouse, salesperson, withholding and
    /// exemption fields have internal setters.
    /// </summary>
    public class BelgeDetay
    {
        public decimal Net { get; set; }
        public decimal Kdv { get; set; }
        public decimal KdvOran { get; set; }
        public decimal Brut { get; set; }
        public string MalzemeKod { get; set; }
        public string MalzemeAd { get; set; }
        public decimal Isk1 { get; set; }
        public decimal Isk2 { get; set; }
        public decimal Isk3 { get; set; }
        public decimal IskTutar { get; set; }
        public decimal GenelTutar { get; set; }
        public decimal Miktar { get; set; }
        public decimal AnaMiktari { get; set; }
        public string Brm { get; set; }
        public string Aciklama { get; set; }
        public decimal BrmFiyati { get; set; }
        public decimal NetFiyat { get; set; }
        public decimal NetDovizli { get; set; }
        public decimal DovBrmFiyati { get; set; }
        public decimal KdvDahilBrmFiyati { get; set; }
        public decimal DovKdvDahilBrmFiyati { get; set; }
        public decimal DovizKuru { get; set; }
        public string DovizTuruYazi { get; set; }
        public string AmbarKodu { get; internal set; }
        public string AmbarAdi { get; internal set; }
        public int PlasiyerId { get; internal set; }
        public string PlasiyerAdi { get; internal set; }
        public string TevkifatKodu { get; internal set; }
        public decimal TevfikatPay { get; internal set; }
        public decimal TevfikatPayda { get; internal set; }
        public string KdvMuafiyetKodu { get; internal set; }
        public int MalzemeId { get; set; }
        public int MalzemeSeriNoId { get; set; }

        public List<MalzemeOzellik> Ozellikler { get; set; }
        public List<int> SecilenOzellikDetayIdler { get; set; }
    }

    /// <summary>
    /// One movement in an account statement; Borc and Alacak are separate columns, and Bakiye is
    /// stored as given, never computed from them by this class.
    /// </summary>
    public class CariHareket
    {
        public int Id { get; set; }
        public string Tarih { get; set; }
        public string No { get; set; }
        public string HareketTuru { get; set; }
        public string Aciklama { get; set; }
        public string Modul { get; set; }
        public decimal Borc { get; set; }
        public decimal Alacak { get; set; }
        public decimal Bakiye { get; set; }
        public decimal DovizTutar { get; set; }
        public string DovizTuru { get; set; }
        public string Vade { get; set; }
        public decimal AcikTutar { get; set; }
        public decimal GecenGun { get; set; }
        public int FisId { get; internal set; }
        /// <summary>
        /// Both are set only inside the assembly, and Turu is nullable, so a movement may carry no
        /// type code at all.
        /// </summary>
        public short? Turu { get; internal set; }
    }

    /// <summary>
    /// Input line for an invoice; whether Fiyat already includes VAT is told by FiyatKdvDahilmi, so
    /// any code reading Fiyat has to check that flag before using the price.
    /// </summary>
    public class FaturaKalemDto
    {
        public int MalzemeId { get; set; }
        public string AmbarKodu { get; set; }
        public decimal Miktar { get; set; }
        public decimal KdvOrani { get; set; }
        public decimal Fiyat { get; set; }
        public bool FiyatKdvDahilmi { get; set; }
        public string Brm { get; set; }
        public int BrmSira { get; set; }
        public decimal BrmCarpan { get; set; }
        public decimal Isk1 { get; set; }
        public decimal Isk2 { get; set; }
        public decimal Isk3 { get; set; }
        public decimal Isk4 { get; set; }
        public string SatirAciklama { get; set; }
        public string TevfikatKodu { get; set; }
        /// <summary>
        /// Int here while the row classes hold decimals, and with no initializer TevfikatPayda is 0
        /// unless the caller sends a value, unlike the default of 10 in TeklifSiparisDetaylari.
        /// </summary>
        public int TevfikatPay { get; set; }
        public int TevfikatPayda { get; set; }
        public string KdvMuafiyetKodu { get; set; }
        public List<int> SecilenOzellikDetayIdler { get; set; }
    }

    /// <summary>
    /// Input line for a dispatch note; compared with FaturaKalemDto it lacks the VAT-included flag
    /// and the withholding, exemption and option fields, and adds SiparisRef, which is 0 when the
    /// caller sends none.
    /// </summary>
    public class IrsaliyeKalemDto
    {
        public int MalzemeId { get; set; }
        public string AmbarKodu { get; set; }
        public decimal Miktar { get; set; }
        public decimal KdvOrani { get; set; }
        public decimal Fiyat { get; set; }
        public string Brm { get; set; }
        public int BrmSira { get; set; }
        public decimal BrmCarpan { get; set; }
        public decimal Isk1 { get; set; }
        public decimal Isk2 { get; set; }
        public decimal Isk3 { get; set; }
        public decimal Isk4 { get; set; }
        public string SatirAciklama { get; set; }
        public int SiparisRef { get; set; }
    }

    /// <summary>
    /// Credit card summary pairing card settings (limit, statement day, days to payment, bank
    /// account) with figures such as KalanLimit, HarcamaToplami, OdemeToplami, Borc and
    /// ExtreTutari, which this class stores and never recalculates.
    /// </summary>
    public class KrediKartiModel
    {
        public int BankaHesapId { get; set; }
        public string CariKodu { get; set; }
        public int HesapKesimGunu { get; set; }
        public int Id { get; set; }
        public string KartAdi { get; set; }
        /// <summary>
        /// Held as a string, so leading zeros in the digits are kept.
        /// </summary>
        public string KartSon4No { get; set; }
        public decimal Limit { get; set; }
        public int OdemeHesapKesimGunSayisi { get; set; }
        /// <summary>
        /// Nullable, so a card may have no expiry date, while HesapKesimTarihi is not nullable and
        /// holds DateTime.MinValue when unset.
        /// </summary>
        public DateTime? SktTarihi { get; set; }
        public decimal KalanLimit { get; set; }
        public decimal HarcamaToplami { get; set; }
        public decimal OdemeToplami { get; set; }
        public decimal Borc { get; set; }
        public DateTime HesapKesimTarihi { get; set; }
        public decimal ExtreTutari { get; set; }
    }
}
