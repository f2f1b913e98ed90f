/*
 * Links restaurant reservation customers to CRM contact records by phone number.
 * BulVeyaCrmdenAktar returns an existing customer, or creates and saves one the first time a phone
 * is found only in CRM. CrmNotiyleZenginlestir fills a blank note on an existing customer but
 * leaves saving to the caller. Both build the note through BuildGenelNot. GetPotansiyelMusteriler
 * returns a deferred query of CRM contacts whose phone is not yet a customer, projected into
 * CrmMusteriOzetDto.
 */
using ErpEntityLibrary;
using System;
using System.Linq;

namespace RenraLix.Helpers
{
    public static class RezervasyonCrmHelper
    {
        /// <summary>
        /// Verilen telefon için rezervasyon müşterisini bulur veya CRM'deki gömülü iletişim kaydından otomatik oluşturur.
        /// </summary>
        public static RestaurantRezervasyonMusterileri BulVeyaCrmdenAktar(Erp_EntitiyEntities erp, string telefon, DateTime simdi)
        {
            // A null or blank phone returns null without touching the database.
            if (string.IsNullOrWhiteSpace(telefon))
                return null;

            // Matching is exact on the trimmed value, so a stored phone with different spacing or
            // formatting is not found.
            string temiz = telefon.Trim();

            var mevcut = erp.RestaurantRezervasyonMusterileri
                .FirstOrDefault(m => m.Telefon == temiz);
            if (mevcut != null)
                return mevcut;

            // CRM gömülü kayıtlarında ilk kez aranan telefon — otomatik aktar
            var crm = erp.CrmMusteriGorusme
                .FirstOrDefault(g => g.Tel == temiz);
            if (crm == null)
                return null;

            // The phone doubles as WhatsappId, the whole CariAdi goes into Adi and the surname
            // stays empty.
            mevcut = new RestaurantRezervasyonMusterileri
            {
                Adi = crm.CariAdi ?? "",
                Soyadi = "",
                Telefon = temiz,
                WhatsappId = temiz,
                GenelNot = BuildGenelNot(crm),
                Aktif = true,
                OlusturmaZamani = simdi,
                ToplamRezervasyonSayisi = 0
            };
            erp.RestaurantRezervasyonMusterileri.Add(mevcut);
            // Saves at once, so any other pending changes in the same context are written here
            // too.
            erp.SaveChanges();
            return mevcut;
        }

        /// <summary>
        /// Mevcut müşterinin notu boşsa CRM'den zenginleştirir (SaveChanges çağırmaz).
        /// </summary>
        public static void CrmNotiyleZenginlestir(Erp_EntitiyEntities erp, RestaurantRezervasyonMusterileri musteri)
        {
            // A note that already has text is never overwritten.
            if (musteri == null || !string.IsNullOrWhiteSpace(musteri.GenelNot))
                return;

            // Uses the stored phone untrimmed; when several CRM records share it, FirstOrDefault
            // picks one with no ordering.
            var crm = erp.CrmMusteriGorusme.FirstOrDefault(g => g.Tel == musteri.Telefon);
            if (crm == null)
                return;

            musteri.GenelNot = BuildGenelNot(crm);
        }

        /// <summary>
        /// Rehber'de olmayan potansiyel müşteriler — CRM'deki gömülü iletişim kayıtları.
        /// Telefonu RestaurantRezervasyonMusterileri tablosunda olan kayıtlar hariç tutulur.
        /// </summary>
        public static IQueryable<CrmMusteriOzetDto> GetPotansiyelMusteriler(Erp_EntitiyEntities erp)
        {
            // This query is not run here; it stays a subquery inside the outer Contains.
            var rehberTelefonlari = erp.RestaurantRezervasyonMusterileri
                .Where(m => m.Telefon != null)
                .Select(m => m.Telefon);

            // Every CRM record with an unknown phone is returned, so repeated contacts from one
            // number appear as separate rows, newest Tarih first.
            return erp.CrmMusteriGorusme
                .Where(g => g.Tel != null
                         && !rehberTelefonlari.Contains(g.Tel))
                .OrderByDescending(g => g.Tarih)
                .Select(g => new CrmMusteriOzetDto
                {
                    Id = g.Id,
                    CariAdi = g.CariAdi ?? "",
                    Tel = g.Tel ?? "",
                    Email = g.Email ?? "",
                    Il = g.Il ?? "",
                    Ilce = g.Ilce ?? "",
                    Konu = g.Konu ?? "",
                    Aciklamalar = g.Aciklamalar ?? "",
                    Tarih = g.Tarih,
                    OnemSeviyesi = g.OnemSeviyesi ?? 0,
                    KonumLan = g.KonumLan ?? "",
                    KonumLat = g.KonumLat ?? ""
                });
        }

        private static string BuildGenelNot(CrmMusteriGorusme g)
        {
            // Example: Konu "Menu", blank Aciklamalar and Meslek "Chef" give "Konu: Menu | Meslek:
            // Chef"; if all three are blank the result is an empty string.
            var parts = new[]
            {
                string.IsNullOrWhiteSpace(g.Konu)        ? null : "Konu: " + g.Konu,
                string.IsNullOrWhiteSpace(g.Aciklamalar) ? null : g.Aciklamalar,
                string.IsNullOrWhiteSpace(g.Meslek)      ? null : "Meslek: " + g.Meslek,
            };
            // The Trim also strips pipes or spaces at the edges of the field text itself, such as
            // a trailing "|" in Aciklamalar.
            return string.Join(" | ", parts.Where(p => p != null)).Trim(' ', '|', ' ');
        }
    }

    /// <summary>
    /// Null strings from CRM arrive here as empty strings, and a null OnemSeviyesi arrives as 0.
    /// </summary>
    public class CrmMusteriOzetDto
    {
        public int    Id           { get; set; }
        public string CariAdi      { get; set; }   // CrmMusteriGorusme.CariAdi
        public string Tel          { get; set; }
        public string Email        { get; set; }
        public string Il           { get; set; }
        public string Ilce         { get; set; }
        public string Konu         { get; set; }
        public string Aciklamalar  { get; set; }
        public DateTime? Tarih     { get; set; }
        public short OnemSeviyesi  { get; set; }
        public string KonumLan     { get; set; }
        public string KonumLat     { get; set; }
    }
}
