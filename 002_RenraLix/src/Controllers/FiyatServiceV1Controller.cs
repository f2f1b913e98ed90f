/*
 * Serves price and barcode endpoints for materials. Every action first calls AuthenticationHelper,
 * which also supplies the ERP context, the user and the company, and then works inside using
 * blocks that dispose both database handles. The two read actions load one material's price rows,
 * add VAT, and convert each amount into TRY, USD, EUR and GBP through the private rate helpers.
 * They also attach the latest purchase unit price, both overall and per warehouse. The write
 * actions store a VAT-inclusive price as a net price, overwrite one of five fixed price slots,
 * move barcode rows between materials, or copy one material's price rows onto another. Every write
 * saves first and then writes an Erp.LogEkle entry; where that call sits in its own try block, its
 * failure is ignored.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Malzeme;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Data.Entity;

namespace RenraLix.Controllers
{
    public class FiyatServiceV1Controller : ApiController
    {
        /// <summary>
        /// Holds one currency's type, code and rate as read by SonSatisKurlariGetir. Its properties
        /// are settable, so non-positive rates can be replaced with 1 after the query has run.
        /// </summary>
        private class DovizSatisKuru
        {
            public short DovizTuru { get; set; }
            public string Kod { get; set; }
            /// <summary>
            /// Always above zero once SonSatisKurlariGetir returns, because missing and
            /// non-positive rates are replaced by 1.
            /// </summary>
            public decimal SatisKuru { get; set; }
        }
        /// <summary>
        /// Builds the rate table used by every conversion in this controller. It has one entry per
        /// Dovizturleri row, keyed by its numeric type and its MerkezBankasıKodu code. The rate
        /// comes from the newest DovizKurlari row by Tarih for the given company, read through a
        /// subquery inside the projection.
        /// </summary>
        private static List<DovizSatisKuru> SonSatisKurlariGetir(Erp_EntitiyEntities erp, string sirketKodu)
        {
            // A currency with no rate rows for the company gets 1 through the ?? fallback, so
            // conversions treat it like the base currency instead of failing.
            var kurlar = erp.Dovizturleri.Select(doviz => new DovizSatisKuru
            {
                DovizTuru = doviz.DovizTuru,
                Kod = doviz.MerkezBankasıKodu,
                SatisKuru = erp.DovizKurlari.Where(kur => kur.DovizTuru == doviz.DovizTuru
                    && kur.SirketKodu == sirketKodu)
                    .OrderByDescending(kur => kur.Tarih)
                    .Select(kur => kur.SatisKuru)
                     .FirstOrDefault() ?? 1m,
            })
            .ToList();

            // A second pass replaces rates stored as zero or negative, which the ?? above cannot
            // catch. After it every entry is above zero, so FiyatDonustur never divides by zero
            // with these rates.
            foreach (var kur in kurlar)
            {
                if (kur.SatisKuru <= 0)
                {
                    kur.SatisKuru = 1m;
                }
            }

            return kurlar;
        }
        /// <summary>
        /// Returns the rate for a numeric currency type. Type 1 returns 1 without looking at the
        /// table, which makes it the base of every conversion. An unknown type also yields 1.
        /// </summary>
        private static decimal SatisKuruGetir(List<DovizSatisKuru> kurlar, int dovizTuru)
        {
            if (dovizTuru == 1)
            {
                return 1m;
            }

            var satisKuru = kurlar
                .FirstOrDefault(x => x.DovizTuru == dovizTuru)
                ?.SatisKuru ?? 1m;

            // Repeats the positive-rate rule so the method keeps it even for a list not built by
            // SonSatisKurlariGetir.
            return satisKuru <= 0m
                ? 1m
                : satisKuru;
        }
        /// <summary>
        /// Returns the rate for a currency code such as the TRY, USD, EUR or GBP passed by the
        /// endpoints. TRY is fixed at 1, matching type 1 in the other overload. Other codes are
        /// matched case-insensitively against the trimmed Kod, a null Kod counts as empty, and a
        /// code with no match yields 1.
        /// </summary>
        private static decimal SatisKuruGetir(List<DovizSatisKuru> kurlar, string dovizKodu)
        {
            if (string.Equals(dovizKodu, "TRY",
                StringComparison.OrdinalIgnoreCase))
            {
                return 1m;
            }

            var satisKuru = kurlar
                .FirstOrDefault(x =>
                    string.Equals(
                        (x.Kod ?? "").Trim(),
                        dovizKodu,
                        StringComparison.OrdinalIgnoreCase))
                ?.SatisKuru ?? 1m;

            return satisKuru <= 0m
                ? 1m
                : satisKuru;
        }

        /// <summary>
        /// Converts a price from a source currency type to a target code through the base currency:
        /// multiply by the source rate, divide by the target rate, then round up to a whole number.
        /// Example: 10 in a type with rate 30, converted to USD at rate 32, gives 300, then 9.375,
        /// and Math.Ceiling returns 10. Converting the same price to TRY divides by 1 and gives
        /// 300.
        /// </summary>
        private static decimal FiyatDonustur(
            decimal fiyat,
            int kaynakDovizTuru,
            string hedefDovizKodu,
            List<DovizSatisKuru> kurlar)
        {
            var kaynakKur = SatisKuruGetir(kurlar, kaynakDovizTuru);
            var hedefKur = SatisKuruGetir(kurlar, hedefDovizKodu);

            var ara = fiyat * kaynakKur;

            // With rates from the helpers above this branch is never taken, since they never
            // return a value at or below zero. It keeps the division guarded on its own.
            var sonuc = hedefKur <= 0m
                ? ara
                : ara / hedefKur;

            // Ceiling rounds toward positive infinity, so any fraction adds a whole unit, while a
            // negative result moves toward zero: -2.5 becomes -2.
            return Math.Ceiling(sonuc);
        }
        /// <summary>
        /// Lists the price rows of a material chosen without any input: the material of the first
        /// barcode row in the user's active company whose Barkod is not empty. Rows are limited to
        /// the user's active warehouse when one is set. Each result carries the VAT-inclusive
        /// price, four currency conversions of both prices, and the last purchase price overall and
        /// for the row's warehouse.
        /// </summary>
        public IHttpActionResult Get()
        {
            // Authentication also prepares the database context. On failure its result becomes the
            // error response and no database work happens; the other actions follow the same
            // pattern.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both handles from the authentication result are disposed when the action returns,
            // including through the early returns inside the block.
            using (authResult.ErpSistem)
            using (var _db = authResult.Erp)
            {
                var user = authResult.User;
                var barkod = _db.MalzemeBarkodlari.Where(b => b.Barkod != "" && b.SirketKodu == user.AktifSirket).FirstOrDefault();
                if (barkod != null)
                {
                    var malz = _db.Malzemeler.Where(m => m.MalzemeId == barkod.MalzemeId).FirstOrDefault();
                    // Only BelgeDetaylari rows whose Turu is 1 to 5 feed the last-purchase price
                    // queries in this controller.
                    var alisTurleri = new short?[] { 1, 2, 3, 4, 5 };

                    // Takes BrmFiyati from the newest matching row by Tarih for the active
                    // company. No row, or a null unit price on that newest row, gives 0.
                    var sonAlisFiyati = _db.BelgeDetaylari
                        .Where(x =>
                            x.SirketKodu == user.AktifSirket &&
                            x.MalzemeId == malz.MalzemeId &&
                            alisTurleri.Contains(x.Turu))
                        .OrderByDescending(x => x.Tarih)
                        .Select(x => x.BrmFiyati)
                        .FirstOrDefault() ?? 0m;

                    // Caches the per-warehouse last purchase price, so each distinct trimmed
                    // warehouse code among the price rows is queried at most once.
                    var sonAlisFiyatiAmbaraGoreDictionary = new Dictionary<string, decimal>();
                    // The query is only composed here; the optional warehouse filter below is
                    // added before it runs at ToList in the loop. The VAT rate comes from the
                    // material, not from the price row.
                    var AkFiyatlar = from masa in _db.Fiyatlar
                                     where
                                           masa.MalzemeId == malz.MalzemeId &&
                                           masa.SirketKodu == malz.SirketKodu
                                     select new
                                     {
                                         masa.ID,
                                         masa.Fiyat,
                                         KdvOrani = malz.Kdv,
                                         masa.KdvDahil,
                                         masa.AmbarKodu,
                                         masa.DovizTuru,
                                         masa.OdemeKodu,
                                         masa.No
                                     };

                    // With no active warehouse (null or empty), rows of all warehouses are
                    // returned.
                    if (user.AktifAmbarKodu != null && user.AktifAmbarKodu != "")
                    {
                        AkFiyatlar = AkFiyatlar.Where(ss => ss.AmbarKodu == user.AktifAmbarKodu);
                    }
                    List<FiyatNew> fiyat = new List<FiyatNew>();
                    // Rates are loaded once per request and reused for every conversion in the
                    // loop.
                    var tumKurlar = SonSatisKurlariGetir(authResult.Erp, authResult.Company.SirketKodu);

                    foreach (var rx in AkFiyatlar.ToList())
                    {
                        // The trimmed code drives the cache and the per-warehouse query, while the
                        // response keeps the untrimmed rx.AmbarKodu.
                        var ambarKodu = rx.AmbarKodu?.Trim() ?? "";

                        // Starts from the overall last purchase price. Rows without a warehouse
                        // code keep this value, because the condition below short-circuits on an
                        // empty code.
                        decimal sonAlisFiyatiAmbaraGore = sonAlisFiyati;
                        // On a cache hit TryGetValue writes the cached price into the variable and
                        // the block is skipped. On a miss it writes 0, which the query inside then
                        // overwrites before caching.
                        if (!string.IsNullOrEmpty(ambarKodu) &&
                            !sonAlisFiyatiAmbaraGoreDictionary.TryGetValue(
                            ambarKodu,
                            out sonAlisFiyatiAmbaraGore))
                        {
                            // Same rule as the overall price, narrowed to the trimmed warehouse
                            // code. A warehouse with no matching rows caches 0; it does not fall
                            // back to the overall price.
                            sonAlisFiyatiAmbaraGore = _db.BelgeDetaylari
                                .Where(x =>
                                    x.SirketKodu == user.AktifSirket &&
                                    x.AmbarKodu == ambarKodu &&
                                    x.MalzemeId == malz.MalzemeId &&
                                    alisTurleri.Contains(x.Turu))
                                .OrderByDescending(x => x.Tarih)
                                .Select(x => x.BrmFiyati)
                                .FirstOrDefault() ?? 0m;

                            sonAlisFiyatiAmbaraGoreDictionary[ambarKodu] =
                                sonAlisFiyatiAmbaraGore;
                        }

                        FiyatNew f = new FiyatNew();
                        f.Fiyat = (decimal)rx.Fiyat;
                        f.DovizTuru = (short)rx.DovizTuru;
                        f.Ambarkodu = rx.AmbarKodu;
                        f.Odemekodu = rx.OdemeKodu;
                        // The VAT-inclusive price is the net price times one plus the rate, kept
                        // to two decimals with halves rounded away from zero; a null VAT rate
                        // counts as 0. Example: 99.99 at a rate of 18 gives 117.9882, stored as
                        // 117.99.
                        f.FiyatKdvli = Math.Round(
                        rx.Fiyat.Value *
                            (1m + (malz.Kdv ?? 0m) / 100m),
                        2,
                        MidpointRounding.AwayFromZero);
                        // Each conversion starts from the stored amounts, so the VAT price is
                        // rounded to two decimals before it is converted and then rounded up
                        // again. With type 1 and TRY both rates are 1, so the result is just the
                        // ceiling of the amount.
                        f.FiyatTry = FiyatDonustur(
                                    f.Fiyat,
                                    f.DovizTuru,
                                    "TRY",
                                    tumKurlar);

                        f.FiyatKdvliTry = FiyatDonustur(
                            f.FiyatKdvli,
                            f.DovizTuru,
                            "TRY",
                            tumKurlar);

                        f.FiyatUsd = FiyatDonustur(
                            f.Fiyat,
                            f.DovizTuru,
                            "USD",
                            tumKurlar);

                        f.FiyatKdvliUsd = FiyatDonustur(
                            f.FiyatKdvli,
                            f.DovizTuru,
                            "USD",
                            tumKurlar);

                        f.FiyatEur = FiyatDonustur(
                            f.Fiyat,
                            f.DovizTuru,
                            "EUR",
                            tumKurlar);

                        f.FiyatKdvliEur = FiyatDonustur(
                            f.FiyatKdvli,
                            f.DovizTuru,
                            "EUR",
                            tumKurlar);

                        f.FiyatGbp = FiyatDonustur(
                            f.Fiyat,
                            f.DovizTuru,
                            "GBP",
                            tumKurlar);

                        f.FiyatKdvliGbp = FiyatDonustur(
                            f.FiyatKdvli,
                            f.DovizTuru,
                            "GBP",
                            tumKurlar);
                        f.No = rx.No;
                        f.Id = rx.ID;
                        f.MalzemeKodu = malz.Kodu;
                        f.MalzemeAdi = malz.Adi;
                        // Every row carries the same overall last purchase price; only the
                        // per-warehouse value differs between rows.
                        f.SonAlisFiyati = sonAlisFiyati;
                        f.SonAlisFiyatiAmbaraGore = sonAlisFiyatiAmbaraGore;

                        fiyat.Add(f);
                    }
                    // A material with no price rows in scope still gets OK, with an empty list.
                    return Ok(fiyat.ToList());
                }
                else
                {
                    // Reached when the active company has no barcode with a non-empty value.
                    return BadRequest("Barkod Bulunamadı!");
                }
            }
        }
        /// <summary>
        /// Finds the material behind an exact barcode match in the active company and returns its
        /// price rows, enriched as in Get plus warehouse names and codes, net retail quantity and
        /// stock. Purchase prices here are worked out from net amount over quantity. Rows whose
        /// warehouse has PASİF in Ozelkod1 are left out, as are rows with a null price or currency
        /// type.
        /// </summary>
        public IHttpActionResult GetBarkod(string Barkod)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Trimming first means a barcode made only of spaces is rejected the same way as a
            // missing one.
            Barkod = Barkod?.Trim();
            if (string.IsNullOrEmpty(Barkod))
            {
                return BadRequest("Barkod zorunludur!");
            }

            using (authResult.ErpSistem)
            using (var _db = authResult.Erp)
            {
                var user = authResult.User;
                var barkod = _db.MalzemeBarkodlari
                    .Where(b => b.Barkod == Barkod && b.SirketKodu == user.AktifSirket)
                    .FirstOrDefault();
                if (barkod != null)
                {
                    var malz = _db.Malzemeler.Where(m => m.MalzemeId == barkod.MalzemeId).FirstOrDefault();
                    if (malz == null)
                    {
                        return BadRequest("Malzeme bulunamadı!");
                    }
                    var alisTurleri = new short?[] { 1, 2, 3, 4, 5 };

                    // Purchase rows are loaded into memory once, newest first by Tarih with ID
                    // breaking ties. Both the overall and every per-warehouse last purchase price
                    // are read from this list.
                    var belgeDetaylar = _db.BelgeDetaylari
                      .Where(x =>
                          x.SirketKodu == user.AktifSirket &&
                          x.MalzemeId == malz.MalzemeId &&
                          alisTurleri.Contains(x.Turu))
                      .OrderByDescending(x => x.Tarih)
                        .ThenByDescending(x => x.ID)
                      .ToList();

                    // The last purchase price is Net divided by Miktar of the newest row; for
                    // example 250 over 10 gives 25. A zero quantity on that newest row yields null
                    // and so 0, without moving on to older rows.
                    var sonAlisFiyati = belgeDetaylar
                        .Select(x => x.Miktar == 0 ? null : x.Net / x.Miktar)
                        .FirstOrDefault() ?? 0m;

                    // Left join to the warehouse table on code and company. DefaultIfEmpty keeps
                    // price rows whose warehouse has no record, and their warehouse fields become
                    // empty strings rather than null.
                    var AkFiyatlar = from masa in _db.Fiyatlar
                                     from ambar in _db.MalzemeAmbarlari
                                         .Where(m => m.AmbarKodu == masa.AmbarKodu && m.SirketKodu == masa.SirketKodu)
                                         .DefaultIfEmpty()
                                     where
                                           masa.MalzemeId == malz.MalzemeId &&
                                           masa.SirketKodu == malz.SirketKodu
                                     select new
                                     {
                                         AmbarOzelKod1 =
                                           ambar == null ? "" : (ambar.Ozelkod1 ?? ""),
                                         AmbarOzelKod2 =
                                           ambar == null ? "" : (ambar.Ozelkod2 ?? ""),
                                         AmbarOzelKod3 =
                                           ambar == null ? "" : (ambar.Ozelkod3 ?? ""),
                                         AmbarOzelKod4 =
                                           ambar == null ? "" : (ambar.Ozelkod4 ?? ""),
                                         AmbarOzelKod5 =
                                           ambar == null ? "" : (ambar.Ozelkod5 ?? ""),
                                         AmbarAdi =
                                          ambar == null ? "" : (ambar.Adi ?? ""),
                                         masa.ID,
                                         masa.Fiyat,
                                         KdvOrani = malz.Kdv,
                                         masa.KdvDahil,
                                         masa.AmbarKodu,
                                         masa.DovizTuru,
                                         masa.OdemeKodu,
                                         masa.No
                                     };

                    // Rows without a warehouse record have an empty Ozelkod1 and so pass this
                    // filter.
                    AkFiyatlar = AkFiyatlar.Where(ss => ss.AmbarOzelKod1 != "PASİF");

                    // A null admin flag counts as not admin.
                    var kullaniciAdmin =
                      authResult.User.AdminYetki ?? false;

                    // Admins see every warehouse. Other users with an active warehouse code see
                    // only that warehouse's rows, and those without one see all rows.
                    if (!kullaniciAdmin &&
                        !string.IsNullOrWhiteSpace(
                        authResult.User.AktifAmbarKodu))
                    {
                        AkFiyatlar = AkFiyatlar.Where(ss =>
                            ss.AmbarKodu ==
                         authResult.User.AktifAmbarKodu);
                    }

                    DateTime kontrolTarih = new DateTime(2025, 1, 1);

                    // Sums this material's retail document quantities per warehouse in one grouped
                    // query, counting only documents with a Tarih on or after kontrolTarih.
                    // BelgeTuru 7 rows add to SatisMiktari and BelgeTuru 3 rows to IadeMiktari,
                    // and an empty group sum becomes 0. The result is loaded once and then
                    // searched in memory for each price row.
                    var perakendeIadeAmbarOzet = (from detay in _db.PerakendeGelenBelgeDetaylari
                                                  join fis in _db.PerakendeGelenBelgeler on detay.PerakendeBelgeId equals (int?)fis.Id
                                                  where
                                                      detay.MalzemeId == malz.MalzemeId &&
                                                      fis.Tarih != null &&
                                                      fis.Tarih >= kontrolTarih &&
                                                      (fis.BelgeTuru == 7 || fis.BelgeTuru == 3)
                                                  group new { detay, fis } by fis.AmbarKodu into grup
                                                  select new
                                                  {
                                                      AmbarKodu = grup.Key,
                                                      SatisMiktari = grup.Where(x => x.fis.BelgeTuru == 7).Sum(x => (decimal?)x.detay.AnaMiktar) ?? 0m,
                                                      IadeMiktari = grup.Where(x => x.fis.BelgeTuru == 3).Sum(x => (decimal?)x.detay.AnaMiktar) ?? 0m
                                                  })
                                                 .ToList();

                    // Rates are loaded once for the whole loop, as in Get.
                    List<FiyatNew> fiyat = new List<FiyatNew>();
                    var tumKurlar = SonSatisKurlariGetir(authResult.Erp, authResult.Company.SirketKodu);
                    // ToList runs the composed price query with every filter above applied.
                    foreach (var kalem in AkFiyatlar.ToList())
                    {
                        // Rows lacking a price or currency type are skipped, so the casts inside
                        // this block always see values.
                        if (kalem.Fiyat != null && kalem.DovizTuru != null)
                        {
                            var ambarKodu = kalem.AmbarKodu?.Trim() ?? "";
                            var ambarBos = string.IsNullOrEmpty(ambarKodu);

                            // The per-warehouse price uses the same newest-first list and the same
                            // zero-quantity rule. It compares the stored code with the trimmed
                            // code, so a row without a warehouse looks for purchase rows whose
                            // code is exactly empty.
                            var sonAlisFiyatiAmbaraGore = belgeDetaylar
                                .Where(x => x.AmbarKodu == ambarKodu)
                                .Select(x =>
                                    x.Miktar == 0 ? null : x.Net / x.Miktar)
                                .FirstOrDefault() ?? 0m;

                            FiyatNew f = new FiyatNew();

                            // Matching treats a null warehouse key in the summary as empty, so
                            // rows without a warehouse code read the group of retail documents
                            // with no warehouse. Example: 12 sold and 2 returned gives a
                            // SatisMiktari of 10. A warehouse absent from the summary gives 0.
                            var perakendeIadeAmbarSatisMiktari = (decimal?)perakendeIadeAmbarOzet.FirstOrDefault(x => (x.AmbarKodu ?? "") == ambarKodu)?.SatisMiktari ?? 0m;
                            var perakendeIadeAmbarIadeMiktari = (decimal?)perakendeIadeAmbarOzet.FirstOrDefault(x => (x.AmbarKodu ?? "") == ambarKodu)?.IadeMiktari ?? 0m;
                            f.SatisMiktari = perakendeIadeAmbarSatisMiktari - perakendeIadeAmbarIadeMiktari;

                            // Stock is the sum of AnaMiktari times GirisCikisKodu over the
                            // company's BelgeDetaylari rows for this material, with no type
                            // filter; a null code makes a row count as 0. An empty warehouse code
                            // sums across every warehouse. Example: rows of 10 with code 1 and 3
                            // with code -1 give 7. This runs one query per price row.
                            f.Stok = _db.BelgeDetaylari
                                .Where(har =>
                                     har.SirketKodu == authResult.Company.SirketKodu &&
                                    (ambarBos || har.AmbarKodu == ambarKodu) &&
                                    har.MalzemeId == malz.MalzemeId)
                                .Sum(har => (har.AnaMiktari * (har.GirisCikisKodu ?? (short)0))) ?? 0m;

                            f.Fiyat = (decimal)kalem.Fiyat;
                            f.DovizTuru = (short)kalem.DovizTuru;
                            // Ambarkodu receives the warehouse name, not its code, and the raw
                            // code goes to AmbarKoduRaw. When the joined name is empty, one more
                            // lookup by code in the material's company is tried, and it can still
                            // return null.
                            f.Ambarkodu = string.IsNullOrWhiteSpace(kalem.AmbarAdi)
                                ? (from a in _db.MalzemeAmbarlari
                                   where a.AmbarKodu == kalem.AmbarKodu && a.SirketKodu == malz.SirketKodu
                                   select a.Adi).FirstOrDefault()
                                : kalem.AmbarAdi;
                            f.AmbarKoduRaw = kalem.AmbarKodu ?? "";
                            f.AmbarOzelKod2 = kalem.AmbarOzelKod2 ?? "";
                            f.AmbarOzelKod3 = kalem.AmbarOzelKod3 ?? "";
                            f.AmbarOzelKod4 = kalem.AmbarOzelKod4 ?? "";
                            f.AmbarOzelKod5 = kalem.AmbarOzelKod5 ?? "";
                            f.Odemekodu = kalem.OdemeKodu;

                            var kdvOrani = malz.Kdv ?? 0m;

                            // Same VAT rule and rounding as in Get, so the conversions below start
                            // from a two-decimal amount.
                            f.FiyatKdvli =
                                Math.Round(
                                    kalem.Fiyat.Value *
                                    (1 + kdvOrani / 100m),
                                    2,
                                    MidpointRounding.AwayFromZero);
                            f.FiyatTry = FiyatDonustur(f.Fiyat, f.DovizTuru, "TRY", tumKurlar);
                            f.FiyatKdvliTry = FiyatDonustur(f.FiyatKdvli, f.DovizTuru, "TRY", tumKurlar);

                            f.FiyatUsd = FiyatDonustur(f.Fiyat, f.DovizTuru, "USD", tumKurlar);
                            f.FiyatKdvliUsd = FiyatDonustur(f.FiyatKdvli, f.DovizTuru, "USD", tumKurlar);

                            f.FiyatEur = FiyatDonustur(f.Fiyat, f.DovizTuru, "EUR", tumKurlar);
                            f.FiyatKdvliEur = FiyatDonustur(f.FiyatKdvli, f.DovizTuru, "EUR", tumKurlar);

                            f.FiyatGbp = FiyatDonustur(f.Fiyat, f.DovizTuru, "GBP", tumKurlar);
                            f.FiyatKdvliGbp = FiyatDonustur(f.FiyatKdvli, f.DovizTuru, "GBP", tumKurlar);
                            f.No = kalem.No;
                            f.Id = kalem.ID;
                            // Unlike Get, the response also carries MalzemeId and the extra
                            // warehouse fields.
                            f.MalzemeId = malz.MalzemeId;
                            f.MalzemeKodu = malz.Kodu;
                            f.MalzemeAdi = malz.Adi;
                            f.SonAlisFiyati = sonAlisFiyati;
                            f.SonAlisFiyatiAmbaraGore = sonAlisFiyatiAmbaraGore;

                            fiyat.Add(f);
                        }
                    }

                    return Ok(fiyat.ToList());
                }
                else
                {
                    // The barcode is not found in the active company. A barcode whose material row
                    // is missing returns the separate message above.
                    return BadRequest("Barkod Bulunamadı!");
                }
            }
        }
        /// <summary>
        /// Takes a VAT-inclusive price for one Fiyatlar row of the active company and stores the
        /// matching net price, along with the request's Aciklama and the edit time. The request
        /// checks all return before any query runs.
        /// </summary>
        public IHttpActionResult PostKdvliFiyatGuncelle([FromBody] PostKdvliFiyatGuncelleRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            if (request == null)
            {
                return BadRequest("Geçersiz istek!");
            }

            if (request.Id <= 0)
            {
                return BadRequest("Id zorunludur!");
            }

            // Zero passes, so a price can be set to 0.
            if (request.YeniFiyat < 0)
            {
                return BadRequest("YeniFiyat negatif olamaz!");
            }

            using (authResult.ErpSistem)
            using (var db = authResult.Erp)
            {
                var user = authResult.User;
                try
                {
                    // The company filter means an Id belonging to another company is reported as
                    // not found.
                    var fiyatKaydi = db.Fiyatlar
                        .Where(f => f.ID == request.Id && f.SirketKodu == user.AktifSirket)
                        .FirstOrDefault();

                    if (fiyatKaydi == null)
                    {
                        return BadRequest("Fiyat kaydı bulunamadı!");
                    }

                    var malzeme = db.Malzemeler
                        .Where(m => m.MalzemeId == fiyatKaydi.MalzemeId && m.SirketKodu == fiyatKaydi.SirketKodu)
                        .FirstOrDefault();

                    if (malzeme == null)
                    {
                        return BadRequest("Malzeme bulunamadı!");
                    }

                    // The net price is the new price divided by one plus the material's VAT rate;
                    // for example 118 at a rate of 18 gives 100. A null rate stores the price
                    // unchanged. The guard below rejects a multiplier of zero or less, which needs
                    // a rate at or below -100.
                    var kdvOran = malzeme.Kdv ?? 0m;
                    var kdvCarpan = 1m + (kdvOran / 100m);
                    if (kdvCarpan <= 0m)
                    {
                        return BadRequest("Geçersiz KDV oranı!");
                    }

                    // The old net price is kept only for the log text. It may be null, which the
                    // log prints as 0.
                    var eskiNetFiyat = fiyatKaydi.Fiyat;
                    var yeniNetFiyat = request.YeniFiyat / kdvCarpan;

                    fiyatKaydi.Fiyat = yeniNetFiyat;
                    fiyatKaydi.DuzenlemeTarihi = DateTime.Now;
                    fiyatKaydi.Aciklama = request.Aciklama;
                    // The change is committed here, before the lookup and logging below. An
                    // exception after this line therefore returns the error response with the new
                    // price already stored.
                    db.SaveChanges();

                    var alisTurleri = new short?[] { 1, 2, 3, 4, 5 };

                    // Finds the newest purchase row, by Tarih then ID, only to put its unit net
                    // price into the log; no row gives 0.
                    var sonAlisFiyatKaydi = db.BelgeDetaylari
                        .Where(x =>
                            x.SirketKodu == user.AktifSirket &&
                            x.MalzemeId == fiyatKaydi.MalzemeId &&
                            alisTurleri.Contains(x.Turu))
                        .OrderByDescending(x => x.Tarih)
                        .ThenByDescending(x => x.ID)
                        .FirstOrDefault();
                    decimal sonAlisFiyati = sonAlisFiyatKaydi == null ? 0m : (sonAlisFiyatKaydi.Net / sonAlisFiyatKaydi.Miktar) ?? 0;

                    try
                    {
                        // Logging sits in its own try, so a failure while formatting or writing
                        // the entry is ignored and the request still returns OK.
                        var islem = $"Fiyat güncellendi. Id:{request.Id} Malzeme:{malzeme.Kodu} - {malzeme.Adi}";
                        var islemDetay = string.Format(
                            "Fiyat güncellendi. Id:{0} MalzemeKodu:{1} MalzemeAdi:{2} Döviz Türü:{3}" +
                            "EskiNet:{4:N2} YeniNet:{5:N2} YeniKdvli:{6:N2} KdvOran:{7:N2} " +
                            "Ambar:{8}" +
                            "Son Alış Fiyat: {9:N2}" +
                            "Açıklama:{10}",
                            request.Id,
                            malzeme.Kodu,
                            malzeme.Adi,
                            fiyatKaydi.DovizTuru,
                            eskiNetFiyat ?? 0m,
                            yeniNetFiyat,
                            request.YeniFiyat,
                            kdvOran,
                            fiyatKaydi.AmbarKodu,
                            sonAlisFiyati,
                            fiyatKaydi.Aciklama);
                        Erp.LogEkle(islem, islemDetay, 99, 1, request.Id, false, true, false, user, authResult.Company.SirketKodu, db);
                    }
                    catch
                    {
                    }

                    return Ok();
                }
                catch (Exception ex)
                {
                    // Logging the exception is itself guarded, so a logging failure cannot replace
                    // the generic error response.
                    try
                    {
                        Serilog.Log.Error(ex, "FiyatServiceV1 PostKdvliFiyatGuncelle Hata");
                    }
                    catch
                    {
                    }

                    return BadRequest("Hata Oluştu!");
                }
            }
        }
        /// <summary>
        /// Overwrites one of the material's five fixed price slots, FiyatS1 to FiyatS5, chosen by
        /// FiyatSira, with the net equivalent of the given VAT-inclusive price. Unlike the other
        /// write actions it has no try block, so exceptions from the query, the save or the log
        /// propagate out of the action.
        /// </summary>
        public IHttpActionResult PostSabitFiyatGuncelle([FromBody] PostSabitFiyatGuncelleRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            if (request == null)
            {
                return BadRequest("Geçersiz istek!");
            }

            using (authResult.ErpSistem)
            using (var db = authResult.Erp)
            {
                // The material is looked up with authResult.SirketKodu, whereas the other actions
                // filter by the user's AktifSirket.
                var malzeme = db.Malzemeler
                    .Where(x => x.SirketKodu == authResult.SirketKodu && x.MalzemeId == request.MalzemeId)
                    .FirstOrDefault();

                if (malzeme == null)
                {
                    return BadRequest("Malzeme bulunamadı!");
                }

                decimal yeniNetFiyat = request.YeniFiyat;
                // Divides by one plus the VAT rate, treating a null rate as 0; for example 236 at
                // a rate of 18 gives 200.
                yeniNetFiyat = yeniNetFiyat / (1m + (malzeme.Kdv ?? 0m + 0m) / 100);

                decimal eskiFiyat = 0m;
                // A FiyatSira outside 1 to 5 matches no case. Nothing changes, yet the save and
                // the log below still run, with an old price of 0.
                switch (request.FiyatSira)
                {
                    case 1:
                        eskiFiyat = malzeme.FiyatS1 ?? 0m;
                        malzeme.FiyatS1 = yeniNetFiyat;
                        break;
                    case 2:
                        eskiFiyat = malzeme.FiyatS2 ?? 0m;
                        malzeme.FiyatS2 = yeniNetFiyat;
                        break;
                    case 3:
                        eskiFiyat = malzeme.FiyatS3 ?? 0m;
                        malzeme.FiyatS3 = yeniNetFiyat;
                        break;
                    case 4:
                        eskiFiyat = malzeme.FiyatS4 ?? 0m;
                        malzeme.FiyatS4 = yeniNetFiyat;
                        break;
                    case 5:
                        eskiFiyat = malzeme.FiyatS5 ?? 0m;
                        malzeme.FiyatS5 = yeniNetFiyat;
                        break;
                }

                db.SaveChanges();

                Erp.LogEkle(
                    "Sabit fiyat güncellendi. Malzeme:" + malzeme.Kodu + " - " + malzeme.Adi,
                    string.Format("MalzemeKodu:{0} MalzemeAdi:{1} FiyatSira:{2}", malzeme.Kodu, malzeme.Adi, request.FiyatSira) +
                    string.Format(" YeniFiyat:{0:N2}  EskiFiyat:{1:N2}", request.YeniFiyat, eskiFiyat),
                    98, 1, request.MalzemeId, false, true, false, authResult.User, authResult.Company.SirketKodu, db);

                return Ok();
            }
        }
        /// <summary>
        /// Returns a material's non-empty barcodes, ordered by BirimSira then ID. The material
        /// comes from malzemeId, or, when that is 0 or less, from an exact match of the trimmed
        /// barcode in the active company.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetMalzemeBarkodlari(int malzemeId = 0, string barkod = "")
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)
            using (var db = authResult.Erp)
            {
                var user = authResult.User;

                int hedefMalzemeId = malzemeId;

                // A positive malzemeId wins, and the barcode is read only when no id is given. A
                // barcode row without a MalzemeId counts as not found.
                if (hedefMalzemeId <= 0 && !string.IsNullOrWhiteSpace(barkod))
                {
                    var barkodKaydi = db.MalzemeBarkodlari
                        .Where(b => b.Barkod == barkod.Trim() && b.SirketKodu == user.AktifSirket)
                        .FirstOrDefault();

                    if (barkodKaydi == null || barkodKaydi.MalzemeId == null)
                    {
                        return BadRequest("Barkod bulunamadı!");
                    }

                    hedefMalzemeId = barkodKaydi.MalzemeId.Value;
                }

                if (hedefMalzemeId <= 0)
                {
                    return BadRequest("malzemeId veya barkod zorunludur!");
                }

                // The material must belong to the active company, even when its id came directly
                // from the request.
                var malzeme = db.Malzemeler
                    .Where(m => m.MalzemeId == hedefMalzemeId && m.SirketKodu == user.AktifSirket)
                    .FirstOrDefault();

                if (malzeme == null)
                {
                    return BadRequest("Malzeme bulunamadı!");
                }

                // The material's code and name are repeated in every barcode row as well as at the
                // top level of the response.
                var barkodlar = db.MalzemeBarkodlari
                    .Where(b => b.MalzemeId == hedefMalzemeId && b.SirketKodu == user.AktifSirket && b.Barkod != null && b.Barkod != "")
                    .OrderBy(b => b.BirimSira)
                    .ThenBy(b => b.ID)
                    .Select(b => new
                    {
                        Id = b.ID,
                        Barkod = b.Barkod,
                        BirimSira = b.BirimSira,
                        MalzemeId = b.MalzemeId,
                        MalzemeKodu = malzeme.Kodu,
                        MalzemeAdi = malzeme.Adi
                    })
                    .ToList();

                // A material without barcodes still gets OK, with Barkodlar empty.
                return Ok(new
                {
                    MalzemeId = malzeme.MalzemeId,
                    MalzemeKodu = malzeme.Kodu,
                    MalzemeAdi = malzeme.Adi,
                    Barkodlar = barkodlar
                });
            }
        }
        /// <summary>
        /// Moves barcode rows from the source material to the target material by rewriting their
        /// MalzemeId. When Barkodlar holds values, only source barcodes whose stored value is in
        /// that set (trimmed, case-insensitive, blanks dropped) are moved. A null or empty array
        /// moves all of them.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostBarkodAktar([FromBody] PostBarkodAktarRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            if (request == null || request.KaynakMalzemeId <= 0 || request.HedefMalzemeId <= 0)
            {
                return BadRequest("KaynakMalzemeId ve HedefMalzemeId zorunludur!");
            }

            // Identical ids are rejected before any query runs.
            if (request.KaynakMalzemeId == request.HedefMalzemeId)
            {
                return BadRequest("Kaynak ve hedef malzeme aynı olamaz!");
            }

            using (authResult.ErpSistem)
            using (var db = authResult.Erp)
            {
                var user = authResult.User;
                try
                {
                    // The source and target must both belong to the active company; if either is
                    // missing, the same error is returned.
                    var kaynak = db.Malzemeler.Where(m => m.MalzemeId == request.KaynakMalzemeId && m.SirketKodu == user.AktifSirket).FirstOrDefault();
                    var hedef = db.Malzemeler.Where(m => m.MalzemeId == request.HedefMalzemeId && m.SirketKodu == user.AktifSirket).FirstOrDefault();

                    if (kaynak == null || hedef == null)
                    {
                        return BadRequest("Kaynak veya hedef malzeme bulunamadı!");
                    }

                    // Rows with a null or empty Barkod are never moved.
                    var query = db.MalzemeBarkodlari.Where(b => b.MalzemeId == request.KaynakMalzemeId && b.SirketKodu == user.AktifSirket && b.Barkod != null && b.Barkod != "");

                    var liste = query.ToList();

                    if (request.Barkodlar != null && request.Barkodlar.Length > 0)
                    {
                        // The request values are trimmed, but the stored Barkod is compared as
                        // stored, so a stored value with surrounding spaces does not match. An
                        // array of only blank entries gives an empty set, which moves nothing and
                        // ends in the error below.
                        var filtreListe = new HashSet<string>(request.Barkodlar.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()), StringComparer.OrdinalIgnoreCase);
                        liste = liste.Where(b => filtreListe.Contains(b.Barkod)).ToList();
                    }

                    // Covers both a source without barcodes and a filter that matched none;
                    // nothing is saved in either case.
                    if (liste.Count == 0)
                    {
                        return BadRequest("Aktarılacak barkod bulunamadı!");
                    }

                    int aktarilanAdet = 0;
                    foreach (var barkodKaydi in liste)
                    {
                        barkodKaydi.MalzemeId = request.HedefMalzemeId;
                        aktarilanAdet++;
                    }

                    // All reassignments are saved together in one SaveChanges call.
                    db.SaveChanges();

                    try
                    {
                        // The log lists at most the first 20 moved barcodes, while the response
                        // lists all of them.
                        var barkodlarOzet = string.Join(", ", liste.Select(x => x.Barkod).Take(20));
                        Erp.LogEkle(
                            "Barkod aktarıldı. " + kaynak.Kodu + " → " + hedef.Kodu,
                            string.Format("Kaynak:{0}-{1} Hedef:{2}-{3} Adet:{4} Barkodlar:{5}", kaynak.Kodu, kaynak.Adi, hedef.Kodu, hedef.Adi, aktarilanAdet, barkodlarOzet),
                            97, 1, request.HedefMalzemeId, false, true, false, user, authResult.Company.SirketKodu, db);
                    }
                    catch
                    {
                    }

                    return Ok(new
                    {
                        AktarilanAdet = aktarilanAdet,
                        KaynakMalzemeKodu = kaynak.Kodu,
                        HedefMalzemeKodu = hedef.Kodu,
                        Barkodlar = liste.Select(x => x.Barkod).ToList()
                    });
                }
                catch (Exception ex)
                {
                    try
                    {
                        Serilog.Log.Error(ex, "FiyatServiceV1 PostBarkodAktar Hata");
                    }
                    catch
                    {
                    }

                    return BadRequest("Hata Oluştu!");
                }
            }
        }
        /// <summary>
        /// Copies every Fiyatlar row of the source material onto the target material in the active
        /// company and returns the counts. A target row with the same key is updated; otherwise a
        /// new one is inserted. VAT-inclusive prices are recalculated when the two materials have
        /// different VAT rates. One SaveChanges call commits everything, followed by a log entry
        /// that records the caller's address and user agent.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostReferansFiyatAktar([FromBody] PostReferansFiyatAktarRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            if (request == null || request.KaynakMalzemeId <= 0 || request.HedefMalzemeId <= 0)
            {
                return BadRequest("KaynakMalzemeId ve HedefMalzemeId zorunludur!");
            }
            request.BarkodAktar = false;
            if (request.KaynakMalzemeId == request.HedefMalzemeId)
            {
                return BadRequest("Kaynak ve hedef malzeme aynı olamaz!");
            }

            using (authResult.ErpSistem)
            using (var db = authResult.Erp)
            {
                var user = authResult.User;
                try
                {
                    var kaynak = db.Malzemeler.Where(m => m.MalzemeId == request.KaynakMalzemeId && m.SirketKodu == user.AktifSirket).FirstOrDefault();
                    var hedef = db.Malzemeler.Where(m => m.MalzemeId == request.HedefMalzemeId && m.SirketKodu == user.AktifSirket).FirstOrDefault();

                    if (kaynak == null || hedef == null)
                    {
                        return BadRequest("Kaynak veya hedef malzeme bulunamadı!");
                    }

                    // Both lists are loaded into memory, and matching against target rows happens
                    // in memory on a seven-part key.
                    var kaynakFiyatlar = db.Fiyatlar.Where(f => f.MalzemeId == request.KaynakMalzemeId && f.SirketKodu == user.AktifSirket).ToList();
                    var hedefMevcutFiyatlar = db.Fiyatlar.Where(f => f.MalzemeId == request.HedefMalzemeId && f.SirketKodu == user.AktifSirket).ToList();

                    int fiyatGuncellenen = 0;
                    int fiyatEklenen = 0;

                    foreach (var kaynakFiyat in kaynakFiyatlar)
                    {
                        // Key parts are normalized so that null, empty and padded values compare
                        // equal: strings are trimmed with null as empty, a null currency type
                        // counts as 1 and a null Turu as 0.
                        var ambar = (kaynakFiyat.AmbarKodu ?? "").Trim();
                        var odeme = (kaynakFiyat.OdemeKodu ?? "").Trim();
                        var doviz = (short)(kaynakFiyat.DovizTuru ?? (short)1);
                        var tur = kaynakFiyat.Turu ?? (short)0;
                        var cari = (kaynakFiyat.CariKodu ?? "").Trim();
                        var cariGrup = (kaynakFiyat.CariGrupKodu ?? "").Trim();
                        var cariAlt = (kaynakFiyat.CariAltGrupKodu ?? "").Trim();

                        decimal? fiyatHedefIcin = kaynakFiyat.Fiyat;

                        // Only a VAT-inclusive row with a price is recalculated, and only when the
                        // rates differ; null rates count as 0. The net price is grossed up with
                        // the source rate and netted down with the target rate, rounded to 8
                        // decimals. Example: 100 with source 10 and target 20 gives 110, then
                        // 91.66666667. Other rows copy the price unchanged.
                        if (kaynakFiyat.KdvDahil == true && kaynakFiyat.Fiyat != null)
                        {
                            decimal kaynakKdv = kaynak.Kdv ?? 0m;
                            decimal hedefKdv = hedef.Kdv ?? 0m;
                            decimal hedefKdvCarpan = 1m + (hedefKdv / 100m);

                            if (kaynakKdv != hedefKdv && hedefKdvCarpan > 0m)
                            {
                                decimal kaynakRakam = kaynakFiyat.Fiyat.Value * (1m + (kaynakKdv / 100m));
                                fiyatHedefIcin = Math.Round(kaynakRakam / hedefKdvCarpan, 8, MidpointRounding.AwayFromZero);
                            }
                        }

                        // A target row matches only when all seven normalized parts are equal; the
                        // first match is used.
                        var hedefFiyat = hedefMevcutFiyatlar.FirstOrDefault(hf =>
                            ((hf.AmbarKodu ?? "").Trim() == ambar) &&
                            ((hf.OdemeKodu ?? "").Trim() == odeme) &&
                            ((short)(hf.DovizTuru ?? (short)1) == doviz) &&
                            ((hf.Turu ?? (short)0) == tur) &&
                            ((hf.CariKodu ?? "").Trim() == cari) &&
                            ((hf.CariGrupKodu ?? "").Trim() == cariGrup) &&
                            ((hf.CariAltGrupKodu ?? "").Trim() == cariAlt));


                        // Existing target rows take price, flags, dates and No from the source,
                        // while their key fields stay as they are.
                        if (hedefFiyat != null)
                        {
                            hedefFiyat.Fiyat = fiyatHedefIcin;
                            hedefFiyat.KdvDahil = kaynakFiyat.KdvDahil;
                            hedefFiyat.Aktif = kaynakFiyat.Aktif;
                            hedefFiyat.BaslangicTarihi = kaynakFiyat.BaslangicTarihi;
                            hedefFiyat.BitisTarihi = kaynakFiyat.BitisTarihi;
                            hedefFiyat.No = kaynakFiyat.No;
                            hedefFiyat.Aciklama = "Referans fiyattan güncellendi: " + kaynak.Kodu;
                            hedefFiyat.DuzenlemeTarihi = DateTime.Now;
                            fiyatGuncellenen++;
                        }
                        else
                        {
                            // New rows copy the source's raw field values, not the normalized
                            // ones. A null Aktif becomes true here, whereas updates copy it as is.
                            Fiyatlar yeniFiyat = new Fiyatlar
                            {
                                MalzemeId = request.HedefMalzemeId,
                                SirketKodu = user.AktifSirket,
                                AmbarKodu = kaynakFiyat.AmbarKodu,
                                OdemeKodu = kaynakFiyat.OdemeKodu,
                                DovizTuru = kaynakFiyat.DovizTuru,
                                Turu = kaynakFiyat.Turu,
                                Fiyat = fiyatHedefIcin,
                                KdvDahil = kaynakFiyat.KdvDahil,
                                Aktif = kaynakFiyat.Aktif ?? true,
                                BaslangicTarihi = kaynakFiyat.BaslangicTarihi,
                                BitisTarihi = kaynakFiyat.BitisTarihi,
                                CariKodu = kaynakFiyat.CariKodu,
                                CariGrupKodu = kaynakFiyat.CariGrupKodu,
                                CariAltGrupKodu = kaynakFiyat.CariAltGrupKodu,
                                No = kaynakFiyat.No,
                                Aciklama = "Referans fiyattan eklendi: " + kaynak.Kodu,
                                DuzenlemeTarihi = DateTime.Now
                            };
                            // authResult.Erp is the same context as db, so this insert is saved by
                            // the SaveChanges below.
                            authResult.Erp.Fiyatlar.Add(yeniFiyat);
                            // Adding the new row to the in-memory target list lets a later source
                            // row with the same key update it instead of inserting a duplicate;
                            // that later row is then counted as updated.
                            hedefMevcutFiyatlar.Add(yeniFiyat);
                            fiyatEklenen++;
                        }
                    }

                    int barkodAktarilan = 0;
                    if (request.BarkodAktar)
                    {
                        var query = db.MalzemeBarkodlari.Where(b => b.MalzemeId == request.KaynakMalzemeId && b.SirketKodu == user.AktifSirket && b.Barkod != null && b.Barkod != "");

                        var liste = query.ToList();

                        if (request.Barkodlar != null && request.Barkodlar.Length > 0)
                        {
                            var filtreListe = new HashSet<string>(request.Barkodlar.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()), StringComparer.OrdinalIgnoreCase);
                            liste = liste.Where(b => filtreListe.Contains(b.Barkod)).ToList();
                        }

                        foreach (var barkodKaydi in liste)
                        {
                            barkodKaydi.MalzemeId = request.HedefMalzemeId;
                            barkodAktarilan++;
                        }
                    }

                    // A single commit covers all updates and inserts. If it throws, the catch
                    // below returns the generic error.
                    db.SaveChanges();

                    try
                    {
                        var httpContext = System.Web.HttpContext.Current;
                        var httpRequest = httpContext?.Request;

                        // The client address is the first entry of X-Forwarded-For when that
                        // header is present, otherwise the connection's UserHostAddress. With no
                        // current HttpContext it stays null and is logged as Bilinmiyor.
                        string ipAdresi = httpRequest?.Headers["X-Forwarded-For"];

                        if (!string.IsNullOrWhiteSpace(ipAdresi))
                            ipAdresi = ipAdresi.Split(',').FirstOrDefault()?.Trim();
                        else
                            ipAdresi = httpRequest?.UserHostAddress;

                        string cihazBilgisi = httpRequest?.UserAgent ?? "";

                        // The user agent is cut to its first 300 characters before it goes into
                        // the log detail.
                        if (cihazBilgisi.Length > 300)
                            cihazBilgisi = cihazBilgisi.Substring(0, 300);

                        string islemDetay =
                            string.Format(
                                "KaynakId:{0} Kaynak:{1}-{2} ",
                                request.KaynakMalzemeId,
                                kaynak.Kodu,
                                kaynak.Adi) +

                            string.Format(
                                "HedefId:{0} Hedef:{1}-{2} ",
                                request.HedefMalzemeId,
                                hedef.Kodu,
                                hedef.Adi) +

                            string.Format(
                                "FiyatGuncellenen:{0} FiyatEklenen:{1} Barkod:{2} ",
                                fiyatGuncellenen,
                                fiyatEklenen,
                                barkodAktarilan) +

                            string.Format(
                                "KullaniciId:{0} Kullanici:{1}-{2} ",
                                user.ID,
                                user.KullaniciAdi,
                                user.AdiSoyadi) +

                            "IP:" + (ipAdresi ?? "Bilinmiyor") + " " +

                            "Cihaz:" + cihazBilgisi;

                        Erp.LogEkle(
                            "Referans fiyat aktarıldı. " + kaynak.Kodu + " → " + hedef.Kodu, islemDetay,
                            97, 1, request.HedefMalzemeId, false, true, false, user, authResult.Company.SirketKodu, db);
                    }
                    catch
                    {
                    }

                    // The counts describe what was saved; a failed log step does not change them
                    // or the OK response.
                    return Ok(new
                    {
                        FiyatGuncellenen = fiyatGuncellenen,
                        FiyatEklenen = fiyatEklenen,
                        BarkodAktarilan = barkodAktarilan,
                        KaynakMalzemeKodu = kaynak.Kodu,
                        HedefMalzemeKodu = hedef.Kodu,
                        KaynakMalzemeAdi = kaynak.Adi,
                        HedefMalzemeAdi = hedef.Adi
                    });
                }
                catch (Exception ex)
                {
                    try
                    {
                        Serilog.Log.Error(ex, "FiyatServiceV1 PostReferansFiyatAktar Hata");
                    }
                    catch
                    {
                    }

                    return BadRequest("Hata Oluştu!");
                }
            }
        }
    }
}
