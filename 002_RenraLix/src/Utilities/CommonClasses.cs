/*
 * Plain data classes made of auto-properties, with no behaviour apart from one computed name
 * property on CariHesap. Nothing validates or links the values: a new instance holds type defaults
 * (0, false, null, DateTime.MinValue) until callers assign them. Most setters are public, but a
 * few are internal, so only code in the same assembly can assign those. The classes share no state
 * and need no order of calls.
 */
using System;
using System.Web;

namespace RenraLix.Utilities
{
    /// <summary>
    /// Each quantity and money field is set on its own, and no property derives from another, so
    /// Bakiye is not computed from Giren and Cikan here; whoever fills the object keeps them
    /// consistent.
    /// </summary>
    public class MalzemeHareket
    {
        public int HareketId { get; set; }
        public int MalzemeId { get; set; }
        public DateTime Tarih { get; set; }
        public string No { get; set; }
        public int Turu { get; set; }
        public string TuruYazi { get; set; }
        public decimal NetFiyat { get; set; }
        public decimal NetTutar { get; set; }
        public decimal BrmFiyat { get; set; }
        public decimal Giren { get; set; }
        public decimal Cikan { get; set; }
        public bool Durumu { get; set; }
        public string CariAdi { get; set; }
        public decimal Bakiye { get; set; }
        /// <summary>
        /// The internal setter lets any code read this value, but only code in this assembly can
        /// assign it, so an object initializer elsewhere that sets it will not compile.
        /// </summary>
        public string AmbarKodu { get; internal set; }
        public int AmbarId { get; internal set; }
        public string AmbarAdi { get; internal set; }
    }

    /// <summary>
    /// MalzemeKategori, MalzemeGrubu and MalzemeAltKategori have the same three members but are
    /// separate types, so one cannot be passed where another is expected without copying the
    /// fields.
    /// </summary>
    public class MalzemeKategori
    {
        public long Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
    }

    public class MalzemeGrubu
    {
        public long Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
    }
    public class MalzemeAltKategori
    {
        public long Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
    }

    /// <summary>
    /// Veri1 to Veri4 are plain decimal slots with no fixed meaning in this class, and Brut, Isk,
    /// Net, Kdv and Genel are stored independently, with no arithmetic tying them together.
    /// </summary>
    public class ReportItem
    {
        public long Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string Aciklama { get; set; }
        public string RaporAdi { get; set; }
        public string Filtre { get; set; }
        public decimal Veri1 { get; set; }
        public decimal Veri2 { get; set; }
        public decimal Veri3 { get; set; }
        public decimal Veri4 { get; set; }
        public decimal Brut { get; set; }
        public decimal Isk { get; set; }
        public decimal Net { get; set; }
        public decimal Kdv { get; set; }
        public decimal Genel { get; set; }
        public decimal Miktar { get; set; }
        public decimal Sayi { get; set; }
    }

    public class RestaurantMasa
    {
        public long Id { get; set; }
        public string Adi { get; set; }
        public int KisiSayisi { get; set; }
        public string AcanGarson { get; set; }
        public string MasaDurumu { get; set; }
        public bool MasaAcik { get; set; }
        public bool AdisyonYazildi { get; set; }
        public decimal Miktar { get; set; }
        public decimal Toplam { get; set; }
        public string SonUrun { get; set; }
        /// <summary>
        /// SureDk and AcilisZaman are both stored, and nothing here recalculates one from the
        /// other, so they can drift apart if only one is updated.
        /// </summary>
        public double SureDk { get; set; }
        public DateTime AcilisZaman { get; set; }
        public string GrupAdi { get; set; }
        public string GarsonAdi { get; set; }
        public string GarsonKodu { get; set; }
        public bool MobilKilitli { get; set; }
        /// <summary>
        /// An unset value stays 0, so a reader cannot tell "no user" from user id 0 unless
        /// MobilKilitli is checked first.
        /// </summary>
        public int MobilKilitKullaniciId { get; set; }
        public string MobilKilitKullaniciAdi { get; set; }
        public bool PaketMusterisi { get; set; }
        public int PaketMusteriId { get; set; }
        public string PaketMusteriAdi { get; set; }
    }
    public class RestaurantMasaGruplari
    {
        public string GrupAdi { get; set; }
    }

    public class RestaurantReplaceMasa
    {
        /// <summary>
        /// The class only pairs two int ids; it has no behaviour and does not check that they
        /// differ.
        /// </summary>
        public int Id { get; set; }
        public int YeniId { get; set; }
    }

