/*
 * Covers the smaller api/Erp endpoints: logins that return a token inside the hata/Data envelope,
 * lookup lists filtered by company and by active flag, exchange rates, user and company lists, and
 * number preview. Most tests seed an admin and pass a token from Token(), while the login tests
 * post credentials without one.
 */
using System;
using System.Linq;
using System.Net;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    public class ErpTests : ApiTestBase
    {
        [Fact]
        public void ApiLogin_gives_the_token_in_the_envelope_and_refuses_a_wrong_password()
        {
            SeedAdmin();
            // The admin seeded by SeedAdmin logs in with these credentials, and the token in Data
            // then opens api/RestLogin/Get.
            var body = Json(Post("api/Erp/ApiLogin", new { Email = "admin", Parola = "1234" }));
            Assert.False((bool)body["hata"]);
            Assert.Equal(HttpStatusCode.OK, Get("api/RestLogin/Get", (string)body["Data"]).StatusCode);
            // A wrong password is answered with a BadRequest status.
            Assert.Equal(HttpStatusCode.BadRequest, Post("api/Erp/ApiLogin", new { Email = "admin", Parola = "x" }).StatusCode);
            // a login that fails on its input shows no exception text
            Assert.DoesNotContain("Exception", Post("api/Erp/ApiLogin", null).Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void CustomersLogin_gives_a_token_and_stores_it_on_the_web_customer()
        {
            Seed(new WebMusteri { Email = "musteri@example.com", Sifre = "gizli" });
            // The login body names the company as SirketNo; the token returned in Data must equal
            // the TokenKey written to the customer row.
            var body = Json(Post("api/Erp/CustomersLogin", new { Email = "musteri@example.com", Parola = "gizli", SirketNo = Sirket }));
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal((string)body["Data"], erp.WebMusteri.Single().TokenKey);
            // A wrong password gives BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Post("api/Erp/CustomersLogin", new { Email = "musteri@example.com", Parola = "yanlis" }).StatusCode);
        }

        [Fact]
        public void Lookups_list_the_company_rows()
        {
            SeedAdmin();
            // Alongside each listed row the seed adds rows that must be left out: an inactive
            // driver, a payment type of company 999 and a district under plate code 34, so the
            // Single calls below prove the filtering.
            Seed(new TevkifatKodlari { Kodu = "601", Adi = "Yapım işleri", Pay = 4 },
                 new KdvIstisnaKodlari { Kodu = "301", Adi = "Mal ihracatı" },
                 new TasiyiciPersoneller { SirketKodu = Sirket, Adi = "Ali", Soyadi = "Veli", Plaka = "34 AB 12", Aktif = true },
                 new TasiyiciPersoneller { SirketKodu = Sirket, Adi = "Pasif", Aktif = false },
                 new TasiyiciFirma { SirketKodu = Sirket, Adi = "Kargo A.Ş.", Kodu = "K1", Aktif = true },
                 new OdemeTipleri { SirketKodu = Sirket, OdemeKodu = "NAKIT", Aciklama = "Nakit" },
                 new OdemeTipleri { SirketKodu = "999", OdemeKodu = "BASKA" },
                 new Sehirler { SehirAdi = "İzmir", PlakaNo = 35 },
                 new Ilceler { IlPlakaKodu = "35", IlceAdi = "Bornova" },
                 new Ilceler { IlPlakaKodu = "34", IlceAdi = "Kadıköy" });
            string token = Token();
            Assert.Equal("601", (string)Json(Get("api/Erp/GetAllTevkifatKodlari", token))[0]["Kodu"]);
            Assert.Equal("301", (string)Json(Get("api/Erp/GetAllKdvIstisnaKodlari", token))[0]["Kodu"]);
            Assert.Equal("Ali", (string)Json(Get("api/Erp/GetTasiyiciPersonel", token)).Single()["Adi"]);
            Assert.Equal("K1", (string)Json(Get("api/Erp/GetTasiyiciFirma", token)).Single()["Kodu"]);
            Assert.Equal("NAKIT", (string)Json(Get("api/Erp/GetOdemeTipleri", token)).Single()["OdemeKodu"]);
            Assert.Equal("İzmir", (string)Json(Get("api/Erp/GetIller", token)).Single());
            // Districts are found by city name: İzmir has PlakaNo 35, which matches IlPlakaKodu
            // "35" of Bornova, so Kadıköy under "34" is left out.
            Assert.Equal("Bornova", (string)Json(Get("api/Erp/GetIlceler?il=İzmir", token)).Single());
            // This call is made without a token.
            Assert.Equal("Api Çalışıyor.TEST1", (string)Json(Get("api/Erp/Test")));
        }

        [Fact]
        public void GetDovizKurlari_gives_the_latest_rate_and_1_when_there_is_none()
        {
            SeedAdmin();
            // TRY has no rate rows and USD has two; the later-dated row gives 32.
            Seed(new Dovizturleri { DovizTuru = 1, Aciklama = "Türk Lirası", MerkezBankasıKodu = "TRY" },
                 new Dovizturleri { DovizTuru = 2, Aciklama = "Dolar", MerkezBankasıKodu = "USD" },
                 new DovizKurlari { DovizTuru = 2, SirketKodu = Sirket, Tarih = new DateTime(2026, 1, 1), SatisKuru = 30m, AlisKuru = 29m },
                 new DovizKurlari { DovizTuru = 2, SirketKodu = Sirket, Tarih = new DateTime(2026, 2, 1), SatisKuru = 32m, AlisKuru = 31m });
            var kurlar = Json(Get("api/Erp/GetDovizKurlari", Token()));
            // A currency with no rate row reports a selling rate of 1.
            Assert.Equal(1m, (decimal)kurlar.Single(k => (string)k["MerkezBankasıKodu"] == "TRY")["SatisKuru"]);
            Assert.Equal(32m, (decimal)kurlar.Single(k => (string)k["MerkezBankasıKodu"] == "USD")["SatisKuru"]);
        }

        [Fact]
        public void Mobile_users_and_a_users_companies_are_listed()
        {
            var user = SeedAdmin();
            // Only the user flagged MobilKullanici is listed; the seeded admin does not appear.
            Seed(new Kullanicilar { KullaniciAdi = "mobil", AdiSoyadi = "Mobil Kullanıcı", AktifSirket = Sirket, MobilKullanici = true });
            Assert.Equal("mobil", (string)Json(Get("api/Erp/GetMobilKullanicilar", Token())).Single()["KullaniciAdi"]);
            Assert.Equal(Sirket, (string)Json(Get("api/Erp/GetAllSirketlerLite?kullaniciid=" + user.ID, Token())).Single()["SirketNo"]);
            // Without a token the company list answers Unauthorized.
            Assert.Equal(HttpStatusCode.Unauthorized, Get("api/Erp/GetAllSirketlerLite?kullaniciid=" + user.ID).StatusCode);
        }

        [Fact]
        public void GetNumaraGetir_gives_the_next_number_without_taking_it()
        {
            SeedAdmin();
            // Counter 41 and length 10: the preview is prefix FT plus 42 padded to eight digits,
            // FT00000042.
            Seed(new NumaraSablonu { SirketKodu = Sirket, ModulNo = 3, Islemtipi = 8, Onek = "FT", Uzunluk = 10, No = 41 });
            string token = Token();
            Assert.Equal("FT00000042", (string)Json(Get("api/Erp/GetNumaraGetir?Modulu=3&Islemtipi=8", token)));
            // The module given by the name FaturaIrsaliye yields the same number, and the repeated
            // result shows the first preview did not advance the counter.
            Assert.Equal("FT00000042", (string)Json(Get("api/Erp/GetNumaraGetir?Modulu=FaturaIrsaliye&Islemtipi=8", token)));
            // With no template for Islemtipi 1 under module 3, the call gives BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Get("api/Erp/GetNumaraGetir?Modulu=3&Islemtipi=1", token).StatusCode);
        }
    }
}
