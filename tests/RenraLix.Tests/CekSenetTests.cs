/*
 * Runs cheque and promissory-note slips end to end: entering a received item into the portfolio,
 * endorsing it to a supplier, writing an own cheque, and editing an existing slip. SeedCekSenet
 * stores a customer, a supplier and two numbering templates for module 6, then takes the token.
 * Evrak builds the slip payload: BordroId 0 creates a slip and a nonzero BordroId edits that slip,
 * while GirisCekSenetId selects the portfolio item an exit slip endorses. The tests check that an
 * edit replaces the amount rather than adding a second cheque or movement, and that the portfolio
 * lists follow each item's status.
 */
using System;
using System.Linq;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Cheques and promissory notes: entry and exit slips, lists and the portfolio.</summary>
    public class CekSenetTests : ApiTestBase
    {
        /// <summary>
        /// musteri hands the cheques and notes in; satici receives them on the exit slips.
        /// </summary>
        private Cari musteri, satici;
        private string token;

        private void SeedCekSenet()
        {
            SeedAdmin();
            musteri = new Cari { SirketKodu = Sirket, Kodu = "M1", Adi = "Müşteri Ltd", Aktif = true, DovizTuru = 1 };
            satici = new Cari { SirketKodu = Sirket, Kodu = "S1", Adi = "Satıcı Ltd", Aktif = true, DovizTuru = 1 };
            // Both counters start at 0. The type 21 template's prefix "MC" with length 6 gives the
            // first cheque number, "MC0001".
            Seed(musteri, satici,
                 new NumaraSablonu { SirketKodu = Sirket, ModulNo = 6, Islemtipi = 1, Onek = "CG", Uzunluk = 6, No = 0 },
                 new NumaraSablonu { SirketKodu = Sirket, ModulNo = 6, Islemtipi = 21, Onek = "MC", Uzunluk = 6, No = 0 });
            token = Token();
        }

        /// <summary>
        /// Builds the slip payload with fixed dates and an empty No, so the server assigns the
        /// number. DovizTutar mirrors Tutar at rate 1.
        /// </summary>
        private object Evrak(int cariId, decimal tutar, int bordroId = 0, int girisId = 0) => new
        {
            BordroId = bordroId, GirisCekSenetId = girisId, CariId = cariId, Tarih = new DateTime(2026, 3, 1), Vade = new DateTime(2026, 6, 1), No = "",
            SeriNo = "A1", BorcluAdi = "", BorcluVkno = "", Banka = "Ziraat", Tutar = tutar, DovizTutar = tutar, DovizTuru = 1, DovizKuru = 1m
        };

        /// <summary>
        /// Posts a cheque entry, or edits slip bordroId when it is nonzero, and returns the slip
        /// ID. It uses Single, so it only works while exactly one slip exists. The edit path keeps
        /// that true.
        /// </summary>
        private int CekGir(decimal tutar, int bordroId = 0)
        {
            var giris = Post("api/Cek/PostCekTahsilatiCekGirisAktar", Evrak(musteri.CariId, tutar, bordroId), token);
            Assert.True(giris.IsSuccessStatusCode, giris.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
                return erp.CekSenetBordrolari.Single().ID;
        }

        [Fact]
        public void A_cheque_entry_fills_the_portfolio_lists_and_reads_back_for_editing()
        {
            SeedCekSenet();
            int bordroId = CekGir(500m);
            int cekId;
            using (var erp = new Erp_EntitiyEntities())
            {
                var cek = erp.Cekler.Single();
                cekId = cek.Id;
                Assert.Equal("MC0001", cek.No);
                // A received cheque is stored with Tur 1 and Durumu 0.
                Assert.Equal(new short?[] { 1, 0 }, new[] { cek.Tur, cek.Durumu });
                var hareket = erp.CariHareketleri.Single();
                // The entry credits the customer with a type 61 movement for the full 500.
                Assert.Equal(new decimal?[] { 61, 500m }, new decimal?[] { hareket.Turu, hareket.Alacak });
            }
            Assert.Equal("A1", (string)Json(Get("api/Cek/Get?Tur=1", token))["Cekler"].Single()["SeriNo"]);
            Assert.Equal(cekId, (int)Json(Get("api/Cek/GetMobilErp?Tur=1", token)).Single()["Id"]);
            Assert.Equal(500m, (decimal)Json(Get("api/Cek/GetMobilErpId?Id=" + cekId, token)).Single()["Tutar"]);
            // The portfolio list of entered cheques must contain this unendorsed cheque.
            Assert.Equal(cekId, (long)Json(Get("api/CekSenet/GetGirisCekKartlari", token)).Single()["Id"]);
            Assert.Equal("A1", (string)Json(Get("api/Cek/GetMobilCekSenetBordroId?Id=" + bordroId, token)).Single()["SeriNo"]);

            // Re-posting with the same slip ID edits it. The checks below use Single, so the
            // cheque and the movement must be replaced at 650, not duplicated.
            CekGir(650m, bordroId);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Equal(650m, erp.Cekler.Single().Tutar);
                Assert.Equal(650m, erp.CariHareketleri.Single().Alacak);
            }
        }

        [Fact]
        public void A_cheque_exit_endorses_a_portfolio_cheque_or_writes_an_own_cheque_once()
        {
            SeedCekSenet();
            CekGir(500m);
            int portfoyId;
            using (var erp = new Erp_EntitiyEntities())
                portfoyId = erp.Cekler.Single().Id;
            // Exit with girisId set endorses the portfolio cheque to the supplier.
            var ciro = Post("api/Cek/PostCekCikisAktar", Evrak(satici.CariId, 500m, girisId: portfoyId), token);
            Assert.True(ciro.IsSuccessStatusCode, ciro.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                // Endorsement moves the cheque to Durumu 1. The supplier gets a type 62 debit of
                // 500, and the portfolio list becomes empty.
                Assert.Equal((short)1, erp.Cekler.Single().Durumu);
                Assert.Equal(500m, erp.CariHareketleri.Single(h => h.CariId == satici.CariId && h.Turu == 62).Borc);
            }
            Assert.Empty(Json(Get("api/CekSenet/GetGirisCekKartlari", token)));

            // With no girisId the exit writes an own cheque of 300.
            Assert.True(Post("api/Cek/PostCekCikisAktar", Evrak(satici.CariId, 300m), token).IsSuccessStatusCode);
            int bordroId;
            using (var erp = new Erp_EntitiyEntities())
                bordroId = erp.CekSenetBordrolari.Where(b => b.Turu == 2).Max(b => b.ID);
            // Editing that slip at 350 must leave exactly one own cheque (Tur 2) and one movement
            // for the slip, both at 350.
            Assert.True(Post("api/Cek/PostCekCikisAktar", Evrak(satici.CariId, 350m, bordroId), token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Equal(350m, erp.Cekler.Single(c => c.Tur == 2).Tutar);
                Assert.Equal(350m, erp.CariHareketleri.Single(h => h.HareketBelgeId == bordroId).Borc);
            }
        }

        [Fact]
        public void A_note_entry_and_its_endorsement()
        {
            SeedCekSenet();
            var giris = Post("api/Senet/PostSenetTahsilatiSenetGirisAktar", Evrak(musteri.CariId, 400m), token);
            Assert.True(giris.IsSuccessStatusCode, giris.Content.ReadAsStringAsync().Result);
            int senetId;
            using (var erp = new Erp_EntitiyEntities())
            {
                var senet = erp.Senetler.Single();
                senetId = senet.Id;
                // A note entry creates a type 11 slip and credits the customer with a type 65
                // movement.
                Assert.Equal((short)11, erp.CekSenetBordrolari.Single().Turu);
                Assert.Equal(400m, erp.CariHareketleri.Single(h => h.Turu == 65).Alacak);
            }
            Assert.Equal(senetId, (long)Json(Get("api/Senet/GetGirisSenetKartlari", token)).Single()["Id"]);
            // Endorsing the note sets Durumu 1, debits the supplier with type 66 and removes the
            // note from the portfolio list.
            var cikis = Post("api/Senet/PostSenetCikisAktar", Evrak(satici.CariId, 400m, girisId: senetId), token);
            Assert.True(cikis.IsSuccessStatusCode, cikis.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Equal((short)1, erp.Senetler.Single().Durumu);
                Assert.Equal(400m, erp.CariHareketleri.Single(h => h.Turu == 66).Borc);
            }
            Assert.Empty(Json(Get("api/Senet/GetGirisSenetKartlari", token)));
            int cikisId;
            using (var erp = new Erp_EntitiyEntities())
                cikisId = erp.CekSenetBordrolari.Single(b => b.Turu != 11).ID;
            // Re-posting the exit slip without a girisId drops the note from it, and the assertion
            // below expects the note back in the portfolio list.
            var duzelt = Post("api/Senet/PostSenetCikisAktar", Evrak(satici.CariId, 400m, bordroId: cikisId), token);
            Assert.True(duzelt.IsSuccessStatusCode, duzelt.Content.ReadAsStringAsync().Result);
            Assert.Equal(senetId, (long)Json(Get("api/Senet/GetGirisSenetKartlari", token)).Single()["Id"]);
        }
    }
}
