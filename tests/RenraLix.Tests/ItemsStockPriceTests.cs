/*
 * Integration tests call the items, price-service and material-voucher endpoints over HTTP with a
 * bearer token, then check the result in the JSON response or directly through
 * Erp_EntitiyEntities. Most tests begin with SeedStock, which stores one item with stock in two
 * warehouses, a barcode, an open price and a currency. It also fills the shared fields that the
 * tests use to build URLs and expected values. Because every expected number comes from those
 * seeded rows, a change to SeedStock shifts the assertions throughout. The last test does not seed
 * anything and runs against a stub notification service instead.
 */
using System;
using System.Linq;
using System.Net;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Stock, item edit, prices and barcodes, warehouse transfer and the price-notification proxy.</summary>
    public class ItemsStockPriceTests : ApiTestBase
    {
        /// <summary>
        /// Filled by SeedStock and null until it runs, so any test that reads these fields must
        /// call SeedStock first.
        /// </summary>
        private Malzeme vida;
        private MalzemeAmbarlari merkez, sube;
        /// <summary>
        /// Bearer token fetched after the admin is seeded and passed to every endpoint call.
        /// </summary>
        private string token;

        /// <summary>
        /// The seeded movements are 10 in at warehouse 01, 4 in at 02 and 3 out at 01. That gives 7
        /// at warehouse 01 and 11 across both, which later assertions rely on.
        /// </summary>
        private void SeedStock()
        {
            SeedAdmin();
            vida = new Malzeme { SirketKodu = Sirket, Kodu = "M001", Adi = "Vida", Turu = 0, Aktif = true, Brm1 = "ADET", Kdv = 20m, Kategorikodu = "K1" };
            merkez = new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "01", Adi = "Merkez", RehberSira = 1 };
            sube = new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "02", Adi = "Şube", RehberSira = 2 };
            Seed(vida, merkez, sube, new MalzemeKategorileri { SirketKodu = Sirket, Kategorikodu = "K1", Adi = "Bağlantı" });
            // These rows read vida.MalzemeId from the earlier Seed call. The price window runs one
            // year either side of DateTime.Now, so the price counts as current whenever the test
            // runs.
            Seed(new BelgeDetaylari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, AmbarKodu = "01", AnaMiktari = 10m, Miktar = 10m, GirisCikisKodu = 1, Turu = 1, Tarih = new DateTime(2026, 1, 5), Net = 50m, Brut = 50m },
                 new BelgeDetaylari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, AmbarKodu = "02", AnaMiktari = 4m, Miktar = 4m, GirisCikisKodu = 1, Turu = 1, Tarih = new DateTime(2026, 1, 5), Net = 20m, Brut = 20m },
                 new BelgeDetaylari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, AmbarKodu = "01", AnaMiktari = 3m, Miktar = 3m, GirisCikisKodu = -1, Turu = 8, Tarih = new DateTime(2026, 1, 6) },
                 new MalzemeBarkodlari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, Barkod = "8690001", BirimSira = 1 },
                 new Fiyatlar { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, Turu = 0, Fiyat = 10m, DovizTuru = 1, Aktif = true, CariKodu = "*", CariGrupKodu = "*", CariAltGrupKodu = "*",
                                BaslangicTarihi = DateTime.Now.AddYears(-1), BitisTarihi = DateTime.Now.AddYears(1) },
                 new Dovizturleri { DovizTuru = 1, MerkezBankasıKodu = "TRY" });
            // Requested only after SeedAdmin has stored the user the token is issued for.
            token = Token();
        }

        [Fact]
        public void Stock_per_warehouse_and_serials_in_stock()
        {
            SeedStock();
            // Filtering by warehouse 01 gives 10 in minus 3 out, which is 7; the 4 stored at
            // warehouse 02 are excluded.
            var stok = Json(Get("api/ItemsV1/GetMalzemelerStokDurum?ambarId=" + merkez.ID + "&malzemeTurleri=0", token));
            Assert.Equal(7m, (decimal)stok.Single()["Stok"]);
            var seri = new TeknikServisMalzemeler { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, SeriNo = "SN-1" };
            var satilan = new TeknikServisMalzemeler { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, SeriNo = "SN-2" };
            Seed(seri, satilan);
            // SN-2 goes into warehouse 01 and back out, so its movements net to zero, while SN-1
            // stays in.
            Seed(new BelgeDetaySeriler { SirketKodu = Sirket, AmbarKodu = "01", MalzemeId = vida.MalzemeId, MalzemeSeriId = seri.Id, GirisCikisKodu = 1 },
                 new BelgeDetaySeriler { SirketKodu = Sirket, AmbarKodu = "01", MalzemeId = vida.MalzemeId, MalzemeSeriId = satilan.Id, GirisCikisKodu = 1 },
                 new BelgeDetaySeriler { SirketKodu = Sirket, AmbarKodu = "01", MalzemeId = vida.MalzemeId, MalzemeSeriId = satilan.Id, GirisCikisKodu = -1 });
            var seriler = Json(Get("api/ItemsV1/GetMalzemeSerileri?malzemeId=" + vida.MalzemeId + "&ambarId=" + merkez.ID, token));
            // Only serials with a positive net movement in the warehouse are listed, which leaves
            // SN-1 alone.
            Assert.Equal("SN-1", (string)seriler.Single()["SeriNo"]);
        }

        [Fact]
        public void The_stock_status_report_gives_the_stock_in_the_period()
        {
            SeedStock();
            // The period covers every seeded movement, so the stock is summed across both
            // warehouses.
            var rapor = Json(Get("api/ItemsV1/GetMalzemeStokDurumRaporu?BaslangicTarihi=2026-01-01&BitisTarihi=2026-12-31&MalzemeDurumu=0&Birim=1&MaliyetYontemi=0", token));
            var satir = rapor.Single(r => (string)r["MalzemeKodu"] == "M001");
            Assert.Equal("Bağlantı", (string)satir["Kategori"]);
            Assert.Equal("8690001", (string)satir["Barkod"]);
            // 10 plus 4 minus 3 equals 11 in the base unit.
            Assert.Equal(11m, (decimal)satir["StokMiktari"]);
            // with a second unit of ten, the quantity is given in that unit
            using (var erp = new Erp_EntitiyEntities())
            {
                // Single is valid because SeedStock stores exactly one item.
                var malzeme = erp.Malzemeler.Single();
                malzeme.Brm2 = "PAKET";
                malzeme.Brm2Carpan = 10m;
                malzeme.Brm2Bolen = 1m;
                erp.SaveChanges();
            }
            satir = Json(Get("api/ItemsV1/GetMalzemeStokDurumRaporu?BaslangicTarihi=2026-01-01&BitisTarihi=2026-12-31&MalzemeDurumu=0&Birim=1&MaliyetYontemi=0", token)).Single();
            // With a multiplier of 10 and a divisor of 1, the 11 base units are reported as 11 /
            // 10 = 1.1 PAKET.
            Assert.Equal(new object[] { "PAKET", 1.1m }, new object[] { (string)satir["Birim"], (decimal)satir["StokMiktari"] });
        }

        [Fact]
        public void An_item_is_created_numbered_updated_and_deleted_but_not_with_movements()
        {
            SeedStock();
            // Numbering template for new items: prefix MLZ, total length 6, counter starting at 0.
            Seed(new NumaraSablonu { SirketKodu = Sirket, ModulNo = 1, Islemtipi = 110, Onek = "MLZ", Uzunluk = 6, No = 0 });
            // Id 0 with an empty Kodu creates a new item and leaves the code to the numbering
            // template.
            var istek = new { Id = 0, Kodu = "", Adi = "Somun", Turu = 0, Aktif = true, Brm1 = "ADET", SatisKdvOran = 20m, Fiyat1 = 5m };
            Assert.Equal(HttpStatusCode.OK, Post("api/ItemsV1/PostCreateOrUpdateMalzemeler", istek, token).StatusCode);
            Malzeme somun;
            using (var erp = new Erp_EntitiyEntities())
                somun = erp.Malzemeler.Single(m => m.Adi == "Somun");
            // The counter goes from 0 to 1 and is padded so that prefix plus digits reach length
            // 6, giving MLZ001.
            Assert.Equal("MLZ001", somun.Kodu);
            // A nonzero Id updates the existing item, and the request's Fiyat1 is expected back as
            // the stored FiyatS1.
            Assert.Equal(HttpStatusCode.OK, Post("api/ItemsV1/PostCreateOrUpdateMalzemeler", new { Id = somun.MalzemeId, Kodu = "MLZ001", Adi = "Somun M8", Turu = 0, Aktif = true, Brm1 = "ADET", Fiyat1 = 6m }, token).StatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(6m, erp.Malzemeler.Find(somun.MalzemeId).FiyatS1);
            // Creating a second item with the existing code M001 is refused.
            Assert.Equal(HttpStatusCode.BadRequest, Post("api/ItemsV1/PostCreateOrUpdateMalzemeler", new { Id = 0, Kodu = "M001", Adi = "Kopya" }, token).StatusCode);
            // vida has BelgeDetaylari rows, so deleting it is refused; somun has no movements and
            // is deleted.
            Assert.Equal(HttpStatusCode.BadRequest, Send(System.Net.Http.HttpMethod.Delete, "api/ItemsV1/DeleteMalzemeler/" + vida.MalzemeId, null, token).StatusCode);
            Assert.Equal(HttpStatusCode.OK, Send(System.Net.Http.HttpMethod.Delete, "api/ItemsV1/DeleteMalzemeler/" + somun.MalzemeId, null, token).StatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Null(erp.Malzemeler.Find(somun.MalzemeId));
        }

        [Fact]
        public void Price_lookup_by_barcode_gives_the_prices_with_vat_and_the_stock()
        {
            SeedStock();
            var fiyat = Json(Get("api/FiyatServiceV1/GetBarkod?Barkod=8690001", token)).First();
            Assert.Equal("M001", (string)fiyat["MalzemeKodu"]);
            // A net price of 10 with 20% VAT gives 10 × 1.20 = 12.
            Assert.Equal(12m, (decimal)fiyat["FiyatKdvli"]);
            // The unfiltered price list is checked only for its status code.
            Assert.Equal(HttpStatusCode.OK, Get("api/FiyatServiceV1/Get", token).StatusCode);
        }

        [Fact]
        public void Vat_inclusive_list_and_fixed_prices_are_stored_net_and_logged()
        {
            SeedStock();
            int fiyatId;
            using (var erp = new Erp_EntitiyEntities())
                fiyatId = erp.Fiyatlar.Single().ID;
            // The new price is given VAT-inclusive, so 24 is stored as 24 / 1.20 = 20.
            Assert.Equal(HttpStatusCode.OK, Post("api/FiyatServiceV1/PostKdvliFiyatGuncelle", new { Id = fiyatId, YeniFiyat = 24m, Aciklama = "zam" }, token).StatusCode);
            // FiyatSira 2 selects FiyatS2, and the VAT-inclusive 33 is stored net as 33 / 1.20 =
            // 27.5.
            Assert.Equal(HttpStatusCode.OK, Post("api/FiyatServiceV1/PostSabitFiyatGuncelle", new { MalzemeId = vida.MalzemeId, FiyatSira = 2, YeniFiyat = 33m }, token).StatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Equal(20m, erp.Fiyatlar.Single().Fiyat);
                Assert.Equal(27.5m, erp.Malzemeler.Find(vida.MalzemeId).FiyatS2);
                // Each of the two price updates writes one log row.
                Assert.Equal(2, erp.Log.Count());
            }
        }

        [Fact]
        public void Barcodes_are_listed_and_moved_and_reference_prices_copied()
        {
            SeedStock();
            var hedef = new Malzeme { SirketKodu = Sirket, Kodu = "M009", Adi = "Yeni Vida", Turu = 0, Aktif = true, Kdv = 20m };
            Seed(hedef);
            // The response is an object whose Barkodlar array holds the item's barcodes.
            Assert.Equal("8690001", (string)Json(Get("api/FiyatServiceV1/GetMalzemeBarkodlari?malzemeId=" + vida.MalzemeId, token))["Barkodlar"].Single()["Barkod"]);
            Assert.Equal(HttpStatusCode.OK, Post("api/FiyatServiceV1/PostBarkodAktar", new { KaynakMalzemeId = vida.MalzemeId, HedefMalzemeId = hedef.MalzemeId, Barkodlar = new[] { "8690001" } }, token).StatusCode);
            Assert.Equal(HttpStatusCode.OK, Post("api/FiyatServiceV1/PostReferansFiyatAktar", new { KaynakMalzemeId = vida.MalzemeId, HedefMalzemeId = hedef.MalzemeId }, token).StatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                // Single over all barcode rows shows the barcode was moved to the target rather
                // than copied.
                Assert.Equal(hedef.MalzemeId, erp.MalzemeBarkodlari.Single().MalzemeId);
                // The target now has a price row carrying the source's reference price of 10.
                Assert.Equal(10m, erp.Fiyatlar.Single(f => f.MalzemeId == hedef.MalzemeId).Fiyat);
            }
        }

        [Fact]
        public void A_warehouse_transfer_writes_the_out_and_in_lines_and_the_serials()
        {
            SeedStock();
            // TeknikServisTakipli marks the item as serial-tracked, so the transfer must name the
            // serial it moves.
            var modem = new Malzeme { SirketKodu = Sirket, Kodu = "S001", Adi = "Modem", Turu = 0, Aktif = true, Brm1 = "ADET", TeknikServisTakipli = true };
            // Template Islemtipi 20 matches the transfer voucher type that is checked below.
            Seed(modem, new NumaraSablonu { SirketKodu = Sirket, ModulNo = 1, Islemtipi = 20, Onek = "AT", Uzunluk = 5, No = 0 });
            var seri = new TeknikServisMalzemeler { SirketKodu = Sirket, MalzemeId = modem.MalzemeId, SeriNo = "SN-1" };
            Seed(seri);
            // One incoming serial movement places SN-1 in warehouse 01 so that it can be
            // transferred.
            Seed(new BelgeDetaySeriler { SirketKodu = Sirket, AmbarKodu = "01", MalzemeId = modem.MalzemeId, MalzemeSeriId = seri.Id, GirisCikisKodu = 1 });
            var istek = new
            {
                CikisAmbarId = merkez.ID, GirisAmbarId = sube.ID, Tarih = "2026-02-01",
                Kalemler = new object[]
                {
                    new { MalzemeId = vida.MalzemeId, Miktar = 2m, BrmSira = 1, BrmCarpani = 1m },
                    new { MalzemeId = modem.MalzemeId, Miktar = 1m, BrmSira = 1, BrmCarpani = 1m, SeriIds = new[] { seri.Id } }
                }
            };
            var response = Post("api/MalzemeFisleri/PostAmbarTransferi", istek, token);
            // The response body is used as the failure message, so a server error shows up in the
            // test output.
            Assert.True(response.IsSuccessStatusCode, response.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                var fis = erp.MalzemeFisleri.Single();
                Assert.Equal((short)20, fis.Turu);
                // A single transfer uses the numbering counter exactly once.
                Assert.Equal(1, erp.NumaraSablonu.Single().No);
                // Each transferred item line is written twice, once for each warehouse.
                var satirlar = erp.BelgeDetaylari.Where(d => d.BelgeId == fis.Id && d.Turu == 20 && d.MalzemeId == vida.MalzemeId).ToList();
                Assert.Equal(-1, (int)satirlar.Single(d => d.AmbarKodu == "01").GirisCikisKodu);
                Assert.Equal(1, (int)satirlar.Single(d => d.AmbarKodu == "02").GirisCikisKodu);
                // The serial's movements in warehouse 01 now sum to +1 − 1 = 0, and in warehouse
                // 02 to +1.
                Assert.Equal(0, erp.BelgeDetaySeriler.Where(x => x.MalzemeSeriId == seri.Id && x.AmbarKodu == "01").Sum(x => x.GirisCikisKodu));
                Assert.Equal(1, erp.BelgeDetaySeriler.Where(x => x.MalzemeSeriId == seri.Id && x.AmbarKodu == "02").Sum(x => x.GirisCikisKodu));
            }
            // Resending the identical request must fail, because SN-1 no longer sits in the source
            // warehouse.
            var ikinci = Post("api/MalzemeFisleri/PostAmbarTransferi", istek, token);
            Assert.False(ikinci.IsSuccessStatusCode);
            Assert.Contains("stokta değil", ikinci.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void The_price_notification_proxy_reaches_the_service()
        {
            // StartStub runs the notification script on port 5001, and disposing it at the end of
            // the using block stops it.
            using (StartStub("fiyat_bildirim_servisi.py", 5001))
            {
                // One notification is sent through the query string and one as a JSON body, so
                // both input paths are covered.
                Assert.Equal(HttpStatusCode.OK, Get("webhook?barkod=8690001&fiyat=12").StatusCode);
                Assert.Equal(HttpStatusCode.OK, Post("webhook", new { barkod = "8690002", fiyat = 15 }).StatusCode);
                // panel/json lists the recorded calls: sorgu holds the query parameters and govde
                // the raw body text.
                var kayitlar = Json(Get("panel/json"));
                Assert.Contains(kayitlar, k => (string)k["sorgu"]["barkod"] == "8690001");
                Assert.Contains(kayitlar, k => ((string)k["govde"]).Contains("8690002"));
                // The HTML panel is checked only for its heading text.
                Assert.Contains("Fiyat bildirimleri", Get("panel").Content.ReadAsStringAsync().Result);
            }
        }
    }
}
