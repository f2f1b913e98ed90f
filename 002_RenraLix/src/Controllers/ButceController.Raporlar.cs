/*
 * Budget reporting and editing endpoints for Web API. Every action opens an ERP context for the
 * company code in sirketKodu and disposes it when its using block ends. Each action either
 * forwards filters to a stored procedure or loads movement rows through ButceHareketService or
 * CariHareketRaporService and aggregates them in memory. Movement totals follow one convention:
 * debit (Borc) and credit (Alacak) sums, VAT-inclusive variants of both, and balance as debit
 * minus credit. The private DTO classes carry projected rows into the private calculators
 * HesaplaGiderButceGerceklesen and HesaplaButceTahminGerceklesen. Save actions update a row found
 * by Id or add a new one, and the Excel import writes each row through a stored procedure.
 */
using RenraLix.Models.Butce;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public class ButceController : ApiController
    {
        /// <summary>
        /// Type codes that GenelHareketler uses to drop detail rows, and that
        /// HesaplaGiderButceGerceklesen uses to split detail amounts between general expense and
        /// AlinanHizmetMal.
        /// </summary>
        private static readonly int[] VerilenHizmetMalTurleri = { 3, 5 };

        [HttpGet]
        [Route("api/butce/belge-kebir")]
        public async Task<IHttpActionResult> BelgeKebir(string sirketKodu, int? carpan, DateTime? basTarih, DateTime? bitTarih)
        {
            // The call is awaited inside the using block, so it finishes before the context is
            // disposed.
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // A null carpan or a null date bound is passed to the procedure unchanged.
                var sonuc = await erp.sp_butce_belge_kebir_rapor_ExecuteAsync(carpan, basTarih, bitTarih);
                return Ok(sonuc);
            }
        }

        [HttpGet]
        [Route("api/butce/belge-kebir-detay")]
        public async Task<IHttpActionResult> BelgeKebirDetay(string sirketKodu, int belgeId, int? paraBirimi, int? carpan)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // Parameters bind by position to @p0 to @p3, so the order belgeId, paraBirimi,
                // sirketKodu, carpan must match the procedure's parameter order.
                var rows = await erp.Database.SqlQuery<ButceHareketSatirViewModel>(
                    "EXEC sp_butce_belge_kebir_detay @p0, @p1, @p2, @p3",
                    belgeId,
                    paraBirimi,
                    sirketKodu,
                    carpan).ToListAsync();

                // Totals are summed in memory over the returned rows, and an empty result gives
                // zero for every total and balance.
                var borcToplami = rows.Sum(x => x.Borc);
                var alacakToplami = rows.Sum(x => x.Alacak);
                var kdvliBorcToplami = rows.Sum(x => x.KdvliBorc);
                var kdvliAlacakToplami = rows.Sum(x => x.KdvliAlacak);

                // Bakiye is debit minus credit. For example, Borc 1500 and Alacak 400 give Bakiye
                // 1100, and a negative value means credits exceed debits.
                return Ok(new
                {
                    Rows = rows,
                    BorcToplami = borcToplami,
                    AlacakToplami = alacakToplami,
                    KdvliBorcToplami = kdvliBorcToplami,
                    KdvliAlacakToplami = kdvliAlacakToplami,
                    Bakiye = borcToplami - alacakToplami,
                    KdvliBakiye = kdvliBorcToplami - kdvliAlacakToplami,
                });
            }
        }

        [HttpGet]
        [Route("api/butce/cari-ozet")]
        public async Task<IHttpActionResult> CariOzet(string sirketKodu, int? paraBirimi, bool? symbol, bool? basaBak, int? carpan, string sinifKodu, DateTime? basTarih, DateTime? bitTarih)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // Arguments are passed by position, and sirketKodu goes to the procedure as well
                // as selecting the context.
                var sonuc = await erp.sp_butce_cari_ozet_raporu_ExecuteAsync(paraBirimi, symbol, basaBak, carpan, sinifKodu, sirketKodu, basTarih, bitTarih);
                // Each procedure row is copied field by field into CariHareketOzetDto, so the
                // response carries only these fourteen properties.
                return Ok(sonuc.Select(x => new CariHareketOzetDto
                {
                    CariKodu = x.CariKodu,
                    CariAdi = x.CariAdi,
                    BelgeId = x.BelgeId,
                    BelgeNo = x.BelgeNo,
                    Tarih = x.Tarih,
                    TuruAdi = x.TuruAdi,
                    Aciklama = x.Aciklama,
                    Borc = x.Borc,
                    Alacak = x.Alacak,
                    KdvliBorc = x.KdvliBorc,
                    KdvliAlacak = x.KdvliAlacak,
                    BakiyeBorcAlacak = x.BakiyeBorcAlacak,
                    DetayId = x.DetayId,
                    TuruId = x.TuruId,
                }).ToList());
            }
        }

        /// <summary>
        /// Merges document detail movements and free movements into one list with debit and credit
        /// totals. terminTarihi is passed for both date arguments of each loader, so rows are
        /// requested for that single date.
        /// </summary>
        [HttpGet]
        [Route("api/butce/hareketler")]
        public async Task<IHttpActionResult> GenelHareketler(string sirketKodu, DateTime? terminTarihi, int? kategoriId, int? cariId, byte? tur, string aciklama)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // Detail rows whose Turu is in VerilenHizmetMalTurleri are dropped, and a null
                // Turu becomes -1 and is kept. The remaining rows are grouped per document, and a
                // row without a BelgeId is grouped under its own Id.
                var detayHareket = (await ButceHareketService.DetayHareketleriGetir(erp, null, null, null, null, null, terminTarihi, terminTarihi, kategoriId, cariId, null))
                    .Where(x => !VerilenHizmetMalTurleri.Contains(x.Turu ?? -1))
                    .GroupBy(x => x.BelgeId ?? x.Id)
                    .Select(g =>
                    {
                        // The earliest row of the group, with DetayId breaking ties on the same
                        // date, supplies the document's number, description and account fields.
                        var ilk = g.OrderBy(x => x.Tarih).ThenBy(x => x.DetayId).First();
                        // Line amounts are summed as absolute values, so signs don't cancel. For
                        // example, lines of 100 and -40 give 140.
                        var belgeTutari = g.Sum(x => Math.Abs(x.Tutar));
                        var kdvliBelgeTutari = g.Sum(x =>
                        {
                            // A line's VAT-inclusive amount is its GenelTutar when that is
                            // non-zero; otherwise it is rebuilt as the absolute Tutar plus the
                            // absolute Kdv. For example, Tutar 100, Kdv 20 and GenelTutar 0 give
                            // 120.
                            var genelTutar = Math.Abs(x.GenelTutar);
                            return genelTutar > 0 ? genelTutar : Math.Abs(x.Tutar) + Math.Abs(x.Kdv);
                        });
                        // When the first row's type is in VerilenHizmetMalTurleri, the document
                        // total goes to the credit columns; otherwise it goes to the debit
                        // columns.
                        var belgeBorc = ilk.Turu != null && VerilenHizmetMalTurleri.Contains(ilk.Turu.Value);
                        return new ButceHareketSatirViewModel
                        {
                            Tur = "belge",
                            BelgeId = ilk.BelgeId,
                            Tarih = g.Min(x => x.Tarih),
                            No = ilk.No,
                            Aciklama = ilk.Aciklama,
                            CariKodu = ilk.CariKodu,
                            CariAdi = ilk.CariAdi,
                            Borc = belgeBorc ? 0 : belgeTutari,
                            Alacak = belgeBorc ? belgeTutari : 0,
                            KdvliBorc = belgeBorc ? 0 : kdvliBelgeTutari,
                            KdvliAlacak = belgeBorc ? kdvliBelgeTutari : 0,
                        };
                    })
                    .ToList();

                // Free movements use the same single-date and category filters, with no account
                // filter.
                var serbestHareket = (await ButceHareketService.SerbestHareketleriGetir(erp, null, null, terminTarihi, terminTarihi, kategoriId, null))
                    .Select(h =>
                    {
                        // A null Tutar counts as 0. Turu 1 puts the absolute amount on the credit
                        // side, and any other or null type puts it on the debit side. Free
                        // movements have no separate VAT figure, so the VAT-inclusive columns
                        // repeat the plain amount.
                        var tutar = Math.Abs(h.Tutar ?? 0);
                        var tahsilat = (h.Turu ?? 0) == 1;
                        return new ButceHareketSatirViewModel
                        {
                            Tur = "serbest",
                            Id = h.Id,
                            Tarih = h.Tarih,
                            No = h.No,
                            Aciklama = h.Aciklama,
                            Borc = tahsilat ? 0 : tutar,
                            Alacak = tahsilat ? tutar : 0,
                            KdvliBorc = tahsilat ? 0 : tutar,
                            KdvliAlacak = tahsilat ? tutar : 0,
                        };
                    });

                // The description filter is a case-insensitive substring match on the trimmed
                // search text, applied to both sources, and a blank search keeps every row. Rows
                // sort by date, then by Tur ("belge" before "serbest"), then by document or row
                // Id.
                var sonuc = detayHareket
                    .Concat(serbestHareket)
                    .Where(x => string.IsNullOrWhiteSpace(aciklama) || (x.Aciklama ?? "").IndexOf(aciklama.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    .OrderBy(x => x.Tarih)
                    .ThenBy(x => x.Tur)
                    .ThenBy(x => x.BelgeId ?? x.Id)
                    .ToList();

                // Totals are taken after filtering, so they match the returned Liste. Both
                // balances are debit minus credit, for plain and for VAT-inclusive amounts.
                var dto = new ButceHareketlerResponseDto
                {
                    Liste = sonuc,
                    ToplamBorc = sonuc.Sum(x => x.Borc),
                    ToplamAlacak = sonuc.Sum(x => x.Alacak),
                    ToplamKdvliBorc = sonuc.Sum(x => x.KdvliBorc),
                    ToplamKdvliAlacak = sonuc.Sum(x => x.KdvliAlacak),
                    ToplamBakiye = sonuc.Sum(x => x.Borc) - sonuc.Sum(x => x.Alacak),
                    ToplamKdvliBakiye = sonuc.Sum(x => x.KdvliBorc) - sonuc.Sum(x => x.KdvliAlacak),
                };
                return Ok(dto);
            }
        }

        /// <summary>
        /// Lists every budget definition, ordered by name, with its realized spending, realization
        /// ratio and balance computed from detail and free movements.
        /// </summary>
        [HttpGet]
        [Route("api/butce/gider-butceleri")]
        public async Task<IHttpActionResult> GiderButceleri(string sirketKodu)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // Ids of all budget definitions are read first, so only movements linked to an
                // existing budget are kept. Both loaders are called with every filter null and are
                // then filtered in memory.
                var ids = erp.ButceTanimlari.Select(x => x.Id).ToList();
                // Detail rows keep their signed Tutar but store KdvliTutar as the absolute
                // GenelTutar. Turu is narrowed to short? so free movements can share the same DTO.
                var detayHareket = (await ButceHareketService.DetayHareketleriGetir(erp, null, null, null, null, null, null, null, null, null, null))
                    .Where(x => x.ButceId.HasValue && ids.Contains(x.ButceId.Value))
                    .Select(x => new GiderButceHareketDto { ButceId = x.ButceId, Tutar = x.Tutar, KdvliTutar = Math.Abs(x.GenelTutar), Turu = (short?)x.Turu })
                    .ToList();
                // Free movements have no separate VAT-inclusive figure, so KdvliTutar repeats
                // Tutar, with null treated as 0.
                var serbestHareket = (await ButceHareketService.SerbestHareketleriGetir(erp, null, null, null, null, null, null))
                    .Where(x => x.ButceId.HasValue && ids.Contains(x.ButceId.Value))
                    .Select(x => new GiderButceHareketDto { ButceId = x.ButceId, Tutar = x.Tutar ?? 0, KdvliTutar = x.Tutar ?? 0, Turu = (short?)x.Turu })
                    .ToList();

                // ToList ends the database query before Select, so the projection runs in memory
                // where it can call HesaplaGiderButceGerceklesen with out variables.
                var liste = erp.ButceTanimlari
                    .OrderBy(x => x.Adi)
                    .ToList()
                    .Select(x =>
                    {
                        // Each budget rescans both movement lists inside the helper, so the work
                        // grows with the number of budgets times the number of movements.
                        var gerceklesen = HesaplaGiderButceGerceklesen(detayHareket, serbestHareket, x.Id, out var alinanHizmetMal, out var verilenHizmetMal, out var toplamBakiye);
                        // The ratio stays null when no target is set or the target is zero, which
                        // avoids dividing by zero. For example, 750 realized against a target of
                        // 1000 gives 75.00.
                        decimal? gerceklesmeOrani = null;
                        if (x.HarcamaHedefi.HasValue && x.HarcamaHedefi.Value != 0)
                            gerceklesmeOrani = Math.Round((gerceklesen / x.HarcamaHedefi.Value) * 100m, 2);

                        return new GiderButceTanimiViewModel
                        {
                            Id = x.Id,
                            Kodu = x.Kodu,
                            Adi = x.Adi,
                            Aktif = x.Aktif,
                            Aciklama = x.Aciklama,
                            HarcamaHedefi = x.HarcamaHedefi,
                            GerceklesenHedef = gerceklesen,
                            GerceklesmeOrani = gerceklesmeOrani,
                            Bakiye = toplamBakiye,
                            AlinanHizmetMalTutari = alinanHizmetMal,
                            VerilenHizmetMalTutari = verilenHizmetMal,
                            Baslangic = x.Baslangic,
                            Bitis = x.Bitis,
                            TopluTanim = x.TopluTanim,
                            TopluAy = x.TopluAy,
                            TopluYil = x.TopluYil,
                        };
                    })
                    .ToList();

                return Ok(liste);
            }
        }

        /// <summary>
        /// Creates or updates a budget definition and returns its Id.
        /// </summary>
        [HttpPost]
        [Route("api/butce/gider-butceleri")]
        public async Task<IHttpActionResult> GiderButceKaydet(string sirketKodu, [FromBody] GiderButceKaydetRequestDto istek)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // Kodu and Adi must be non-blank; the other fields may be empty or null.
                if (istek == null || string.IsNullOrWhiteSpace(istek.Kodu) || string.IsNullOrWhiteSpace(istek.Adi))
                    return BadRequest("Kod ve Ad zorunludur.");

                // An Id of zero or less creates a new row. A positive Id that isn't found also
                // falls through to creation, not an error.
                var kayit = istek.Id > 0
                    ? erp.ButceTanimlari.Find(istek.Id)
                    : null;

                if (kayit == null)
                {
                    // Subesi, ParaBirimi and Turu are set only on creation, so an update leaves an
                    // existing row's values for them unchanged.
                    kayit = new ErpEntityLibrary.ButceTanimlari
                    {
                        Kodu = istek.Kodu.Trim(),
                        Subesi = 0,
                        ParaBirimi = 1,
                        Turu = 0,
                    };
                    erp.ButceTanimlari.Add(kayit);
                }

                // Every editable field is overwritten from the request, including nulls for
                // optional fields, so the client must send the full record.
                kayit.Kodu = istek.Kodu.Trim();
                kayit.Adi = istek.Adi.Trim();
                kayit.Aktif = istek.Aktif;
                kayit.Aciklama = istek.Aciklama;
                kayit.HarcamaHedefi = istek.HarcamaHedefi;
                kayit.Baslangic = istek.Baslangic;
                kayit.Bitis = istek.Bitis;
                kayit.TopluTanim = istek.TopluTanim;
                kayit.TopluAy = istek.TopluAy;
                kayit.TopluYil = istek.TopluYil;

                // Id is read after saving, so a newly added row returns the key assigned on
                // insert.
                await erp.SaveChangesAsync();
                return Ok(new { Id = kayit.Id });
            }
        }

        /// <summary>
        /// Splits one budget's movements into four sums of absolute values. Each value uses
        /// KdvliTutar when it is positive and Tutar otherwise. The sums are: detail expenses whose
        /// type is outside VerilenHizmetMalTurleri, free movements of Turu 1, detail rows whose
        /// type is in VerilenHizmetMalTurleri (AlinanHizmetMal), and free movements of Turu 2
        /// (VerilenHizmetMal). For example, 300, 200, 100 and 40 return 600 realized and set bakiye
        /// to 60.
        /// </summary>
        private static decimal HesaplaGiderButceGerceklesen(IEnumerable<GiderButceHareketDto> detayHareket, IEnumerable<GiderButceHareketDto> serbestHareket, int butceId, out decimal alinanHizmetMal, out decimal verilenHizmetMal, out decimal bakiye)
        {
            // Rows with a null Turu fall into none of the four sums.
            var detayGider = detayHareket
                .Where(x => x.ButceId == butceId && x.Turu != null && !VerilenHizmetMalTurleri.Contains(x.Turu.Value))
                .Sum(x => Math.Abs(x.KdvliTutar > 0 ? x.KdvliTutar : x.Tutar));

            // Only Turu 1 counts toward spending for free movements; Turu 2 feeds verilenHizmetMal
            // further down.
            var serbestGider = serbestHareket
                .Where(x => x.ButceId == butceId && x.Turu == 1)
                .Sum(x => Math.Abs(x.KdvliTutar > 0 ? x.KdvliTutar : x.Tutar));

            alinanHizmetMal = detayHareket
                .Where(x => x.ButceId == butceId && x.Turu != null && VerilenHizmetMalTurleri.Contains(x.Turu.Value))
                .Sum(x => Math.Abs(x.KdvliTutar > 0 ? x.KdvliTutar : x.Tutar));

            verilenHizmetMal = serbestHareket
                .Where(x => x.ButceId == butceId && x.Turu == 2)
                .Sum(x => Math.Abs(x.KdvliTutar > 0 ? x.KdvliTutar : x.Tutar));

            // The balance compares only the two service/goods sums and ignores the general expense
            // totals.
            bakiye = alinanHizmetMal - verilenHizmetMal;
            return detayGider + serbestGider + alinanHizmetMal;
        }

        /// <summary>
        /// Returns every budget definition as a lookup list with a trimmed code, ordered by that
        /// code.
        /// </summary>
        [HttpGet]
        [Route("api/butce/tanimlarimiz-liste")]
        public async Task<IHttpActionResult> GetTanimlarimizListe(string sirketKodu)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // The table is loaded whole before projecting. A null Aktif counts as active, as
                // does 1.
                var totaller = erp.ButceTanimlari.ToList()
                    .Select(x => new
                    {
                        Kodu = x.Kodu.Trim(),
                        x.Adi,
                        x.Id,
                        Aktif = x.Aktif == null || x.Aktif == 1
                    })
                    .OrderBy(x => x.Kodu)
                    .ToList();

                // An empty table answers 400 Bad Request rather than an empty list, so callers
                // must treat that status as no data.
                if (totaller.Count <= 0) return BadRequest();
                return Ok(totaller);
            }
        }

        /// <summary>
        /// Passes the date range and the text filters to the category list procedure by position.
        /// </summary>
        [HttpGet]
        [Route("api/butce/belge-butce-toplu")]
        public async Task<IHttpActionResult> GetBelgeButceToplu(string sirketKodu, DateTime basTarih, DateTime bitTarih, string sadeceBossa, string kapsam, string ButceKodu, string ButceAdi)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                var totaller = erp.sp_pro_kategori_liste_kod_ad_toplu_ExecuteAsync(basTarih, bitTarih, sadeceBossa, kapsam, ButceKodu, ButceAdi);
                // An empty result answers 400 Bad Request, as the other list endpoints do.
                if (totaller.Result.Count <= 0) return BadRequest();
                return Ok(totaller.Result);
            }
        }

        [HttpGet]
        [Route("api/butce/detay-raporu")]
        public async Task<IHttpActionResult> GetButceDetayRaporu(string sirketKodu, DateTime basTarih, DateTime bitTarih)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // The dates are passed unchanged, and an empty result gives 400 Bad Request.
                var totaller = erp.sp_butce_detay_raporu_ExecuteAsync(basTarih, bitTarih);
                if (totaller.Result.Count <= 0) return BadRequest();
                return Ok(totaller.Result);
            }
        }

        /// <summary>
        /// Lists every payment or collection forecast with its target, the amount realized in
        /// account movements on the same date and type, and the realization ratio.
        /// </summary>
        [HttpGet]
        [Route("api/butce-tahminleri")]
        public async Task<IHttpActionResult> GetButceTahminleri(string sirketKodu)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // The long positional argument list configures the account movement report. It
                // passes the ODPM, ODPR and ODPT codes as a quoted list, and the next step also
                // removes rows of those types in memory.
                var harekyetler = await CariHareketRaporService.SatirlariGetir(erp, erp.Sis_Db, null, null, null, 0,
                    false, null, 0, null, 0, null, 0, null,
                    null, 0, 0, 0, 0, 0,
                    0, null, "0", 0, "0", null, null, false, false, 1, 0,
                    false, false, false, 0,
                    null, null, 0, false, false, "'ODPM','ODPR','ODPT'",
                    true, 0, false, null, 0, false);

                // Sorting here doesn't change the results, because HesaplaButceTahminGerceklesen
                // sums per date and type.
                var cariHareket = harekyetler.Where(x => !new[] { "ODPM", "ODPR", "ODPT" }.Contains(x.Turu))
                    .OrderBy(x => x.Tarihi)
                    .ToList();

                // Forecasts are read ordered by date, then by Id, and projected in memory, because
                // the projection calls private helpers.
                var liste = erp.ButceOdemeTahsilatTahminleri
                    .OrderBy(x => x.Tarih)
                    .ThenBy(x => x.Id)
                    .ToList()
                    .Select(x => new ButceTahminViewModel
                    {
                        Id = x.Id,
                        Tarih = x.Tarih,
                        Tur = x.TuruYazi,
                        HedefTuru = Degerlendir(() =>
                        {
                            // A positive Tahsilat makes the target a collection. When both amounts
                            // are zero or null, a stored Turu of 1 also means collection.
                            // Everything else, including a negative Tahsilat, is a payment.
                            var t = x.Tahsilat ?? 0;
                            var o = x.Odeme ?? 0;
                            if (t > 0) return "Tahsilat";
                            if (t == 0 && o == 0 && (x.Turu ?? 0) == 1) return "Tahsilat";
                            return "Odeme";
                        }),
                        HedefTutar = Degerlendir(() =>
                        {
                            // Uses the same rule as HedefTuru. In the all-zero case with Turu 1 it
                            // returns Tahsilat, which is 0 there.
                            var t = x.Tahsilat ?? 0;
                            var o = x.Odeme ?? 0;
                            if (t > 0) return t;
                            if (t == 0 && o == 0 && (x.Turu ?? 0) == 1) return t;
                            return o;
                        }),
                        GerceklesenTutar = HesaplaButceTahminGerceklesen(cariHareket, x.Tarih, x.TuruYazi,
                            ((x.Tahsilat ?? 0) > 0) || (((x.Tahsilat ?? 0) == 0) && ((x.Odeme ?? 0) == 0) && ((x.Turu ?? 0) == 1))),
                        GerceklesmeOrani = Degerlendir(() =>
                        {
                            // The target repeats the HedefTutar rule but keeps the nullable value,
                            // so a null or zero target gives a null ratio. For example, a target
                            // of 2000 with 500 realized gives 25.00.
                            var hedef = (x.Tahsilat ?? 0) > 0
                                ? x.Tahsilat
                                : (((x.Tahsilat ?? 0) == 0) && ((x.Odeme ?? 0) == 0) && ((x.Turu ?? 0) == 1)
                                    ? x.Tahsilat
                                    : x.Odeme);
                            if (hedef == null || hedef.Value == 0) return (decimal?)null;
                            var gerceklesen = HesaplaButceTahminGerceklesen(cariHareket, x.Tarih, x.TuruYazi,
                                ((x.Tahsilat ?? 0) > 0) || (((x.Tahsilat ?? 0) == 0) && ((x.Odeme ?? 0) == 0) && ((x.Turu ?? 0) == 1)));
                            return Math.Round((gerceklesen / hedef.Value) * 100, 2);
                        }),
                        Onaylandi = x.Onaylandi,
                        Aciklama = x.Aciklama,
                    }).ToList();

                return Ok(liste);
            }
        }

        /// <summary>
        /// Returns 0 when the forecast has no date or a blank type. Otherwise it sums movements on
        /// the same calendar day whose TuruAdi equals turYazi after trimming and lowercasing.
        /// Collections take the larger of KdvliBorc and Borc per row, and payments take the larger
        /// of KdvliAlacak and Alacak. For example, Borc 100 with KdvliBorc 118 counts as 118.
        /// </summary>
        private static decimal HesaplaButceTahminGerceklesen(IEnumerable<CariHareketOzetDto> cariHareket, DateTime? tarih, string turYazi, bool tahsilat)
        {
            if (tarih == null || string.IsNullOrWhiteSpace(turYazi)) return 0;

            var tur = turYazi.Trim().ToLowerInvariant();
            var filtreli = cariHareket.Where(x => x.Tarih != null && x.Tarih.Value.Date == tarih.Value.Date && (x.TuruAdi ?? "").Trim().ToLowerInvariant() == tur);

            return tahsilat
                ? filtreli.Sum(x => Math.Max(x.KdvliBorc, x.Borc))
                : filtreli.Sum(x => Math.Max(x.KdvliAlacak, x.Alacak));
        }

        /// <summary>
        /// Runs the function at once and returns its value, so multi-statement logic can sit inline
        /// in an object initializer.
        /// </summary>
        private static T Degerlendir<T>(Func<T> hesap)
        {
            return hesap();
        }

        /// <summary>
        /// Creates or updates a forecast. Unlike the budget save, a positive Id that isn't found
        /// throws instead of creating a row.
        /// </summary>
        [HttpPost]
        [Route("api/butce-tahminleri")]
        public async Task<IHttpActionResult> ButceTahminKaydet(string sirketKodu, [FromBody] ButceTahminKaydetRequestDto istek)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // Tarih is required, and only its date part is stored.
                if (istek == null || istek.Tarih == null)
                    return BadRequest("Tarih zorunludur.");

                ErpEntityLibrary.ButceOdemeTahsilatTahminleri kayit;
                if (istek.Id > 0)
                {
                    kayit = erp.ButceOdemeTahsilatTahminleri.Find(istek.Id)
                            ?? throw new InvalidOperationException("Tahmin kaydı bulunamadı.");
                }
                else
                {
                    // SirketKodu and ButceBaglanti are set only on creation, and a null company
                    // code is stored as an empty string.
                    kayit = new ErpEntityLibrary.ButceOdemeTahsilatTahminleri
                    {
                        SirketKodu = sirketKodu ?? "",
                        ButceBaglanti = (short?)0,
                    };
                    erp.ButceOdemeTahsilatTahminleri.Add(kayit);
                }

                kayit.Tarih = istek.Tarih.Value.Date;
                kayit.TuruYazi = istek.Tur;
                kayit.Aciklama = string.IsNullOrWhiteSpace(istek.Aciklama) ? null : istek.Aciklama.Trim();
                // "Tahsilat" in any letter case stores the amount as Tahsilat with Turu 1. Any
                // other value, null included, stores it as Odeme with Turu 2. The other side is
                // zeroed so GetButceTahminleri reads the intended kind. A null amount becomes 0
                // for a payment but stays null for a collection.
                if (string.Equals(istek.HedefTuru, "Tahsilat", StringComparison.OrdinalIgnoreCase))
                {
                    kayit.Tahsilat = istek.HedefTutar;
                    kayit.Odeme = 0;
                    kayit.Turu = (short?)1;
                }
                else
                {
                    kayit.Odeme = istek.HedefTutar ?? 0;
                    kayit.Tahsilat = 0;
                    kayit.Turu = (short?)2;
                }

                await erp.SaveChangesAsync();
                return Ok(new { Id = kayit.Id });
            }
        }

        /// <summary>
        /// Imports budget movements one row at a time through the cash-flow detail procedure,
        /// mapping each row's budget to a category by its code.
        /// </summary>
        [HttpPost]
        [Route("api/butce/excel-kaydet")]
        public async Task<IHttpActionResult> ExcelButceKaydet(string sirketKodu, [FromBody] ButceExcelKaydetRequestDto istek)
        {
            using (var erp = ErpServiceFactory.Context(sirketKodu))
            {
                // A missing or empty list is rejected before any row is handled.
                if (istek == null || istek.Hareketler == null || istek.Hareketler.Count <= 0)
                    return BadRequest("Kaydedilecek bütçe hareketi bulunamadı.");

                // This SqlDateTime of 1900-01-01 goes to each date argument the import doesn't
                // fill, and to any row whose Tarih is null.
                var dateless = new System.Data.SqlTypes.SqlDateTime(1900, 1, 1);
                var kullaniciAdi = istek.KullaniciAdi?.Trim();
                // A blank user name falls back to ErpService.tümü converted to a string.
                if (string.IsNullOrWhiteSpace(kullaniciAdi))
                    kullaniciAdi = ErpService.tümü.ToString();

                // Rows are handled in order. A lookup error on a later row returns 400 after
                // earlier rows have already been passed to the save procedure.
                foreach (var h in istek.Hareketler)
                {
                    // Each movement's budget is found by Id, and its Kodu links it to
                    // KategoriTanimlari.
                    var butce = erp.ButceTanimlari.FirstOrDefault(x => x.Id == h.ButceId);
                    if (butce == null)
                        return BadRequest($"Bütçe kaydı bulunamadı. Id: {h.ButceId}");

                    int kategoriId;
                    var kategoriSorgu = "SELECT Top 1 Id FROM KategoriTanimlari WHERE Kodu=@p0";
                    var kategoriParams = new List<object> { butce.Kodu };
                    // For company codes 1 and 2 the lookup is limited to Subesi 0. Other companies
                    // match on Kodu alone and take the first row.
                    if (sirketKodu == "1" || sirketKodu == "2") kategoriSorgu += " AND Subesi=0";

                    var kategoriler = erp.Database.SqlQuery<int>(kategoriSorgu, kategoriParams.ToArray()).Cast<int?>().ToList();
                    if (kategoriler.Count <= 0)
                        return BadRequest($"Bütçe kodu kategori tablosunda bulunamadı. Kodu: {butce.Kodu}");

                    // A null first value falls back to a LINQ lookup by the same code.
                    kategoriId = kategoriler[0] ?? erp.KategoriTanimlari.Where(x => x.Kodu == butce.Kodu).Select(x => x.Id).FirstOrDefault();

                    // The sign picks the side. For example, -250 gives borc 250 and alacak 0, 300
                    // gives alacak 300, and zero or null gives 0 for both.
                    var tutar = h.Tutar ?? 0;
                    var borc = tutar < 0 ? Math.Abs(tutar) : 0;
                    var alacak = tutar > 0 ? tutar : 0;
                    // Arguments are positional. borc fills two slots and alacak one. The
                    // currency-date Id comes from the first Sis_ParaBirimTarihler row whose
                    // ParaBirimi is null or 1. The category's Subesi is looked up by kategoriId,
                    // and the e-mail argument is the part before '@'.
                    var kaydetResult = erp.sp_Nakit_Akisi_Detaylari_Kaydet(
                        new[]
                        {
                            new ErpEntityLibrary._TempItemNo { ItemNo = 1 },
                            new ErpEntityLibrary._TempItemNo { ItemNo = 55 },
                            new ErpEntityLibrary._TempItemNo { ItemNo = 48 },
                            new ErpEntityLibrary._TempItemNo { ItemNo = 15 }
                        },
                        new[]
                        {
                            new ErpEntityLibrary._TempItemKdv { ItemKdv = 20 },
                            new ErpEntityLibrary._TempItemKdv { ItemKdv = 0 }
                        },
                        istek.ParaBirimi ?? 1,
                        h.Tarih ?? dateless,
                        0,
                        borc,
                        erp.Sis_ParaBirimTarihler.FirstOrDefault(a => a.ParaBirimi == null || a.ParaBirimi == 1).Id,
                        h.Aciklama ?? "",
                        borc,
                        kategoriId,
                        dateless,
                        dateless,
                        "",
                        erp.KategoriTanimlari.Where(x => x.Id == kategoriId).Select(x => x.Subesi).FirstOrDefault(),
                        1,
                        "0",
                        null,
                        dateless,
                        null,
                        0,
                        dateless,
                        0,
                        alacak,
                        "0",
                        0,
                        sirketKodu,
                        Environment.MachineName,
                        kullaniciAdi,
                        DateTime.Now,
                        ErpService.Firma,
                        ErpService.DataAlanAdi,
                        ErpService.Guid,
                        ErpService.EMail?.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(),
                        ErpService.WebSitesi,
                        1,
                        0,
                        0).ToList();

                    // For a credit row, the first returned detail is reloaded and its Kdv is
                    // folded into Tutar, and the change is saved at once. For example, Tutar 100
                    // and Kdv 20 become Tutar 120 and Kdv 0.
                    if (alacak != 0)
                    {
                        var db = erp.NakitBelgeDetay.Find(kaydetResult[0].NakitBelgeDetayId);
                        if (db == null)
                            return BadRequest("Kaydedilen yeni detay kaydına erişilemedi.");

                        var toplamDetay = db.Kdv + db.Tutar;
                        db.Kdv = 0;
                        db.Tutar = toplamDetay;
                        await erp.SaveChangesAsync();
                    }
                }

                return Ok();
            }
        }

        /// <summary>
        /// Row shape returned by CariOzet. HesaplaButceTahminGerceklesen matches rows on Tarih and
        /// TuruAdi and sums their debit and credit columns.
        /// </summary>
        private sealed class CariHareketOzetDto
        {
            public string CariKodu { get; set; }
            public string CariAdi { get; set; }
            public int BelgeId { get; set; }
            public string BelgeNo { get; set; }
            public System.Nullable<System.DateTime> Tarih { get; set; }
            public string TuruAdi { get; set; }
            public string Aciklama { get; set; }
            public decimal Borc { get; set; }
            public decimal Alacak { get; set; }
            public decimal KdvliBorc { get; set; }
            public decimal KdvliAlacak { get; set; }
            public decimal BakiyeBorcAlacak { get; set; }
            public int DetayId { get; set; }
            public int TuruId { get; set; }

        }

        /// <summary>
        /// Shared shape for detail and free movements, so HesaplaGiderButceGerceklesen can filter
        /// both lists the same way. Turu holds each source's own type code.
        /// </summary>
        private sealed class GiderButceHareketDto
        {
            public int? ButceId { get; set; }
            public decimal Tutar { get; set; }
            public decimal KdvliTutar { get; set; }
            public short? Turu { get; set; }
        }
    }
}
