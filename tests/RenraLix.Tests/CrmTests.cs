/*
 * Drives the CRM endpoints over HTTP and checks the answers both in the JSON responses and
 * directly in the database through a fresh Erp_EntitiyEntities context. Most tests call Hazirla to
 * seed an admin and keep its token, then post meetings, actions and opportunities and assert on
 * lists, stored fields and 400 status codes. The helpers Sil and Gorusme share the token field and
 * the "api/Crm/" prefix. The last test reads the same meetings and actions back through the
 * WhatsApp dashboard endpoints, which also take a password header.
 */
using System;
using System.Linq;
using System.Net.Http;
using ErpEntityLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>CRM meetings, actions, opportunities and the WhatsApp dashboard that reads them.</summary>
    public class CrmTests : ApiTestBase
    {
        private const string Yol = "api/Crm/";
        /// <summary>
        /// Set by Hazirla or by a test itself; it must hold a token before Sil or Gorusme are
        /// called.
        /// </summary>
        private string token;

        private void Hazirla()
        {
            SeedAdmin();
            token = Token();
        }

        private HttpResponseMessage Sil(string yol) => Send(HttpMethod.Delete, Yol + yol, null, token);

        /// <summary>
        /// Returns the largest Id in the list after posting, so it relies on the new meeting having
        /// the highest Id. With one seeded meeting at Id 1, the posted one is Id 2 and 2 is
        /// returned.
        /// </summary>
        private int Gorusme(object istek)
        {
            Tamam(Post(Yol + "PostCrmMusteriGorusme", istek, token));
            return (int)Tamam(Get(Yol + "GetCrmMusteriGorusmeleri", token)).Max(g => (int)g["Id"]);
        }

        /// <summary>
        /// Counts in the database rather than through the API, so the result is not limited by any
        /// filtering the list endpoint applies.
        /// </summary>
        private static int AksiyonSayisi(int gorusmeId)
        {
            using (var erp = new Erp_EntitiyEntities())
                return erp.CrmGorusmeAksiyon.Count(a => a.CrmGorusmeId == gorusmeId);
        }

        [Fact]
        public void A_meeting_opens_its_first_action_and_takes_its_actions_when_removed()
        {
            Hazirla();
            Seed(new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "Kayıtlı Cari" });
            Seed(new CrmMusteriGorusme { CariId = 1, Tarih = DateTime.Today.AddDays(-1) });
            int id = Gorusme(new { CariAdi = "Aday Ltd", Konu = "Tanışma", Aciklamalar = "Katalog istedi", Tel = "5551" });

            var liste = Tamam(Get(Yol + "GetCrmMusteriGorusmeleri", token));
            // The seeded meeting has no CariAdi of its own; its name "Kayıtlı Cari" comes from
            // account 1, and it sorts after the new meeting.
            Assert.Equal(new[] { "Aday Ltd", "Kayıtlı Cari" }, liste.Select(g => (string)g["CariAdi"]));
            Assert.Equal(new object[] { "Yeni Kayıt", "Test Kullanıcı" }, new object[] { (string)liste[0]["Durumu"], (string)liste[0]["GorusmeYapan"] });
            // Subject and notes are joined with a space into the description of the single action
            // opened with the meeting.
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal("Müşteri Görüşmesi: Tanışma Katalog istedi", erp.CrmGorusmeAksiyon.Select(a => a.AksiyonTipi + ": " + a.Aciklama).Single());

            // A meeting with neither subject nor notes opens no action.
            Assert.Equal(0, AksiyonSayisi(Gorusme(new { CariAdi = "Sessiz" })));

            Tamam(Sil("RemoveCrmMusteriGorusme/" + id));
            Assert.Equal(0, AksiyonSayisi(id));
            // After removal, the same Id is no longer found, so a second delete is answered with
            // 400.
            Assert.Equal(400, (int)Sil("RemoveCrmMusteriGorusme/" + id).StatusCode);
        }

        [Fact]
        public void A_representative_sees_only_his_own_meetings()
        {
            SeedAdmin();
            // The representative is bound to Id 5, while the seeded meeting belongs to PlasiyerId
            // 7.
            var temsilci = new Kullanicilar { KullaniciAdi = "temsilci", ParolaKey = new Kutuphanem._CryptoEngine("temsilci").Encrypt("1234", true), AktifSirket = Sirket, AdminYetki = true, MobilTemsilciKullanimi = true, MobilTemsilciId = 5 };
            var baskasinin = new CrmMusteriGorusme { CariAdi = "Başkasının", PlasiyerId = 7 };
            Seed(temsilci, baskasinin);
            // baskasinin is seeded first so its Id is known when the action is built.
            var aksiyon = new CrmGorusmeAksiyon { CrmGorusmeId = baskasinin.Id, AksiyonTipi = "Telefon" };
            Seed(aksiyon, new KullaniciBolumYetki { KullaniciId = temsilci.ID, SirketNo = Sirket, BolumNo = "1", YetkiVar = true });
            token = Token("temsilci");
            Tamam(Post(Yol + "PostCrmMusteriGorusme", new { CariAdi = "Benim" }, token));
            // Only the meeting he posted is listed, not the one belonging to representative 7.
            Assert.Equal("Benim", (string)Tamam(Get(Yol + "GetCrmMusteriGorusmeleri", token)).Single()["CariAdi"]);
            Assert.Equal(400, (int)Sil("RemoveCrmMusteriGorusme/1").StatusCode);
            // nor another representative's actions
            Assert.Equal(400, (int)Post(Yol + "PostCrmMusteriGorusmeAksiyonu", new { Id = aksiyon.Id, CrmGorusmeId = baskasinin.Id, AksiyonTipi = "Ziyaret" }, token).StatusCode);
            Assert.Equal(400, (int)Sil("RemoveCrmMusteriGorusmeAksiyonu/" + aksiyon.Id).StatusCode);
            // an editor who is not its representative leaves the meeting with him
            Tamam(Post(Yol + "PostCrmMusteriGorusme", new { Id = baskasinin.Id, CariAdi = "Başkasının" }, Token()));
            using (var erp = new Erp_EntitiyEntities())
            {
                // The edit changed neither the other representative's action nor the meeting's
                // PlasiyerId.
                Assert.Equal("Telefon", erp.CrmGorusmeAksiyon.Find(aksiyon.Id).AksiyonTipi);
                Assert.Equal(7, erp.CrmMusteriGorusme.Find(baskasinin.Id).PlasiyerId);
            }
        }

        [Fact]
        public void An_action_is_tied_to_a_meeting_or_an_account_and_can_be_removed()
        {
            Hazirla();
            int gorusme = Gorusme(new { CariAdi = "Aday" });
            // Without a meeting the error mentions the potential customer, and with KayitliCari
            // but no CariId it mentions the account selection.
            Assert.Contains("potansiyel müşteri", Post(Yol + "PostCrmMusteriGorusmeAksiyonu", new { AksiyonTipi = "Telefon" }, token).Content.ReadAsStringAsync().Result);
            Assert.Contains("cari seçimi", Post(Yol + "PostCrmMusteriGorusmeAksiyonu", new { KayitliCari = true, CrmGorusmeId = gorusme }, token).Content.ReadAsStringAsync().Result);

            Tamam(Post(Yol + "PostCrmMusteriGorusmeAksiyonu", new { CrmGorusmeId = gorusme, CariId = 9, AksiyonTipi = "Telefon", Aciklama = "Arandı", GorusmeMemnuniyeti = 4 }, token));
            Tamam(Post(Yol + "PostCrmMusteriGorusmeAksiyonu", new { KayitliCari = true, CariId = 9, CrmGorusmeId = gorusme, AksiyonTipi = "Ziyaret" }, token));
            // The first action keeps its meeting and drops CariId 9 to 0 because KayitliCari is
            // false. The second keeps CariId 9 with meeting 0, and its null satisfaction prints as
            // empty.
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(new[] { "Telefon " + gorusme + " 0 4 Test Kullanıcı", "Ziyaret 0 9  Test Kullanıcı" },
                    erp.CrmGorusmeAksiyon.OrderBy(a => a.Id).ToList().Select(a => a.AksiyonTipi + " " + a.CrmGorusmeId + " " + a.CariId + " " + a.GorusmeMemnuniyeti + " " + a.Olusturan));

            // Action 1 is the only one tied to the meeting, since the second has CrmGorusmeId 0,
            // so the count drops to zero.
            Tamam(Sil("RemoveCrmMusteriGorusmeAksiyonu/1"));
            Assert.Equal(0, AksiyonSayisi(gorusme));
            Assert.Equal(400, (int)Sil("RemoveCrmMusteriGorusmeAksiyonu/1").StatusCode);
        }

        [Fact]
        public void An_opportunity_keeps_its_attachment_and_names_its_customer()
        {
            Hazirla();
            Seed(new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "Kayıtlı Cari" });
            int gorusme = Gorusme(new { CariAdi = "Aday Ltd" });
            string ek = Convert.ToBase64String(new byte[] { 1, 2, 3 });
            Tamam(Post(Yol + "PostCrmFirsat", new { PotansiyelMusteriId = gorusme, FırsatKonusu = "Yıllık bakım", Detay = "3 şube", HedefCiro = 12500.5m, Ek = ek }, token));
            Tamam(Post(Yol + "PostCrmFirsat", new { KayitliCari = true, CariHesapId = 1, PotansiyelMusteriId = gorusme, FırsatKonusu = "Ek satış" }, token));
            // A registered-account opportunity without CariHesapId is refused.
            Assert.Equal(400, (int)Post(Yol + "PostCrmFirsat", new { KayitliCari = true, FırsatKonusu = "Eksik" }, token).StatusCode);

            var liste = Tamam(Get(Yol + "GetCrmFirsatlari", token));
            Assert.Equal(new[] { "Aday Ltd", "Kayıtlı Cari" }, liste.OrderBy(f => (int)f["Id"]).Select(f => (string)f["CariAdi"]));
            var firsat = Tamam(Get(Yol + "GetCrmFirsatlari?gorusmeid=" + gorusme, token)).Single();
            // The list response leaves EkBase64 null, while the single GetCrmFirsat call below
            // returns the stored Base64.
            Assert.Equal(new object[] { "Yıllık bakım", 12500.5m, null }, new object[] { (string)firsat["FırsatKonusu"], (decimal)firsat["HedefCiro"], (string)firsat["EkBase64"] });

            firsat = Tamam(Get(Yol + "GetCrmFirsat/" + (int)firsat["Id"], token));
            Assert.Equal(new object[] { ek, "Aday Ltd", "3 şube" }, new object[] { (string)firsat["EkBase64"], (string)firsat["CariAdi"], (string)firsat["Detay"] });
            Assert.Equal("Kayıtlı Cari", (string)Tamam(Get(Yol + "GetCrmFirsat/2", token))["CariAdi"]);

            Tamam(Sil("RemoveCrmFirsat/1"));
            // A removed opportunity is answered with 400 rather than an empty body.
            Assert.Equal(400, (int)Get(Yol + "GetCrmFirsat/1", token).StatusCode);
            Assert.Single(Tamam(Get(Yol + "GetCrmFirsatlari", token)));
        }

        [Fact]
        public void The_whatsapp_dashboard_shows_the_reservation_conversations_to_its_password()
        {
            Hazirla();
            // The page is fetched without the token and must link to the messages endpoint.
            var sayfa = Get("api/whatsapp/ui");
            Assert.Equal("text/html", sayfa.Content.Headers.ContentType.MediaType);
            Assert.Contains("/api/whatsapp/messages?gorusmeId=", sayfa.Content.ReadAsStringAsync().Result);

            // This meeting has no reservation reference, so it must not appear among the dashboard
            // chats below.
            Gorusme(new { CariAdi = "Başka", Konu = "Teklif" });
            int sohbet = Gorusme(new { CariAdi = "Ayşe", Tel = "905551112233", Konu = "Rezervasyon", ReferansTuruYazi = "RestaurantRezervasyon" });
            // Dated a minute ahead, the incoming message comes after the meeting's automatic
            // action, as the order asserted below expects.
            Tamam(Post(Yol + "PostCrmMusteriGorusmeAksiyonu", new { CrmGorusmeId = sohbet, AksiyonTipi = "WhatsappGelen", Aciklama = "Cumartesi 4 kişi", Tarih = DateTime.Now.AddMinutes(1) }, token));

            // Sends both the dashboard password header and the Auth token, so the 401 checks
            // isolate the password.
            HttpResponseMessage Pano(string yol, string parola)
            {
                var istek = new HttpRequestMessage(HttpMethod.Get, yol);
                istek.Headers.Add("X-Dashboard-Password", parola);
                istek.Headers.Add("Auth", token);
                return Client.SendAsync(istek).Result;
            }
            // A wrong password is refused on both endpoints even though the token is valid.
            Assert.Equal(401, (int)Pano("api/whatsapp/chats", "yanlis").StatusCode);
            Assert.Equal(401, (int)Pano("api/whatsapp/messages?gorusmeId=" + sohbet, "yanlis").StatusCode);

            var chat = Tamam(Pano("api/whatsapp/chats", "CHANGE_ME_DASHBOARD_PASSWORD")).Single();
            Assert.Equal(new object[] { sohbet, "Ayşe", "905551112233", "Yeni Kayıt" }, new object[] { (int)chat["Id"], (string)chat["CariAdi"], (string)chat["Tel"], (string)chat["Durumu"] });
            var mesajlar = Tamam(Pano("api/whatsapp/messages?gorusmeId=" + sohbet, "CHANGE_ME_DASHBOARD_PASSWORD"));
            Assert.Equal(new[] { "Müşteri Görüşmesi: Rezervasyon", "WhatsappGelen: Cumartesi 4 kişi" }, mesajlar.Select(m => (string)m["AksiyonTipi"] + ": " + (string)m["Aciklama"]));
        }
    }
}
