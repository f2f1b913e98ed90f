using System;
using System.Linq;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Mobile return and discount approvals, whose given T-SQL runs on the SQLite stand-in.</summary>
    public class OnayTalepleriTests : ApiTestBase
    {
        [Fact]
        public void A_pending_return_request_is_listed_shown_and_approved_once()
        {
            SeedAdmin();
            var talep = new IadeTalepOnaylari { SirketKodu = Sirket, CariKodu = "C1", Durum = "Bekliyor", TalepZamani = new DateTime(2026, 3, 2), TalepEdilenIadeTutari = 150m };
            Seed(talep, new IadeTalepOnaylari { SirketKodu = Sirket, CariKodu = "C1", Durum = "IptalEdildi", TalepZamani = new DateTime(2026, 3, 1) });
            Seed(new IadeTalepOnayDetaylari { TalepId = talep.Id, SatirSira = 2, MalzemeAdi = "Koltuk", TalepEdilenMiktar = 1m, TalepEdilenSatirTutari = 100m },
                 new IadeTalepOnayDetaylari { TalepId = talep.Id, SatirSira = 1, MalzemeAdi = "Sandalye", TalepEdilenMiktar = 2m, TalepEdilenSatirTutari = 50m });
            var token = Token();

            var bekleyen = Json(Get("api/Iade/GetMobilIadeTalepleri?durum=Bekliyor&limit=10", token)).Single();
            Assert.Equal(2, (int)bekleyen["DetaySayisi"]);
            Assert.Equal("IptalEdildi", (string)Json(Get("api/Iade/GetMobilIadeTalepleri?durum=Iptal", token)).Single()["Durum"]);
            var detay = Json(Get("api/Iade/GetMobilIadeTalepDetay/" + talep.Id, token));
            Assert.Equal(new[] { "Sandalye", "Koltuk" }, detay["Detaylar"].Select(d => (string)d["MalzemeAdi"]).ToArray());

            var karar = Post("api/Iade/PostMobilIadeKarar", new { TalepId = talep.Id, Onaylandi = true }, token);
            Assert.True(karar.IsSuccessStatusCode, karar.Content.ReadAsStringAsync().Result);
            Assert.False(Post("api/Iade/PostMobilIadeKarar", new { TalepId = talep.Id, Onaylandi = false }, token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                var onaylanan = erp.IadeTalepOnaylari.Find(talep.Id);
                Assert.Equal("Onaylandi", onaylanan.Durum);
                Assert.Equal(150m, onaylanan.OnaylananIadeTutari);
                Assert.NotNull(onaylanan.OnayZamani);
                Assert.Equal(new decimal?[] { 2m, 1m }, erp.IadeTalepOnayDetaylari.OrderBy(d => d.SatirSira).Select(d => d.OnaylananMiktar).ToArray());
            }
        }

        [Fact]
        public void A_user_without_the_right_cannot_see_or_decide_returns()
        {
            SeedAdmin(admin: false);
            var token = Token();
            Assert.Contains("yetkiniz bulunmuyor", Get("api/Iade/GetMobilIadeTalepleri", token).Content.ReadAsStringAsync().Result);
            Assert.Contains("yetkiniz bulunmuyor", Post("api/Indirim/PostMobilIndirimKarar", new { TalepId = 1, Onaylandi = true }, token).Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void A_discount_request_is_listed_shown_and_rejected_with_its_reason()
        {
            SeedAdmin();
            var talep = new IndirimTalepOnaylari { SirketKodu = Sirket, CariKodu = "C1", Durum = "Bekliyor", TalepZamani = new DateTime(2026, 3, 2), MaxIndirimOrani = 10m };
            Seed(talep);
            Seed(new IndirimTalepOnayDetaylari { TalepId = talep.Id, SatirSira = 1, MalzemeAdi = "Koltuk", IndirimOrani = 15m });
            var token = Token();

            Assert.Equal(talep.Id, (int)Json(Get("api/Indirim/GetMobilIndirimTalepleri", token)).Single()["Id"]);
            Assert.Equal(15m, (decimal)Json(Get("api/Indirim/GetMobilIndirimTalepDetay/" + talep.Id, token))["Detaylar"].Single()["IndirimOrani"]);
            var karar = Post("api/Indirim/PostMobilIndirimKarar", new { TalepId = talep.Id, Onaylandi = false, Aciklama = "Oran yüksek" }, token);
            Assert.True(karar.IsSuccessStatusCode, karar.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                var reddedilen = erp.IndirimTalepOnaylari.Find(talep.Id);
                Assert.Equal(new[] { "Reddedildi", "Oran yüksek", "Oran yüksek" }, new[] { reddedilen.Durum, reddedilen.RetMesaji, reddedilen.HataMesaji });
                Assert.NotNull(reddedilen.RetZamani);
            }
        }
    }
}
