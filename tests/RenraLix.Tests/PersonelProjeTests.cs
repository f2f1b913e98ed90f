using System;
using System.Linq;
using System.Net.Http;
using ErpEntityLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Staff and their work days, projects and construction items, fixed assets, carriers.</summary>
    public class PersonelProjeTests : ApiTestBase
    {
        private readonly string token;

        public PersonelProjeTests()
        {
            SeedAdmin();
            token = Token();
        }

        private static T[] Tablo<T>() where T : class
        {
            using (var erp = new Erp_EntitiyEntities())
                return erp.Set<T>().AsNoTracking().ToArray();
        }

        [Fact]
        public void Staff_are_added_edited_listed_by_department_and_deleted()
        {
            Seed(new PersonelDepertman { SirketKodu = Sirket, Kodu = "SAHA", Adi = "Saha Ekibi" });
            Tamam(Post("api/Personel/PostPersonelEkleVeyaDuzenle", new { Kodu = "", Adi = "Ali", DogumTarihi = new DateTime(1990, 1, 1), Maas = 1000m }, token));
            var ali = Tamam(Get("api/Personel/GetAllPersonel", token)).Single();
            int id = (int)ali["PersonelId"];
            Assert.Equal(id.ToString().PadLeft(8, '0'), (string)ali["Kodu"]);

            Tamam(Post("api/Personel/PostPersonelEkleVeyaDuzenle", new { Id = id, Kodu = "P1", Adi = "Ali Veli", DogumTarihi = new DateTime(1990, 1, 1) }, token));
            Seed(new Personel { SirketKodu = Sirket, Kodu = "P2", Adi = "Ayşe", DepartmanKodu = "SAHA", DogumTarihi = DateTime.Today });
            var ayse = Tamam(Get("api/Personel/GetPersonelById/" + Tablo<Personel>().Single(p => p.Kodu == "P2").PersonelId, token));
            Assert.Equal("Saha Ekibi", (string)ayse["DepartmanAdi"]);
            Assert.Equal(new[] { "P1", "P2" }, Tamam(Get("api/Personel/GetAllPersonel", token)).Select(p => (string)p["Kodu"]).OrderBy(k => k));

            Tamam(Post("api/Personel/PostPersonelSil?id=" + id, null, token));
            Assert.Equal("P2", Tablo<Personel>().Single().Kodu);
            Assert.Equal(400, (int)Post("api/Personel/PostPersonelSil?id=" + id, null, token).StatusCode);
            Assert.Equal(400, (int)Get("api/Personel/GetPersonelById/" + id, token).StatusCode);
            Assert.Equal(new[] { "Ekleme", "Degistirme", "Silme" }, Tablo<Log>().Where(l => l.ModuleNo == 18)
                .Select(l => l.Ekleme ? "Ekleme" : l.Degistirme ? "Degistirme" : "Silme"));
        }

        [Fact]
        public void Work_days_keep_one_main_row_a_day_and_the_last_line_removes_it()
        {
            Seed(new Personel { SirketKodu = Sirket, Adi = "Ali", DogumTarihi = DateTime.Today }, new Personel { SirketKodu = Sirket, Adi = "Ayşe", DogumTarihi = DateTime.Today });
            var personeller = Tablo<Personel>();
            foreach (var p in personeller)
                Tamam(Post("api/Personel/PostPersonelCalismaEkleVeyaDuzenle", new { PersonelId = p.PersonelId, ProjeId = 3, GirisSaat = "08:00", CikisSaat = "17:00" }, token));
            // The same person and project on the same day changes that line.
            Tamam(Post("api/Personel/PostPersonelCalismaEkleVeyaDuzenle", new { PersonelId = personeller[0].PersonelId, ProjeId = 3, TamGun = true, Aciklama = "tam" }, token));

            var main = Tablo<PersonelCalismaMain>().Single();
            Assert.Equal(DateTime.Today, main.Tarih);
            var satirlar = Tablo<PersonelCalisma>();
            Assert.Equal(2, satirlar.Length);
            Assert.All(satirlar, s => Assert.Equal(main.Id, s.MainId));
            Assert.True(satirlar.Single(s => s.PersonelId == personeller[0].PersonelId).TamCalisma);
            Assert.Equal(400, (int)Post("api/Personel/PostPersonelCalismaEkleVeyaDuzenle", new { MainId = 99, PersonelId = 1 }, token).StatusCode);

            Tamam(Post("api/Personel/PostRemovePersonelCalisma?calismaid=" + satirlar[0].Id, null, token));
            Assert.Single(Tablo<PersonelCalismaMain>());
            Tamam(Post("api/Personel/PostRemovePersonelCalisma?calismaid=" + satirlar[1].Id, null, token));
            Assert.Empty(Tablo<PersonelCalismaMain>());
            Assert.Equal(400, (int)Post("api/Personel/PostRemovePersonelCalisma?calismaid=" + satirlar[1].Id, null, token).StatusCode);
        }

        [Fact]
        public void Projects_list_open_ones_and_give_the_first_picture()
        {
            var acik = new ProjeKodlari { SirketKodu = Sirket, Kodu = "PR1", Adi = "Konut", Durumu = 0, InsaatSehir = "İzmir" };
            var kapali = new ProjeKodlari { SirketKodu = Sirket, Kodu = "PR3", Durumu = 1 };
            Seed(acik, new ProjeKodlari { SirketKodu = Sirket, Kodu = "PR2" }, kapali, new ProjeKodlari { SirketKodu = "002", Kodu = "X" },
                new InsaatImalatTurleri { SirketKodu = Sirket, Kodu = "BTN", Adi = "Beton", Birim = "m3" });
            Seed(new ProjeResimleri { ProjeId = acik.Id, img1 = new byte[] { 1, 2 } }, new ProjeResimleri { ProjeId = acik.Id, img1 = new byte[] { 3 } });

            Assert.Equal(new[] { "PR1", "PR2" }, Tamam(Get("api/Proje/GetAllProjeKodlari", token)).Select(p => (string)p["Kodu"]).OrderBy(k => k));
            var proje = Tamam(Get("api/Proje/GetProjeKoduById/" + acik.Id, token));
            Assert.Equal(new[] { "İzmir", "AQI=" }, new[] { (string)proje["InsaatIl"], (string)proje["ResimStr"] });
            Assert.Equal(400, (int)Get("api/Proje/GetProjeKoduById/" + kapali.Id, token).StatusCode);
            Assert.Equal("m3", (string)Tamam(Get("api/Proje/GetAllInsaatImalatTurleri", token)).Single()["Birim"]);
        }

        [Fact]
        public void Construction_items_are_saved_with_their_total_listed_by_project_and_deleted()
        {
            var proje = new ProjeKodlari { SirketKodu = Sirket, Kodu = "PR1" };
            var diger = new ProjeKodlari { SirketKodu = Sirket, Kodu = "PR2" };
            var tur = new InsaatImalatTurleri { SirketKodu = Sirket, Adi = "Beton" };
            var cari = new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "Yapı Ltd" };
            Seed(proje, diger, tur, cari);
            object Imalat(int id, int projeId, string resim) => new { Id = id, TurId = tur.Id, CariId = cari.CariId, ProjeId = projeId, Miktar = 12.5m, BirimFiyat = 40m, Aciklama = "Temel", ResimBase64 = resim };

            int id = (int)Tamam(Post("api/Proje/PostCreateOrUpdateInsaatImalatlari", Imalat(0, proje.Id, "AQI="), token));
            Tamam(Post("api/Proje/PostCreateOrUpdateInsaatImalatlari", Imalat(0, diger.Id, null), token));
            Assert.Equal(id, (int)Tamam(Post("api/Proje/PostCreateOrUpdateInsaatImalatlari", Imalat(id, proje.Id, ""), token)));

            var liste = Tamam(Get("api/Proje/GetAllInsaatImalatlari?projeid=" + proje.Id, token)).Single();
            Assert.Equal(new object[] { 500m, "Yapı Ltd", "Beton", "" }, new object[] { (decimal)liste["ToplamTutar"], (string)liste["CariAdi"], (string)liste["ImalatTurAdi"], (string)liste["ResimBase64"] });
            Assert.Equal(2, Tamam(Get("api/Proje/GetAllInsaatImalatlari", token)).Count());
            Assert.Equal("AQI=", (string)Tamam(Get("api/Proje/GetAllInsaatImalatlariById/" + id, token))["ResimBase64"]);

            Assert.Equal(400, (int)Post("api/Proje/PostCreateOrUpdateInsaatImalatlari", new { TurId = 99, CariId = cari.CariId, ProjeId = proje.Id }, token).StatusCode);
            Assert.Equal(400, (int)Post("api/Proje/PostCreateOrUpdateInsaatImalatlari", new { TurId = tur.Id, CariId = 99, ProjeId = proje.Id }, token).StatusCode);
            Tamam(Post("api/Proje/DeleteInsaatImalatlari?id=" + id, null, token));
            Assert.Equal(400, (int)Get("api/Proje/GetAllInsaatImalatlariById/" + id, token).StatusCode);
            Assert.Equal(3, Tablo<Log>().Count(l => l.ModuleNo == 21));
        }

        [Fact]
        public void Fixed_assets_of_the_company_are_listed()
        {
            Seed(new Demirbaslar { SirketKodu = Sirket, Kodu = "D1", Adi = "Laptop", AlisFiyati = 100m }, new Demirbaslar { SirketKodu = "002", Kodu = "D2" });
            var demirbas = Tamam(Get("api/Demirbas/Get", token)).Single();
            Assert.Equal(new object[] { "D1", 100m, 0 }, new object[] { (string)demirbas["Kodu"], (decimal)demirbas["AlisFiyati"], (int)demirbas["NetDegeri"] });
        }

        [Fact]
        public void Carrier_drivers_and_firms_are_saved_listed_when_active_and_removed()
        {
            Tamam(Post("api/Tasiyici/CreateOrUpdateTasiyiciPersonel", new { Adi = "Ali", Soyadi = "Can", Plaka = "35 A 1", Aktif = true, Dara = 7.5m }, token));
            Tamam(Post("api/Tasiyici/CreateOrUpdateTasiyiciPersonel", new { Adi = "Eski", Aktif = false }, token));
            int surucu = (int)Tamam(Get("api/Tasiyici/GetAllTasiyiciPersonel", token)).Single()["Id"];
            Tamam(Post("api/Tasiyici/CreateOrUpdateTasiyiciPersonel", new { Id = surucu, Adi = "Ali", Plaka = "35 B 2", Aktif = true }, token));
            var kayit = Tamam(Get("api/Tasiyici/GetTasiyiciPersonel/" + surucu, token));
            Assert.Equal(new object[] { "35 B 2", 0m }, new object[] { (string)kayit["Plaka"], (decimal)kayit["Dara"] });
            Assert.Equal(400, (int)Post("api/Tasiyici/CreateOrUpdateTasiyiciPersonel", new { Id = 99 }, token).StatusCode);
            Tamam(Post("api/Tasiyici/RemoveTasiyiciPersonel?id=" + surucu, null, token));
            Assert.Equal(JTokenType.Null, Tamam(Get("api/Tasiyici/GetTasiyiciPersonel/" + surucu, token)).Type);
            Assert.Equal(400, (int)Post("api/Tasiyici/RemoveTasiyiciPersonel?id=" + surucu, null, token).StatusCode);

            Tamam(Post("api/Tasiyici/CreateOrUpdateTasiyiciFirma", new { Kodu = "F1", Adi = "Nakliyat", Aktif = true, Il = "İzmir" }, token));
            Tamam(Post("api/Tasiyici/CreateOrUpdateTasiyiciFirma", new { Kodu = "F2", Aktif = (bool?)null }, token));
            int firma = (int)Tamam(Get("api/Tasiyici/GetAllTasiyiciFirma", token)).Single()["Id"];
            Tamam(Post("api/Tasiyici/CreateOrUpdateTasiyiciFirma", new { Id = firma, Kodu = "F1", Adi = "Nakliyat A.Ş.", Aktif = true }, token));
            var firmaKayit = Tamam(Get("api/Tasiyici/GetTasiyiciFirma/" + firma, token));
            Assert.Equal(new[] { "Nakliyat A.Ş.", null }, new[] { (string)firmaKayit["Adi"], (string)firmaKayit["Il"] });
            Tamam(Post("api/Tasiyici/RemoveTasiyiciFirma?id=" + firma, null, token));
            Assert.Equal("F2", Tablo<TasiyiciFirma>().Single().Kodu);
            Assert.Equal(400, (int)Post("api/Tasiyici/RemoveTasiyiciFirma?id=" + firma, null, token).StatusCode);
            Assert.Equal(6, Tablo<Log>().Count(l => l.ModuleNo == 17));
        }
    }
}
