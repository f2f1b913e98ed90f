/*
 * Tests the external invoice import under api/Erp, where InvoiceAdd builds the account, items,
 * invoice, stock lines and movements from one JSON body, and what else it writes depends on
 * OdemeTuru. SeedInvoiceSetup must run first: it seeds an admin, warehouse 01, cash register 100
 * and numbering templates for invoices and cash vouchers, then returns a token. Later tests cancel
 * an imported invoice, fetch its stored XML and list active accounts. Results are read from the
 * hata and Data fields of the response envelope.
 */
using System;
using System.Linq;
using System.Net;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>The external invoice import (api/Erp/Invoice*) and the account list.</summary>
    public class ErpInvoiceTests : ApiTestBase
    {
        /// <summary>
        /// Both templates start at No 0 with length 6, so the first invoice and cash voucher are
        /// numbered FT0001 and KT0001, each prefix plus a padded number six characters long.
        /// </summary>
        private string SeedInvoiceSetup()
        {
            SeedAdmin();
            Seed(new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "01", RehberSira = 1 },
                 new KasaKarti { SirketKodu = Sirket, KasaKodu = "100", Adi = "Merkez Kasa" },
                 new NumaraSablonu { SirketKodu = Sirket, ModulNo = 3, Islemtipi = 8, Onek = "FT", Uzunluk = 6, No = 0 },
                 new NumaraSablonu { SirketKodu = Sirket, ModulNo = 4, Islemtipi = 1, Onek = "KT", Uzunluk = 6, No = 0 });
            return Token();
        }

        /// <summary>
        /// One invoice with a single line whose amounts agree (10 × 10 = 100 net, 20 VAT, 120
        /// total); only odemeTuru varies between tests.
        /// </summary>
        private static object Invoice(int odemeTuru) => new
        {
            OdemeTuru = odemeTuru,
            Tarih = "2026-03-01",
            CariKodu = "C001",
            CariAdi = "Yeni Müşteri",
            VergiNo = "1234567890",
            Turu = 8,
            DovizTuru = 1,
            DovizKuru = 1m,
            ToplamNet = 100m,
            ToplamKdv = 20m,
            GenelToplam = 120m,
            BelgeDetaylari = new[]
            {
                new { MalzemeKod = "M001", MalzemeAd = "Vida", Brm = "ADET", Miktar = 10m, BrmFiyati = 10m, Net = 100m, Kdv = 20m, KdvOran = 20m, GenelTutar = 120m }
            }
        };

        [Fact]
        public void InvoiceAdd_with_cash_payment_creates_the_account_item_invoice_and_cash_voucher()
        {
            string token = SeedInvoiceSetup();
            var body = Json(Post("api/Erp/InvoiceAdd", Invoice(1), token));
            Assert.False((bool)body["hata"], body.ToString());
            // Data carries the invoice number taken from the template.
            Assert.Equal("FT0001", (string)body["Data"]);
            using (var erp = new Erp_EntitiyEntities())
            {
                var cari = erp.Cariler.Single();
                // Account C001 does not exist beforehand, so the import creates it, with
                // SirketTuru 1.
                Assert.Equal(1, cari.SirketTuru);
                var belge = erp.Belgeler.Single();
                Assert.Equal(120m, belge.GenelToplam);
                var detay = erp.BelgeDetaylari.Single();
                Assert.Equal(erp.Malzemeler.Single(m => m.Kodu == "M001").MalzemeId, detay.MalzemeId);
                // The invoice's stock line is stored with GirisCikisKodu -1 and the item created
                // for code M001.
                Assert.Equal(-1, (int)detay.GirisCikisKodu);
                var satis = erp.CariHareketleri.Single(h => h.HareketModul == 3);
                Assert.Equal((short)28, satis.Turu);
                Assert.Equal(120m, satis.Borc);
                var kasa = erp.KasaFisleri.Single();
                Assert.Equal("KT0001", kasa.No);
                // The invoice points to its cash voucher through KasaHareketId; the cash movement
                // credits the same 120 that the sales movement debits.
                Assert.Equal(belge.KasaHareketId, kasa.ID);
                var tahsilat = erp.CariHareketleri.Single(h => h.HareketModul == 4);
                Assert.Equal(120m, tahsilat.Alacak);
                // After one import the invoice template's counter has moved from 0 to 1.
                Assert.Equal(1, erp.NumaraSablonu.Single(n => n.ModulNo == 3).No);
            }
        }

        [Fact]
        public void InvoiceAdd_with_transfer_payment_writes_the_transfer_slip_to_the_card_account()
        {
            string token = SeedInvoiceSetup();
            // For OdemeTuru 2 an account Z10001 is seeded; the import writes a Turu 91 slip with
            // two movements, and 120 is debited to that account.
            Seed(new Cari { SirketKodu = Sirket, Kodu = "Z10001", Adi = "Kredi Kartı", Aktif = true });
            Assert.False((bool)Json(Post("api/Erp/InvoiceAdd", Invoice(2), token))["hata"]);
            using (var erp = new Erp_EntitiyEntities())
            {
                var fis = erp.CariHareketFisleri.Single();
                Assert.Equal((short)91, fis.Turu);
                var virman = erp.CariHareketleri.Where(h => h.HareketModul == 2 && h.HareketBelgeId == fis.ID).ToList();
                Assert.Equal(2, virman.Count);
                Assert.Equal(120m, virman.Single(h => h.CariId == erp.Cariler.Single(c => c.Kodu == "Z10001").CariId).Borc);
            }
        }

        [Fact]
        public void InvoiceAdd_refuses_an_invoice_without_an_account_code()
        {
            string token = SeedInvoiceSetup();
            // A body without CariKodu gets hata true, and no invoice is stored.
            var body = Json(Post("api/Erp/InvoiceAdd", new { Tarih = "2026-03-01", Turu = 8, BelgeDetaylari = new object[0] }, token));
            Assert.True((bool)body["hata"]);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Empty(erp.Belgeler);
            // nor a cash invoice when the company has no register 100, before anything is saved
            using (var erp = new Erp_EntitiyEntities())
            {
                // Removing every cash register makes a cash invoice (OdemeTuru 1) fail with
                // BadRequest, and the empty Belgeler afterwards shows the check happens before the
                // invoice is saved.
                erp.KasaKartlari.RemoveRange(erp.KasaKartlari);
                erp.SaveChanges();
            }
            Assert.Equal(HttpStatusCode.BadRequest, Post("api/Erp/InvoiceAdd", Invoice(1), token).StatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Empty(erp.Belgeler);
        }

        [Fact]
        public void An_imported_invoice_can_be_cancelled_and_its_xml_and_pdf_asked_for()
        {
            string token = SeedInvoiceSetup();
            // OdemeTuru 0 imports without a payment; the returned number is used by the calls
            // below.
            string no = (string)Json(Post("api/Erp/InvoiceAdd", Invoice(0), token))["Data"];
            // Before any Efaturalar row exists, the PDF request is a BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Post("api/Erp/InvoiceGetDocumentPdf", no, token).StatusCode);
            // Two stored documents share the number, one under company 999; the XML call must
            // return the one of the token's company.
            Seed(new Efaturalar { SirketKodu = "999", FaturaNo = no, XmlUbl = new byte[] { 1 } }, new Efaturalar { SirketKodu = Sirket, FaturaNo = no, XmlUbl = new byte[] { 60, 120, 62 } });
            var xml = Json(Post("api/Erp/InvoiceGetDocumentXml", no, token));
            // Data is the stored XmlUbl bytes encoded as Base64.
            Assert.Equal(Convert.ToBase64String(new byte[] { 60, 120, 62 }), (string)xml["Data"]);
            Assert.False((bool)Json(Post("api/Erp/InvoiceCancel", no, token))["hata"]);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(1, erp.Belgeler.Single().Durumu);
            // After cancellation the PDF call reports hata true in the envelope.
            Assert.True((bool)Json(Post("api/Erp/InvoiceGetDocumentPdf", no, token))["hata"]);
            // An unknown invoice number gives BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Post("api/Erp/InvoiceCancel", "YOK", token).StatusCode);
        }

        [Fact]
        public void CustomersAccotunGetAll_lists_the_active_accounts()
        {
            string token = SeedInvoiceSetup();
            Seed(new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "Aktif", Aktif = true },
                 new Cari { SirketKodu = Sirket, Kodu = "C2", Adi = "Pasif", Aktif = false });
            // Of the two seeded accounts only the active one is listed.
            var body = Json(Post("api/Erp/CustomersAccotunGetAll", "", token));
            Assert.Equal("C1", (string)body["Data"].Single()["Kodu"]);
        }
    }
}
