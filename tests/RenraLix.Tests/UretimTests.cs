/*
 * Exercises the production endpoints against a seeded work order and reads the resulting slips,
 * detail lines, serials and production rows straight from the ERP entity context. IsEmri builds
 * all the state the entry and status endpoints need: materials, a main and a scrap store, number
 * templates, a product tree, a two-operation work order for 10 and a token. The tests show slip
 * type 25 as consumption, 27 as scrap and 26 as the receipt from production booked on the last
 * operation. They also show a type 20 pair of lines for stores 01 and 99.
 */
using System;
using System.Linq;
using System.Net.Http;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Production: entries with their slips and serials, operation status, stations, machines, serial picks.</summary>
    public class UretimTests : ApiTestBase
    {
        /// <summary>
        /// Set by IsEmri, which each test calls first.
        /// </summary>
        private string token;
        private Malzeme urun, tahta;
        private MalzemeAmbarlari ambar;
        private UrunAgacIsemirleri isEmri;
        private UrunAgacIsemirleriOperasyonlari op1, op2;

        /// <summary>A work order for 10 of a product, with a first operation that consumes 2 boards a piece.</summary>
        private void IsEmri(int? seriDavranimi = null, bool seriTakipli = false, bool tahtaSerili = false)
        {
            // seriDavranimi goes into the tree's UretimSeriDavranimi: the tests use null, 0 and 1,
            // and set 2 directly; seriTakipli and tahtaSerili mark product and board as serial
            // tracked.
            SeedAdmin();
            urun = new Malzeme { SirketKodu = Sirket, Kodu = "U1", Adi = "Masa", TeknikServisTakipli = seriTakipli };
            tahta = new Malzeme { SirketKodu = Sirket, Kodu = "H1", Adi = "Tahta", TeknikServisTakipli = tahtaSerili };
            ambar = new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "01", Adi = "Merkez", RehberSira = 1 };
            Seed(urun, tahta, ambar, new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "99", Adi = "Bozuk", RehberSira = 2, BozukUrunAmbari = true });
            // Number templates for slip types 20, 25, 26 and 27, the kinds the entries create.
            foreach (int tur in new[] { 20, 25, 26, 27 })
                Seed(new NumaraSablonu { SirketKodu = Sirket, ModulNo = 1, Islemtipi = tur, Onek = "F" + tur, Uzunluk = 6, No = 0 });
            var agac = new UrunAgaclari { SirketKodu = Sirket, AnaMalzemeId = urun.MalzemeId, UretimSeriDavranimi = seriDavranimi, AmbarId = ambar.ID };
            Seed(agac);
            isEmri = new UrunAgacIsemirleri { SirketKodu = Sirket, No = "IE1", Miktar = 10, UrunAgaciId = agac.Id, MalzemeId = urun.MalzemeId, Brm = "AD" };
            Seed(isEmri);
            op1 = new UrunAgacIsemirleriOperasyonlari { SirketKodu = Sirket, UrunAgaciIsEmriId = isEmri.Id, UrunAgaciId = agac.Id, SiraNo = 1, OperasyonId = 5 };
            op2 = new UrunAgacIsemirleriOperasyonlari { SirketKodu = Sirket, UrunAgaciIsEmriId = isEmri.Id, UrunAgaciId = agac.Id, SiraNo = 2, OperasyonId = 6 };
            // The work order needs 20 boards for 10 products, 2 per piece, consumed by OperasyonId
            // 5, which is op1; an entry of 4 on op1 therefore consumes 8.
            Seed(op1, op2, new UrunAgacIsemirDetaylari { UrunAgaciIsEmriId = isEmri.Id, MalzemeId = tahta.MalzemeId, Miktar = 20, TuketimOperasyonId = 5, AmbarKodu = "01", Brm = "AD" });
            token = Token();
        }

        /// <summary>
        /// By default the body holds only the operation Id and quantity; when ek is given it is
        /// sent as the whole body and miktar is ignored.
        /// </summary>
        private HttpResponseMessage Giris(UrunAgacIsemirleriOperasyonlari op, decimal miktar, object ek = null) =>
            Post("api/Uretim/PostUrunAgacIsEmirOperasyonUretimGirisi", ek ?? new { UrunAgacIsEmriOperasyonId = op.Id, Miktar = miktar }, token);

        /// <summary>
        /// Asserts a 400 whose body contains the given text, so it depends on the server's message
        /// wording.
        /// </summary>
        private static void Red(HttpResponseMessage cevap, string metin)
        {
            Assert.Equal(400, (int)cevap.StatusCode);
            Assert.Contains(metin, cevap.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Production_entry_books_consumption_scrap_and_the_receipt_on_the_last_operation()
        {
            IsEmri();
            // Books 4 made and 1 scrapped on op1.
            Tamam(Giris(op1, 4, new { UrunAgacIsEmriOperasyonId = op1.Id, Miktar = 4m, FireMiktari = 1m, FireNedeni = "Kırık" }));
            using (var erp = new Erp_EntitiyEntities())
            {
                var sarf = erp.MalzemeFisleri.Single(f => f.Turu == 25);
                var satir = erp.BelgeDetaylari.Single(d => d.BelgeId == sarf.Id);
                // Consumption is 4 × 2 = 8 boards as an exit line (-1); the scrapped piece adds
                // nothing to it.
                Assert.Equal(new object[] { tahta.MalzemeId, 8m, -1 }, new object[] { satir.MalzemeId, satir.Miktar, satir.GirisCikisKodu });
                var fire = erp.MalzemeFisleri.Single(f => f.Turu == 27);
                // The scrap slip's line goes to store 99, the one flagged BozukUrunAmbari.
                Assert.Equal("99", erp.BelgeDetaylari.Single(d => d.BelgeId == fire.Id).AmbarKodu);
                Assert.Equal(new[] { "01", "99" }, erp.BelgeDetaylari.Where(d => d.Turu == 20).OrderBy(d => d.GirisCikisKodu).Select(d => d.AmbarKodu));
                var uretim = erp.UrunAgacIsemirleriOperasyonlariUretimleri.Single();
                // The production row records 4 completed and links the consumption and scrap
                // slips.
                Assert.Equal(new object[] { 4m, sarf.Id, fire.Id }, new object[] { uretim.TamamlananMiktar, uretim.OlusanSarfFisiId, uretim.OlusanFireFisId });
                // After an entry, op1's Durum is 1.
                Assert.Equal(1, erp.UrunAgacIsemirleriOperasyonlari.Single(o => o.Id == op1.Id).Durum);
                // No receipt yet, because op1 is not the last operation.
                Assert.False(erp.MalzemeFisleri.Any(f => f.Turu == 26));
            }

            // 5 on op2 exceeds op1's completed 4.
            Red(Giris(op2, 5), "Önceki operasyonun tamamlanan miktarını aşamazsınız");
            // 7 more on top of the 4 already entered passes the order's 10.
            Red(Giris(op1, 7), "İş emri miktarını aşamazsınız");
            // 3 on op2 is within 4; as the last operation it books a receipt of 3 into store 01,
            // the tree's store.
            Tamam(Giris(op2, 3));
            using (var erp = new Erp_EntitiyEntities())
            {
                var fis = erp.MalzemeFisleri.Single(f => f.Turu == 26);
                var giris = erp.BelgeDetaylari.Single(d => d.BelgeId == fis.Id);
                Assert.Equal(new object[] { urun.MalzemeId, 3m, 1, "01" }, new object[] { giris.MalzemeId, giris.Miktar, giris.GirisCikisKodu, giris.AmbarKodu });
                Assert.Equal(fis.Id, erp.UrunAgacIsemirleriOperasyonlariUretimleri.Single(u => u.UrunAgacIsemirleriOperasyonId == op2.Id).OlusanUretimdenGirisFisId);
            }
        }

        [Fact]
        public void Completing_an_operation_needs_a_start_and_an_entry_and_books_the_receipt()
        {
            IsEmri();
            // durum is appended per call: 2 before a start is refused, 1 starts the operation.
            string yol = "api/Uretim/GetUrunAgacIsEmirOperasyonDurumDegistir?id=" + op2.Id + "&durum=";
            Red(Get(yol + 2, token), "başlatılmadı");
            Tamam(Get(yol + 1, token));
            Red(Get(yol + 2, token), "operasyonel üretim girişi");
            // A seeded production row of 2 is the entry that completion requires, so the receipt
            // below carries 2.
            Seed(new UrunAgacIsemirleriOperasyonlariUretimleri { SirketKodu = Sirket, UrunAgacIsemirleriOperasyonId = op2.Id, UrunAgaciIsEmriId = isEmri.Id, TamamlananMiktar = 2, Tarih = DateTime.Now });
            Tamam(Get(yol + 2, token));
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.True(erp.UrunAgacIsemirleriOperasyonlari.Single(o => o.Id == op2.Id).Tamamlandi);
                var fis = erp.MalzemeFisleri.Single(f => f.Turu == 26);
                Assert.Equal(2m, erp.BelgeDetaylari.Single(d => d.BelgeId == fis.Id).Miktar);
            }
        }

        [Fact]
        public void Serial_products_get_new_serials_and_a_serial_receipt()
        {
            // Behaviour 0 with a serial-tracked product.
            IsEmri(0, seriTakipli: true);
            // A fractional quantity is refused for a serial product.
            Red(Giris(op1, 1.5m), "tam sayı");
            Tamam(Giris(op1, 2));
            Tamam(Giris(op2, 2));
            using (var erp = new Erp_EntitiyEntities())
            {
                var seriler = erp.TeknikServisMalzemeler.ToList();
                // 2 on op1 plus 2 on op2 makes 4 serial rows, so each entry here creates new
                // serials named OtoSeri plus their Id.
                Assert.Equal(4, seriler.Count);
                Assert.All(seriler, s => Assert.Equal("OtoSeri" + s.Id, s.SeriNo));
                var fis = erp.MalzemeFisleri.Single(f => f.Turu == 26);
                var girisSerileri = erp.BelgeDetaySeriler.Where(s => s.BelgeId == fis.Id).Select(s => s.MalzemeSeriId).ToList();
                var son = erp.UrunAgacIsemirleriOperasyonlariUretimleri.Where(u => u.UrunAgacIsemirleriOperasyonId == op2.Id).Select(u => u.TSSeriNoId).ToList();
                // The receipt's serials are exactly those recorded on op2's production rows.
                Assert.Equal(son.OrderBy(i => i), girisSerileri.OrderBy(i => i));
            }
        }

        [Fact]
        public void Serials_are_picked_or_carried_over_from_the_previous_operation()
        {
            // Behaviour 1: the entry picks from existing serials of the product.
            IsEmri(1, seriTakipli: true);
            var s1 = new TeknikServisMalzemeler { SirketKodu = Sirket, MalzemeId = urun.MalzemeId, SeriNo = "S1" };
            var yabanci = new TeknikServisMalzemeler { SirketKodu = Sirket, MalzemeId = tahta.MalzemeId, SeriNo = "T1" };
            Seed(s1, yabanci);
            // Only S1 is offered, because T1 belongs to the board.
            Assert.Equal("S1", (string)Json(Get("api/Uretim/GetSeriNoByOperasyonId?operasyonId=" + op1.Id, token)).Single()["SeriNo"]);
            // An entry with no serial ids is refused.
            Red(Giris(op1, 1, new { UrunAgacIsEmriOperasyonId = op1.Id }), "en az bir seri");
            // A serial of another material is refused.
            Red(Giris(op1, 1, new { UrunAgacIsEmriOperasyonId = op1.Id, BakimTsMalzemeIds = new[] { yabanci.Id } }), "bu malzemeye ait değil");
            Tamam(Giris(op1, 1, new { UrunAgacIsEmriOperasyonId = op1.Id, BakimTsMalzemeIds = new[] { s1.Id } }));
            // Once used on op1, S1 is no longer offered there but is offered for op2.
            Assert.Empty(Json(Get("api/Uretim/GetSeriNoByOperasyonId?operasyonId=" + op1.Id, token)));
            Assert.Equal(s1.Id, (int)Json(Get("api/Uretim/GetSeriNoByOperasyonId?operasyonId=" + op2.Id, token)).Single()["Id"]);

            using (var erp = new Erp_EntitiyEntities())
            {
                // With behaviour 2 set directly, op2 takes its serial from op1 without any picks.
                erp.UrunAgaclari.Single().UretimSeriDavranimi = 2;
                erp.SaveChanges();
            }
            // 2 exceeds op1's completed 1.
            Red(Giris(op2, 2), "Önceki operasyonun tamamlanan miktarını aşamazsınız");
            Tamam(Giris(op2, 1));
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(s1.Id, erp.UrunAgacIsemirleriOperasyonlariUretimleri.Single(u => u.UrunAgacIsemirleriOperasyonId == op2.Id).TSSeriNoId);
        }

        [Fact]
        public void Consumption_serials_in_stock_are_offered_and_spent()
        {
            // The board is serial tracked, so the consumption must name board serials.
            IsEmri(tahtaSerili: true);
            var t1 = new TeknikServisMalzemeler { SirketKodu = Sirket, MalzemeId = tahta.MalzemeId, SeriNo = "T1" };
            var t2 = new TeknikServisMalzemeler { SirketKodu = Sirket, MalzemeId = tahta.MalzemeId, SeriNo = "T2" };
            Seed(t1, t2, new TeknikServisMalzemeler { SirketKodu = Sirket, MalzemeId = tahta.MalzemeId, SeriNo = "Stokta yok" });
            // Entry lines (GirisCikisKodu 1) in store 01 put T1 and T2 in stock; the third serial
            // has none and is not offered.
            Seed(new BelgeDetaySeriler { SirketKodu = Sirket, AmbarKodu = "01", MalzemeId = tahta.MalzemeId, MalzemeSeriId = t1.Id, GirisCikisKodu = 1 },
                 new BelgeDetaySeriler { SirketKodu = Sirket, AmbarKodu = "01", MalzemeId = tahta.MalzemeId, MalzemeSeriId = t2.Id, GirisCikisKodu = 1 });
            string yol = "api/Uretim/GetSarfdanSeriSecimOperasyonId?operasyonId=" + op1.Id;
            Assert.Equal(new[] { "T1", "T2" }, Json(Get(yol, token)).Single()["Seriler"].Select(s => (string)s["SeriNo"]));

            // Quantity 1 consumes 2 boards, so a single serial does not match.
            Red(Giris(op1, 1, new { UrunAgacIsEmriOperasyonId = op1.Id, Miktar = 1m, SarfSeriSecimleri = new[] { new { MalzemeId = tahta.MalzemeId, SeriIdler = new[] { t1.Id } } } }), "Seri adedi uyuşmuyor");
            Tamam(Giris(op1, 1, new { UrunAgacIsEmriOperasyonId = op1.Id, Miktar = 1m, SarfSeriSecimleri = new[] { new { MalzemeId = tahta.MalzemeId, SeriIdler = new[] { t1.Id, t2.Id } } } }));
            // Spent serials are no longer offered.
            Assert.Empty(Json(Get(yol, token)).Single()["Seriler"]);
        }

        [Fact]
        public void Stations_and_machines_are_listed()
        {
            IsEmri();
            Seed(new IsIstasyonlari { SirketKodu = Sirket, Adi = "Kesim", Aktif = true, HammaddeTuketimDeposu = "01" },
                 new IsIstasyonlari { SirketKodu = Sirket, Adi = "Eski", Aktif = false },
                 new Makineler { SirketKodu = Sirket, Kodu = "M1", Adi = "Testere", Aktif = true });
            // Only the active station is listed, and its store code 01 is resolved to the name
            // Merkez and the store's Id.
            var istasyon = Json(Get("api/Uretim/GetAllIsIstasyonlari", token)).Single();
            Assert.Equal(new object[] { "Kesim", "Merkez", ambar.ID }, new object[] { (string)istasyon["Adi"], (string)istasyon["HammaddeTuketimDeposuAdi"], (int)istasyon["HammaddeTuketimDeposuId"] });
            // The machine has no station set, yet it is returned for this station Id.
            Assert.Equal("M1", (string)Json(Get("api/Uretim/GetAllMakineler?istasyonid=" + (int)istasyon["Id"], token)).Single()["Kodu"]);
        }
    }
}
