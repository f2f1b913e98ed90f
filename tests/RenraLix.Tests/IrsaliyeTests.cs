/*
 * Tests api/Irsaliye for despatch notes: numbering, saving and editing against order lines,
 * purchase-return notes with photos and dispatch marking, sending an e-despatch, and listing sent
 * and incoming e-despatches. SeedFirma must run first in each test, since it fills the company's
 * tax and integrator fields, seeds the customer, item, warehouse, driver and carrier into the
 * fields below, and stores the token. Kaydet posts a one-line note built from those fields, and
 * KaydetVeGetir saves one and reads the stored row back by its number. The sending test runs its
 * steps inside a StartStub using block on port 5002.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Despatch notes and e-despatch (api/Irsaliye), with the integrator's stand-in on its port.</summary>
    public class IrsaliyeTests : ApiTestBase
    {
        /// <summary>
        /// Set by SeedFirma and read by Kaydet and the tests; they hold the keys filled in by Seed.
        /// </summary>
        private Cari musteri;
        private Malzeme vida;
        private MalzemeAmbarlari merkez;
        private TasiyiciPersoneller sofor;
        private TasiyiciFirma firma;
        private string token;

        private void SeedFirma()
        {
            SeedAdmin();
            using (var erp = new Erp_EntitiyEntities())
            {
                var sirket = erp.Sirketler.Single();
                // The company row created by SeedAdmin is edited in place to give it a tax number,
                // title, integrator credentials and sender label.
                sirket.VNo = "1111111111";
                sirket.TicariUnvani = "A Ticaret Ltd";
                sirket.EntegratorKullaniciAdi = "firmaA";
                sirket.EntegratorSifre = "sifreA";
                sirket.EfaturaGondericiEtiketi = "urn:mail:defaultgb@firmaa.example";
                erp.SaveChanges();
            }
            // The customer is flagged EIrsaliye and has a PK label; the sending test passes its id
            // to the number call and gets the EIR template.
            musteri = new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "B Sanayi A.Ş.", Aktif = true, SirketTuru = 1, VergiNo = "2222222222", EIrsaliye = true, EfaturaPkEtiketi = "urn:mail:defaultpk@firmab.example", DovizTuru = 1 };
            vida = new Malzeme { SirketKodu = Sirket, Kodu = "M001", Adi = "Vida Kutusu", Aktif = true, Brm1 = "ADET", Kdv = 20m };
            merkez = new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "01", Adi = "Merkez", RehberSira = 1 };
            sofor = new TasiyiciPersoneller { SirketKodu = Sirket, Adi = "Ali", Soyadi = "Şoför", Plaka = "34 AB 12", TckNo = "12345678901", Aktif = true };
            firma = new TasiyiciFirma { SirketKodu = Sirket, Adi = "Kargo A.Ş.", Kodu = "K1", VergiNo = "4444444444", Aktif = true };
            Seed(musteri, vida, merkez, sofor, firma, new Dovizturleri { DovizTuru = 1, MerkezBankasıKodu = "TRY" },
                 new NumaraSablonu { SirketKodu = Sirket, ModulNo = 3, Islemtipi = 18, Onek = "IRS", Uzunluk = 10, No = 0 });
            token = Token();
        }

        /// <summary>
        /// Posts one line of miktar units (4 by default) of the item from warehouse 01 at 10 each
        /// with 20% VAT. Id 0 creates a note, a stored Id edits it, and siparisRef links the line
        /// to an order line.
        /// </summary>
        private HttpResponseMessage Kaydet(string url, string no, short turu, int id = 0, decimal miktar = 4m, int siparisRef = 0) => Post(url, new
        {
            Id = id, No = no, CariId = musteri.CariId, Tarih = "2026-03-02", Vade = "2026-03-02", Turu = turu, Aciklama = "Sevk", TasiyiciPersonelId = sofor.Id, TasiyiciFirmaId = firma.Id,
            Detay = new[] { new { MalzemeId = vida.MalzemeId, AmbarKodu = "01", Miktar = miktar, Fiyat = 10m, KdvOrani = 20m, Brm = "ADET", BrmSira = 1, BrmCarpan = 1m, SiparisRef = siparisRef } }
        }, token);

        private MalzemeFisleri KaydetVeGetir(string url, string no, short turu, int siparisRef = 0)
        {
            var response = Kaydet(url, no, turu, siparisRef: siparisRef);
            // The response body is the failure message, so a refused save shows its reason.
            Assert.True(response.IsSuccessStatusCode, response.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
                return erp.MalzemeFisleri.Single(f => f.No == no);
        }

        [Fact]
        public void A_despatch_note_is_saved_with_its_stock_lines_edited_and_numbered()
        {
            SeedFirma();
            // The preview is the template's counter plus one, padded to ten characters.
            Assert.Equal("IRS0000001", (string)Json(Get("api/Irsaliye/GetIrsaliyeNumaraGetir?type=18", token))["numara"]);
            // An order line of 10 units that the note's line refers to through siparisRef.
            var siparisSatiri = new SiparisDetaylari { SirketKodu = Sirket, SiparisId = 1, MalzemeId = vida.MalzemeId, Miktar = 10m, AnaMiktari = 10m };
            Seed(siparisSatiri);
            var irsaliye = KaydetVeGetir("api/Irsaliye/CreateOrUpdateIrsaliye", "IRS0000001", 18, siparisSatiri.ID);
            // Saving with the previewed number advances the counter, so the next preview is
            // IRS0000002.
            Assert.Equal("IRS0000002", (string)Json(Get("api/Irsaliye/GetIrsaliyeNumaraGetir?type=18", token))["numara"]);
            // Editing the same note to 6 units replaces the quantity: the order line's fulfilled
            // amount ends at 6, not 4 + 6 = 10.
            Assert.Equal(HttpStatusCode.OK, Kaydet("api/Irsaliye/CreateOrUpdateIrsaliye", "IRS0000001", 18, irsaliye.Id, 6m, siparisSatiri.ID).StatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Equal(6m, erp.SiparisDetaylari.Single().GerceklesenMiktar);
                var satir = erp.BelgeDetaylari.Single(d => d.BelgeId == irsaliye.Id);
                Assert.Equal(6m, satir.Miktar);
                Assert.Equal(-1, (int)satir.GirisCikisKodu);
            }
            // Lines read back by the note's Id carry the item code.
            var satirlar = Json(Get("api/Irsaliye/GetMobilErpDetayId?Id=" + irsaliye.Id, token));
            Assert.Equal("M001", (string)satirlar.First()["MalzemeKod"]);
        }

        [Fact]
        public void A_purchase_return_note_takes_photos_and_is_then_marked_for_dispatch()
        {
            SeedFirma();
            // Posted with Turu 8, the return note is stored with Turu 16.
            var iade = KaydetVeGetir("api/Irsaliye/CreateOrUpdateAlimIadeIrsaliye", "IAD0000001", 8);
            Assert.Equal((short)16, iade.Turu);
            // The settings report FotografZorunlu as false.
            Assert.False((bool)Json(Get("api/Irsaliye/GetAlimIadeAyarlari", token))["FotografZorunlu"]);
            // Marking the note before any photo is uploaded is refused with BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Post("api/Irsaliye/PostAlimIadeyiSevkAmacliIsaretle?id=" + iade.Id, null, token).StatusCode);

            // The upload is built by hand as multipart form data under the field name dosya, with
            // the token sent in the Auth header.
            var foto = new MultipartFormDataContent();
            var resim = new ByteArrayContent(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 });
            resim.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            foto.Add(resim, "dosya", "iade.jpg");
            var request = new HttpRequestMessage(HttpMethod.Post, "api/Irsaliye/PostIrsaliyeFotografi?belgeId=" + iade.Id) { Content = foto };
            request.Headers.Add("Auth", token);
            var yukleme = Client.SendAsync(request).Result;
            Assert.True(yukleme.IsSuccessStatusCode, yukleme.Content.ReadAsStringAsync().Result);
            // The server assigns the stored file name, and that name is then used to list and
            // download the photo.
            string dosyaAdi = (string)Json(yukleme)["DosyaAdi"];
            var fotolar = Json(Get("api/Irsaliye/GetIrsaliyeFotograflari?belgeId=" + iade.Id, token));
            Assert.Equal(dosyaAdi, (string)fotolar.Single()["DosyaAdi"]);
            var indir = Get("api/Irsaliye/GetIrsaliyeFotografi?belgeId=" + iade.Id + "&dosyaAdi=" + dosyaAdi, token);
            // The download returns exactly the uploaded bytes.
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 }, indir.Content.ReadAsByteArrayAsync().Result);
            // With a photo stored, the same marking now succeeds.
            var isaret = Post("api/Irsaliye/PostAlimIadeyiSevkAmacliIsaretle?id=" + iade.Id, null, token);
            Assert.True(isaret.IsSuccessStatusCode, isaret.Content?.ReadAsStringAsync().Result);

        }

        [Fact]
        public void A_sent_e_despatch_is_listed_and_its_pdf_shows_the_lines()
        {
            // Started before seeding and disposed when the using block ends, so every call in the
            // block runs while it listens on port 5002.
            using (StartStub("entegrator_servisi.py", 5002))
            {
                SeedFirma();
                // E-despatch numbering: module 16, type 10, prefix EIR, length 16.
                Seed(new NumaraSablonu { SirketKodu = Sirket, ModulNo = 16, Islemtipi = 10, Onek = "EIR", Uzunluk = 16, No = 0 });
                string numara = "api/Irsaliye/GetIrsaliyeNumaraGetir?type=18&cariId=" + musteri.CariId;
                // With the e-despatch customer's id given, type 18 numbering comes from the EIR
                // template instead of IRS.
                Assert.Equal("EIR0000000000001", (string)Json(Get(numara, token))["numara"]);
                var irsaliye = KaydetVeGetir("api/Irsaliye/CreateOrUpdateIrsaliye", "EIR0000000000001", 18);
                Assert.Equal("EIR0000000000002", (string)Json(Get(numara, token))["numara"]);
                // The note is marked for dispatch before it is sent.
                Assert.Equal(HttpStatusCode.OK, Post("api/Irsaliye/PostIrsaliyeyiSevkAmacliIsaretle?id=" + irsaliye.Id, null, token).StatusCode);
                // another company's e-despatch with the same number and scenario stays its own
                Seed(new EIrsaliyeler { SirketKodu = "999", IrsaliyeNo = "EIR0000000000001", ProfileID = string.IsNullOrEmpty(irsaliye.EirsaliyeSenaryoText) ? "TEMELIRSALIYE" : irsaliye.EirsaliyeSenaryoText, UUID = Guid.NewGuid().ToString() });
                // Sending by number must flag only the test company's row as GibeGonderildi, not
                // the company 999 row with the same number.
                var gonder = Post("api/Irsaliye/EIrsaliyeGonder?No=EIR0000000000001", null, token);
                Assert.True(gonder.IsSuccessStatusCode, gonder.Content?.ReadAsStringAsync().Result);
                string uuid;
                using (var erp = new Erp_EntitiyEntities())
                {
                    Assert.True(erp.EIrsaliyeler.Single(e => e.SirketKodu == Sirket).GibeGonderildi);
                    Assert.NotEqual(true, erp.EIrsaliyeler.Single(e => e.SirketKodu == "999").GibeGonderildi);
                    uuid = erp.EIrsaliyeler.Single(e => e.SirketKodu == Sirket).UUID;
                }
                // Once sent, the note can no longer be edited, and a second send is refused.
                Assert.Equal(HttpStatusCode.BadRequest, Kaydet("api/Irsaliye/CreateOrUpdateIrsaliye", "EIR0000000000001", 18, irsaliye.Id, 6m).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, Post("api/Irsaliye/EIrsaliyeGonder?No=EIR0000000000001", null, token).StatusCode);
                // The refused resend leaves the stored UUID unchanged.
                using (var erp = new Erp_EntitiyEntities())
                    Assert.Equal(uuid, erp.EIrsaliyeler.Single(e => e.SirketKodu == Sirket).UUID);
                // The date range covering the note returns only this company's sent e-despatch.
                var giden = Json(Get("api/Irsaliye/GetGidenEIrsaliyeler?baslangicTarih=2026-03-01&bitisTarih=2026-03-31", token));
                Assert.Equal("EIR0000000000001", (string)giden.Single()["IrsaliyeNo"]);
                var pdf = Get("api/Irsaliye/GetEDokuman?No=EIR0000000000001", token);
                Assert.True(pdf.IsSuccessStatusCode, pdf.Content.ReadAsStringAsync().Result);
                // The response is a JSON string passed to PdfText, and the item name must appear
                // in the extracted text.
                Assert.Contains("Vida Kutusu", PdfText((string)Json(pdf)));
            }
        }

        [Fact]
        public void Incoming_e_despatches_are_listed()
        {
            SeedFirma();
            // Two incoming notes, one dated inside the requested range and one outside it.
            Seed(new EIrsaliyelerGelen { SirketKodu = Sirket, IrsaliyeNo = "GLN0000001", UUID = Guid.NewGuid().ToString(), IssueDate = new DateTime(2026, 3, 5), GonderenUnvani = "Tedarikçi", GonderenVkno = "3333333333" },
                 new EIrsaliyelerGelen { SirketKodu = Sirket, IrsaliyeNo = "GLN0000002", UUID = Guid.NewGuid().ToString(), IssueDate = new DateTime(2026, 5, 5) });
            var gelen = Json(Get("api/Irsaliye/GetGelenEIrsaliyeler?baslangicTarih=2026-03-01&bitisTarih=2026-03-31", token));
            // Only the note in range is returned, with GonderenUnvani exposed as Unvan.
            Assert.Equal("Tedarikçi", (string)gelen.Single()["Unvan"]);
        }
    }
}
