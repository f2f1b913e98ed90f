/*
 * Data holder for one RestaurantRezervasyonlari row: an integer Id plus fields for timing, party
 * counts, table, customer contact, confirmation, cancellation, arrival and audit details. It has
 * no methods, so nothing here checks that values agree with each other; any such rule is up to
 * callers. Because the class is partial, other declarations of RestaurantRezervasyonlari can add
 * members.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantRezervasyonlari
    {
        /// <summary>
        /// [Key] marks Id as the property that uniquely identifies a row for frameworks that read
        /// DataAnnotations; as a non-nullable int, an unsaved instance holds 0.
        /// </summary>
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// Apart from Id, every property is either nullable or a string, so null means the value
        /// was never set; readers must handle null rather than assume false or 0.
        /// </summary>
        public bool? Aktif { get; set; }
        /// <summary>
        /// Nothing ties BitisZamani to BaslangicZamani, or the Blokaj pair to each other, so a row
        /// may hold only one of the two or an end before its start.
        /// </summary>
        public DateTime? BaslangicZamani { get; set; }
        public DateTime? BitisZamani { get; set; }
        public DateTime? BlokajBaslangicZamani { get; set; }
        public DateTime? BlokajBitisZamani { get; set; }
        /// <summary>
        /// CocukSayisi, KisiSayisi and YetiskinSayisi are stored separately, so a row can hold 2
        /// and 3 beside a KisiSayisi of 4 unless callers keep them in line.
        /// </summary>
        public int? CocukSayisi { get; set; }
        public string DisSistemReferansNo { get; set; }
        public string Durum { get; set; }
        public bool? GeldiMi { get; set; }
        public DateTime? GeldiZamani { get; set; }
        public string IptalNedeni { get; set; }
        public DateTime? IptalZamani { get; set; }
        public string Kaynak { get; set; }
        public int? KisiSayisi { get; set; }
        /// <summary>
        /// MasaAdi is stored text beside MasaId, so updating only one of them leaves the pair out
        /// of step.
        /// </summary>
        public string MasaAdi { get; set; }
        public int? MasaId { get; set; }
        public int? MasaKullanimUyariDakika { get; set; }
        public bool? MasayaAlindiMi { get; set; }
        public DateTime? MasayaAlindiZamani { get; set; }
        public string MobilTalepId { get; set; }
        public string MusteriAdi { get; set; }
        public int? MusteriId { get; set; }
        public string MusteriNotu { get; set; }
        public string MusteriSoyadi { get; set; }
        public string MusteriTelefon { get; set; }
        public string MusteriTeyitAciklama { get; set; }
        public string MusteriTeyitDurumu { get; set; }
        public DateTime? MusteriTeyitZamani { get; set; }
        public DateTime? NoShowZamani { get; set; }
        public bool? OnayGerekiyorMu { get; set; }
        public DateTime? OnayZamani { get; set; }
        public string PersonelNotu { get; set; }
        public string RezervasyonNo { get; set; }
        public DateTime? RezervasyonTarihi { get; set; }
        public int? TahminiSureDakika { get; set; }
        public string WhatsappMesajId { get; set; }
        public int? YetiskinSayisi { get; set; }
        public int? AdisyonId { get; set; }
        public string SirketKodu { get; set; }
        public string AmbarKodu { get; set; }
        public string BolumKodu { get; set; }
        public DateTime? OlusturmaZamani { get; set; }
        /// <summary>
        /// Creator, updater and approver are each kept as an id and a name string, and nothing here
        /// keeps each pair consistent.
        /// </summary>
        public int? OlusturanKullaniciId { get; set; }
        public string OlusturanKullaniciAdi { get; set; }
        public DateTime? GuncellemeZamani { get; set; }
        public int? GuncelleyenKullaniciId { get; set; }
        public string GuncelleyenKullaniciAdi { get; set; }
        public int? OnaylayanKullaniciId { get; set; }
        public string OnaylayanKullaniciAdi { get; set; }
    }
}
