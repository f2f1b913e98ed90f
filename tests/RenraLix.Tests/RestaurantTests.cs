using System;
using System.Linq;
using System.Net.Http;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Restaurant tables, the draft cart, the kitchen and bill printing queue.</summary>
    public class RestaurantTests : ApiTestBase
    {
        private RestaurantMasalar masa;
        private Malzeme kofte;
        private string token;
        private Kullanicilar kullanici;

        private void SeedRestaurant()
        {
            kullanici = SeedAdmin();
            masa = new RestaurantMasalar { Adi = "Masa 1", GrupKodu = "Salon", No = "1" };
            kofte = new Malzeme { SirketKodu = Sirket, Kodu = "Y1", Adi = "Köfte", Kdv = 10m, FiyatS1 = 200m };
            Seed(masa, kofte);
            token = Token();
        }

        [Fact]
        public void A_draft_goes_to_the_kitchen_onto_the_tables_bill_with_its_option()
        {
            SeedRestaurant();
            Assert.Equal("Masa 1", (string)Json(Get("api/RestTablesV1/Get", token)).Single()["Adi"]);
            Assert.Equal("Salon", (string)Json(Get("api/RestTablesV1/GetMasaGruplari", token)).Single()["GrupAdi"]);
            var taslak = Post("api/RestOrderV1/PostTemp", new { MasaId = masa.Id, MalzemeId = kofte.MalzemeId, Miktar = 2m, Secenek = "Acılı" }, token);
            Assert.True(taslak.IsSuccessStatusCode, taslak.Content.ReadAsStringAsync().Result);
            Assert.Equal("Acılı", (string)Json(Get("api/RestOrderV1/Get", token)).Single()["Secenek"]);

            var mutfak = Send(HttpMethod.Delete, "api/RestOrderV1/DeletePrintAll/" + masa.Id, null, token);
            Assert.True(mutfak.IsSuccessStatusCode, mutfak.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Empty(erp.RestaurantAdisyonTemp);
                var satir = erp.RestaurantAdisyonDetay.Single();
                Assert.Equal(new object[] { "Acılı", true }, new object[] { satir.Secenek, satir.MutfakYazildi });
                Assert.Equal(2, erp.RestaurantYazdirmalari.Single().YazdirilacakBelgeTuru);
            }
            var hesap = Json(Get("api/RestOrderV1/Get/" + masa.Id, token)).Single();
            Assert.Equal("Köfte Acılı", (string)hesap["Adi"]);
            Assert.Equal(440m, (decimal)hesap["Genel"]);
            Assert.Equal("Masa 1", (string)Json(Get("api/RestTablesV1/GetStatus?Status=1", token)).Single()["Adi"]);
        }
    
        private RestaurantAdisyonDetay AcikHesap(bool mutfakta = false)
        {
            var adisyon = new RestaurantAdisyonlar { MasaId = masa.Id, Kapatildi = false, AcilisZaman = DateTime.Now, KisiSayisi = 2, AdisyonAcanKullaniciId = kullanici.ID };
            Seed(adisyon);
            var satir = new RestaurantAdisyonDetay { AdisyonId = adisyon.Id, MalzemeId = kofte.MalzemeId, Miktar = 2m, Fiyat = 200m, Net = 400m, Genel = 440m, KdvOran = 10m, MutfakYazildi = mutfakta, EklemeZamani = DateTime.Now };
            Seed(satir);
            return satir;
        }

        private HttpResponseMessage Satir(string islem, string sorgu) => Post("RestOrderV1/" + islem + "?" + sorgu, new { }, token);

        [Fact]
        public void Bill_lines_take_notes_comps_returns_discounts_and_prices()
        {
            SeedRestaurant();
            var satir = AcikHesap();
            var ekle = Post("api/RestOrderV1/Post", new { MasaId = masa.Id, MalzemeId = kofte.MalzemeId, Miktar = 1m }, token);
            Assert.True(ekle.IsSuccessStatusCode, ekle.Content.ReadAsStringAsync().Result);
            Tamam(Post("api/RestOrderV1/PostDetails", new { Id = satir.Id, MasaId = masa.Id, OzellikAciklama = "Az pişmiş" }, token));
            Tamam(Satir("PostLineAciklama", "detayId=" + satir.Id + "&aciklama=Soğansız"));
            Tamam(Satir("PostLineKurs", "detayId=" + satir.Id + "&kurs=2"));
            Tamam(Satir("PostLineFiyat", "detayId=" + satir.Id + "&yeniFiyat=150"));
            Tamam(Satir("PostLineDiscount", "detayId=" + satir.Id + "&indirimTutar=30"));
            Tamam(Satir("PostLineIkram", "detayId=" + satir.Id + "&ikramNotu=Müdür"));
            using (var erp = new Erp_EntitiyEntities())
            {
                var d = erp.RestaurantAdisyonDetay.Find(satir.Id);
                Assert.Equal(new object[] { true, "Müdür" }, new object[] { d.IkramEdildi, d.IkramNotu });
                Assert.Contains("KURS:2", d.OzellikAciklama2);
            }
            Tamam(Satir("PostLineIkramKaldir", "detayId=" + satir.Id));
            int kalan;
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.DoesNotContain(erp.RestaurantAdisyonDetay, d => d.IkramEdildi == true);
                kalan = erp.RestaurantAdisyonDetay.First().Id;
            }
            Tamam(Satir("PostAdisyonIndirim", "adisyonId=" + satir.AdisyonId + "&indirimTutar=20"));
            Tamam(Satir("PostLineIade", "detayId=" + kalan + "&iadeNotu=Soğuk"));
            using (var erp = new Erp_EntitiyEntities())
                Assert.Contains(erp.RestaurantAdisyonDetay, d => d.IadeEdildi == true);

            var ayran = new Malzeme { SirketKodu = Sirket, Kodu = "Y2", Adi = "Ayran", Kdv = 10m, FiyatS1 = 30m };
            Seed(ayran);
            Tamam(Post("api/RestOrderV1/Post", new { MasaId = masa.Id, MalzemeId = ayran.MalzemeId, Miktar = 1m }, token));
            int ayranSatiri;
            using (var erp = new Erp_EntitiyEntities())
                ayranSatiri = erp.RestaurantAdisyonDetay.Single(d => d.MalzemeId == ayran.MalzemeId).Id;
            Tamam(Send(HttpMethod.Delete, "api/RestOrderV1/Delete/" + ayranSatiri, null, token));
            using (var erp = new Erp_EntitiyEntities())
                Assert.DoesNotContain(erp.RestaurantAdisyonDetay, d => d.MalzemeId == ayran.MalzemeId);
        }
    
        [Fact]
        public void Printing_queues_bill_kitchen_cancel_and_change_slips()
        {
            SeedRestaurant();
            Seed(new RestaurantParametreleri { AdisyonYazicisi = "Kasa" });
            var satir = AcikHesap(mutfakta: true);
            Tamam(Send(HttpMethod.Delete, "api/RestOrderV1/DeletePrint/" + masa.Id, null, token));
            Tamam(Post("RestOrderV1/PostPrintIptal", new { DetayId = satir.Id, MasaId = masa.Id, AzaltilanMiktar = 1m, Aciklama = "Vazgeçti" }, token));
            Tamam(Post("RestOrderV1/PostPrintRevize", new { DetayId = satir.Id, MasaId = masa.Id, ArtirilanMiktar = 1m }, token));
            var yeni = new RestaurantAdisyonDetay { AdisyonId = satir.AdisyonId, MalzemeId = kofte.MalzemeId, Miktar = 1m, Fiyat = 200m, Genel = 220m, MutfakYazildi = false, EklemeZamani = DateTime.Now };
            Seed(yeni);
            Tamam(Post("RestOrderV1/PostKitchenLines", new { DetayIdler = new[] { yeni.Id } }, token));
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Equal(new[] { 1, 2, 3, 4 }, erp.RestaurantYazdirmalari.Select(y => y.YazdirilacakBelgeTuru).Distinct().OrderBy(t => t).ToArray());
                Assert.Equal(true, erp.RestaurantAdisyonlar.Single().AdisyonYazildi);
                Assert.Equal(true, erp.RestaurantAdisyonDetay.Find(yeni.Id).MutfakYazildi);
                Assert.Equal(1, erp.RestaurantAdisyonKalemSilme.Count());
            }
        }

        [Fact]
        public void Bills_move_between_tables_and_are_administered()
        {
            SeedRestaurant();
            var bahce = new RestaurantMasalar { Adi = "Bahçe 1", GrupKodu = "Bahçe", No = "2" };
            Seed(bahce);
            var satir = AcikHesap();
            int adisyonId = satir.AdisyonId.Value;
            Tamam(Post("RestOrderV1/PostKisiSayisi?adisyonId=" + adisyonId + "&kisiSayisi=4", new { }, token));
            Tamam(Post("RestOrderV1/PostAdisyonNot?adisyonId=" + adisyonId + "&not=Doğum günü", new { }, token));
            Tamam(Get("RestOrderV1/GetKullanicilar", token));
            Tamam(Post("RestOrderV1/PostChangeGarson", new { AdisyonId = adisyonId, KullaniciId = kullanici.ID }, token));
            Tamam(Post("RestOrderV1/PostTransferLines", new { HedefMasaId = bahce.Id, DetayIdler = new[] { satir.Id } }, token));
            using (var erp = new Erp_EntitiyEntities())
            {
                var hedef = erp.RestaurantAdisyonlar.Single(a => a.MasaId == bahce.Id);
                Assert.Equal(hedef.Id, erp.RestaurantAdisyonDetay.Find(satir.Id).AdisyonId);
                var kaynak = erp.RestaurantAdisyonlar.Find(adisyonId);
                Assert.Equal(new object[] { 4, "Doğum günü" }, new object[] { kaynak.KisiSayisi, kaynak.Aciklama });
            }
            Tamam(Send(HttpMethod.Delete, "RestOrderV1/DeleteEmptyAdisyon/" + adisyonId, null, token));
            Tamam(Post("RestOrderV1/PostNewAdisyon?masaId=" + masa.Id, new { }, token));
            Assert.Single(Json(Get("RestOrderV1/GetOpenAdisyonlar?masaId=" + masa.Id, token)));
            Tamam(Post("api/RestOrderV1/PostReplaceMasa", new { Id = bahce.Id, YeniId = masa.Id }, token));
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(masa.Id, erp.RestaurantAdisyonlar.Find(erp.RestaurantAdisyonDetay.Find(satir.Id).AdisyonId).MasaId);
        }

        [Fact]
        public void Tables_are_moved_merged_and_locked_for_the_mobile_app()
        {
            SeedRestaurant();
            var bahce = new RestaurantMasalar { Adi = "Bahçe 1", GrupKodu = "Bahçe", No = "2" };
            var teras = new RestaurantMasalar { Adi = "Teras 1", GrupKodu = "Teras", No = "3" };
            Seed(bahce, teras);
            var satir = AcikHesap();
            Assert.Contains("aynı olamaz", Post("RestTablesV1/PostMasaTasi?kaynakMasaId=" + masa.Id + "&hedefMasaId=" + masa.Id, new { }, token).Content.ReadAsStringAsync().Result);
            Tamam(Post("RestTablesV1/PostMasaTasi?kaynakMasaId=" + masa.Id + "&hedefMasaId=" + bahce.Id, new { }, token));
            var ikinci = new RestaurantAdisyonlar { MasaId = teras.Id, Kapatildi = false, AcilisZaman = DateTime.Now, KisiSayisi = 1, AdisyonAcanKullaniciId = kullanici.ID };
            Seed(ikinci);
            Tamam(Post("RestTablesV1/PostMasaBirlestir?kaynakMasaId=" + teras.Id + "&hedefMasaId=" + bahce.Id, new { }, token));
            using (var erp = new Erp_EntitiyEntities())
                Assert.All(erp.RestaurantAdisyonlar.Where(a => a.Kapatildi != true).ToList(), a => Assert.Equal(bahce.Id, a.MasaId));
            Assert.Equal("Bahçe 1", (string)Json(Get("api/RestTablesV1/GetGarson?GarsonId=" + kullanici.ID, token)).Single(m => (int)m["Id"] == bahce.Id)["Adi"]);

            Tamam(Post("api/RestTablesV1/PostLockMobile?masaId=" + bahce.Id, new { }, token));
            using (var erp = new Erp_EntitiyEntities())
                Assert.Contains(erp.RestaurantAdisyonlar, a => a.MasaId == bahce.Id && a.MasaAdisyonPcdeAcik == true);
            Tamam(Post("api/RestTablesV1/PostUnlockMobile?masaId=" + bahce.Id, new { }, token));
            using (var erp = new Erp_EntitiyEntities())
                Assert.DoesNotContain(erp.RestaurantAdisyonlar, a => a.MasaAdisyonPcdeAcik == true);
            Tamam(Post("api/RestTablesV1/PostLockMobile?masaId=" + bahce.Id, new { }, token));
            Tamam(Post("api/RestTablesV1/PostUnlockAllMobile", new { }, token));
            Tamam(Post("RestTablesV1/PostUnlockStaleMobile?ttlDakika=45", new { }, token));
            using (var erp = new Erp_EntitiyEntities())
                Assert.DoesNotContain(erp.RestaurantAdisyonlar, a => a.MasaAdisyonPcdeAcik == true);
        }

        [Fact]
        public void The_day_end_pdfs_and_todays_analysis_sum_the_closed_bills()
        {
            SeedRestaurant();
            var satir = AcikHesap();
            using (var erp = new Erp_EntitiyEntities())
            {
                var adisyon = erp.RestaurantAdisyonlar.Find(satir.AdisyonId);
                adisyon.Kapatildi = true;
                adisyon.KapanisZaman = DateTime.Now;
                adisyon.OdemeTutari = 440m;
                adisyon.OdemeTutariNakit = 440m;
                adisyon.KapanisOdemeTipi = 1;
                erp.SaveChanges();
            }
            Seed(new ReportsLayout { Modul = 45, Tur = 5, Adi = "Gün sonu", Report = new byte[] { 1 } }, new ReportsLayout { Modul = 46, Tur = 5, Adi = "Gün sonu özet", Report = new byte[] { 1 } });
            string gun = "?baslangic=" + DateTime.Today.ToString("yyyy-MM-dd") + "&bitis=" + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            foreach (var url in new[] { "api/RestOrderV1/GetGunSonuDetayPdf", "api/RestOrderV1/GetGunSonuOzetPdf", "api/RestTablesV1/GetGunSonuDetayPdf", "api/RestTablesV1/GetGunSonuOzetPdf" })
            {
                var pdf = Get(url + gun, token);
                Tamam(pdf);
                Assert.Contains("440", PdfText((string)Json(pdf)));
            }
            var analiz = Get("RestOrderV1/GetGunlukAnaliz", token);
            Tamam(analiz);
            Assert.Contains("Köfte", analiz.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void The_older_table_and_order_actions_still_answer()
        {
            SeedRestaurant();
            Tamam(Post("api/RestLogin/Post", new { MasaId = masa.Id, MalzemeId = kofte.MalzemeId, Miktar = 1m }, token));
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(kofte.MalzemeId, erp.RestaurantAdisyonDetay.Single().MalzemeId);
            var acik = Json(Get("api/RestLogin/GetStatus?Status=1", token)).Single();
            Assert.Equal(220m, (decimal)acik["Toplam"]);
            Assert.Equal("Masa 1", (string)Json(Get("api/RestLogin/GetGarson?GarsonId=" + kullanici.ID, token)).Single()["Adi"]);
            Assert.Equal("Masa 1", (string)Json(Get("api/ServiceV1/GetStatus?Status=1", token)).Single()["Adi"]);
            Assert.Equal("Salon", (string)Json(Get("api/ServiceV1/GetMasaGruplari", token)).Single()["GrupAdi"]);
            Tamam(Post("api/RestOrderV1/PostTemp", new { MasaId = masa.Id, MalzemeId = kofte.MalzemeId, Miktar = 1m }, token));
            int taslak;
            using (var erp = new Erp_EntitiyEntities())
                taslak = erp.RestaurantAdisyonTemp.Single().Id;
            Tamam(Send(HttpMethod.Delete, "RestOrderV1/DeleteTemp/" + taslak, null, token));
            using (var erp = new Erp_EntitiyEntities())
                Assert.Empty(erp.RestaurantAdisyonTemp);
        }

        [Fact]
        public void Takeaway_customers_are_kept_and_attached_to_a_bill()
        {
            SeedRestaurant();
            var satir = AcikHesap();
            Tamam(Post("RestOrderV1/PostPaketMusteriKaydet", new { Adi = " Ayşe Yılmaz ", Adres = "Çarşı Cad. 5", Tel = "555", OnlineMusteri = true }, token));
            var musteri = Json(Get("RestOrderV1/GetPaketMusteriler", token)).Single();
            Assert.Equal(new object[] { "Ayşe Yılmaz", true }, new object[] { (string)musteri["Adi"], (bool)musteri["OnlineMusteri"] });
            int musteriId = (int)musteri["Id"];
            Tamam(Post("RestOrderV1/PostPaketMusteri?adisyonId=" + satir.AdisyonId + "&paketMusteriId=" + musteriId, new { }, token));
            Assert.Contains("silinemez", Send(HttpMethod.Delete, "RestOrderV1/DeletePaketMusteriKart/" + musteriId, null, token).Content.ReadAsStringAsync().Result);
            Tamam(Send(HttpMethod.Delete, "RestOrderV1/DeletePaketMusteri?adisyonId=" + satir.AdisyonId, null, token));
            using (var erp = new Erp_EntitiyEntities())
                Assert.Null(erp.RestaurantAdisyonlar.Single().PaketMusteriId);
            Tamam(Send(HttpMethod.Delete, "RestOrderV1/DeletePaketMusteriKart/" + musteriId, null, token));
            Assert.Empty(Json(Get("RestOrderV1/GetPaketMusteriler", token)));
        }
}
}
