/*
 * Integration tests post cash, bank, credit card, POS and loan requests over HTTP, then check the
 * stored vouchers, movements and balances through Erp_EntitiyEntities or the JSON read endpoints.
 * SeedFinans stores one customer, a TRY register and a USD register, both currency types and a
 * cash numbering template, and fills the shared fields. KasaFisi builds cash voucher requests from
 * those fields, so it works only after SeedFinans has run. Each test then adds its own accounts,
 * cards, POS terminals, exchange rates or loans and asserts amounts worked out from them.
 */
using System;
using System.Linq;
using System.Net;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Cash, bank, credit cards, POS and loans.</summary>
    public class KasaBankaTests : ApiTestBase
    {
        /// <summary>
        /// Filled by SeedFinans; KasaFisi reads cari and kasa, so they must be set before it is
        /// called.
        /// </summary>
        private Cari cari;
        private KasaKarti kasa, usdKasa;
        private string token;

        /// <summary>
        /// The template for module 4, type 1 with prefix KT serves the cash vouchers; both currency
        /// types exist so USD registers and rates resolve.
        /// </summary>
        private void SeedFinans()
        {
            SeedAdmin();
            cari = new Cari { SirketKodu = Sirket, Kodu = "C1", Adi = "Müşteri", Aktif = true, DovizTuru = 1 };
            kasa = new KasaKarti { SirketKodu = Sirket, KasaKodu = "100", Adi = "Merkez Kasa", DovizTuru = 1, Aktif = true };
            usdKasa = new KasaKarti { SirketKodu = Sirket, KasaKodu = "101", Adi = "Dolar Kasa", DovizTuru = 2, Aktif = true };
            Seed(cari, kasa, usdKasa, new Dovizturleri { DovizTuru = 1, MerkezBankasıKodu = "TRY" }, new Dovizturleri { DovizTuru = 2, MerkezBankasıKodu = "USD" },
                 new NumaraSablonu { SirketKodu = Sirket, ModulNo = 4, Islemtipi = 1, Onek = "KT", Uzunluk = 6, No = 0 });
            token = Token();
        }

        /// <summary>
        /// Id 0 creates a voucher, while a stored ID edits it. A null tarih falls back to a fixed
        /// default used for both Tarih and Vade. DovizTutar equals Tutar at rate 1, and odeme
        /// switches the voucher from collection to payment.
        /// </summary>
        private object KasaFisi(int id = 0, decimal tutar = 100m, DateTime? tarih = null, bool odeme = false) => new
        {
            Id = id, Odeme = odeme, CariId = cari.CariId, KasaId = kasa.ID, Tarih = tarih ?? new DateTime(2026, 3, 1), Vade = tarih ?? new DateTime(2026, 3, 1),
            No = "KT0001", Tutar = tutar, DovizTutar = tutar, DovizTuru = 1, DovizKuru = 1m, Aciklama = "Tahsilat"
        };

        [Fact]
        public void A_cash_collection_writes_the_voucher_and_its_account_movement_and_shows_in_the_balance()
        {
            SeedFinans();
            // New collection of 100 into the TRY register from the seeded customer.
            var kayit = Post("api/Kasa/KasaFisiKaydet", KasaFisi(), token);
            Assert.True(kayit.IsSuccessStatusCode, kayit.Content.ReadAsStringAsync().Result);
            int fisId;
            using (var erp = new Erp_EntitiyEntities())
            {
                var fis = erp.KasaFisleri.Single();
                fisId = fis.ID;
                Assert.Equal((short)1, fis.Turu);
                // A collection debits the register by 100 and credits the customer's account
                // movement by the same 100.
                Assert.Equal(100m, fis.Borc);
                var hareket = erp.CariHareketleri.Single();
                Assert.Equal((short)1, hareket.Turu);
                Assert.Equal(100m, hareket.Alacak);
            }
            // Resending with the stored ID and 150 replaces the amount, so the balance is 150
            // rather than 100 + 150 = 250.
            Assert.True(Post("api/Kasa/KasaFisiKaydet", KasaFisi(fisId, 150m), token).IsSuccessStatusCode);
            var kasalar = Json(Get("api/Kasa/Get", token));
            Assert.Equal(150m, (decimal)kasalar.Single(k => (string)k["KasaKodu"] == "100")["Bakiye"]);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(150m, erp.CariHareketleri.Single().Alacak);
            // Switching the same voucher to a payment keeps a single account movement row and
            // changes its type from 1 to 10.
            Assert.True(Post("api/Kasa/KasaFisiKaydet", KasaFisi(fisId, 150m, odeme: true), token).IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal((short)10, erp.CariHareketleri.Single().Turu);
        }

        [Fact]
        public void A_cash_voucher_in_a_locked_period_is_refused()
        {
            SeedFinans();
            using (var erp = new Erp_EntitiyEntities())
            {
                // The lock date lies after the voucher's default date, so that date falls inside
                // the locked period.
                erp.KasaKartlari.Find(kasa.ID).KilitTarihi = new DateTime(2026, 3, 31);
                erp.SaveChanges();
            }
            var kayit = Post("api/Kasa/KasaFisiKaydet", KasaFisi(), token);
            Assert.False(kayit.IsSuccessStatusCode);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Empty(erp.KasaFisleri);
        }

        [Fact]
        public void The_cash_status_report_pdf_lists_the_movements()
        {
            SeedFinans();
            // A layout for module 4, type 1 must exist for the report to render; its one-byte
            // content is all that is seeded.
            Seed(new ReportsLayout { Modul = 4, Tur = 1, Adi = "Kasa Durum", Report = new byte[] { 1 } });
            Assert.True(Post("api/Kasa/KasaFisiKaydet", KasaFisi(), token).IsSuccessStatusCode);
            var rapor = Get("api/Kasa/GetKasaDurumRaporu?BaslangicTarihi=2026-03-01&BitisTarihi=2026-03-31&KasaIdleri=" + kasa.ID, token);
            Assert.True(rapor.IsSuccessStatusCode, rapor.Content.ReadAsStringAsync().Result);
            // The endpoint returns the PDF as a JSON string, and PdfText extracts its text so the
            // register name can be found.
            Assert.Contains("Merkez Kasa", PdfText((string)Json(rapor)));
        }

        [Fact]
        public void Mobile_hand_over_lists_markets_and_registers_and_moves_cash_to_the_salesman()
        {
            SeedFinans();
            // Register codes start with the warehouse or salesman code followed by a dot, which is
            // how the mobile endpoints match registers to their owner.
            var market = new KasaKarti { SirketKodu = Sirket, KasaKodu = "200.001", Adi = "Market Kasa", DovizTuru = 1, Aktif = true };
            var marketUsd = new KasaKarti { SirketKodu = Sirket, KasaKodu = "200.002", Adi = "Market Dolar", DovizTuru = 2, Aktif = true };
            var plasiyerKasa = new KasaKarti { SirketKodu = Sirket, KasaKodu = "P01.001", Adi = "Plasiyer Kasa", DovizTuru = 1, Aktif = true };
            // market 2001's register is not market 200's
            Seed(market, marketUsd, plasiyerKasa, new KasaKarti { SirketKodu = Sirket, KasaKodu = "999.001", Adi = "Transfer", DovizTuru = 1, Aktif = true },
                 new KasaKarti { SirketKodu = Sirket, KasaKodu = "2001.001", Adi = "Başka Market", DovizTuru = 1, Aktif = true },
                 new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "200", Adi = "Market A", Ozelkod3 = "C1" },
                 new DovizKurlari { SirketKodu = Sirket, DovizTuru = 2, Tarih = new DateTime(2026, 3, 1), SatisKuru = 30m, AlisKuru = 29m });
            // Opening balances are 100 TRY in the market register and 10 USD in its dollar
            // register.
            Seed(new KasaFisi { SirketKodu = Sirket, KasaId = market.ID, Turu = 1, Borc = 100m, Alacak = 0m, Durumu = 0, Tarih = new DateTime(2026, 3, 1) },
                 new KasaFisi { SirketKodu = Sirket, KasaId = marketUsd.ID, Turu = 1, Borc = 10m, Alacak = 0m, Durumu = 0, Tarih = new DateTime(2026, 3, 1) });
            var plasiyer = new Plasiyer { SirketKodu = Sirket, Kodu = "P01", Adi = "Ali", Aktif = true };
            Seed(plasiyer);
            using (var erp = new Erp_EntitiyEntities())
            {
                // Linking the user to the salesman is what lets GetMobilBendekiKasalar return
                // P01.001.
                erp.Kullanicilar.Single().MobilTemsilciId = plasiyer.PlasiyerId;
                erp.SaveChanges();
            }
            // Only warehouse 200 matches the search; the 2001 register belongs to no seeded
            // warehouse.
            Assert.Equal("200", (string)Json(Get("api/Kasa/GetMobilTeslimMarketleri?search=Market", token)).Single()["AmbarKodu"]);
            Assert.Equal("P01.001", (string)Json(Get("api/Kasa/GetMobilBendekiKasalar", token))["Kasalar"].Single()["KasaKodu"]);
            // The USD selling rate of 30 comes from the seeded exchange rate row.
            Assert.Equal(30m, (decimal)Json(Get("api/Kasa/GetMobilDovizKurlari", token)).Single(d => (int)d["DovizTuru"] == 2)["SatisKuru"]);
            var teslim = Json(Get("api/Kasa/GetMobilTeslimKasalari?ambarKodu=200&cariKodu=C1", token));
            // Both registers of warehouse 200 are listed, in code order, while 2001.001 is left
            // out despite its matching leading digits.
            Assert.Equal(new[] { "200.001", "200.002" }, teslim["MarketKasalar"].Select(k => (string)k["KasaKodu"]).ToArray());
            Assert.Equal("999.001", (string)teslim["TransferKasalar"].Single()["KasaKodu"]);

            // Local helper that builds a single-line transfer from the given source register into
            // the salesman's register.
            object Virman(int kaynak, decimal tutar) => new { AmbarKodu = "200", MarketCariKodu = "C1", Tarih = new DateTime(2026, 3, 2), Satirlar = new[] { new { KaynakKasaId = kaynak, HedefKasaId = plasiyerKasa.ID, DovizTutar = tutar } } };
            // 150 exceeds the 100 TRY balance, so the transfer is refused.
            Assert.Contains("yeterli bakiye yok", Post("api/Kasa/KasaVirmanKaydet", Virman(market.ID, 150m), token).Content.ReadAsStringAsync().Result);
            // A USD register cannot feed the TRY salesman register.
            Assert.Contains("döviz türleri uyuşmuyor", Post("api/Kasa/KasaVirmanKaydet", Virman(marketUsd.ID, 5m), token).Content.ReadAsStringAsync().Result);
            // Moving 60 succeeds and leaves 40 in the market register.
            var virman = Post("api/Kasa/KasaVirmanKaydet", Virman(market.ID, 60m), token);
            Assert.True(virman.IsSuccessStatusCode, virman.Content.ReadAsStringAsync().Result);
            // The dated transfer over the period is expected to move the remaining balance.
            var tarihli = Post("api/Kasa/TarihliKasaVirmanKaydet", new { AmbarKodu = "200", MarketCariKodu = "C1", BaslangicTarihi = new DateTime(2026, 3, 1), BitisTarihi = new DateTime(2026, 3, 31) }, token);
            Assert.True(tarihli.IsSuccessStatusCode, tarihli.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                // The salesman receives 60 + 40 = 100, and the market register nets to 100 − 60 −
                // 40 = 0.
                Assert.Equal(100m, erp.KasaFisleri.Where(f => f.KasaId == plasiyerKasa.ID).Sum(f => f.Borc));
                Assert.Equal(0m, erp.KasaFisleri.Where(f => f.KasaId == market.ID).Sum(f => f.Borc - f.Alacak));
            }
        }

        [Fact]
        public void Bank_accounts_an_eft_slip_and_reading_it_back()
        {
            SeedFinans();
            // CanliBakiye is seeded as 500, which is deliberately different from the 250 expected
            // as the commercial balance below.
            var hesap = new BankaHesaplari { SirketKodu = Sirket, HesapAdi = "Ziraat TL", HesapKodu = "B1", DovizTuru = 1, Aktif = true, CanliBakiye = 500m };
            // another company's slip first, so the slip's id is not its movement's id
            Seed(hesap, new BankaFisleri { SirketKodu = "999" }, new NumaraSablonu { SirketKodu = Sirket, ModulNo = 7, Islemtipi = 2, Onek = "BF", Uzunluk = 6, No = 0 });
            // Turu 2 records an incoming EFT of 250; No is left empty for the BF template, and
            // Vade should come back unchanged when read.
            var fis = Post("api/BankaHesaplari/BankaFisiKaydet", new { Turu = 2, CariId = cari.CariId, BankaId = hesap.ID, Tarih = new DateTime(2026, 3, 1), Vade = new DateTime(2026, 4, 15), No = "", DovizTutar = 250m, DovizKuru = 1m, DovizTuru = 1, Aciklama = "Gelen EFT" }, token);
            Assert.True(fis.IsSuccessStatusCode, fis.Content.ReadAsStringAsync().Result);
            int fisId;
            using (var erp = new Erp_EntitiyEntities())
            {
                var hareket = erp.BankaHareketleri.Single();
                // Filtered by company because the other company's slip also exists.
                fisId = erp.BankaFisleri.Single(f => f.SirketKodu == Sirket).ID;
                Assert.Equal(250m, hareket.Borc);
                // The EFT's account movement is stored with type 72.
                Assert.Equal((short)72, erp.CariHareketleri.Single().Turu);
            }
            var hesaplar = Json(Get("api/BankaHesaplari/Get", token));
            // TicariBakiye comes from the 250 movement, not from the seeded live balance of 500.
            Assert.Equal(250m, (decimal)hesaplar.Single()["TicariBakiye"]);
            // The lookup is queried with the slip's ID, not the movement's.
            var okunan = Json(Get("api/BankaHesaplari/GetBankaHareketiById?hareketid=" + fisId, token));
            Assert.Equal(250m, (decimal)okunan["Tutar"]);
            Assert.Equal(new DateTime(2026, 4, 15), (DateTime)okunan["Vade"]);
        }

        [Fact]
        public void Cards_purchases_in_installments_and_pos_collections()
        {
            SeedFinans();
            var hesap = new BankaHesaplari { SirketKodu = Sirket, HesapAdi = "Kart Hesabı", DovizTuru = 1, Aktif = true };
            Seed(hesap);
            var kart = new KrediKartlari { SirketKodu = Sirket, KartAdi = "Şirket Kartı", BankaHesapId = hesap.ID, Limit = 10000m, HesapKesimGunu = 15 };
            // The POS charges a 2% commission and releases funds 30 days after the collection
            // date.
            var pos = new VisaPoslar { SirketKodu = Sirket, Kodu = "P1", Adi = "Mağaza POS", BankaHesapId = hesap.ID, KomisyonOrani = 2m, VadeHesabaGecmeGunu = 30 };
            Seed(kart, pos);
            // A 300 card purchase split into three installments.
            var harcama = Post("api/KrediKartlari/KrediKartiOdemeKaydetCari", new { No = "KK1", CariId = cari.CariId, KrediKartiId = kart.Id, TaksitSayisi = 3, Tarih = new DateTime(2026, 3, 1), Aciklama = "Alış", Tutar = 300m, DovizTutar = 300m, DovizTuru = 1, DovizKuru = 1m }, token);
            Assert.True(harcama.IsSuccessStatusCode, harcama.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
                Assert.Equal(new[] { 100m, 100m, 100m }, erp.KrediKartHarcamaDetay.Select(d => d.Tutar.Value).ToArray());
            // The card's debt equals the full 300, not only the first installment.
            Assert.Equal(300m, (decimal)Json(Get("api/KrediKartlari/Get", token)).Single()["Borc"]);

            var tahsilat = Post("api/KrediKartlari/KrediKartiTahislatFisiKaydetCari", new { CariId = cari.CariId, VisaPosId = pos.PosId, Tarih = new DateTime(2026, 3, 2), Vade = new DateTime(2026, 3, 2), No = "POS1", Tutar = 200m, DovizTutar = 200m, DovizTuru = 1, DovizKuru = 1m, Aciklama = "POS" }, token);
            Assert.True(tahsilat.IsSuccessStatusCode, tahsilat.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Equal((short)2, erp.CariHareketFisleri.Single().Turu);
                // The POS bank movement has type 22, and its blocking ends 30 days
                // (VadeHesabaGecmeGunu) after the collection date.
                Assert.Contains(erp.BankaHareketleri, h => h.Turu == 22 && h.BlokeCozulmeZamani == new DateTime(2026, 4, 1));
            }
            Assert.Equal("Mağaza POS", (string)Json(Get("api/VisaPos/Get", token)).Single()["Adi"]);
        }

        [Fact]
        public void Loans_and_their_payment_plans()
        {
            SeedFinans();
            var hesap = new BankaHesaplari { SirketKodu = Sirket, HesapAdi = "Kredi Hesabı", DovizTuru = 1, Aktif = true };
            Seed(hesap);
            // A USD loan of 1000 taken at rate 30 and repaid in two installments.
            var kredi = new Kredi { SirketKodu = Sirket, No = "KR1", Tarih = new DateTime(2026, 1, 1), TaksitSayisi = 2, BankaHesapId = hesap.ID, Tutar = 1000m, DovizTuru = 2, DovizKuru = 30m, Turu = 0, Kapandi = false };
            // The later rate of 32.5 is the most recent one, and the remaining principal is valued
            // with it.
            Seed(kredi, new DovizKurlari { SirketKodu = Sirket, DovizTuru = 2, Tarih = new DateTime(2026, 1, 1), SatisKuru = 30m },
                 new DovizKurlari { SirketKodu = Sirket, DovizTuru = 2, Tarih = new DateTime(2026, 3, 1), SatisKuru = 32.5m });
            // The first installment is fully paid (510 of 510); the second is unpaid.
            Seed(new KrediOdemePlani { SirketKodu = Sirket, KrediId = kredi.Id, TaksitNo = 1, Vade = new DateTime(2026, 2, 1), TaksitTutari = 510m, AnaParaTutar = 500m, OdenenTutar = 510m },
                 new KrediOdemePlani { SirketKodu = Sirket, KrediId = kredi.Id, TaksitNo = 2, Vade = new DateTime(2026, 3, 1), TaksitTutari = 505m, AnaParaTutar = 500m, OdenenTutar = 0m });
            var liste = Json(Get("api/Kredi/GetAllKredi", token)).Single();
            Assert.Equal("KR1", (string)liste["No"]);
            var tek = Json(Get("api/Kredi/GetKrediById/" + kredi.Id, token));
            Assert.Equal("Kredi Hesabı", (string)tek["BankaHesapAdi"]);
            foreach (var k in new[] { liste, tek })
            {
                // The next payment date is the maturity of the unpaid second installment.
                Assert.Equal(new DateTime(2026, 3, 1), (DateTime)k["SonrakiTaksitOdemeTarihi"]);
                // The unpaid principal of 500 times the latest rate of 32.5 gives 16250, not 500 ×
                // 30 at the loan's own rate.
                Assert.Equal(500m * 32.5m, (decimal)k["KalanAnaParaTRY"]);
            }
            var plan = Json(Get("api/Kredi/GetKrediOdemePlaniById/" + kredi.Id, token));
            // The plan returns both installments, paid and unpaid.
            Assert.Equal(2, plan.Count());
        }
    }
}
