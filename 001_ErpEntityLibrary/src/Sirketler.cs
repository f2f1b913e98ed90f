/*
 * Data holder for one company row keyed by ID. It carries identity, tax and contact text,
 * integrator and Tnb account fields, e-document flags, default currency and price-list settings,
 * technical-service serial labels, and database and CRM settings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Sirketler
    {
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// SirketKodu is a string, and many other entities in this library carry their own
        /// SirketKodu string; nothing here enforces matching values.
        /// </summary>
        public string SirketKodu { get; set; }
        public string EntegratorKullaniciAdi { get; set; }
        public string TicariUnvani { get; set; }
        public string Adi { get; set; }
        public string TnbKullaniciAdi { get; set; }
        public string TnbKullaniciSifresi { get; set; }
        public string EntegratorSifre { get; set; }
        /// <summary>
        /// EfaturaKullanicisi and EarsivKullanicisi are bool?, so null is separate from false and
        /// callers must choose how to treat it.
        /// </summary>
        public bool? EfaturaKullanicisi { get; set; }
        public bool? EarsivKullanicisi { get; set; }
        public string VNo { get; set; }
        public string Adres { get; set; }
        public string Vdairesi { get; set; }
        public string TckNo { get; set; }
        public string Email { get; set; }
        public string Tel { get; set; }
        public string EfaturaGondericiEtiketi { get; set; }
        public int? DovizTuru { get; set; }
        public int? SatisFiyatListesiTipi { get; set; }
        public string TeknikServisSeriNo1Adi { get; set; }
        public string TeknikServisSeriNo2Adi { get; set; }
        public string TeknikServisSeriNo3Adi { get; set; }
        public int? SirketTuru { get; set; }
        /// <summary>
        /// DatabaseAyri is nullable and DatabaseAdi is plain text; neither is checked against the
        /// other here.
        /// </summary>
        public bool? DatabaseAyri { get; set; }
        public string DatabaseAdi { get; set; }
        public string CrmUrl { get; set; }
    }
}
