/*
 * Drives the restaurant reservation endpoints over HTTP and checks the results through the API's
 * own read endpoints. Each test first calls SeedRezervasyon, which seeds an admin and one table
 * and takes a token. Rezervasyon and Durum post with that token, so they only work after seeding.
 * The tests cover a guest taken from a CRM call record and the tasks, notifications and conflicts
 * a reservation raises. They also cover the status history across action codes and the
 * confirmation calls that can cancel a reservation.
 */
using System;
using System.Linq;
using System.Net.Http;
using ErpEntityLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Restaurant reservations: guests from CRM, tasks, notifications, conflicts, status flow, confirmations.</summary>
    public class RezervasyonTests : ApiTestBase
    {
        /// <summary>
        /// Route prefix; every call appends an action name to it.
        /// </summary>
        private const string Yol = "api/RestaurantRezervasyonlari/";
        /// <summary>
        /// Tomorrow at 20:00, so every reservation lies in the future; the asserted notification
        /// time and task deadlines are derived from this value.
        /// </summary>
        private readonly DateTime baslangic = DateTime.Today.AddDays(1).AddHours(20);
        /// <summary>
        /// Set by SeedRezervasyon; the tests read its Id after it is seeded.
        /// </summary>
        private RestaurantMasalar masa;
        private string token;

        private void SeedRezervasyon()
        {
            // The admin is seeded before the table, and the token is taken last, after both seeds.
            SeedAdmin();
            masa = new RestaurantMasalar { Adi = "Masa 1", GrupKodu = "Salon", No = "1" };
            Seed(masa);
            token = Token();
        }

        /// <summary>
        /// Posts a create or update and returns the Id field of the response; an edit passes Id in
        /// the request, a new reservation omits it.
        /// </summary>
        private int Rezervasyon(object istek) => (int)Tamam(Post(Yol + "CreateOrUpdateRezervasyon", istek, token))["Id"];

        /// <summary>
        /// IslemTipi is a numeric action code: in these tests 1 and 7 lead to Onaylandi, 0 back to
        /// OnayBekliyor and 3 to Iptal, while 7 and 8 without MasaId are refused with 400.
        /// </summary>
        private HttpResponseMessage Durum(int id, int islem, int? masaId = null) =>
            Post(Yol + "UpdateStatusRezervasyon", new { RezervasyonId = id, IslemTipi = islem, MasaId = masaId, Aciklama = "" }, token);

        [Fact]
        public void A_reservation_takes_its_guest_from_crm_and_raises_task_notification_and_conflicts()
        {
            SeedRezervasyon();
            // Seeds a CRM call for phone 5551, an approved reservation on the same table from
            // 21:00 to 23:00, and an open bill on that table; the last two produce the conflicts
            // asserted below.
            Seed(new CrmMusteriGorusme { Tel = "5551", CariAdi = "Ali Can", Konu = "Doğum günü", Meslek = "Avukat", Tarih = DateTime.Today },
                new RestaurantRezervasyonlari { MasaId = masa.Id, Durum = "Onaylandi", BaslangicZamani = baslangic.AddHours(1), BitisZamani = baslangic.AddHours(3) },
                new RestaurantAdisyonlar { MasaId = masa.Id, Kapatildi = false, AcilisZaman = DateTime.Now });
            // Before any reservation exists, the CRM record is offered as a potential guest.
            Assert.Equal("Ali Can", (string)Tamam(Get(Yol + "GetCrmPotansiyelMusteriler", token)).Single()["CariAdi"]);

            // The phone has surrounding spaces yet still resolves to the CRM record 5551, and the
            // 20:00–22:00 slot overlaps the seeded 21:00–23:00 reservation.
            int id = Rezervasyon(new { MasaId = masa.Id, MusteriTelefon = " 5551 ", MusteriSoyadi = "Can", BaslangicZamani = baslangic, BitisZamani = baslangic.AddHours(2), KisiSayisi = 4 });

            var rezervasyon = Tamam(Get(Yol + "Get/" + id, token));
            // A new reservation starts as OnayBekliyor, with guest confirmation Bekliyor, the
            // table's name and the company code Sirket.
            Assert.Equal(new object[] { "OnayBekliyor", "Bekliyor", "Masa 1", Sirket }, new object[] { (string)rezervasyon["Durum"], (string)rezervasyon["MusteriTeyitDurumu"], (string)rezervasyon["MasaAdi"], (string)rezervasyon["SirketKodu"] });
            var misafir = Tamam(Get(Yol + "GetMusterileri/" + (int)rezervasyon["MusteriId"], token));
            // The guest's Adi comes from CariAdi and Soyadi from the request, and the note joins
            // topic and occupation, e.g. Konu: Doğum günü | Meslek: Avukat.
            Assert.Equal(new object[] { "Ali Can", "Can", "Konu: Doğum günü | Meslek: Avukat", 1 },
                new object[] { (string)misafir["Adi"], (string)misafir["Soyadi"], (string)misafir["GenelNot"], (int)misafir["ToplamRezervasyonSayisi"] });
            // Once the CRM record has become a guest, it is no longer offered.
            Assert.Empty(Tamam(Get(Yol + "GetCrmPotansiyelMusteriler", token)));
            Assert.Equal("Onayla", (string)Tamam(Get(Yol + "GetListGorevleri", token)).Single()["GorevTipi"]);
            // The notification joins surname, start time, table name and head count with " - ",
            // e.g. Can - 20:00 - Masa 1 - 4 kisi.
            Assert.Equal("Can - " + baslangic.ToString("HH:mm") + " - Masa 1 - 4 kisi", (string)Tamam(Get(Yol + "GetListBildirimleri", token)).Single()["Mesaj"]);
            // The overlap gives MasaSaatCakismasi and the open bill gives AcikAdisyon; sorting
            // makes the check independent of list order.
            Assert.Equal(new[] { "AcikAdisyon", "MasaSaatCakismasi" }, Tamam(Get(Yol + "GetListCakismalari", token)).Select(c => (string)c["CakismaTipi"]).OrderBy(t => t));
            // Creation writes a single history row, and its old status is null.
            Assert.Null((string)Tamam(Get(Yol + "GetListDurumGecmisi", token)).Single()["EskiDurum"]);

            // An edit with the same status writes no history; the guest's count stays.
            Rezervasyon(new { Id = id, MasaId = masa.Id, MusteriTelefon = "5551", Durum = "OnayBekliyor", BaslangicZamani = baslangic, BitisZamani = baslangic.AddHours(2) });
            Assert.Single(Tamam(Get(Yol + "GetListDurumGecmisi", token)));
            Assert.Equal(1, (int)Tamam(Get(Yol + "GetListMusterileri", token)).Single()["ToplamRezervasyonSayisi"]);
            // Editing an Id that does not exist returns 404 instead of creating a row.
            Assert.Equal(404, (int)Post(Yol + "CreateOrUpdateRezervasyon", new { Id = 999 }, token).StatusCode);
        }

        [Fact]
        public void The_status_flow_writes_history_and_moves_the_tasks()
        {
            SeedRezervasyon();
            var bahce = new RestaurantMasalar { Adi = "Bahçe 2", GrupKodu = "Bahçe", No = "2" };
            Seed(bahce);
            int id = Rezervasyon(new { MusteriAdi = "Ayşe", BaslangicZamani = baslangic, BitisZamani = baslangic.AddHours(2) });

            // Approving completes the Onayla task and opens a MusteriyiAra task due 30 minutes
            // before the start, 19:30 for a 20:00 start.
            Tamam(Durum(id, 1));
            var gorevler = Tamam(Get(Yol + "GetListGorevleri", token));
            Assert.Equal("Tamamlandi", (string)gorevler.Single(g => (string)g["GorevTipi"] == "Onayla")["Durum"]);
            Assert.Equal(baslangic.AddMinutes(-30), (DateTime)gorevler.Single(g => (string)g["GorevTipi"] == "MusteriyiAra")["SonTarih"]);

            // Actions 7 and 8 without a MasaId are refused with 400.
            Assert.Equal(400, (int)Durum(id, 7).StatusCode);
            Assert.Equal(400, (int)Durum(id, 8).StatusCode);
            // With a table, action 7 keeps Onaylandi and moves the reservation to Bahçe 2; it
            // still writes a history row, which is why Onaylandi appears twice below.
            var atanan = Tamam(Durum(id, 7, bahce.Id));
            Assert.Equal(new object[] { "Onaylandi", "Bahçe 2" }, new object[] { (string)atanan["Durum"], (string)atanan["MasaAdi"] });

            Assert.Equal("OnayBekliyor", (string)Tamam(Durum(id, 0))["Durum"]);
            // Going back to pending reopens tasks, and two are Bekliyor again.
            Assert.Equal(2, Tamam(Get(Yol + "GetListGorevleri", token)).Count(g => (string)g["Durum"] == "Bekliyor"));
            Assert.Equal("Iptal", (string)Tamam(Durum(id, 3))["Durum"]);
            // Cancelling marks every task Tamamlandi.
            Assert.All(Tamam(Get(Yol + "GetListGorevleri", token)), g => Assert.Equal("Tamamlandi", (string)g["Durum"]));
            // History in Id order: creation, approval, table assignment, back to pending, cancel.
            Assert.Equal(new[] { "OnayBekliyor", "Onaylandi", "Onaylandi", "OnayBekliyor", "Iptal" },
                Tamam(Get(Yol + "GetListDurumGecmisi", token)).OrderBy(h => (int)h["Id"]).Select(h => (string)h["YeniDurum"]));
        }

        [Fact]
        public void Guests_are_kept_and_confirmation_calls_update_the_reservation()
        {
            SeedRezervasyon();
            // Creating a guest returns its Id; posting again with that Id updates the same row, so
            // the list still holds one guest.
            int misafir = (int)Tamam(Post(Yol + "CreateOrUpdateMusterileri", new { Adi = "Veli", Telefon = "5552" }, token))["Id"];
            Tamam(Post(Yol + "CreateOrUpdateMusterileri", new { Id = misafir, Adi = "Veli", Soyadi = "Kaya", Telefon = "5552", Aktif = true }, token));
            Assert.Equal("Kaya", (string)Tamam(Get(Yol + "GetListMusterileri", token)).Single()["Soyadi"]);

            // Phone 5552 matches the stored guest, so the reservation carries that guest's Id.
            int id = Rezervasyon(new { MusteriTelefon = "5552", BaslangicZamani = baslangic, BitisZamani = baslangic.AddHours(2) });
            Assert.Equal(misafir, (int)Tamam(Get(Yol + "Get/" + id, token))["MusteriId"]);
            Tamam(Durum(id, 1));

            // The follow-up is two hours before the start, 18:00 for a 20:00 start.
            var takip = baslangic.AddHours(-2);
            // An unreachable confirmation with a follow-up time moves the pending MusteriyiAra
            // task's deadline to that time.
            int teyit = (int)Tamam(Post(Yol + "CreateOrUpdateTeyitleri", new { RezervasyonId = id, TeyitDurumu = "Ulasilamadi", SonrakiTakipZamani = takip }, token))["Id"];
            var aramalar = Tamam(Get(Yol + "GetListGorevleri", token)).Where(g => (string)g["GorevTipi"] == "MusteriyiAra").ToList();
            Assert.Equal(takip, (DateTime)aramalar.Single(g => (string)g["Durum"] == "Bekliyor")["SonTarih"]);

            // Updating the same confirmation to Gelmeyecek cancels the reservation, sets its
            // confirmation status and a fixed cancel reason, and closes every pending task.
            Tamam(Post(Yol + "CreateOrUpdateTeyitleri", new { Id = teyit, RezervasyonId = id, TeyitDurumu = "Gelmeyecek" }, token));
            var rezervasyon = Tamam(Get(Yol + "Get/" + id, token));
            Assert.Equal(new object[] { "Iptal", "Gelmeyecek", "Musteri gelmeyecek olarak teyit verdi." },
                new object[] { (string)rezervasyon["Durum"], (string)rezervasyon["MusteriTeyitDurumu"], (string)rezervasyon["IptalNedeni"] });
            Assert.DoesNotContain(Tamam(Get(Yol + "GetListGorevleri", token)), g => (string)g["Durum"] == "Bekliyor");
            Assert.Equal("Gelmeyecek", (string)Tamam(Get(Yol + "GetTeyitleri/" + teyit, token))["TeyitDurumu"]);
            // A confirmation for an unknown reservation is refused with 400.
            Assert.Equal(400, (int)Post(Yol + "CreateOrUpdateTeyitleri", new { RezervasyonId = 999 }, token).StatusCode);
        }
    }
}
