/*
 * Material-related transfer types. They cover a full material record with prices, units, options
 * and per-depot stock, and a lighter material record keeping the pricing, option and unit fields.
 * The rest are a flat price row with suffixed per-currency amounts, a Senetler record and a
 * ServiceNew request. FiyatDto and MalzemeOzellikDto are the child row types of both material
 * records, so changing either shape affects both.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Utilities
{
    /// <summary>
    /// Full material record. Prices appear both as fixed columns (Fiyat1–Fiyat5, FiyatA1–FiyatA5)
    /// and as the Fiyatlar list of FiyatDto rows. These are separate properties, and nothing in
    /// this type derives one form from the other.
    /// </summary>
    public class Malzemeler
    {
        public long Id { get; set; }
        public string Resim { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public decimal Stok { get; set; }
        public string Kategori { get; set; }
        public string AltKategori { get; set; }
        public string Birim { get; set; }
        public bool Aktif { get; set; }
        public string GrupKodu { get; set; }
        public decimal KdvOran { get; set; }
        public decimal AlisKdvOran { get; set; }
        public decimal Fiyat1Dahil { get; set; }
        public decimal FiyatDinamikSatis { get; set; }
        public decimal FiyatDinamikSatisDahil { get; set; }
        public string Turu { get; set; }
        public int Tur { get; set; }
        public string Secenek1 { get; set; }
        public string Secenek2 { get; set; }
        public string Secenek3 { get; set; }
        public string Secenek4 { get; set; }
        public string Secenek5 { get; set; }
        public string Secenek6 { get; set; }
        public int? OzellikOpsiyonSetId { get; set; }
        public string OzellikOpsiyonSetAdi { get; set; }
        public bool OpsiyonSetVarMi { get; set; }
        /// <summary>
        /// Brm1–Brm4 name up to four units, each paired with a BrmNCarpan value. Brm1Carpan is an
        /// int while the other three are decimal, so only units 2 to 4 can hold fractional values.
        /// </summary>
        public string Brm1 { get; set; }
        public string Brm2 { get; set; }
        public string Brm3 { get; set; }
        public string Brm4 { get; set; }
        public int Brm1Carpan { get; set; }
        public decimal Brm2Carpan { get; set; }
        public decimal Brm3Carpan { get; set; }
        public decimal Brm4Carpan { get; set; }
        public decimal Fiyat1 { get; set; }
        public decimal Fiyat2 { get; set; }
        public decimal Fiyat3 { get; set; }
        public decimal Fiyat4 { get; set; }
        public decimal Fiyat5 { get; set; }
        public decimal FiyatA1 { get; set; }
        public decimal FiyatA2 { get; set; }
        public decimal FiyatA3 { get; set; }
        public decimal FiyatA4 { get; set; }
        public decimal FiyatA5 { get; set; }
        /// <summary>
        /// The three lists have no initializer, so each is null until assigned.
        /// </summary>
        public List<FiyatDto> Fiyatlar { get; set; }
        public List<MalzemeOzellikDto> Ozellikler { get; set; }
        public List<MalzemeAmbarStokDto> AmbarStoklari { get; set; }
        /// <summary>
        /// Sale and purchase currency types are short codes; their meaning is not defined in this
        /// type.
        /// </summary>
        public short SatisFiyatiDovizTipi { get; set; }
        public short AlisFiyatiDovizTipi { get; set; }
        /// <summary>
        /// SeriTakipli is a nullable bool, so not set stays distinct from false.
        /// </summary>
        public bool? SeriTakipli { get; set; }
        public int OdemeTipId { get; set; }

        /// <summary>
        /// The three *Adi names have internal setters, so only this assembly fills them.
        /// </summary>
        public string KategoriAdi { get; internal set; }
        public string AltKategoriAdi { get; internal set; }
        public string GrupAdi { get; internal set; }
    }

    /// <summary>
    /// Stock of one material in one depot, with decimal incoming, outgoing and resulting amounts.
    /// Stok is a stored field, not computed from Giren and Cikan here.
    /// </summary>
    public class MalzemeAmbarStokDto
    {
        public string AmbarKodu { get; set; }
        public string AmbarAdi { get; set; }
        public decimal Giren { get; set; }
        public decimal Cikan { get; set; }
        public decimal Stok { get; set; }
    }
    /// <summary>
    /// One price entry: a decimal Fiyat tagged by the int codes DovizTuru and Turu.
    /// </summary>
    public class FiyatDto
    {
        public int Id { get; set; }
        public int DovizTuru { get; set; }
        public int Turu { get; set; }
        public decimal Fiyat { get; set; }
    }

    /// <summary>
    /// One option value inside a feature set and group. Varsayilan marks the default, and it
    /// carries extra sale and purchase prices, each with its own currency code.
    /// </summary>
    public class MalzemeOzellikDto
    {
        public int DetayId { get; set; }
        public int OzellikSetId { get; set; }
        public int OzellikGrupId { get; set; }
        public string OzellikGrupAdi { get; set; }
        public string OzellikBaslik { get; set; }
        public string Ozellik { get; set; }
        public bool Varsayilan { get; set; }    

        public decimal ExtraFiyat { get; set; }
        public decimal ExtraFiyatAlim { get; set; }

        /// <summary>
        /// Both extra-price currency codes start at 1 rather than 0 when the object is created
        /// without them.
        /// </summary>
        public short ExtraFiyatAlimDovizTuru { get; set; } = 1;
        public short ExtraFiyatDovizTuru { get; set; } = 1;
    }

    /// <summary>
    /// Reduced material record: identity, unit, KdvOran, price columns and list, options and unit
    /// factors, without the stock, category, depot and purchase-price data of Malzemeler.
    /// </summary>
    public class MalzemeLite
    {
        public long Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string Birim { get; set; }
        public bool Aktif { get; set; }
        public int Tur { get; set; }
        /// <summary>
        /// Turu has an internal setter, unlike the public Tur int beside it.
        /// </summary>
        public string Turu { get; internal set; }

        public decimal KdvOran { get; set; }
        public decimal Fiyat1 { get; set; }
        public decimal Fiyat2 { get; set; }
        public decimal Fiyat3 { get; set; }
        public decimal Fiyat4 { get; set; }
        public decimal Fiyat5 { get; set; }

        public decimal FiyatDinamikSatis { get; set; }
        public decimal FiyatDinamikSatisDahil { get; set; }

        public List<FiyatDto> Fiyatlar { get; set; }
        public int? OzellikOpsiyonSetId { get; set; }
        public string OzellikOpsiyonSetAdi { get; set; }
        public bool OpsiyonSetVarMi { get; set; }
        public List<MalzemeOzellikDto> Ozellikler { get; set; }
        public string Brm1 { get; set; }
        public string Brm2 { get; set; }
        public string Brm3 { get; set; }
        public string Brm4 { get; set; }
        public int Brm1Carpan { get; set; }
        public decimal Brm2Carpan { get; set; }
        public decimal Brm3Carpan { get; set; }
        public decimal Brm4Carpan { get; set; }
    }

    /// <summary>
    /// Flat price row for one material and depot. It holds Fiyat and FiyatKdvli plus the same pair
    /// suffixed Try, Usd, Eur and Gbp, along with last purchase prices, overall and per depot.
    /// </summary>
    public class FiyatNew
    {
        public long Id { get; set; }
        public string Odemekodu { get; set; }
        public int DovizTuru { get; set; }
        public string MalzemeKodu { get; set; }
        public string MalzemeAdi { get; set; }
        public int MalzemeId { get; set; }
        /// <summary>
        /// Ambarkodu and AmbarKoduRaw are kept side by side, and no code here derives one from the
        /// other.
        /// </summary>
        public string Ambarkodu { get; set; }
        public string AmbarKoduRaw { get; set; }
        public string AmbarOzelKod2 { get; set; }
        public string AmbarOzelKod3 { get; set; }
        public string AmbarOzelKod4 { get; set; }
        public string AmbarOzelKod5 { get; set; }
        public decimal Fiyat { get; set; }
        public decimal FiyatKdvli { get; set; }

        public decimal FiyatTry { get; set; }
        public decimal FiyatKdvliTry { get; set; }
        public decimal FiyatUsd { get; set; }
        public decimal FiyatKdvliUsd { get; set; }
        public decimal FiyatEur { get; set; }
        public decimal FiyatKdvliEur { get; set; }
        public decimal FiyatGbp { get; set; }
        public decimal FiyatKdvliGbp { get; set; }
        public string No { get; set; }

        /// <summary>
        /// Stok and SatisMiktari have internal setters, while the remaining fields are public.
        /// </summary>
        public decimal Stok { get; internal set; }
        public decimal SonAlisFiyati { get; set; }
        public decimal SonAlisFiyatiAmbaraGore { get; set; }
        public decimal SatisMiktari { get; internal set; }
    }

    /// <summary>
    /// Each date appears both as a DateTime and as a string (VadeS, GirisTarihiS, CikisTarihiS);
    /// the string is a separate property, not derived here. The DateTime fields are non-nullable,
    /// so an unset date reads as DateTime.MinValue.
    /// </summary>
    public class Senetler
    {
        public long Id { get; set; }
        public string No { get; set; }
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
        public string Aciklama { get; set; }

        /// <summary>
        /// BordroId has an internal setter. BankaId is nullable, so a row with no bank carries
        /// null.
        /// </summary>
        public int BordroId { get; internal set; }
        public string Banka { get; set; }
        public int? BankaId { get; set; }
        public string BankaHesapNo { get; set; }
        public string BankaIBAN { get; set; }
    }

    /// <summary>
    /// Pairs CariId and SeriId with a YeniMusteri flag and five YeniMusteri* text fields, plus Konu
    /// and Aciklama. CariId and SeriId are plain ints, so they read 0 when not supplied.
    /// </summary>
    public class ServiceNew
    {
        public long Id { get; set; }
        public string Konu { get; set; }
        public int CariId { get; set; }
        public int SeriId { get; set; }
        public bool YeniMusteri { get; set; }
        public string YeniMusteriAdi { get; set; }
        public string YeniMusteriVkno { get; set; }
        public string YeniMusteriAdres { get; set; }
        public string YeniMusteriTel { get; set; }
        public string YeniMusteriEmail { get; set; }
        public string Aciklama { get; set; }
    }
}
