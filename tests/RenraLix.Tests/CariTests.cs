/*
 * Runs the current-account endpoints end to end against seeded data. It covers the account picker,
 * the aging reports, creating, updating and deleting an account, and the statement,
 * detailed-statement and collection-receipt PDFs. Each test first calls SeedCari, which stores two
 * accounts and a currency and then takes a token. Hareket builds movements for the first of those
 * accounts, so it only works after SeedCari has stored that account and it has a CariId. Results
 * are checked through the API's JSON, through text pulled out of a returned PDF, or by reading the
 * tables again through a fresh Erp_EntitiyEntities context.
 */
using System;
using System.Linq;
using System.Net;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Current accounts: lists, aging, edit and the PDF reports (api/Cari, api/CurrentAccounts).</summary>
    public class CariTests : ApiTestBase
    {
        /// <summary>
        /// The account that every movement from Hareket belongs to. SeedCari sets it, and the tests
        /// read its CariId after seeding.
        /// </summary>
        private Cari musteri;
        private string token;

        private void SeedCari()
        {
            SeedAdmin();
            // Only this account's name contains "Yılmaz", so the picker search in the first test
            // matches exactly one row.
            musteri = new Cari { SirketKodu = Sirket, Kodu = "C001", Adi = "Ayşe Yılmaz Ltd", Aktif = true, DovizTuru = 1, Turu = 0 };
            Seed(musteri, new Cari { SirketKodu = Sirket, Kodu = "C002", Adi = "Başka Firma", Aktif = true, DovizTuru = 1 },
                 new Dovizturleri { DovizTuru = 1, MerkezBankasıKodu = "TRY" });
            // The token is taken after seeding, and each request in this class reuses it.
            token = Token();
        }

        /// <summary>
        /// Builds one movement for musteri. Vade falls back to the movement date, Tutar is debit
        /// plus credit, and GirisCikisKodu is -1 when there is a debit and 1 otherwise. For
        /// example, (date, 16, 100, 0) gives Tutar 100 and code -1. No is "N" followed by the type,
        /// so two movements of the same type share a number.
        /// </summary>
        private CariHareketleri Hareket(DateTime tarih, short turu, decimal borc, decimal alacak, DateTime? vade = null) =>
            new CariHareketleri { SirketKodu = Sirket, CariId = musteri.CariId, Tarih = tarih, Vade = vade ?? tarih, Turu = turu, No = "N" + turu,
                                  Borc = borc, Alacak = alacak, Tutar = borc + alacak, GirisCikisKodu = (short)(borc > 0 ? -1 : 1), DovizTuru = 1, HareketModul = 2 };

        [Fact]
        public void The_account_picker_finds_accounts_with_their_balance()
        {
            SeedCari();
            // A debit of 100 and a credit of 30 leave the expected balance of 100 − 30 = 70.
            Seed(Hareket(new DateTime(2026, 1, 10), 16, 100m, 0m), Hareket(new DateTime(2026, 1, 20), 6, 0m, 30m));
            var liste = Json(Get("api/Cari/GetCarilerLite?search=Yılmaz&page=1&size=10", token));
            var cari = liste.Single();
            Assert.Equal("C001", (string)cari["Kodu"]);
            Assert.Equal(70m, (decimal)cari["Bakiye"]);
        }

        [Fact]
        public void Aging_puts_the_debts_into_day_and_month_bands()
        {
            SeedCari();
            var bugun = DateTime.Today;
            // Both movements are debts: 100 dated ten days ago and due that same day, and 50 dated
            // 45 days ago but due 5 days ago. Only the second has a due date different from its
            // date, so it is what lets the date-based and due-based reports differ, while the
            // total stays 100 + 50 = 150.
            Seed(Hareket(bugun.AddDays(-10), 16, 100m, 0m), Hareket(bugun.AddDays(-45), 16, 50m, 0m, bugun.AddDays(-5)));
            var gunluk = Json(Get("api/Cari/GetCariYaslandirma?cariId=" + musteri.CariId + "&raporTipi=0&fifoKapat=false", token)).Single();
            Assert.Equal("C001", (string)gunluk["CariKodu"]);
            Assert.Equal(150m, (decimal)gunluk["Bakiye"]);
            var vadeye = Json(Get("api/Cari/GetCariYaslandirma?cariId=" + musteri.CariId + "&raporTipi=2&fifoKapat=false", token)).Single();
            // With cariId=0 the monthly report is not limited to one account, so the test only
            // checks that C001 is among the rows.
            var aylik = Json(Get("api/Cari/GetCariYaslandirma?cariId=0&raporTipi=1&fifoKapat=true", token));
            Assert.Contains(aylik, c => (string)c["CariKodu"] == "C001");
            Assert.NotEqual(gunluk.ToString(), vadeye.ToString());
        }

        [Fact]
        public void An_account_is_created_with_the_next_number_updated_and_deleted_only_when_free()
        {
            SeedCari();
            // The template for module 2, type 210 has counter 7, so the next code is the prefix
            // "C" plus 8 padded to a total length of 5: "C0008".
            Seed(new NumaraSablonu { SirketKodu = Sirket, ModulNo = 2, Islemtipi = 210, Onek = "C", Uzunluk = 5, No = 7 });
            // An empty Kodu with Id 0 asks the endpoint to create the account and number it from
            // the template.
            Assert.Equal(HttpStatusCode.OK, Post("api/CurrentAccounts/PostCreateOrUpdateCari", new { Id = 0, Kodu = "", Unvan = "Yeni Müşteri", Aktif = true }, token).StatusCode);
            Cari yeni;
            using (var erp = new Erp_EntitiyEntities())
                yeni = erp.Cariler.Single(c => c.Adi == "Yeni Müşteri");
            Assert.Equal("C0008", yeni.Kodu);
            // A nonzero Id updates the existing account: a new title and Aktif set to false.
            Assert.Equal(HttpStatusCode.OK, Post("api/CurrentAccounts/PostCreateOrUpdateCari", new { Id = yeni.CariId, Kodu = "C0008", Unvan = "Yeni Müşteri A.Ş.", Aktif = false }, token).StatusCode);
            // This movement belongs to musteri, not to the new account, so musteri is now in use
            // and its delete must be refused.
            Seed(Hareket(DateTime.Today, 16, 10m, 0m));
            // Expects BadRequest: musteri has a movement.
            Assert.Equal(HttpStatusCode.BadRequest, Send(System.Net.Http.HttpMethod.Delete, "api/CurrentAccounts/DeleteCari/" + musteri.CariId, null, token).StatusCode);
            // The new account has no movements, so its delete succeeds.
            Assert.Equal(HttpStatusCode.OK, Send(System.Net.Http.HttpMethod.Delete, "api/CurrentAccounts/DeleteCari/" + yeni.CariId, null, token).StatusCode);
            // Reading back confirms that only the free account was removed.
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Null(erp.Cariler.Find(yeni.CariId));
                Assert.NotNull(erp.Cariler.Find(musteri.CariId));
            }
        }

        [Fact]
        public void The_statement_pdf_shows_the_opening_balance_and_the_movements()
        {
            SeedCari();
            // The December movement falls before the January range and should appear as the Devir
            // (opening) line. Types 28 and 1 are checked by the labels the PDF prints for them.
            // The ReportsLayout row for module 2, type 1 is the layout the statement uses.
            Seed(new ReportsLayout { Modul = 2, Tur = 1, Adi = "Extre", Report = new byte[] { 1, 2, 3 } },
                 Hareket(new DateTime(2025, 12, 1), 16, 40m, 0m), Hareket(new DateTime(2026, 1, 10), 28, 100m, 0m), Hareket(new DateTime(2026, 1, 20), 1, 0m, 30m));
            var response = Get("api/CurrentAccounts/GetCariExtre?cariid=" + musteri.CariId + "&baslangic=2026-01-01&bitis=2026-01-31", token);
            Assert.True(response.IsSuccessStatusCode, response.Content.ReadAsStringAsync().Result);
            string text = PdfText((string)Json(response));
            Assert.Contains("Devir", text);
            Assert.Contains("Toptan Satış Faturası", text);
            Assert.Contains("Nakit Tahsilat", text);
            // A range after every movement opens with the whole balance, 110, not the 140 before the last movement.
            string bos = PdfText((string)Json(Get("api/CurrentAccounts/GetCariExtre?cariid=" + musteri.CariId + "&baslangic=2026-02-01&bitis=2026-02-28", token)));
            Assert.Contains("110", bos);
            Assert.DoesNotContain("140", bos);
        }

        [Fact]
        public void The_detailed_statement_pdf_lists_the_invoice_lines()
        {
            SeedCari();
            var malzeme = new Malzeme { SirketKodu = Sirket, Kodu = "M001", Adi = "Vida Kutusu", Aktif = true };
            // The invoice document is seeded before the movement so that belge.BelgeId exists when
            // the movement and the line point to it.
            var belge = new Belgeler { SirketKodu = Sirket, Turu = 8, No = "FT1", Tarih = new DateTime(2026, 1, 10), CariId = musteri.CariId };
            Seed(malzeme, belge, new ReportsLayout { Modul = 2, Tur = 8, Adi = "Detaylı", Report = new byte[] { 1 } });
            var hareket = Hareket(new DateTime(2026, 1, 10), 28, 100m, 0m);
            // Module 3 plus HareketBelgeId tie the movement to the invoice, and that link is how
            // the detailed statement reaches the invoice lines and the item name.
            hareket.HareketModul = 3;
            hareket.HareketBelgeId = belge.BelgeId;
            Seed(hareket, new BelgeDetaylari { SirketKodu = Sirket, BelgeId = belge.BelgeId, CariHesapId = musteri.CariId, MalzemeId = malzeme.MalzemeId, Miktar = 4m, AnaMiktari = 4m, Net = 100m, GenelTutar = 100m, Turu = 8, Brm = "ADET" });
            var response = Get("api/CurrentAccounts/GetCariDetayliExtre?cariid=" + musteri.CariId + "&baslangic=2026-01-01&bitis=2026-01-31", token);
            Assert.True(response.IsSuccessStatusCode, response.Content.ReadAsStringAsync().Result);
            Assert.Contains("Vida Kutusu", PdfText((string)Json(response)));
        }

        [Fact]
        public void The_collection_receipt_pdf_is_printed_only_for_collections()
        {
            SeedCari();
            // Type 1 with a credit of 250 is the collection. The type 28 debit is an invoice
            // movement, used to show that the receipt is refused for anything else.
            var tahsilat = Hareket(new DateTime(2026, 1, 20), 1, 0m, 250m);
            var fatura = Hareket(new DateTime(2026, 1, 10), 28, 100m, 0m);
            Seed(tahsilat, fatura, new ReportsLayout { Modul = 4, Tur = 4, Adi = "Makbuz", Report = new byte[] { 1 } });
            var response = Get("api/CurrentAccounts/GetTahsilatMakbuzuPdf?HareketId=" + tahsilat.ID, token);
            Assert.True(response.IsSuccessStatusCode, response.Content.ReadAsStringAsync().Result);
            string text = PdfText((string)Json(response));
            Assert.Contains("Ayşe Yılmaz Ltd", text);
            Assert.Contains("250", text);
            // Expects BadRequest when the receipt is asked for an invoice movement.
            Assert.Equal(HttpStatusCode.BadRequest, Get("api/CurrentAccounts/GetTahsilatMakbuzuPdf?HareketId=" + fatura.ID, token).StatusCode);
        }

        [Fact]
        public void The_taxpayer_query_refuses_without_a_licence_key()
        {
            SeedCari();
            // The company gets a user name and password for the query but no licence key, so the
            // query must stop before running.
            using (var erp = new Erp_EntitiyEntities())
            {
                var sirket = erp.Sirketler.Single();
                sirket.TnbKullaniciAdi = "12345678901";
                sirket.TnbKullaniciSifresi = "gizli";
                erp.SaveChanges();
            }
            var response = Get("api/CurrentAccounts/GetCurrentAccountTurmobQuery?tckVergiNo=1234567890", token);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            // The refusal message must contain "eksik".
            Assert.Contains("eksik", response.Content.ReadAsStringAsync().Result);
        }
    }
}
