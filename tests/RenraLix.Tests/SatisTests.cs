/*
 * Runs the sales endpoints end to end: offers, offer-to-contract, orders, purchase requests and
 * sales representatives. Each test calls SeedSatis first, which fills the cari, malzeme and token
 * fields. Belge and TeklifOlustur build request bodies from those fields and post them through the
 * base class's HTTP helpers. After each call, the test opens a fresh Erp_EntitiyEntities context
 * to check what the API stored. Some tests change rows directly between calls to move a record
 * into a state the API must refuse, then restore it so the next call succeeds.
 */
using System;
using System.Linq;
using System.Net.Http;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Offers, orders, sales contracts, purchase requests and sales representatives.</summary>
    public class SatisTests : ApiTestBase
    {
        /// <summary>
        /// Set by SeedSatis. Belge reads the customer and item ids from these fields, so SeedSatis
        /// must run before any request body is built.
        /// </summary>
        private Cari cari;
        private Malzeme malzeme;
        /// <summary>
        /// Bearer token sent with every call. It is taken only after the admin and the other rows
        /// are seeded.
        /// </summary>
        private string token;

        /// <summary>
        /// Seeds rows whose keys the request bodies rely on: currency 1 matches DovizTuru = 1, and
        /// warehouse "1" matches AmbarKodu. It also adds one active sales representative, P01,
        /// which the representative test counts.
        /// </summary>
        private void SeedSatis()
        {
            SeedAdmin();
            cari = new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "Müşteri Ltd", Aktif = true, DovizTuru = 1 };
            malzeme = new Malzeme { SirketKodu = Sirket, Kodu = "M1", Adi = "Koltuk", Brm1 = "AD" };
            Seed(cari, malzeme, new Dovizturleri { DovizTuru = 1, MerkezBankasıKodu = "TRY" },
                 new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "1", Adi = "Merkez" },
                 new Plasiyer { SirketKodu = Sirket, Kodu = "P01", Adi = "Ali Satış", Aktif = true });
            token = Token();
        }

        /// <summary>
        /// Builds a document with one line: 2 units at 100 with 20% VAT gives a net of 200, VAT of
        /// 40 and a total of 240, as the offer and order tests check. An id of 0 creates the
        /// document; an existing id updates it.
        /// </summary>
        private object Belge(int id = 0, decimal miktar = 2m, string no = "T0001") => new
        {
            Id = id, No = no, CariId = cari.CariId, Turu = 1, Tarih = "2026-03-01", Vade = "2026-04-01", DovizTuru = 1, DovizKuru = 1m, AmbarKodu = "1",
            Detaylar = new[] { new { MalzemeId = malzeme.MalzemeId, Miktar = miktar, Brm = "AD", BrmCarpan = 1m, BrmFiyati = 100m, KdvOran = 20m, AmbarKodu = "1" } }
        };

        /// <summary>The host's request as the mobile app sends it, with its device model header.</summary>
        private sealed class CihazIstegi : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// Empty page and query, with output discarded: only the headers of this request are
            /// read.
            /// </summary>
            public CihazIstegi() : base("", "", System.IO.TextWriter.Null) { }
            /// <summary>
            /// Supplies the device model header that the order test later finds in the saved
            /// order's Ozelkod.
            /// </summary>
            public override string[][] GetUnknownRequestHeaders() => new[] { new[] { "CihazModeli", "Pixel 8" } };
        }

        /// <summary>
        /// Posts the default document as an offer and returns the new offer id read from the
        /// response JSON.
        /// </summary>
        private int TeklifOlustur()
        {
            var teklif = Post("api/Teklif/CreateOrUpdateTeklif", Belge(), token);
            // Passes the response body as the assertion message, so a server error shows up in the
            // test output.
            Assert.True(teklif.IsSuccessStatusCode, teklif.Content.ReadAsStringAsync().Result);
            return (int)Json(teklif);
        }

        [Fact]
        public void An_offer_is_written_with_its_lines_updated_printed_and_deleted()
        {
            SeedSatis();
            int teklifId = TeklifOlustur();
            using (var erp = new Erp_EntitiyEntities())
            {
                // 2 × 100 = 200 net, plus 20% VAT = 240.
                Assert.Equal(240m, erp.Teklifler.Single().GenelToplam);
                Assert.Equal(200m, erp.TeklifDetaylari.Single().Net);
            }
            // Reposting with the offer's id and quantity 3 updates the offer. Single() below shows
            // the line was replaced in place, not added.
            Assert.True(Post("api/Teklif/CreateOrUpdateTeklif", Belge(teklifId, 3m), token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(3m, erp.TeklifDetaylari.Single().Miktar);

            // Printing needs a report layout row for module 14, type 1, so one is seeded just
            // before the call.
            Seed(new ReportsLayout { Modul = 14, Tur = 1, Adi = "Teklif", Report = new byte[] { 1 } });
            var rapor = Get("api/Teklif/GetTeklifRapor?teklifid=" + teklifId, token);
            Assert.True(rapor.IsSuccessStatusCode, rapor.Content.ReadAsStringAsync().Result);
            // The response JSON is a string that PdfText reads. The item name on the line must
            // appear in the printed text.
            Assert.Contains("Koltuk", PdfText((string)Json(rapor)));

            using (var erp = new Erp_EntitiyEntities())
            {
                // A GerceklesmeDurumu of 1 makes the removal below fail. Setting it back to 0 lets
                // the second removal succeed.
                erp.Teklifler.Single().GerceklesmeDurumu = 1;
                erp.SaveChanges();
            }
            Assert.False(Post("api/Teklif/RemoveTeklif/" + teklifId, new { }, token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                erp.Teklifler.Single().GerceklesmeDurumu = 0;
                erp.SaveChanges();
            }
            Assert.True(Post("api/Teklif/RemoveTeklif/" + teklifId, new { }, token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Empty(erp.TeklifDetaylari);
        }
    

        [Fact]
        public void An_offer_to_a_lead_opens_an_account_for_it()
        {
            SeedSatis();
            // A lead record with a name and a tax number, but no account yet.
            var aday = new CrmMusteriGorusme { CariAdi = "Aday Mobilya", VergiTcNo = "12345678901", Tel = "555" };
            // Number template for module 2, type 210. Prefix "AC", total length 6 and counter 0
            // give the first code AC0001: 2 prefix characters plus a 4-digit counter of 1.
            Seed(aday, new NumaraSablonu { SirketKodu = Sirket, ModulNo = 2, Islemtipi = 210, Onek = "AC", Uzunluk = 6, No = 0 });
            // The body has AdayCariId and no CariId, with an empty line list, so the account must
            // be opened from the lead.
            var teklif = Post("api/Teklif/CreateOrUpdateTeklif", new { No = "T0002", AdayCariId = aday.Id, Turu = 1, Tarih = "2026-03-01", Vade = "2026-04-01", DovizTuru = 1, DovizKuru = 1m, Detaylar = new object[0] }, token);
            Assert.True(teklif.IsSuccessStatusCode, teklif.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                var yeni = erp.Cariler.Single(c => c.Adi == "Aday Mobilya");
                // The new account takes the numbered code, copies the lead's tax number into TckNo
                // and has SirketTuru 0.
                Assert.Equal(new object[] { "AC0001", "12345678901", 0 }, new object[] { yeni.Kodu, yeni.TckNo, Convert.ToInt32(yeni.SirketTuru) });
                Assert.Equal(yeni.CariId, erp.CrmMusteriGorusme.Single().CariId);
                Assert.Equal(yeni.CariId, erp.Teklifler.Single().CariId);
            }
        }

        [Fact]
        public void A_contract_from_an_offer_is_listed_printed_and_deleted_unless_paid()
        {
            SeedSatis();
            int teklifId = TeklifOlustur();
            // Two instalments: the first takes the given amount and the second is always 120. With
            // the offer total at 240, 100 + 120 = 220 does not match and is refused, while 120 +
            // 120 = 240 is accepted.
            object Sozlesme(decimal taksit, int id = 0) => new
            {
                Id = id, TeklifId = teklifId, SozlesmeNo = "S1", SozlesmeTarihi = new DateTime(2026, 3, 2), Aciklama = "Koltuk sözleşmesi",
                OdemePlanlari = new[] { new { TaksitNo = 1, Vade = new DateTime(2026, 4, 1), DovizTutar = taksit, DovizTuru = 1 }, new { TaksitNo = 2, Vade = new DateTime(2026, 5, 1), DovizTutar = 120m, DovizTuru = 1 } }
            };
            Assert.Contains("uyuşmuyor", Post("api/Teklif/PostTeklifdenSozlesmeOlustur", Sozlesme(100m), token).Content.ReadAsStringAsync().Result);
            var olustur = Post("api/Teklif/PostTeklifdenSozlesmeOlustur", Sozlesme(120m), token);
            Assert.True(olustur.IsSuccessStatusCode, olustur.Content.ReadAsStringAsync().Result);
            int sozlesmeId;
            using (var erp = new Erp_EntitiyEntities())
            {
                sozlesmeId = erp.SatisSozlesmeleri.Single().Id;
                // Both instalments are stored, and the contract line copies the offer's quantity
                // of 2.
                Assert.Equal(2, erp.SozlesmeOdemePlani.Count());
                Assert.Equal(2m, erp.SatisSozlesmeDetaylari.Single().Miktar);
            }
            // Posting again with the contract's id updates it: the single row keeps the same Id.
            Assert.True(Post("api/Teklif/PostTeklifdenSozlesmeOlustur", Sozlesme(120m, sozlesmeId), token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(sozlesmeId, erp.SatisSozlesmeleri.Single().Id);
            Assert.Equal("S1", (string)Json(Get("api/SatisSozlesme/GetMobilErp", token)).Single()["SozlesmeNo"]);
            Assert.Equal("Müşteri Ltd", (string)Json(Get("api/SatisSozlesme/GetMobilErpById/" + sozlesmeId, token)).Single()["CariAdi"]);

            // The contract print looks for a layout row for module 26 named "sozlesme1".
            Seed(new ReportsLayout { Modul = 26, Tur = 1, Adi = "sozlesme1", Report = new byte[] { 1 } });
            var pdf = Get("api/SatisSozlesme/GetMobilSozlesmeYazdir?sozlesmeid=" + sozlesmeId, token);
            Assert.True(pdf.IsSuccessStatusCode, pdf.Content.ReadAsStringAsync().Result);
            Assert.Contains("Koltuk", PdfText((string)Json(pdf)));

            using (var erp = new Erp_EntitiyEntities())
            {
                // A paid amount on any instalment blocks deletion with an error message. It is
                // reset to 0 afterwards.
                erp.SozlesmeOdemePlani.First().OdenenTutar = 50m;
                erp.SaveChanges();
            }
            Assert.Contains("ödenmiş tutar", Send(HttpMethod.Delete, "api/SatisSozlesme/DeleteSatisSozlesmesi/" + sozlesmeId, null, token).Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                erp.SozlesmeOdemePlani.First().OdenenTutar = 0m;
                erp.SaveChanges();
            }
            // another company's contract is not this user's to delete
            var baska = new SatisSozlesmeleri { SirketKodu = "999", No = "S9" };
            Seed(baska);
            // A contract from company "999" is refused with status 400, not deleted.
            Assert.Equal(400, (int)Send(HttpMethod.Delete, "api/SatisSozlesme/DeleteSatisSozlesmesi/" + baska.Id, null, token).StatusCode);
            Assert.True(Send(HttpMethod.Delete, "api/SatisSozlesme/DeleteSatisSozlesmesi/" + sozlesmeId, null, token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                // Only the other company's contract is left.
                Assert.Equal("S9", erp.SatisSozlesmeleri.Single().No);
                // Deleting the contract must not leave the offer marked as having a contract.
                // NotEqual(true) accepts both null and false.
                Assert.NotEqual(true, erp.Teklifler.Single().SozlesmeOlustu);
            }
        }

        [Fact]
        public void An_order_is_written_read_approved_summarised_and_deleted()
        {
            SeedSatis();
            // Installs a current HttpContext built on CihazIstegi, so the order save can read the
            // device model header from it.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new CihazIstegi());
            var siparis = Post("api/Siparis/CreateOrUpdateSiparis", Belge(no: "S0001"), token);
            // Cleared straight away, so later calls do not run with this fake request.
            System.Web.HttpContext.Current = null;
            Assert.True(siparis.IsSuccessStatusCode, siparis.Content.ReadAsStringAsync().Result);
            int siparisId;
            using (var erp = new Erp_EntitiyEntities())
            {
                var belge = erp.Siparisler.Single();
                siparisId = belge.SiparisId;
                Assert.Equal(240m, belge.GenelToplam);
                Assert.Equal("Pixel 8", belge.Ozelkod);
            }
            // The read model joins the order number with the warehouse name: "S0001" and "Merkez".
            Assert.Equal("S0001-Merkez", (string)Json(Get("api/Siparis/GetMobilErpById/" + siparisId, token))["No"]);
            // Status 2 is accepted. Status 9 on the next line is refused and leaves the order as
            // status 2 set it.
            Assert.True(Send(HttpMethod.Put, "api/Siparis/PutMobilSiparisDurumGuncelle", new { Id = siparisId, MobilDurum = 2 }, token).IsSuccessStatusCode);
            Assert.False(Send(HttpMethod.Put, "api/Siparis/PutMobilSiparisDurumGuncelle", new { Id = siparisId, MobilDurum = 9 }, token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
            {
                var belge = erp.Siparisler.Single();
                // After status 2, both approval flags are true and GerceklesmeDurumu is 1.
                Assert.Equal(new bool?[] { true, true }, new[] { belge.Onaylandi, belge.YonetimOnayladi });
                Assert.Equal(1, belge.GerceklesmeDurumu);
            }
            // The summary lists the lines with the item name resolved from the item id.
            var ozet = Json(Get("api/Siparis/GetSiparisRapor?siparisid=" + siparisId, token));
            Assert.Equal("Koltuk", (string)ozet["Detaylar"].Single()["MalzemeAdi"]);
            Assert.True(Post("api/Siparis/RemoveSiparis/" + siparisId, new { }, token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Empty(erp.SiparisDetaylari);
        }

        [Fact]
        public void A_purchase_request_is_approved_and_only_its_own_unapproved_request_is_deleted()
        {
            SeedSatis();
            // A one-line request: 5 units at a price of 90.
            var talep = Post("api/Talep/PostTalepEkleVeyaGuncelle", new { No = "TL1", Tarih = new DateTime(2026, 3, 1), AmbarKodu = "1", MalzemeId = malzeme.MalzemeId, CariId = cari.CariId, Fiyat = 90m, Miktar = 5m, Brm = "AD", BrmSira = 1 }, token);
            Assert.True(talep.IsSuccessStatusCode, talep.Content.ReadAsStringAsync().Result);
            int talepId;
            using (var erp = new Erp_EntitiyEntities())
                talepId = erp.Talepler.Single().Id;
            // Approving the request copies its price of 90 into OnayliFiyat.
            Assert.True(Send(HttpMethod.Put, "api/Talep/PutTalepDurumGuncelleme", new { Id = talepId, Onaylandi = true }, token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(90m, erp.Talepler.Single().OnayliFiyat);
            // An approved request cannot be deleted. Withdrawing the approval on the next line
            // lets the delete succeed.
            Assert.Contains("Onaylanmış", Send(HttpMethod.Delete, "api/Talep/DeleteMobilErpId/" + talepId, null, token).Content.ReadAsStringAsync().Result);
            Assert.True(Send(HttpMethod.Put, "api/Talep/PutTalepDurumGuncelleme", new { Id = talepId, Onaylandi = false }, token).IsSuccessStatusCode);
            Assert.True(Send(HttpMethod.Delete, "api/Talep/DeleteMobilErpId/" + talepId, null, token).IsSuccessStatusCode);
        }

        [Fact]
        public void Sales_representatives_are_narrowed_to_the_users_own_unless_all_are_asked()
        {
            SeedSatis();
            // A second active representative, so the company has two.
            var ikinci = new Plasiyer { SirketKodu = Sirket, Kodu = "P02", Adi = "Veli Satış", Aktif = true };
            Seed(ikinci);
            using (var erp = new Erp_EntitiyEntities())
            {
                var user = erp.Kullanicilar.Single();
                // Turning on MobilTemsilciKullanimi and pointing MobilTemsilciId at P02 limits the
                // plain list to that representative.
                user.MobilTemsilciKullanimi = true;
                user.MobilTemsilciId = ikinci.PlasiyerId;
                erp.SaveChanges();
            }
            Assert.Equal("P02", (string)Json(Get("api/SatisTemsilcileri/Get", token)).Single()["Kodu"]);
            // With tumu=true the restriction is ignored and both P01 and P02 are returned.
            Assert.Equal(2, Json(Get("api/SatisTemsilcileri/Get?tumu=true", token)).Count());
        }
    }
}
