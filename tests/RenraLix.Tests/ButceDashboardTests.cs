/*
 * Tests drive the budget (Butce) and Dashboard Web API endpoints in process, over the fresh SQLite
 * database that ApiTestBase builds for each test. Each test first calls SeedButce, which stores an
 * admin, a company, a salesperson and a customer and logs in. It then posts a record, reads it
 * back, checks the totals the server derives from seeded document rows, and deletes it. Some steps
 * check the tables directly through Erp_EntitiyEntities instead of the API.
 */
using System;
using System.Linq;
using System.Net.Http;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Sales and expense budgets, forecasts and the dashboards.</summary>
    public class ButceDashboardTests : ApiTestBase
    {
        /// <summary>
        /// Both fields stay null until SeedButce runs, so every test calls it first; xUnit gives
        /// each test a new instance, and ApiTestBase gives it a new database.
        /// </summary>
        private string token;
        private Plasiyer plasiyer;

        private void SeedButce()
        {
            SeedAdmin();
            plasiyer = new Plasiyer { SirketKodu = Sirket, Kodu = "P01", Adi = "Ali Satış", Aktif = true };
            // The test reads plasiyer.PlasiyerId after this save, to tie the document rows and
            // budget details to this salesperson.
            Seed(plasiyer, new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "Müşteri", Aktif = true });
            // The login uses the "admin" user and the "1234" password, so it only succeeds after
            // SeedAdmin has stored them.
            token = Token();
        }

        /// <summary>
        /// DELETE calls carry the token from SeedButce, so they only work after it has run.
        /// </summary>
        private HttpResponseMessage Sil(string url) => Send(HttpMethod.Delete, url, null, token);

        [Fact]
        public void A_sales_budget_reports_its_targets_against_actual_sales()
        {
            SeedButce();
            // Two sales rows for the salesperson are seeded, one in March and one in April. Only
            // the 400 in March falls inside the budget's 1 to 31 March range, so the achieved
            // value is 400, not 1300.
            Seed(new BelgeDetaylari { SirketKodu = Sirket, PlasiyerId = plasiyer.PlasiyerId, Turu = 8, GirisCikisKodu = -1, Tarih = new DateTime(2026, 3, 5), Net = 400m },
                 new BelgeDetaylari { SirketKodu = Sirket, PlasiyerId = plasiyer.PlasiyerId, Turu = 8, GirisCikisKodu = -1, Tarih = new DateTime(2026, 4, 5), Net = 900m });
            var kayit = Post("api/Butce/PostCreateOrUpdateSatisButcesi", new { Adi = "Mart", HedefTur = "Net", TarihBas = new DateTime(2026, 3, 1), TarihBit = new DateTime(2026, 3, 31), Detaylar = new[] { new { PlasiyerId = plasiyer.PlasiyerId, Hedef = 1000m, PrimOran = 2m } } }, token);
            Assert.True(kayit.IsSuccessStatusCode, kayit.Content.ReadAsStringAsync().Result);
            int id;
            // The id comes from the table rather than the answer; the table holds only this one
            // budget.
            using (var erp = new Erp_EntitiyEntities())
                id = erp.REPORT_TBL_RAPORHEDEF.Single().ID;
            Assert.Equal("Mart", (string)Json(Get("api/Butce/GetSatisButceleri", token)).Single()["Adi"]);
            var detay = Json(Get("api/Butce/GetSatisButcesiById/" + id, token))["Detaylar"].Single();
            // 400 achieved against a target of 1000 gives 400 / 1000 × 100 = 40 percent. PrimOran
            // does not enter either asserted value.
            Assert.Equal(new[] { 400m, 40m }, new[] { (decimal)detay["GerceklesenHedef"], (decimal)detay["GerceklesmeOrani"] });
            Assert.True(Sil("api/Butce/DeleteSatisButcesi/" + id).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Empty(erp.REPORT_TBL_RAPORHEDEF);
        }

        [Fact]
        public void Product_groups_are_saved_read_and_deleted()
        {
            SeedButce();
            var kayit = Post("api/Butce/PostCreateOrUpdateUrunGrup", new { GrupAdi = "Koltuklar", Kriter = "Kategori", GrupTur = "Satış", Deger1 = "K1" }, token);
            Assert.True(kayit.IsSuccessStatusCode, kayit.Content.ReadAsStringAsync().Result);
            var grup = Json(Get("api/Butce/GetUrunGruplari", token)).Single();
            int id = (int)grup["Id"];
            Assert.Equal("K1", (string)Json(Get("api/Butce/GetUrunGrupById/" + id, token))["Deger1"]);
            Assert.True(Sil("api/Butce/DeleteUrunGrup/" + id).IsSuccessStatusCode);
            // After the delete, the group list comes back as an empty JSON array.
            Assert.Empty(Json(Get("api/Butce/GetUrunGruplari", token)));
        }

        [Fact]
        public void An_expense_budget_shows_spent_and_remaining_and_its_ledger()
        {
            SeedButce();
            var kayit = Post("api/Butce/PostCreateOrUpdateGiderButceTanimi", new { Kodu = "G1", Adi = "Kira", Aktif = true, HarcamaHedefi = 1000m, Baslangic = new DateTime(2026, 1, 1), Bitis = new DateTime(2026, 12, 31) }, token);
            Assert.True(kayit.IsSuccessStatusCode, kayit.Content.ReadAsStringAsync().Result);
            int id = (int)Json(Get("api/Butce/GetGiderButceTanimlari", token)).Single()["Id"];
            // One document row with Net 300 and one free movement of 100 point at the budget.
            // Spent is 300 + 100 = 400, which is 40 percent of the 1000 spending target. The
            // ledger lists one entry for each row.
            Seed(new BelgeDetaylari { SirketKodu = Sirket, ButceId = id, Turu = 1, GirisCikisKodu = 1, Tarih = new DateTime(2026, 3, 5), Net = 300m },
                 new ButceSerbestHareket { SirketKodu = Sirket, ButceId = id, Turu = 2, Tutar = 100m, Tarih = new DateTime(2026, 3, 6), No = "SB1" });
            var tanim = Json(Get("api/Butce/GetGiderButceTanimiById/" + id, token));
            Assert.Equal(new[] { 400m, 40m }, new[] { (decimal)tanim["GerceklesenHedef"], (decimal)tanim["GerceklesmeOrani"] });
            var hareketler = Json(Get("api/Butce/GetButceHareketleri/" + id, token));
            Assert.Equal(2, hareketler["Hareketler"].Count());
            Assert.True(Sil("api/Butce/DeleteGiderButceTanimi/" + id).IsSuccessStatusCode);
        }

        [Fact]
        public void A_forecast_is_saved_approved_and_deleted()
        {
            SeedButce();
            var kayit = Post("api/Butce/PostCreateOrUpdateButceTahmin", new { Tarih = new DateTime(2026, 3, 1), Tur = "Aylık", HedefTuru = "Tahsilat", HedefTutar = 5000m, Aciklama = "Mart tahsilatı" }, token);
            Assert.True(kayit.IsSuccessStatusCode, kayit.Content.ReadAsStringAsync().Result);
            int id = (int)Json(Get("api/Butce/GetButceTahminleri", token)).Single()["Id"];
            Assert.Equal(5000m, (decimal)Json(Get("api/Butce/GetButceTahminById/" + id, token))["HedefTutar"]);
            Assert.True(Post("api/Butce/PostButceTahminOnay", new { Id = id, Onaylandi = true }, token).IsSuccessStatusCode);
            // Approval is checked in the table: OnayTarihi must be set after PostButceTahminOnay.
            using (var erp = new Erp_EntitiyEntities())
                Assert.NotNull(erp.ButceOdemeTahsilatTahminleri.Single().OnayTarihi);
            Assert.True(Sil("api/Butce/DeleteButceTahmin/" + id).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Empty(erp.ButceOdemeTahsilatTahminleri);
        }

        [Fact]
        public void The_dashboards_sum_sales_and_purchases_by_document_type()
        {
            SeedButce();
            // Rows of types 8 and 3 go out (GirisCikisKodu -1) and the type 1 row comes in (+1).
            // The sales total is Net 400 + 100 = 500, not the GenelTutar sum of 600. The purchase
            // total is 250.
            Seed(new BelgeDetaylari { SirketKodu = Sirket, Turu = 8, GirisCikisKodu = -1, Tarih = new DateTime(2026, 3, 5), Net = 400m, Kdv = 80m, GenelTutar = 480m, DovizTuru = 1 },
                 new BelgeDetaylari { SirketKodu = Sirket, Turu = 3, GirisCikisKodu = -1, Tarih = new DateTime(2026, 3, 6), Net = 100m, Kdv = 20m, GenelTutar = 120m, DovizTuru = 1 },
                 new BelgeDetaylari { SirketKodu = Sirket, Turu = 1, GirisCikisKodu = 1, Tarih = new DateTime(2026, 3, 7), Net = 250m, Kdv = 50m, GenelTutar = 300m, DovizTuru = 1 });
            Assert.True(Get("api/Dashboard/GetStatikDashboardData", token).IsSuccessStatusCode);
            var tumu = Json(Get("api/Dashboard/GetTarihBazliDashboardData?donem=10", token));
            Assert.Equal(new[] { 500m, 250m }, new[] { (decimal)tumu["SatisToplam"], (decimal)tumu["AlisToplam"] });
            var satisTurleri = tumu["SatisBelgeTuruneGoreToplamlar"];
            Assert.Equal(400m, (decimal)satisTurleri.Single(t => (int)t["BelgeTuru"] == 8)["Net"]);
            // The sales totals per document type must add up to the overall sales total.
            Assert.Equal((decimal)tumu["SatisToplam"], satisTurleri.Sum(t => (decimal)t["Net"]));
            // donem=10 covers all three March rows, while donem=11 gets a non-success answer.
            Assert.False(Get("api/Dashboard/GetTarihBazliDashboardData?donem=11", token).IsSuccessStatusCode);
        }
    }
}
