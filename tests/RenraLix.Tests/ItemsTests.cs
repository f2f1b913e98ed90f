/*
 * Checks the item endpoints of the Items, ItemsV1, ItemsV2 and ItemsCategoriV1 controllers against
 * one seeded catalogue. SeedItems stores an active commodity with category, subcategory, group,
 * barcode, stock movements and a price-list row. It also stores a service card, an inactive item
 * in the same category and two warehouses, then takes the token. The tests compare stock,
 * VAT-inclusive prices, type labels and lookup names across the controllers, and expect inactive
 * items to be left out.
 */
using System;
using System.Linq;
using System.Net;
using ErpEntityLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Items, stock and price lookups (api/Items, ItemsV1, ItemsV2, ItemsCategoriV1).</summary>
    public class ItemsTests : ApiTestBase
    {
        private Malzeme vida;
        private string token;

        private void SeedItems()
        {
            SeedAdmin();
            // FiyatS1 15 is the item's own first price. With 20% VAT it gives the Fiyat1Dahil of
            // 15 × 1.20 = 18 checked below.
            vida = new Malzeme { SirketKodu = Sirket, Kodu = "M001", Adi = "Vida", Turu = 0, Aktif = true, Brm1 = "ADET", Kdv = 20m, Kategorikodu = "K1", AltKategorikodu = "A1", GrupKodu = "G1", RestaurantUrunu = true, FiyatS1 = 15m };
            Seed(vida,
                 new Malzeme { SirketKodu = Sirket, Kodu = "H001", Adi = "Montaj", Turu = 4, Aktif = true, Brm1 = "SAAT" },
                 new Malzeme { SirketKodu = Sirket, Kodu = "M002", Adi = "Pasif", Turu = 0, Aktif = false, Kategorikodu = "K1" },
                 new MalzemeKategorileri { SirketKodu = Sirket, Kategorikodu = "K1", Adi = "Bağlantı" },
                 new MalzemeAltKategoriler { SirketKodu = Sirket, AltKategorikodu = "A1", Adi = "Vidalar" },
                 new MalzemeGruplari { SirketKodu = Sirket, GrupKodu = "G1", Adi = "Hırdavat" },
                 new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "01", Adi = "Merkez", RehberSira = 1 },
                 new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "02", Adi = "Şube", RehberSira = 2 });
            // In warehouse 01, 10 units come in (code 1) and 3 go out (code −1), so the stock
            // expected everywhere is 10 − 3 = 7.
            Seed(new BelgeDetaylari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, AmbarKodu = "01", AnaMiktari = 10m, Miktar = 10m, GirisCikisKodu = 1, Turu = 1, Tarih = new DateTime(2026, 1, 5) },
                 new BelgeDetaylari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, AmbarKodu = "01", AnaMiktari = 3m, Miktar = 3m, GirisCikisKodu = -1, Turu = 8, Tarih = new DateTime(2026, 1, 6) },
                 new MalzemeBarkodlari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, Barkod = "8690001", BirimSira = 1 },
                 new Fiyatlar { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, Turu = 0, Fiyat = 10m, DovizTuru = 1, Aktif = true, CariKodu = "*", CariGrupKodu = "*", CariAltGrupKodu = "*",
                                BaslangicTarihi = DateTime.Now.AddYears(-1), BitisTarihi = DateTime.Now.AddYears(1) });
            token = Token();
        }

        /// <summary>
        /// The Items and ItemsV1 list endpoints wrap their rows in a "Malzemeler" property.
        /// </summary>
        private JToken Malzemeler(string url) => Json(Get(url, token))["Malzemeler"];

        [Fact]
        public void The_item_list_gives_stock_and_prices_of_active_items()
        {
            SeedItems();
            var liste = Malzemeler("api/Items/Get");
            var item = liste.Single(m => (string)m["Kodu"] == "M001");
            Assert.Equal(7m, (decimal)item["Stok"]);
            // The dynamic price comes from the price-list row (10), not from FiyatS1 (15).
            Assert.Equal(10m, (decimal)item["FiyatDinamikSatis"]);
            // Turu 0 is returned as the text "Ticari Malzeme".
            Assert.Equal("Ticari Malzeme", (string)item["Turu"]);
            Assert.DoesNotContain(liste, m => (string)m["Kodu"] == "M002");
        }

        [Fact]
        public void One_item_is_given_by_each_item_endpoint()
        {
            SeedItems();
            var item = Malzemeler("api/Items/Get/" + vida.MalzemeId).Single();
            // The dynamic price of 10 plus 20% VAT gives 12.
            Assert.Equal(12m, (decimal)item["FiyatDinamikSatisDahil"]);
            Assert.Equal("Bağlantı", (string)Json(Get("api/ItemsV1/Get/" + vida.MalzemeId + "?resimgoster=false", token)).Single()["KategoriAdi"]);
            Assert.Equal(7m, (decimal)Json(Get("api/ItemsV1/GetMobilErp/" + vida.MalzemeId, token)).Single()["Stok"]);
            var v2 = Json(Get("api/ItemsV2/GetMalzemeById?id=" + vida.MalzemeId, token));
            Assert.Equal(7m, (decimal)v2["AmbarStoklari"].Single(a => (string)a["AmbarKodu"] == "01")["Stok"]);
            Assert.Equal(18m, (decimal)v2["Fiyat1Dahil"]);
        }

        [Fact]
        public void Items_by_category_and_the_restaurant_menu_name_their_category_and_group()
        {
            SeedItems();
            Assert.Contains("M001", Malzemeler("api/Items/GetCategories?KategoriKodu=K1").Select(m => (string)m["Kodu"]));
            // Single holds because the only other item in K1 is inactive.
            var v1 = Json(Get("api/ItemsV1/GetCategories?KategoriKodu=K1&resimgoster=false", token)).Single();
            Assert.Equal("Hırdavat", (string)v1["GrupAdi"]);
            var menu = Json(Get("api/ItemsV1/Get?resimgoster=false", token)).Single(m => (string)m["Kodu"] == "M001");
            Assert.Equal("Bağlantı", (string)menu["KategoriAdi"]);
            Assert.Equal("Vidalar", (string)menu["AltKategoriAdi"]);
            Assert.Equal("Hırdavat", (string)menu["GrupAdi"]);
            Assert.Equal(18m, (decimal)menu["Fiyat1Dahil"]);
        }

        [Fact]
        public void Service_cards_are_listed_by_both_item_controllers()
        {
            SeedItems();
            Assert.Equal("H001", (string)Malzemeler("api/Items/GetHizmetKartlari").Single()["Kodu"]);
            Assert.Equal("H001", (string)Malzemeler("api/ItemsV1/GetHizmetKartlari").Single()["Kodu"]);
        }

        [Fact]
        public void Category_group_subcategory_and_warehouse_lookups()
        {
            SeedItems();
            Assert.Equal("Bağlantı", (string)Json(Get("api/ItemsV1/GetKategori", token)).Single()["Adi"]);
            Assert.Equal("Bağlantı", (string)Json(Get("api/ItemsCategoriV1/Get", token)).Single()["Adi"]);
            Assert.Equal("G1", (string)Json(Get("api/ItemsV1/GetMalzemeGruplari", token)).Single()["Kodu"]);
            Assert.Equal("G1", (string)Json(Get("api/ItemsV2/GetMalzemeGruplari", token)).Single()["Kodu"]);
            Assert.Equal("K1", (string)Json(Get("api/ItemsV2/GetMalzemeKategorileri", token)).Single()["Kodu"]);
            Assert.Equal("A1", (string)Json(Get("api/ItemsV2/GetMalzemeAltKategorileri", token)).Single()["Kodu"]);
            // Both seeded warehouses are returned.
            Assert.Equal(2, Json(Get("api/Items/GetMalzemeAmbarlari", token)).Count());
        }
    }
}
