/*
 * Holds two read shapes for bank data: one transaction row and one account summary. The row keeps
 * its raw fields mostly nullable and adds string pairs ending in Kodu and Adi for related records,
 * plus display strings such as TuruSozel. The account summary holds three balances, and its last
 * six properties can only be assigned from inside the assembly.
 */
using System;

namespace RenraLix.Models.Banka
{
    public class BankAccountTransactionViewModel
    {
        public int ID { get; set; }
        public string Aciklama { get; set; }
        public decimal? Alacak { get; set; }
        public string BolumKodu { get; set; }
        public decimal? Borc { get; set; }
        public int? CariId { get; set; }
        public decimal? DovizKuru { get; set; }
        public int? DovizTuru { get; set; }
        public decimal? DovizTutar { get; set; }
        public int GirisCikisKodu { get; set; }
        public int? HareketBelgeId { get; set; }
        public int? HareketModul { get; set; }
        public DateTime? KayitTarihi { get; set; }
        public string BelgeNo { get; set; }
        public string No { get; set; }
        public int? PlasiyerId { get; set; }
        public string SirketKodu { get; set; }
        public DateTime? Tarih { get; set; }
        public int? Turu { get; set; }
        public bool GizliBelge { get; set; }
        /// <summary>
        /// Most amounts in the row are nullable, but Bakiye and DovizliBakiye below are plain
        /// decimals, so they read 0 when never set.
        /// </summary>
        public decimal? Tutar { get; set; }
        public decimal? Komisyon { get; set; }
        public decimal? DovizliBorc { get; set; }
        public decimal? DovizliAlacak { get; set; }
        public string Bolum { get; set; }
        public string TuruSozel { get; set; }
        public string PKodu { get; set; }
        public string PAdi { get; set; }
        public string CKodu { get; set; }
        public string CAdi { get; set; }
        public string KHKodu { get; set; }
        public string KHAdi { get; set; }
        public string BKodu { get; set; }
        public string BAdi { get; set; }
        public string ProjeAdi { get; set; }
        public string ProjeKodu { get; set; }
        public string DovizTuruYazi { get; set; }
        public string HareketModulSozel { get; set; }
        /// <summary>
        /// Muhasebelesti and MuhasebelestiFis are separate flags, and each defaults to false.
        /// </summary>
        public bool Muhasebelesti { get; set; }
        public bool MuhasebelestiFis { get; set; }
        public string YetkiKodu { get; set; }
        public decimal Bakiye { get; set; }
        public decimal DovizliBakiye { get; set; }
        public string CariYetkiKodu { get; set; }
    }

    public class BankAccountViewModel
    {
        public int ID { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public decimal CanliBakiye { get; set; }
        public decimal TicariBakiye { get; set; }
        public decimal DovizliBakiye { get; set; }
        public string BakiyeKontrol { get; set; }

        /// <summary>
        /// From here on the setters are internal, so only code in the same assembly can assign
        /// these six properties. The properties above can be set from anywhere.
        /// </summary>
        public string HesapNo { get; internal set; }
        public string Iban { get; internal set; }
        public string TurAdi { get; internal set; }
        public string OzelKodu { get; internal set; }
        /// <summary>
        /// HesapTuru is a nullable short, unlike the int ids used elsewhere in this namespace.
        /// </summary>
        public short? HesapTuru { get; internal set; }
        public string DovizturuSozel { get; internal set; }
    }
}
