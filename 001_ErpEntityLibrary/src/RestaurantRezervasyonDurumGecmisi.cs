/*
 * A keyed row tied to a RezervasyonId that pairs EskiDurum and YeniDurum strings with a note, an
 * IslemKaynagi string, a non-nullable IslemZamani and user fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantRezervasyonDurumGecmisi
    {
        [Key]
        public int Id { get; set; }
        public int RezervasyonId { get; set; }
        public string EskiDurum { get; set; }
        public string YeniDurum { get; set; }
        public string Aciklama { get; set; }
        public string IslemKaynagi { get; set; }
        public DateTime IslemZamani { get; set; }
        public int KullaniciId { get; set; }
        public string KullaniciAdi { get; set; }
    }
}
