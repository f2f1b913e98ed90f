/*
 * Builds the customer-account aging report and provides helpers for the related account-detail
 * views. GetCariYaslandirma authenticates the caller and loads the company's accounts, salesperson
 * names and movements in bulk. It groups the movements by account in memory and passes each group
 * to YaslandirmaSatirOlustur, which computes the balance and hands the row to one of four fill
 * methods chosen by raporTipi. Other helpers copy movement rows, reduce their open amounts FIFO so
 * that only the net balance stays open on the latest rows, list the open debts with day counts,
 * and accumulate amount-weighted day sums.
 */
using RenraLix.Helpers;
using RenraLix.Models.Cari;
using ErpEntityLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class CariController : ApiController
    {
        /// <summary>
        /// Builds the label for an open-debt row from a type text and a document text joined by a
        /// space. The document text is looked up in priority order: the description keyed by
        /// HareketBelgeId (only when HareketModul is 3 and the id is positive), then the
        /// description keyed by the row's No, then the row's own Aciklama. For example, a type-28
        /// row whose document text is "Ek hizmet" yields "Satış Faturası Ek hizmet". If either part
        /// is blank, only the other part is returned.
        /// </summary>
        private static string KapanmamisBorcTurAciklama(
                CariController.CariInceleHareketSatir h,
                Dictionary<int, string> belgeAciklamalari,
                Dictionary<string, string> belgeAciklamaNo)
        {
            string turAciklama;
            int turKodu = h.Turu.GetValueOrDefault();
            // Type 28 gets "Satış Faturası" here instead of the "Toptan Satış Faturası" text that
            // MusteriInceleTurSozel returns for it.
            turAciklama = turKodu == 28 ? "Satış Faturası" : MusteriInceleTurSozel(h.Turu);
            string belgeAciklama = "";
            if ((int?)h.HareketModul == 3 && h.HareketBelgeId.HasValue)
            {
                int? hareketBelgeId = h.HareketBelgeId;
                if (hareketBelgeId.GetValueOrDefault() > 0 && hareketBelgeId.HasValue)
                {
                    hareketBelgeId = h.HareketBelgeId;
                    if (belgeAciklamalari.TryGetValue(hareketBelgeId.Value, out var aciklama) && !string.IsNullOrWhiteSpace(aciklama))
                    {
                        belgeAciklama = aciklama.Trim();
                    }
                }
            }

            // The No lookup runs only when the document-id lookup produced nothing usable. A null
            // or empty No skips it, which also keeps a null key out of TryGetValue.
            if (string.IsNullOrWhiteSpace(belgeAciklama) && !string.IsNullOrEmpty(h.No) && belgeAciklamaNo.TryGetValue(h.No, out var noAciklama) && !string.IsNullOrWhiteSpace(noAciklama))
            {
                belgeAciklama = noAciklama.Trim();
            }

            if (string.IsNullOrWhiteSpace(belgeAciklama))
            {
                belgeAciklama = (h.Aciklama ?? "").Trim();
            }

            // A blank type text (code 70, an unmapped code or a null type) leaves just the
            // document text.
            if (string.IsNullOrWhiteSpace(turAciklama))
            {
                return belgeAciklama;
            }

            if (string.IsNullOrWhiteSpace(belgeAciklama))
            {
                return turAciklama;
            }

            return turAciklama + " " + belgeAciklama;
        }

        /// <summary>
        /// Maps a movement type code to its display text. Code 70, any unlisted code and a null
        /// value all return an empty string, which callers treat as no type text.
        /// </summary>
        private static string MusteriInceleTurSozel(short? turu)
        {
            if (turu.HasValue)
            {
                switch ((int)turu.Value)
                {
                    case 1:
                        return "Nakit Tahsilat";
                    case 2:
                        return "Kredi Kartı Tahsilatı";
                    case 5:
                        return "Yemek Çeki Tahsilatı";
                    case 6:
                        return "Cari Alacak Fişi";
                    case 10:
                        return "Nakit Cari Hesap Ödemesi";
                    case 11:
                        return "Kredi Kartı İle Ödeme";
                    case 12:
                        return "Çek İle Ödeme";
                    case 16:
                        return "Cari Borç Fişi";
                    case 21:
                        return "Alım Faturası";
                    case 22:
                        return "Müstahsil Makbuzu";
                    case 23:
                        return "Toptan Satış İade Faturası";
                    case 24:
                        return "Alınan Hizmet Faturası";
                    case 25:
                        return "Alınan Serbest Meslek Makbuzu";
                    case 26:
                        return "Alım İade faturası";
                    case 27:
                        return "Perakande Satış Fişi";
                    case 28:
                        return "Toptan Satış Faturası";
                    case 29:
                        return "Verilen Hizmet Faturası";
                    case 30:
                        return "Kesilen Serbest Meslek Makbuzu";
                    case 38:
                        return "Dekont Fişi";
                    case 39:
                        return "Kooperatif Tahsilatı";
                    case 40:
                        return "İstasyon Veresiye Fişi";
                    case 41:
                        return "Demirbaş Alım Belgesi";
                    case 45:
                        return "Demirbaş Satış Belgesi";
                    case 61:
                        return "Çek Giriş Bordrosu (Müşteri Çeki)";
                    case 62:
                        return "Çek Çıkış Bordrosu (Borç Çeki)";
                    case 63:
                        return "Çek İade Bordrosu Müşteri Çeki İşlem";
                    case 64:
                        return "Çek İade Bordrosu Borç Çeki İşlem";
                    case 65:
                        return "Senet Giriş Bordrosu (Müşteri Senedi)";
                    case 66:
                        return "Senet Çıkış Bordrosu (Borç Senedi)";
                    case 67:
                        return "Senet İade Bordrosu Müşteri Senedi İşlem";
                    case 68:
                        return "Senet İade Bordrosu Borç Senedi İşlem";
                    case 69:
                        return "Çek İade Bordrosu Ciro Çeki İşlem";
                    case 70:
                        return "";
                    case 71:
                        return "Gelen Havale";
                    case 72:
                        return "Gelen Eft";
                    case 73:
                        return "Gönderilen Havale";
                    case 74:
                        return "Gönderilen Eft";
                    case 75:
                        return "Dbs Hesaba Geçme (Fatura Tahsilatı)";
                    case 76:
                        return "Dbs Ödeme Çıkış (Fatura Ödemesi)";
                    case 77:
                        return "Dbs Hesaba Geçme (Fatura Tahsilatı) Vade Bekliyor..";
                    case 78:
                        return "Dbs Ödeme Çıkış (Fatura Ödemesi) Vade Bekliyor..";
                    case 85:
                        return "Kur Farkı Fişi";
                    case 90:
                        return "Devirden Giriş Fişi";
                    case 91:
                        return "Virman Fişi";
                    case 261:
                        return "Sözleşme Kaydı";
                    case 262:
                        return "Sözleşme Diğer Alacaklar";
                    case 318:
                        return "Dental Tedavi Fişi";
                }
            }

            return "";
        }

        /// <summary>
        /// Rounds half away from zero before truncating to int, so 2.5 becomes 3 and -2.5 becomes
        /// -3, whereas the default Math.Round would give 2 for 2.5.
        /// </summary>
        private static int N0Int(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Makes a detached copy so that CariInceleFifoUygula can overwrite AcikTutar without
        /// changing the source row. The open amount starts as Borc + Alacak, so a row with Borc 100
        /// and Alacak 0 starts with 100 open.
        /// </summary>
        private static CariController.CariInceleHareketSatir CariInceleHareketKopyala(CariController.CariInceleHareketSatir h)
        {
            return new CariController.CariInceleHareketSatir
            {
                Id = h.Id,
                Tarih = h.Tarih,
                No = h.No,
                Turu = h.Turu,
                Aciklama = h.Aciklama,
                HareketBelgeId = h.HareketBelgeId,
                HareketModul = h.HareketModul,
                Vade = h.Vade,
                Borc = h.Borc,
                Alacak = h.Alacak,
                AcikTutar = h.Borc + h.Alacak
            };
        }

        /// <summary>
        /// Changes AcikTutar in place so that the open amounts add up to the account's net balance,
        /// kept on the rows nearest the end of the list. AcikTutar must already be set, for example
        /// by CariInceleHareketKopyala. For example, take rows Borc 100, Borc 50, Alacak 120,
        /// giving a balance of 30. Walking backward, the credit row is zeroed, the 50 debit is cut
        /// to 30, and the 100 debit is zeroed because nothing is left.
        /// </summary>
        private static void CariInceleFifoUygula(List<CariController.CariInceleHareketSatir> hareketler)
        {
            decimal bakiye = hareketler.Sum((CariController.CariInceleHareketSatir h) => h.Borc - h.Alacak);
            if (bakiye > 0m)
            {
                decimal kalanBorc = bakiye;
                // Walks from the last row toward the first. Once kalanBorc reaches 0, the else
                // branch sets every earlier qualifying row to 0, because no positive AcikTutar can
                // be covered by 0.
                for (int i = hareketler.Count - 1; i >= 0; i--)
                {
                    CariController.CariInceleHareketSatir hareket = hareketler[i];
                    if (hareket.Borc > 0m && hareket.AcikTutar > 0m)
                    {
                        if (kalanBorc >= hareket.AcikTutar)
                        {
                            kalanBorc -= hareket.AcikTutar;
                        }
                        else
                        {
                            hareket.AcikTutar = kalanBorc;
                            kalanBorc = 0m;
                        }
                    }
                    else
                    {
                        // With a debit balance, credit rows and rows already at zero are never
                        // open.
                        hareket.AcikTutar = 0m;
                    }
                }

                return;
            }

            if (bakiye < 0m)
            {
                // This branch mirrors the debit case: the balance is negated, credit rows absorb
                // it from the end, and debit rows are zeroed.
                decimal kalanAlacak = 0m - bakiye;
                for (int i = hareketler.Count - 1; i >= 0; i--)
                {
                    CariController.CariInceleHareketSatir hareket = hareketler[i];
                    if (hareket.Alacak > 0m && hareket.AcikTutar > 0m)
                    {
                        if (kalanAlacak >= hareket.AcikTutar)
                        {
                            kalanAlacak -= hareket.AcikTutar;
                        }
                        else
                        {
                            hareket.AcikTutar = kalanAlacak;
                            kalanAlacak = 0m;
                        }
                    }
                    else
                    {
                        hareket.AcikTutar = 0m;
                    }
                }

                return;
            }

            // A zero net balance means everything is closed, so every row's open amount is
            // cleared.
            foreach (CariController.CariInceleHareketSatir hareket in hareketler)
            {
                hareket.AcikTutar = 0m;
            }
        }

        /// <summary>
        /// Turns rows that are still open on the debit side into report items. Rows with no
        /// positive AcikTutar or no positive Borc are skipped. Gun is the number of whole days from
        /// bugun to either the transaction date or the due date, chosen by gunIslemTarihineGore. A
        /// missing date falls back to bugun, which gives 0. Past dates give negative values, so a
        /// due date ten days ago yields -10.
        /// </summary>
        private static List<CariInceleKapanmamisBorc> KapanmamisBorcListesiOlustur(
            List<CariController.CariInceleHareketSatir> hareketler,
            DateTime bugun,
            bool gunIslemTarihineGore,
            Dictionary<int, string> belgeAciklamalari,
            Dictionary<string, string> belgeAciklamaNo)
        {
            List<CariInceleKapanmamisBorc> liste = new List<CariInceleKapanmamisBorc>();
            foreach (CariController.CariInceleHareketSatir hareket in hareketler)
            {
                if (!(hareket.AcikTutar <= 0m) && !(hareket.Borc <= 0m))
                {
                    // TimeSpan.Days truncates toward zero, so any time-of-day part in the stored
                    // date can shift the count by one.
                    DateTime gunTarihi = (gunIslemTarihineGore ? hareket.Tarih : hareket.Vade) ?? bugun;
                    liste.Add(new CariInceleKapanmamisBorc
                    {
                        Id = hareket.Id,
                        Tarih = hareket.Tarih,
                        No = hareket.No ?? "",
                        Tur = KapanmamisBorcTurAciklama(hareket, belgeAciklamalari, belgeAciklamaNo),
                        Vade = hareket.Vade,
                        Borc = hareket.Borc,
                        AcikTutar = hareket.AcikTutar,
                        Gun = (gunTarihi - bugun).Days
                    });
                }
            }

            return liste;
        }

        /// <summary>
        /// Accumulates, over every row, the open amount and three amount-weighted day sums: due
        /// date minus today, transaction date minus today, and due date minus transaction date.
        /// Dividing a sum by acikTutarTop gives an amount-weighted average day count. For example,
        /// 100 due in 10 days and 300 due 20 days ago give a weighted sum of 1000 - 6000 = -5000,
        /// and -5000 / 400 = -12.5. Rows with zero AcikTutar contribute nothing. Missing dates
        /// count as today.
        /// </summary>
        private static void CariInceleOrtToplamlari(
            List<CariController.CariInceleHareketSatir> hareketler,
            DateTime bugun,
            out double acikTutarTop,
            out double acikVadeHesabi,
            out double acikIslemHesabi,
            out double acikFaturaVadeHesabi)
        {
            acikTutarTop = 0.0;
            acikVadeHesabi = 0.0;
            acikIslemHesabi = 0.0;
            acikFaturaVadeHesabi = 0.0;
            foreach (CariController.CariInceleHareketSatir hareket in hareketler)
            {
                DateTime vade = hareket.Vade ?? bugun;
                DateTime tarih = hareket.Tarih ?? bugun;
                double acikTutar = (double)hareket.AcikTutar;
                acikTutarTop += acikTutar;
                acikVadeHesabi += acikTutar * (double)(vade - bugun).Days;
                acikIslemHesabi += acikTutar * (double)(tarih - bugun).Days;
                // Only this term strips the time of day. The two terms above subtract the full
                // DateTime values.
                acikFaturaVadeHesabi += acikTutar * (double)(vade.Date - tarih.Date).Days;
            }
        }

        /// <summary>
        /// Cari Yaşlandırma.
        /// raporTipi: 0 = İşlem tarihine göre gün bazlı (varsayılan)
        ///            1 = İşlem tarihine göre ay bazlı
        ///            2 = Vade tarihine göre gün bazlı
        ///            3 = Vade tarihine göre ay bazlı
        /// cariId: 0 ise şirketin tüm carileri listelenir.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetCariYaslandirma(int cariId = 0, int raporTipi = 0, bool fifoKapat = true)
        {
            // Authentication also prepares the database contexts. Both are disposed by the using
            // blocks below, so every return inside them releases the contexts.
            AuthenticationHelper.AuthResult auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(auth);
            }

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                if (auth.User == null)
                {
                    return BadRequest("Api Loginden Token Key Aliniz.Auth Token Bulunamadi!!");
                }
                if (cariId < 0)
                {
                    return BadRequest("cariId 0 (tümü) veya geçerli CariId olmalıdır.");
                }
                if (raporTipi < 0 || raporTipi > 3)
                {
                    return BadRequest("raporTipi 0-3 arasında olmalıdır.");
                }

                string sirketKodu = auth.Company.SirketKodu;
                Erp_EntitiyEntities erp = auth.Erp;
                DateTime bugun = DateTime.Today;

                // Every query is limited to the caller's company code, so a cariId belonging to
                // another company matches nothing and is reported as not found.
                var cariQuery = erp.Cariler.Where(c => c.SirketKodu == sirketKodu);
                if (cariId > 0)
                {
                    cariQuery = cariQuery.Where(c => c.CariId == cariId);
                }

                // Accounts come back sorted by code. A null salesperson becomes 0, which never
                // matches a salesperson lookup and so yields an empty name.
                var cariler = cariQuery
                    .OrderBy(c => c.Kodu)
                    .Select(c => new
                    {
                        c.CariId,
                        c.Kodu,
                        c.Adi,
                        PlasiyerId = c.PlasiyerId ?? 0
                    })
                    .ToList();

                if (cariId > 0 && cariler.Count == 0)
                {
                    return BadRequest("Cari bulunamadı.");
                }

                var plasiyerIds = cariler.Where(c => c.PlasiyerId > 0).Select(c => c.PlasiyerId).Distinct().ToList();
                // The salesperson query runs only when at least one account has a salesperson.
                // ToDictionary throws if two salesperson rows share the same id.
                var plasiyerler = plasiyerIds.Count == 0
                    ? new Dictionary<int, string>()
                    : erp.Plasiyer
                        .Where(p => plasiyerIds.Contains(p.PlasiyerId))
                        .ToDictionary(p => p.PlasiyerId, p => p.Adi ?? "");

                // Movements with GirisCikisKodu 0 are excluded. All matching movements are loaded
                // once and grouped in memory, so no query is issued per account.
                var hareketlerQuery = erp.CariHareketleri.Where(h => h.SirketKodu == sirketKodu && h.GirisCikisKodu != 0);
                if (cariId > 0)
                {
                    hareketlerQuery = hareketlerQuery.Where(h => h.CariId == cariId);
                }

                // A null due date falls back to the transaction date, and null amounts count as
                // zero. A null CariId is grouped under key 0.
                var tumHareketler = hareketlerQuery
                    .Select(h => new YaslandirmaHareketSatir
                    {
                        CariId = h.CariId ?? 0,
                        Tarih = h.Tarih,
                        Vade = h.Vade ?? h.Tarih,
                        Borc = h.Borc ?? 0,
                        Alacak = h.Alacak ?? 0
                    })
                    .ToList();

                var hareketGruplari = tumHareketler
                    .GroupBy(h => h.CariId)
                    .ToDictionary(g => g.Key, g => g.ToList());

                var sonuc = new List<CariYaslandirmaViewModel>();
                foreach (var cari in cariler)
                {
                    List<YaslandirmaHareketSatir> satirHareketleri;
                    // Accounts with no movements still get a row, built from an empty list, so
                    // their balance is 0.
                    if (!hareketGruplari.TryGetValue(cari.CariId, out satirHareketleri))
                    {
                        satirHareketleri = new List<YaslandirmaHareketSatir>();
                    }

                    string plasiyerAdi;
                    if (!plasiyerler.TryGetValue(cari.PlasiyerId, out plasiyerAdi))
                    {
                        plasiyerAdi = "";
                    }

                    sonuc.Add(YaslandirmaSatirOlustur(
                        cari.CariId,
                        cari.Kodu ?? "",
                        cari.Adi ?? "",
                        plasiyerAdi,
                        raporTipi,
                        satirHareketleri,
                        fifoKapat,
                        bugun));
                }

                return Ok(sonuc);
            }
        }

        /// <summary>
        /// Creates one report row whose Bakiye and Toplam both start as the net of debits minus
        /// credits. The chosen fill method then completes the row. Types 1–3 map to their own
        /// methods, and everything else, which from the validated endpoint is only 0, uses the
        /// transaction-date daily layout.
        /// </summary>
        private static CariYaslandirmaViewModel YaslandirmaSatirOlustur(
            int cariId,
            string cariKodu,
            string cariAdi,
            string plasiyerAdi,
            int raporTipi,
            List<YaslandirmaHareketSatir> hareketler,
            bool fifoKapat,
            DateTime bugun)
        {
            decimal bakiye = hareketler.Sum(h => h.Borc - h.Alacak);
            var satir = new CariYaslandirmaViewModel
            {
                CariId = cariId,
                CariKodu = cariKodu,
                CariAdi = cariAdi,
                PlasiyerAdi = plasiyerAdi,
                RaporTipi = raporTipi,
                Bakiye = bakiye,
                Toplam = bakiye
            };

            switch (raporTipi)
            {
                case 1:
                    YaslandirmaIslemAylikDoldur(satir, hareketler, bugun, fifoKapat);
                    break;
                case 2:
                    YaslandirmaVadeGunlukDoldur(satir, hareketler, bugun, fifoKapat);
                    break;
                case 3:
                    YaslandirmaVadeAylikDoldur(satir, hareketler, bugun, fifoKapat);
                    break;
                default:
                    YaslandirmaIslemGunlukDoldur(satir, hareketler, bugun, fifoKapat);
                    break;
            }

            return satir;
        }

        /// <summary>
        /// Counts calendar days between the two dates, ignoring time of day. From 23:00 one day to
        /// 01:00 the next gives 1, whereas subtracting the full timestamps gives 0 days. The result
        /// is negative when bitis is earlier.
        /// </summary>
        private static int YaslandirmaGunFark(DateTime baslangic, DateTime bitis)
        {
            return (bitis.Date - baslangic.Date).Days;
        }

        /// <summary>
        /// Caps the columns, in the order passed, so that they add up to at most the balance. Each
        /// column is kept while the running remainder covers it, the first column it cannot cover
        /// is cut to the remainder, and all later columns are zeroed. For example, a balance of 150
        /// with columns [100, 80, 40] becomes [100, 50, 0]. A zero or negative balance clears every
        /// column. If the columns add up to less than the balance, they stay unchanged.
        /// </summary>
        private static void YaslandirmaFifoGenctenEskiye(decimal bakiye, params decimal[] kolonlar)
        {
            if (bakiye <= 0m)
            {
                Array.Clear(kolonlar, 0, kolonlar.Length);
                return;
            }

            decimal kalan = bakiye;
            for (int i = 0; i < kolonlar.Length; i++)
            {
                // This is reached when an earlier column used up the balance exactly, so the
                // remaining columns are cleared.
                if (kalan <= 0m)
                {
                    for (int j = i; j < kolonlar.Length; j++)
                    {
                        kolonlar[j] = 0m;
                    }
                    return;
                }

                if (kalan >= kolonlar[i])
                {
                    kalan -= kolonlar[i];
                }
                else
                {
                    kolonlar[i] = kalan;
                    kalan = 0m;
                    for (int j = i + 1; j < kolonlar.Length; j++)
                    {
                        kolonlar[j] = 0m;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Takes an excess amount out of the columns in the order passed, skipping zero or negative
        /// columns. Each column is reduced by as much as it holds until the excess is gone. For
        /// example, an excess of 70 with columns [0, 50, 40] becomes [0, 0, 20]. Any excess left
        /// after the last column is dropped.
        /// </summary>
        private static void YaslandirmaFifoFazlaEskidenDus(decimal fazla, params decimal[] kolonlarEskidenGence)
        {
            for (int i = 0; i < kolonlarEskidenGence.Length && fazla > 0m; i++)
            {
                if (kolonlarEskidenGence[i] <= 0m)
                {
                    continue;
                }

                decimal dus = fazla >= kolonlarEskidenGence[i] ? kolonlarEskidenGence[i] : fazla;
                kolonlarEskidenGence[i] -= dus;
                fazla -= dus;
            }
        }

    }
}
