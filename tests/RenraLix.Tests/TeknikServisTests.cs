/*
 * Runs the technical service endpoints under Yol, plus the mobile ServiceV1 endpoints. SeedServis
 * seeds the admin, an item, a technician and a ticket number template. YeniFis builds a ticket
 * that asks the server to open a new customer and a new serial. Tests post that ticket through the
 * base helpers, read the JSON result with Tamam, and check the stored rows through fresh
 * Erp_EntitiyEntities contexts. This covers numbering, line rewriting on edit, duplicate checks,
 * deletion rules and the mobile user's own open tickets.
 */
using System;
using System.Linq;
using System.Net.Http;
using ErpEntityLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Technical service tickets: save with a new customer and serial, read, edit, delete; the mobile user's tickets.</summary>
    public class TeknikServisTests : ApiTestBase
    {
        /// <summary>
        /// Route prefix shared by every ticket call except the ServiceV1 ones.
        /// </summary>
        private const string Yol = "api/TeknikServis/";
        private Malzeme malzeme;
        private Personel teknisyen;
        private string token;

        private void SeedServis()
        {
            SeedAdmin();
            malzeme = new Malzeme { SirketKodu = Sirket, Kodu = "KOMBI", Adi = "Kombi" };
            teknisyen = new Personel { SirketKodu = Sirket, Adi = "Usta Ali", EklemeZamani = DateTime.Now, DuzeltmeZamani = DateTime.Now, DogumTarihi = DateTime.Today };
            // Template for module 29, type 1, with prefix "TS", length 6 and counter 4. The first
            // ticket is numbered TS0005 and the counter is left at 5.
            Seed(malzeme, teknisyen, new NumaraSablonu { SirketKodu = Sirket, ModulNo = 29, Islemtipi = 1, Onek = "TS", Uzunluk = 6, No = 4 });
            token = Token();
        }

        /// <summary>
        /// CariKayitli false with YeniSeriNo true makes the save create customer M001 and serial
        /// SN1. There are two spent-material lines: Tip 1 with 2 units at 50, and Tip 2 with 3
        /// units at 100. There is also one base64 image and one base64 document. No defaults to
        /// null so the server assigns the number.
        /// </summary>
        private object YeniFis(int id = 0, string no = null) => new
        {
            Id = id, No = no, CariKayitli = false, CariKodu = "M001", CariAdi = "Veli Yılmaz", CariTcVkNo = "12345678901",
            YeniSeriNo = true, SeriNo = "SN1", MalzemeId = malzeme.MalzemeId, Turu = 1, DurumKodu = 4, ServisTipiKodu = 1,
            TeknisyenId = teknisyen.PersonelId, Konu = "Kombi arızası", ArizaSebebi = "Pompa",
            HarcananMalzeme = new[] { new { MalzemeId = malzeme.MalzemeId, Miktar = 2m, Fiyat = 50m, Tip = 1 }, new { MalzemeId = malzeme.MalzemeId, Miktar = 3m, Fiyat = 100m, Tip = 2 } },
            ResimlerBase64 = new[] { "AQID" },
            Dokumanlar = new[] { new { DosyaAdi = "fatura", Uzanti = ".pdf", BelgeBase64 = "BAUG", Aciklama = "ek" } }
        };

        [Fact]
        public void Yeni_fis_cari_ve_seriyi_acar_numaralanir_ve_satirlariyla_kaydedilir()
        {
            SeedServis();
            int id = (int)Tamam(Post(Yol + "PostCreateOrUpdateTeknikServisFis", YeniFis(), token));

            var liste = Tamam(Get(Yol + "GetAllTeknikServisFisi", token)).Single();
            // DurumKodu 4 is listed with the status text "Tamir Ediliyor". The technician's and
            // the item's names are resolved from their ids.
            Assert.Equal(new object[] { id, "TS0005", 4, "Tamir Ediliyor", "Veli Yılmaz", "SN1", "Kombi", "Usta Ali", "Pompa" },
                new object[] { (int)liste["Id"], (string)liste["FisNo"], (int)liste["DurumKodu"], (string)liste["Durumu"], (string)liste["CariAdi"], (string)liste["SeriNo"], (string)liste["MalzemeAdi"], (string)liste["Teknisyen"], (string)liste["ArizaSebebi"] });
            Assert.Equal("SN1", (string)Tamam(Get(Yol + "GetAllTeknikServisMalzemeler", token)).Single()["SeriNo"]);
            using (var erp = new Erp_EntitiyEntities())
            {
                var cari = erp.Cariler.Single();
                // The created customer keeps the given tax number, has SirketTuru 0 and is marked
                // "MobilApp" in Ozelkod1.
                Assert.Equal(new object[] { "12345678901", 0, "MobilApp" }, new object[] { cari.TckNo, cari.SirketTuru, cari.Ozelkod1 });
                Assert.Equal(cari.CariId, erp.TeknikServisMalzemeler.Single().CariId);
                // ServisTipiKodu 1 is stored with the service type name "Garanti".
                Assert.Equal("Garanti", erp.TeknikServisFisi.Single().ServisTipi);
                // A part line has no price; a service line counts once at its price.
                Assert.Equal(new[] { "1 2 0", "2 1 100" }, erp.TeknikServisFisDetaylari.ToList().Select(d => $"{d.Tur} {d.Miktar:0} {d.BirimFiyat:0}").OrderBy(t => t));
                // The base64 image and document are stored as decoded bytes.
                Assert.Equal(new byte[] { 1, 2, 3 }, erp.TeknikServisFisGaleriResimleri.Single().img1);
                Assert.Equal(new byte[] { 4, 5, 6 }, erp.TeknikServisFisiDokumanBelge.Single().Belge);
                // One new ticket moves the counter from 4 to 5.
                Assert.Equal(5, erp.NumaraSablonu.Single().No);
                // Saving writes exactly one log row for module 29.
                Assert.Single(erp.Log.Where(l => l.ModuleNo == 29));
            }
        }

        [Fact]
        public void Fis_detaylari_resimleri_ve_dokumanlariyla_okunur()
        {
            SeedServis();
            int id = (int)Tamam(Post(Yol + "PostCreateOrUpdateTeknikServisFis", YeniFis(), token));

            // Reads the ticket back with its lines, images and documents; images and documents
            // come back as base64 again.
            var fis = Tamam(Get(Yol + "GetTeknikServisFisiById/" + id, token));
            Assert.Equal(new object[] { "TS0005", 4, 1, "M001", "SN1", "Kombi" },
                new object[] { (string)fis["FisNo"], (int)fis["DurumKodu"], (int)fis["ServisTipiKodu"], (string)fis["CariKodu"], (string)fis["SeriNo"], (string)fis["MalzemeAdi"] });
            // Spent materials are named from the serial cards of their item.
            Assert.Equal(new[] { "1 Kombi 2 0", "2 Kombi 1 100" }, fis["HarcananMalzemeler"].Select(d => $"{d["Tur"]} {d["MalzemeAdi"]} {(decimal)d["Miktar"]:0} {(decimal)d["BirimFiyat"]:0}").OrderBy(t => t));
            Assert.Equal("AQID", (string)fis["Resimler"].Single()["ResimBase64"]);
            var belge = fis["Dokumanlar"].Single();
            Assert.Equal(new[] { "BAUG", "fatura", ".pdf" }, new[] { (string)belge["BelgeBase64"], (string)belge["DosyaAdi"], (string)belge["Uzanti"] });
            // An unknown ticket id returns status 400.
            Assert.Equal(400, (int)Get(Yol + "GetTeknikServisFisiById/999", token).StatusCode);
        }

        [Fact]
        public void Duzenleme_satirlari_yeniden_yazar_ve_cakisan_kayitlar_reddedilir()
        {
            SeedServis();
            int id = (int)Tamam(Post(Yol + "PostCreateOrUpdateTeknikServisFis", YeniFis(), token));
            // The same serial, customer code or ticket number again is refused.
            Assert.Contains("seri numarası", Post(Yol + "PostCreateOrUpdateTeknikServisFis", YeniFis(), token).Content.ReadAsStringAsync().Result);
            // A JObject lets single fields be switched off, so each duplicate check below is
            // reached in turn. The number is set to the one already used, TS0005.
            var istek = JObject.FromObject(YeniFis(0, "TS0005"));
            // With no new serial requested, the serial check is skipped and the existing customer
            // code M001 is refused next.
            istek["YeniSeriNo"] = false;
            Assert.Contains("cari kodu mevcuttur", Post(Yol + "PostCreateOrUpdateTeknikServisFis", istek, token).Content.ReadAsStringAsync().Result);
            // With the customer marked as registered, the customer check is skipped and the reused
            // ticket number is refused.
            istek["CariKayitli"] = true;
            Assert.Contains("servis fişi kullanın", Post(Yol + "PostCreateOrUpdateTeknikServisFis", istek, token).Content.ReadAsStringAsync().Result);

            // An edit writes the lines again.
            istek["Id"] = id;
            // Status 6 is stored as "Teslim Edildi - Kapandı".
            istek["DurumKodu"] = 6;
            // A single line replaces the two original ones; the count check below shows the old
            // lines were removed.
            istek["HarcananMalzeme"] = new JArray(new JObject { ["MalzemeId"] = malzeme.MalzemeId, ["Miktar"] = 1, ["Tip"] = 1 });
            // A null image list empties the gallery. The document, not sent again in a new form,
            // stays as one row.
            istek["ResimlerBase64"] = null;
            Assert.Equal(id, (int)Tamam(Post(Yol + "PostCreateOrUpdateTeknikServisFis", istek, token)));
            using (var erp = new Erp_EntitiyEntities())
            {
                var fis = erp.TeknikServisFisi.Single();
                Assert.Equal(new object[] { "TS0005", "Teslim Edildi - Kapandı" }, new object[] { fis.FisNo, fis.Durumu });
                Assert.Single(erp.TeknikServisFisDetaylari);
                Assert.Empty(erp.TeknikServisFisGaleriResimleri);
                Assert.Single(erp.TeknikServisFisiDokumanBelge);
                // Editing keeps the ticket number and does not advance the counter.
                Assert.Equal(5, erp.NumaraSablonu.Single().No);
            }
        }

        [Fact]
        public void Fis_satirlariyla_silinir_faturalanmis_fis_silinmez()
        {
            SeedServis();
            int id = (int)Tamam(Post(Yol + "PostCreateOrUpdateTeknikServisFis", YeniFis(), token));
            // An invoiced ticket seeded directly, with no lines, images or documents of its own.
            var faturali = new TeknikServisFisi { SirketKodu = Sirket, FisNo = "F1", Faturalandi = true };
            Seed(faturali);

            // Deleting an invoiced ticket is refused with a message.
            Assert.Contains("Faturalanmış", Post(Yol + "PostRemoveServisFisi/" + faturali.Id, null, token).Content.ReadAsStringAsync().Result);
            Assert.True(Post(Yol + "PostRemoveServisFisi/" + id, null, token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                // Only the invoiced ticket remains. Since it had no child rows, the empty tables
                // show the deleted ticket's lines, images and documents went with it.
                Assert.Equal(faturali.Id, erp.TeknikServisFisi.Single().Id);
                Assert.Empty(erp.TeknikServisFisDetaylari);
                Assert.Empty(erp.TeknikServisFisGaleriResimleri);
                Assert.Empty(erp.TeknikServisFisiDokumanBelge);
            }
        }

        [Fact]
        public void Mobil_kullanici_kendi_acik_fislerini_gorur_ve_kaydeder()
        {
            SeedServis();
            var cari = new Cari { SirketKodu = Sirket, Kodu = "M9", Adi = "Ayşe", Tel1 = "555", CepTel = "532" };
            Seed(cari);
            // Opens a ticket for the customer as the token's mobile user.
            Tamam(Post("api/ServiceV1/Post", new { Konu = "Klima", CariId = cari.CariId, Aciklama = "Soğutmuyor" }, token));
            int kullanici;
            using (var erp = new Erp_EntitiyEntities())
                kullanici = erp.Kullanicilar.Single().ID;
            // Closed tickets and other users' tickets are left out.
            Seed(new TeknikServisFisi { SirketKodu = Sirket, MobilKullaniciId = kullanici, DurumKodu = 6, ServisKonusu = "Kapalı" },
                new TeknikServisFisi { SirketKodu = Sirket, MobilKullaniciId = kullanici + 1, ServisKonusu = "Başkası" });

            // Single() shows that only the user's own open ticket is returned.
            var fis = Tamam(Get("api/ServiceV1/Get", token)).Single();
            // A new mobile ticket shows the status "Mobil Servis Açıldı". The customer name and
            // both phone numbers come from the customer record.
            Assert.Equal(new object[] { "Klima", "Mobil Servis Açıldı", "Ayşe", "555", "532" }, new object[] { (string)fis["ServisKonusu"], (string)fis["Durumu"], (string)fis["MusteriAdi"], (string)fis["MusteriTel"], (string)fis["MusteriCepTel"] });

            // Posting with the ticket's Id updates its subject instead of opening a second ticket.
            Tamam(Post("api/ServiceV1/Post", new { Id = (int)fis["Id"], Konu = "Klima bakımı", CariId = cari.CariId }, token));
            Assert.Equal("Klima bakımı", (string)Tamam(Get("api/ServiceV1/Get", token)).Single()["ServisKonusu"]);
            // An Id that matches no ticket returns status 400.
            Assert.Equal(400, (int)Post("api/ServiceV1/Post", new { Id = 999, Konu = "x" }, token).StatusCode);
        }
    }
}
