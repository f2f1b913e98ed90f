/*
 * Runs invoices end to end: saving and editing with lines and an account movement, numbering by
 * e-invoice or e-archive series, sending through an integrator, and reading the PDFs and the
 * incoming invoices of a second company. SeedFirma turns the seeded company into an e-invoice and
 * e-archive sender with integrator credentials. It also stores one customer registered for
 * e-invoice and one who is not, an item with 20% VAT, a warehouse and the two number series. The
 * sending tests start a local integrator stub on port 5002 and register receivers in it with
 * Kayit. Every sending test disposes the stub when it ends.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Invoices and e-invoices (api/Invoice), with the integrator's stand-in on its port.</summary>
    public class InvoiceTests : ApiTestBase
    {
        /// <summary>
        /// The receiving label of the e-invoice customer. The same value goes on the customer card
        /// and into the stub registration, so the two must match.
        /// </summary>
        private const string EtiketB = "urn:mail:defaultpk@firmab.example";
        private Cari efaturaMusterisi, arsivMusterisi;
        private Malzeme vida;
        private string token;

        private void SeedFirma()
        {
            SeedAdmin();
            using (var erp = new Erp_EntitiyEntities())
            {
                var sirket = erp.Sirketler.Single();
                sirket.VNo = "1111111111";
                sirket.TicariUnvani = "A Ticaret Ltd";
                sirket.EntegratorKullaniciAdi = "firmaA";
                sirket.EntegratorSifre = "sifreA";
                sirket.EfaturaKullanicisi = true;
                sirket.EarsivKullanicisi = true;
                sirket.EfaturaGondericiEtiketi = "urn:mail:defaultgb@firmaa.example";
                erp.SaveChanges();
            }
            // SirketTuru 1 with a tax number and Efatura true puts this customer on the EFA
            // series. The archive customer (SirketTuru 0, TckNo, Efatura false) goes to ARS.
            efaturaMusterisi = new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "B Sanayi A.Ş.", Aktif = true, SirketTuru = 1, VergiNo = "2222222222", Efatura = true, EfaturaPkEtiketi = EtiketB, DovizTuru = 1 };
            arsivMusterisi = new Cari { SirketKodu = Sirket, Kodu = "C2", Adi = "Ali Veli", Aktif = true, SirketTuru = 0, TckNo = "12345678901", Efatura = false, Email = "ali@example.com", DovizTuru = 1 };
            vida = new Malzeme { SirketKodu = Sirket, Kodu = "M001", Adi = "Vida Kutusu", Aktif = true, Brm1 = "ADET", Kdv = 20m };
            // Series type 1 ("EFA") and type 2 ("ARS") both have length 16 and counter 0.
            Seed(efaturaMusterisi, arsivMusterisi, vida, new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "01", Adi = "Merkez", RehberSira = 1 },
                 new Dovizturleri { DovizTuru = 1, MerkezBankasıKodu = "TRY" },
                 new NumaraSablonu { SirketKodu = Sirket, ModulNo = 16, Islemtipi = 1, Onek = "EFA", Uzunluk = 16, No = 0 },
                 new NumaraSablonu { SirketKodu = Sirket, ModulNo = 16, Islemtipi = 2, Onek = "ARS", Uzunluk = 16, No = 0 });
            token = Token();
        }

        /// <summary>
        /// Posts one invoice line of miktar × 10 with 20% VAT. The default 10 units give 100 + 20 =
        /// 120, and 5 units give 60. BelgeId 0 creates a new invoice and a nonzero ID edits that
        /// invoice. turu sets the document type, 8 by default.
        /// </summary>
        private HttpResponseMessage Kaydet(Cari cari, string no, int belgeId = 0, decimal miktar = 10m, int turu = 8) => Post("api/Invoice/PostFaturaEkleVeyaDuzenle", new
        {
            BelgeId = belgeId, CariId = cari.CariId, No = no, Tarih = "2026-03-01", Vade = "2026-03-31", Turu = turu, EFaturaSenaryo = 0, EFaturaTipi = 0,
            Detay = new[] { new { MalzemeId = vida.MalzemeId, Miktar = miktar, Fiyat = 10m, KdvOrani = 20m, Brm = "ADET", BrmCarpan = 1m, BrmSira = 1, AmbarKodu = "01" } }
        }, token);

        /// <summary>
        /// Saves a new invoice and returns its ID, found by number, so the number must be unique in
        /// the table.
        /// </summary>
        private int KaydetVeId(Cari cari, string no)
        {
            var response = Kaydet(cari, no);
            Assert.True(response.IsSuccessStatusCode, response.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
                return erp.Belgeler.Single(b => b.No == no).BelgeId;
        }

        /// <summary>
        /// Registers a receiving company with the stub. The values are pasted into the JSON without
        /// escaping, so they must contain no quotes or backslashes.
        /// </summary>
        private static void Kayit(string kullanici, string vkn, string unvan, string etiket)
        {
            using (var client = new HttpClient())
            {
                var body = new StringContent("{\"kullanici\":\"" + kullanici + "\",\"vkn\":\"" + vkn + "\",\"unvan\":\"" + unvan + "\",\"etiket\":\"" + etiket + "\"}", Encoding.UTF8, "application/json");
                Assert.True(client.PostAsync("http://127.0.0.1:5002/kayit", body).Result.IsSuccessStatusCode);
            }
        }

        [Fact]
        public void An_invoice_is_saved_with_lines_and_account_movement_and_edited()
        {
            SeedFirma();
            int id = KaydetVeId(efaturaMusterisi, "FT2026000000001");
            // The edit to 5 units must bring the total and the movement down to 5 × 10 × 1.20 =
            // 60.
            Assert.Equal(HttpStatusCode.OK, Kaydet(efaturaMusterisi, "FT2026000000001", id, 5m).StatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                var belge = erp.Belgeler.Single();
                Assert.Equal(60m, belge.GenelToplam);
                Assert.True(belge.Efatura);
                Assert.Equal(5m, erp.BelgeDetaylari.Single(d => d.BelgeId == id).Miktar);
                // The invoice debits the customer with a type 28 movement for the gross total.
                var hareket = erp.CariHareketleri.Single(h => h.HareketBelgeId == id);
                Assert.Equal((short)28, hareket.Turu);
                Assert.Equal(60m, hareket.Borc);
            }
            // Saving again with turu 9 must carry the new type onto the lines.
            Assert.Equal(HttpStatusCode.OK, Kaydet(efaturaMusterisi, "FT2026000000001", id, 5m, turu: 9).StatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal((short)9, erp.BelgeDetaylari.Single(d => d.BelgeId == id).Turu);
            // A new invoice (BelgeId 0) that reuses an existing number is refused.
            Assert.Equal(HttpStatusCode.BadRequest, Kaydet(efaturaMusterisi, "FT2026000000001").StatusCode);
        }

        [Fact]
        public void The_next_number_and_the_lines_of_an_invoice()
        {
            SeedFirma();
            var numara = Json(Get("api/Invoice/GetFaturaNumaraGetir?type=8&cariId=" + efaturaMusterisi.CariId, token));
            // Counter 0 gives 1, padded after the "EFA" prefix to length 16. The e-invoice
            // customer gets the EFATURA content and the archive customer gets the ARS series.
            Assert.Equal("EFA0000000000001", (string)numara["FaturaNo"]);
            Assert.Equal("EFATURA", (string)numara["FaturaIcerigi"]);
            Assert.Equal("ARS0000000000001", (string)Json(Get("api/Invoice/GetFaturaNumaraGetir?type=8&cariId=" + arsivMusterisi.CariId, token))["FaturaNo"]);
            int id = KaydetVeId(efaturaMusterisi, "EFA0000000000001");
            var satirlar = Json(Get("api/Invoice/GetMobilErpDetayId?Id=" + id, token));
            Assert.Equal("M001", (string)satirlar.Single()["MalzemeKod"]);
        }

        [Fact]
        public void A_sent_e_invoice_reaches_the_receiving_company_and_both_see_its_pdf()
        {
            using (StartStub("entegrator_servisi.py", 5002))
            {
                SeedFirma();
                // Company 002 and its admin user b act as the receiver. The password is encrypted
                // with the user name as key, and b logs in later to read the incoming side.
                var kullaniciB = new Kullanicilar { KullaniciAdi = "b", ParolaKey = new Kutuphanem._CryptoEngine("b").Encrypt("1234", true), AktifSirket = "002", AdminYetki = true };
                Seed(new Sirketler { SirketKodu = "002", Adi = "B Sanayi A.Ş.", VNo = "2222222222", EntegratorKullaniciAdi = "firmaB", EntegratorSifre = "sifreB" }, kullaniciB);
                Seed(new KullaniciBolumYetki { KullaniciId = kullaniciB.ID, SirketNo = "002", BolumNo = "1", YetkiVar = true });
                // The receiver must be registered with the stub under the customer's label before
                // sending, or the stub has nowhere to deliver the invoice.
                Kayit("firmaB", "2222222222", "B Sanayi A.Ş.", EtiketB);

                int id = KaydetVeId(efaturaMusterisi, "EFA2026000000001");
                var gonder = Get("api/Invoice/GetGibFaturaGonder/" + id, token);
                Assert.True(gonder.IsSuccessStatusCode, gonder.Content.ReadAsStringAsync().Result);
                using (var erp = new Erp_EntitiyEntities())
                    Assert.True(erp.Belgeler.Find(id).GibeGonderildi);
                // Once GibeGonderildi is set, editing the invoice is refused.
                Assert.Equal(HttpStatusCode.BadRequest, Kaydet(efaturaMusterisi, "EFA2026000000001", id).StatusCode);

                var giden = Json(Get("api/Invoice/GetGidenEfaturalar?baslangicTarih=2026-03-01&bitisTarih=2026-03-31", token)).Single();
                Assert.Equal("EFA2026000000001", (string)giden["InvoiceNo"]);
                // 10 units × 10 plus 20% VAT gives the gross 120.
                Assert.Equal(120m, (decimal)giden["VergiDahilFiyat"]);
                string erpPdf = PdfText((string)Json(Post("api/Erp/InvoiceGetDocumentPdf", "EFA2026000000001", token))["Data"]);
                Assert.Contains("EFA2026000000001 ", erpPdf);
                Assert.Contains("Vida Kutusu", erpPdf);
                var gidenPdf = Get("api/Invoice/GetGidenEDokuman?No=EFA2026000000001", token);
                Assert.True(gidenPdf.IsSuccessStatusCode, gidenPdf.Content.ReadAsStringAsync().Result);
                // The outgoing document comes back base64-encoded, and its first four bytes must
                // be the PDF header.
                Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String((string)Json(gidenPdf))).Substring(0, 4));

                string tokenB = (string)Json(Post("api/RestLogin/Login", new { Email = "b", Parola = "1234", SirketNo = "002" }));
                // The query asks the integrator for incoming invoices and stores them for company
                // 002. Only after this does the list below contain the invoice.
                var sorgu = Get("api/Invoice/GetGelenFaturalarGibSorgula?baslangicTarih=2026-03-01&bitisTarih=2026-03-31", tokenB);
                Assert.True(sorgu.IsSuccessStatusCode, sorgu.Content?.ReadAsStringAsync().Result);
                var gelen = Json(Get("api/Invoice/GetGelenFaturalar?baslangicTarih=2026-03-01&bitisTarih=2026-03-31", tokenB)).Single();
                Assert.Equal("EFA2026000000001", (string)gelen["InvoiceNo"]);
                // The sender tax number is company A's VNo set in SeedFirma.
                Assert.Equal("1111111111", (string)gelen["GonderenVkno"]);
                Assert.Equal(120m, (decimal)gelen["VergiDahilFiyat"]);
                var gelenPdf = Get("api/Invoice/GetGelenEDokuman?No=EFA2026000000001", tokenB);
                Assert.True(gelenPdf.IsSuccessStatusCode, gelenPdf.Content.ReadAsStringAsync().Result);
                Assert.Contains("Vida Kutusu", PdfText((string)Json(gelenPdf)));

                // Each side approves its own copy, and each approval is checked on its own table.
                Assert.Equal(HttpStatusCode.OK, Post("api/Invoice/PutGelenEfaturaDurumGuncelleme", new { FaturaNo = "EFA2026000000001", Onaylandi = true }, tokenB).StatusCode);
                Assert.Equal(HttpStatusCode.OK, Post("api/Invoice/PutEFaturaDurumGuncelle", new { FaturaNo = "EFA2026000000001", Onaylandi = true }, token).StatusCode);
                using (var erp = new Erp_EntitiyEntities())
                {
                    Assert.True(erp.EfaturalarGelen.Single().YoneticiOnayi);
                    Assert.True(erp.Efaturalar.Single().YoneticiOnayi);
                }
            }
        }

        [Fact]
        public void An_invoice_to_an_unregistered_customer_goes_to_the_archive_and_its_pdf_is_local_without_integrator_user()
        {
            using (StartStub("entegrator_servisi.py", 5002))
            {
                SeedFirma();
                int id = KaydetVeId(arsivMusterisi, "ARS2026000000001");
                using (var erp = new Erp_EntitiyEntities())
                    Assert.Equal("EARSIVFATURA", erp.Belgeler.Find(id).EfaturaSenaryoText);
                var gonder = Get("api/Invoice/GetGibFaturaGonder/" + id, token);
                Assert.True(gonder.IsSuccessStatusCode, gonder.Content.ReadAsStringAsync().Result);
                var arsivListesi = Json(Get("api/Invoice/GetGidenEfaturalar?baslangicTarih=2026-03-01&bitisTarih=2026-03-31&earsiv=true", token));
                Assert.Equal("ARS2026000000001", (string)arsivListesi.Single()["InvoiceNo"]);
                var arsivPdf = Get("api/Invoice/GetGidenEDokuman?No=ARS2026000000001", token);
                Assert.True(arsivPdf.IsSuccessStatusCode, arsivPdf.Content.ReadAsStringAsync().Result);

                // The second archive invoice is never sent. After the integrator user name is
                // cleared, its PDF must still be produced without the integrator and contain the
                // item name.
                int ikinci = KaydetVeId(arsivMusterisi, "ARS2026000000002");
                using (var erp = new Erp_EntitiyEntities())
                {
                    erp.Sirketler.Single().EntegratorKullaniciAdi = null;
                    erp.SaveChanges();
                }
                var yerel = Get("api/Invoice/GetGidenEDokuman?No=ARS2026000000002", token);
                Assert.True(yerel.IsSuccessStatusCode, yerel.Content.ReadAsStringAsync().Result);
                Assert.Contains("Vida Kutusu", PdfText((string)Json(yerel)));
            }
        }

        [Fact]
        public void The_e_invoice_registration_query_gives_the_customers_label()
        {
            using (StartStub("entegrator_servisi.py", 5002))
            {
                SeedFirma();
                Kayit("firmaB", "2222222222", "B Sanayi A.Ş.", EtiketB);
                var etiketler = Json(Get("api/CurrentAccounts/GetCariMukellefiyetSorgula/" + efaturaMusterisi.CariId, token));
                Assert.Equal(EtiketB, (string)etiketler.Single()["PK_Etiketi"]);
                // The archive customer is not registered with the stub, so the query for it is
                // refused.
                Assert.Equal(HttpStatusCode.BadRequest, Get("api/CurrentAccounts/GetCariMukellefiyetSorgula/" + arsivMusterisi.CariId, token).StatusCode);
            }
        }
    }
}