    public class RestaurantSiparis
    {
        public long Id { get; set; }
        public long MalzemeId { get; set; }
        public string Adi { get; set; }
        public string Aciklama { get; set; }
        public int MasaId { get; set; }
        public int KisiSayisi { get; set; }
        public decimal Miktar { get; set; }
        public decimal Fiyat { get; set; }
        /// <summary>
        /// Genel is not computed from Miktar, Fiyat or the discount fields here, so callers must
        /// set it themselves.
        /// </summary>
        public decimal Genel { get; set; }
        public decimal IndirimOran { get; set; }
        public decimal IndirimTutar { get; set; }
        public string Resim { get; set; }
        public string Ozellik1 { get; set; }
        public string Ozellik2 { get; set; }
        public string Ozellik3 { get; set; }
        public string OzellikAciklama { get; set; }
        public string OzellikAciklama2 { get; set; }
        public string OzellikAciklama3 { get; set; }
        public string Secenek { get; set; }
        public bool MutfakYazildi { get; set; }
        public bool AdisyonYazildi { get; set; }
        /// <summary>
        /// Because this is nullable, null can mean no value, which stays distinct from an id of 0.
        /// </summary>
        public Nullable<int> AdisyonId { get; set; }
        public bool IkramEdildi { get; set; }
        public bool IadeEdildi { get; set; }
        public decimal KdvOran { get; set; }
        public bool IsTemp { get; set; }
        public string GrupAdi { get; set; }
        public string GrupKodu { get; set; }

        public string KategoriAdi { get; set; }
        public string AltKategoriAdi { get; set; }
    }




    public class Cekler
    {
        public long Id { get; set; }
        public string No { get; set; }
        /// <summary>
        /// The DateTime fields and their string counterparts ending in S are separate properties,
        /// and neither updates the other.
        /// </summary>
        public DateTime Vade { get; set; }
        public DateTime GirisTarihi { get; set; }
        public DateTime CikisTarihi { get; set; }
        public string VadeS { get; set; }
        public string GirisTarihiS { get; set; }
        public string CikisTarihiS { get; set; }
        public string Ozelkod { get; set; }
        public string DurumuYazi { get; set; }
        public int DurumKodu { get; set; }
        public string AlinanCariHesap { get; set; }
        public string VerilenCariHesap { get; set; }
        public string Borclu { get; set; }
        public decimal Tutar { get; set; }
        public decimal DovizTutari { get; set; }
        public string DovizTuru { get; set; }
        public string SeriNo { get; set; }
        public string Aciklama { get; set; }
        /// <summary>
        /// Like the other internal setters in this file, BordroId and BankaId can be assigned only
        /// from inside this assembly.
        /// </summary>
        public int BordroId { get; internal set; }
        public int BankaId { get; internal set; }
    }

    public class CariHesap
    {
        public long Id { get; set; }
        public string Kodu { get; set; }
        public string Unvan { get; set; }

        public string SahisAdi { get; set; }
        public string SahisSoyadi { get; set; }

        /// <summary>
        /// AdiSoyadi is read-only and rebuilt on every read from the two name parts joined by one
        /// space. A null part becomes an empty string, so "Ali" with a null surname gives "Ali "
        /// with a trailing space, and two null parts give a single space.
        /// </summary>
        public string AdiSoyadi
        {
            get
            {
                return $"{this.SahisAdi} {this.SahisSoyadi}";
            }
        }
        public bool Aktif { get; set; }
        public string Adres { get; set; }
        public string Ilce { get; set; }
        public string Il { get; set; }
        public string Email { get; set; }
        public string Tckno { get; set; }
        public string VergiNo { get; set; }
        public string VergiDairesi { get; set; }
        public string EfaturaPkEtiketi { get; set; }
        public string EfaturaGbEtiketi { get; set; }
        public string Tel { get; set; }
        public string DetayliNot { get; set; }
        public decimal Bakiye { get; set; }
        public decimal GizliBakiye { get; set; }
        public decimal BakiyeUsd { get; set; }
        public decimal BakiyeEur { get; set; }
        public decimal BakiyeTry { get; set; }
        public string PlasiyerAdi { get; set; }
        public string GrupKodu { get; set; }
        public string GrupAdi { get; set; }
        public string Turu { get; set; }
        /// <summary>
        /// Being nullable, Efatura has three states, so null can stand apart from false;
        /// EfaturaSenaryo likewise keeps null apart from 0.
        /// </summary>
        public bool? Efatura { get; set; }
        public int? EfaturaSenaryo { get; set; }
        public string EfaturaSenaryoText { get; set; }
        public string Ulke { get; set; }

        public bool MobilSatisRiskInsiyatifli { get; set; }
        public bool MobilSatisdaGunuGecInsiyatifi { get; set; }
        public decimal Risklimiti { get; set; }
        public short RiskDavranim { get; set; }
        /// <summary>
        /// RutGunu is nullable, so leaving it unset gives null rather than 0.
        /// </summary>
        public int? RutGunu { get; set; }
    }

    public class CariGrubu
    {
        public long Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
    }

    /// <summary>
    /// CariLite repeats four of CariHesap's members, and no conversion between the two types exists
    /// in this file.
    /// </summary>
    public class CariLite
    {
        public long Id { get; set; }
        public string Kodu { get; set; }
        public string Unvan { get; set; }
        public decimal Bakiye { get; set; }
    }
}
