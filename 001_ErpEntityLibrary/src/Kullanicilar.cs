/*
 * User record keyed by ID, with name, login name, the currently selected company, section and
 * warehouse codes, and links to department, station and mobile representative. Most members are
 * bool? permission flags grouped by the prefixes Mobil and FastSellRestaurant. Each flag is
 * independent; the class enforces no relation between them, nor between AdminYetki and the others.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Kullanicilar
    {
        [Key]
        public int ID { get; set; }
        public string AdiSoyadi { get; set; }
        public bool? MobilTemsilciKullanimi { get; set; }
        public int? MobilTemsilciId { get; set; }
        public string KullaniciAdi { get; set; }
        /// <summary>
        /// ParolaKey is a plain string and TokenExtDate a DateTime?; the class does no checking or
        /// conversion on either.
        /// </summary>
        public string ParolaKey { get; set; }
        public DateTime? TokenExtDate { get; set; }
        /// <summary>
        /// AktifSirket, AktifBolum and AktifAmbarKodu hold codes as strings, and nothing here
        /// checks them against KullaniciBolumYetki rows.
        /// </summary>
        public string AktifSirket { get; set; }
        public string AktifBolum { get; set; }
        public bool? MobilKullanici { get; set; }
        public string AktifAmbarKodu { get; set; }
        public bool? AdminYetki { get; set; }
        public bool? MobilKasaYetki { get; set; }
        public bool? MobilKasaSadeceGizliBakiye { get; set; }
        /// <summary>
        /// DepartmanId is a non-nullable int that defaults to 0. UretimIstasyonId and
        /// MobilTemsilciId are int? and default to null.
        /// </summary>
        public int DepartmanId { get; set; }
        public bool? FastSellRestaurantAdisyonSil { get; set; }
        public bool? FastSellRestaurantAdisyonKapat { get; set; }
        public bool? RestaurantGarson { get; set; }
        public bool? FastSellRestaurantIkramIade { get; set; }
        public bool? FastSellRestaurantFiyat { get; set; }
        public int? UretimIstasyonId { get; set; }
        /// <summary>
        /// Each Mobil flag is bool? with three states. Testing Flag == true treats null as not
        /// granted, while Flag != false treats null as granted, so callers must pick one reading.
        /// </summary>
        public bool? MobilCariYetki { get; set; }
        public bool? MobilMalzemeYetki { get; set; }
        public bool? MobilFaturaSatisFaturaYetki { get; set; }
        public bool? MobilFaturaAlisFaturaYetki { get; set; }
        public bool? MobilEfaturaGidenYetki { get; set; }
        public bool? MobilEfaturaGelenYetki { get; set; }
        public bool? MobilCekYetki { get; set; }
        public bool? MobilSenetYetki { get; set; }
        public bool? MobilHizmetYetki { get; set; }
        public bool? MobilBankaYetki { get; set; }
        public bool? MobilCanliBankaYetki { get; set; }
        public bool? MobilRaporSatisYetki { get; set; }
        public bool? MobilRaporAlisYetki { get; set; }
        public bool? MobilRaporGiderYetki { get; set; }
        public bool? MobilTahsilatYetki { get; set; }
        public bool? MobilOdemeYetki { get; set; }
        public bool? MobilKrediKartiYetki { get; set; }
        public bool? MobilKrediYetki { get; set; }
        public bool? MobilTalepYetki { get; set; }
        public bool? MobilDashboardYetki { get; set; }
        public bool? MobilInsaatSantiyeYetki { get; set; }
        public bool? MobilDemirbasYetki { get; set; }
        public bool? MobilSiparisOnayYetkisi { get; set; }
        public bool? MobilTeklifYetkiVerilen { get; set; }
        public bool? MobilSahaGelenTahsilatYetki { get; set; }
        public bool? MobilPersonelYetki { get; set; }
        public bool? MobilTeklifYetkiAlinan { get; set; }
        public bool? MobilSiparisYetkiAlinan { get; set; }
        public bool? MobilNakitAkisRaporYetki { get; set; }
        public bool? MobilSatisYoneticiKonsYetki { get; set; }
        public bool? MobilSantiyeYetki { get; set; }
        public bool? MobilTeknikServisYetki { get; set; }
        public bool? MobilSiparisYetkiVerilen { get; set; }
        public bool? MobilYetkiCrm { get; set; }
        public bool? MobilIrsaliyeYetkisi { get; set; }
        /// <summary>
        /// EBelgeGonderimYetkisi and the two FastSellRestaurant flags after it follow the same
        /// nullable three-state pattern as the flags above.
        /// </summary>
        public bool? EBelgeGonderimYetkisi { get; set; }
        public bool? FastSellRestaurantAdisyonYaz { get; set; }
        public bool? FastSellRestaurantYazilanMiktarDegisim { get; set; }
    }
}
