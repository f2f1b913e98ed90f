/*
 * Exercises api/Erp/FisSil, which takes a voucher id and a type code in the query string and
 * deletes that voucher together with the rows that hang off it. Each test seeds an admin or a
 * restricted user, the voucher and its dependent rows through ApiTestBase, and posts with a token.
 * It then opens a fresh Erp_EntitiyEntities context to check what was removed or kept. Refusals
 * are checked as BadRequest, often with a message fragment, and the FisSil helper fails the test
 * on a 500 so a server error cannot pass as a refusal.
 */
using System;
using System.Linq;
using System.Net;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>api/Erp/FisSil: deleting a voucher by its account movement type, through ErpSil.</summary>
    public class ErpFisSilTests : ApiTestBase
    {
        /// <summary>
        /// Shared voucher date. The locked-period test builds its lock window as one day either
        /// side of it, so the voucher falls inside.
        /// </summary>
        private static readonly DateTime Tarih = new DateTime(2026, 3, 1);

        /// <summary>
        /// CariId is read after Seed returns, so movements built from this account link to the
        /// stored key.
        /// </summary>
        private Cari SeedCari()
        {
            var cari = new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "Müşteri", Aktif = true };
            Seed(cari);
            return cari;
        }

        /// <summary>
        /// modul and belgeId name the owning module and record. turu carries the same code the test
        /// later sends as tur, and the amount is fixed at 50.
        /// </summary>
        private static CariHareketleri Hareket(Cari cari, int modul, int belgeId, short turu) =>
            new CariHareketleri { SirketKodu = Sirket, CariId = cari.CariId, HareketModul = (short)modul, HareketBelgeId = belgeId, Turu = turu, Tarih = Tarih, Tutar = 50m };

        private HttpStatusCode FisSil(int fisId, int tur, string token)
        {
            // fisId and tur travel in the query string and the body is null.
            var response = Post("api/Erp/FisSil?fisId=" + fisId + "&tur=" + tur, null, token);
            // A 500 fails here with the response body as the message, so callers only have to
            // compare OK against BadRequest.
            Assert.True(response.StatusCode != HttpStatusCode.InternalServerError, response.Content.ReadAsStringAsync().Result);
            return response.StatusCode;
        }

        [Fact]
        public void A_cash_voucher_goes_with_its_account_movement_and_is_logged()
        {
            SeedAdmin();
            var cari = SeedCari();
            // The cash voucher carries the account id, and the movement below points back to it
            // through module 4 and the voucher's ID.
            var kasa = new KasaFisi { SirketKodu = Sirket, Turu = 1, No = "KT1", Tarih = Tarih, CariId = cari.CariId, Toplam = 50m };
            Seed(kasa);
            Seed(Hareket(cari, 4, kasa.ID, 1));
            Assert.Equal(HttpStatusCode.OK, FisSil(kasa.ID, 1, Token()));
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Empty(erp.KasaFisleri);
                Assert.Empty(erp.CariHareketleri);
                // Besides removing rows, the delete writes a log entry keyed by the voucher ID
                // with Silme set.
                Assert.Contains(erp.Log, l => l.KayitId == kasa.ID && l.Silme == true);
            }
        }

        [Fact]
        public void A_bank_slip_goes_with_its_bank_and_account_movements()
        {
            SeedAdmin();
            var cari = SeedCari();
            var fis = new BankaFisleri { SirketKodu = Sirket, Turu = 2, No = "BF1", Tarih = Tarih, Tutar = 50m };
            Seed(fis);
            // The bank movement points at the slip through both BankaFisId and HareketBelgeId,
            // with module 7.
            var hareket = new BankaHareketleri { SirketKodu = Sirket, BankaFisId = fis.ID, HareketBelgeId = fis.ID, HareketModul = 7, CariId = cari.CariId, Turu = 2 };
            Seed(hareket);
            // The account movement links to the bank movement's ID, not the slip's, so the delete
            // has to reach slip, then bank movement, then account movement.
            Seed(Hareket(cari, 7, hareket.ID, 72));
            Assert.Equal(HttpStatusCode.OK, FisSil(fis.ID, 72, Token()));
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Empty(erp.BankaFisleri);
                Assert.Empty(erp.BankaHareketleri);
                Assert.Empty(erp.CariHareketleri);
            }
        }

        [Fact]
        public void An_account_slip_goes_with_its_movements()
        {
            SeedAdmin();
            var cari = SeedCari();
            var fis = new CariHareketFisleri { SirketKodu = Sirket, Turu = 16, No = "CF1", Tarih = Tarih };
            Seed(fis);
            // A module 2 movement with turu 16 points at the slip's ID.
            Seed(Hareket(cari, 2, fis.ID, 16));
            Assert.Equal(HttpStatusCode.OK, FisSil(fis.ID, 16, Token()));
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Empty(erp.CariHareketFisleri);
                Assert.Empty(erp.CariHareketleri);
            }
        }

        [Fact]
        public void A_cheque_entry_slip_goes_with_its_cheques_and_movements()
        {
            SeedAdmin();
            var cari = SeedCari();
            var bordro = new CekSenetBordrolari { SirketKodu = Sirket, Turu = 1, No = "CB1", Tarih = Tarih };
            var cek = new Cekler { SirketKodu = Sirket, Tur = 1, Durumu = 0 };
            // Seeding the slip and the cheque first gives them ids, which the link row below uses
            // through BordroId and CekSenetId.
            Seed(bordro, cek);
            Seed(new CekSenetHareketleri { SirketKodu = Sirket, BordroId = bordro.ID, CekSenetId = cek.Id, Cek = true },
                 Hareket(cari, 6, bordro.ID, 61));
            // Posted directly and checked with IsSuccessStatusCode instead of the FisSil helper,
            // so any 2xx status passes.
            var r = Post("api/Erp/FisSil?fisId=" + bordro.ID + "&tur=61", null, Token()); Assert.True(r.IsSuccessStatusCode, r.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Empty(erp.CekSenetBordrolari);
                // The cheque itself is removed along with the slip, not only the link row.
                Assert.Empty(erp.Cekler);
                Assert.Empty(erp.CekSenetHareketleri);
                Assert.Empty(erp.CariHareketleri);
            }
        }

        [Fact]
        public void An_invoice_goes_with_its_lines_movements_and_cash_voucher()
        {
            SeedAdmin();
            var cari = SeedCari();
            var kasa = new KasaFisi { SirketKodu = Sirket, Turu = 1, No = "KT1", Tarih = Tarih, CariId = cari.CariId, Toplam = 50m };
            Seed(kasa);
            // The invoice refers to its cash voucher through KasaHareketId, and the assertions
            // expect that voucher and its module 4 movement to go with the invoice.
            var belge = new Belgeler { SirketKodu = Sirket, Turu = 8, No = "FT1", Tarih = Tarih, CariId = cari.CariId, KasaHareketId = kasa.ID, GenelToplam = 50m };
            Seed(belge);
            Seed(new BelgeDetaylari { SirketKodu = Sirket, BelgeId = belge.BelgeId, Turu = 8 },
                 Hareket(cari, 3, belge.BelgeId, 28), Hareket(cari, 4, kasa.ID, 1));
            // The invoice is addressed by BelgeId with type 28, the same code stored on its module
            // 3 movement.
            Assert.Equal(HttpStatusCode.OK, FisSil(belge.BelgeId, 28, Token()));
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Empty(erp.Belgeler);
                Assert.Empty(erp.BelgeDetaylari);
                Assert.Empty(erp.KasaFisleri);
                Assert.Empty(erp.CariHareketleri);
            }
        }

        [Fact]
        public void A_despatch_note_goes_with_its_lines()
        {
            SeedAdmin();
            var irsaliye = new MalzemeFisleri { SirketKodu = Sirket, Turu = 18, No = "IR1", Tarih = Tarih };
            Seed(irsaliye);
            // The line links to the note through BelgeId = irsaliye.Id and has Turu 18.
            Seed(new BelgeDetaylari { SirketKodu = Sirket, BelgeId = irsaliye.Id, Turu = 18 });
            // The request sends type 38 while the stored Turu is 18; the assertions only require a
            // 2xx status and both tables empty.
            var r = Post("api/Erp/FisSil?fisId=" + irsaliye.Id + "&tur=38", null, Token()); Assert.True(r.IsSuccessStatusCode, r.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Empty(erp.MalzemeFisleri);
                Assert.Empty(erp.BelgeDetaylari);
            }
        }

        [Fact]
        public void A_locked_period_refuses_and_keeps_the_voucher()
        {
            SeedAdmin();
            var cari = SeedCari();
            var fis = new CariHareketFisleri { SirketKodu = Sirket, Turu = 16, No = "CF1", Tarih = Tarih };
            // The lock row has KitlenenModul -1 and a window from one day before to one day after
            // Tarih, which covers the slip's date.
            Seed(fis, new ModulKitleme { SirketKodu = Sirket, KitlenenModul = -1, Baslangic = Tarih.AddDays(-1), Bitis = Tarih.AddDays(1) });
            var response = Post("api/Erp/FisSil?fisId=" + fis.ID + "&tur=16", null, Token());
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("Kitlenmiş", response.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Single(erp.CariHareketFisleri);
        }

        [Fact]
        public void A_user_without_the_delete_right_is_refused_and_one_with_it_may_delete()
        {
            // A non-admin user with no KullaniciYetkileri row yet, so the first attempt is refused
            // with a Yetki message.
            var user = SeedAdmin(admin: false);
            var kasa = new KasaFisi { SirketKodu = Sirket, Turu = 1, No = "KT1", Tarih = Tarih, Toplam = 50m };
            Seed(kasa);
            string token = Token();
            var response = Post("api/Erp/FisSil?fisId=" + kasa.ID + "&tur=1", null, token);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("Yetki", response.Content.ReadAsStringAsync().Result);
            // Granting Oku and Cikar on the menu code of FormKasaIslemleri lets the same token,
            // without being reissued, delete the cash voucher.
            Seed(new KullaniciYetkileri { KullaniciId = user.ID, Program = RenraLix.Utilities.Erp.MenuKoduGetir("FormKasaIslemleri"), Oku = true, Cikar = true });
            Assert.Equal(HttpStatusCode.OK, FisSil(kasa.ID, 1, token));

            // a cheque/note slip asks for its own form's delete right
            var bordro = new CekSenetBordrolari { SirketKodu = Sirket, Turu = 1, No = "CB1", Tarih = Tarih };
            Seed(bordro);
            // The right granted above covers only the cash form, so the cheque slip is refused and
            // stays in its table.
            Assert.Contains("Yetki", Post("api/Erp/FisSil?fisId=" + bordro.ID + "&tur=61", null, token).Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Single(erp.CekSenetBordrolari);
        }

        [Fact]
        public void A_slip_that_may_not_be_deleted_keeps_its_accounting_voucher()
        {
            SeedAdmin();
            // Two accounting vouchers with KaynakTuru 4 and 6, one linked to each slip below; the
            // test checks that both survive.
            var kasaMuhasebe = new MuhasebeFisleri { No = "M1", Turu = 1, KaynakTuru = 4, Tutar = 50m, Tarih = Tarih };
            var bordroMuhasebe = new MuhasebeFisleri { No = "M2", Turu = 1, KaynakTuru = 6, Tutar = 50m, Tarih = Tarih };
            Seed(kasaMuhasebe, bordroMuhasebe);
            // a cash voucher of a contract's payment plan
            var kasa = new KasaFisi { SirketKodu = Sirket, Turu = 1, No = "KT1", Tarih = Tarih, Toplam = 50m, Muhasebelesti = true, MuhasebeFisId = kasaMuhasebe.Id, SozlesmeOdemePlaniId = 3 };
            // a cheque entry whose cheque has left the portfolio
            var bordro = new CekSenetBordrolari { SirketKodu = Sirket, Turu = 1, No = "CB1", Tarih = Tarih, Muhasebelesti = true, MuhasebeFisId = bordroMuhasebe.Id };
            // Unlike the cheque in the deletable-slip test, this one has Durumu 1.
            var cek = new Cekler { SirketKodu = Sirket, Tur = 1, Durumu = 1 };
            Seed(kasa, bordro, cek);
            Seed(new CekSenetHareketleri { SirketKodu = Sirket, BordroId = bordro.ID, CekSenetId = cek.Id, Cek = true });
            string token = Token();
            // Both refusals must be BadRequest, and the helper also rules out a 500.
            Assert.Equal(HttpStatusCode.BadRequest, FisSil(kasa.ID, 1, token));
            Assert.Equal(HttpStatusCode.BadRequest, FisSil(bordro.ID, 61, token));
            using (var erp = new Erp_EntitiyEntities())
            {
                // After a refused delete, both accounting vouchers remain and both slips are still
                // flagged Muhasebelesti, so nothing is un-posted before the refusal.
                Assert.Equal(2, erp.MuhasebeFisleri.Count());
                Assert.Equal(true, erp.KasaFisleri.Single().Muhasebelesti);
                Assert.Equal(true, erp.CekSenetBordrolari.Single().Muhasebelesti);
            }
        }

        [Fact]
        public void An_unknown_type_is_refused()
        {
            SeedAdmin();
            // With nothing seeded for id 1, type 999 must give BadRequest rather than a 500.
            Assert.Equal(HttpStatusCode.BadRequest, FisSil(1, 999, Token()));
        }
    }
}
