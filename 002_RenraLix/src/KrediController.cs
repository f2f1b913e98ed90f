/*
 * Serves three read-only HTTP GET endpoints for loans and their installment plans, each scoped to
 * the company resolved by AuthenticationHelper. Every action first authenticates and gets both
 * database contexts, returns the helper's error response on failure, and disposes both contexts
 * through using blocks. The two loan endpoints left-join loans to bank accounts, then load the
 * installment rows of each loan and derive totals, remaining amounts, status and a local-currency
 * principal from them. The installment endpoint returns raw plan rows with a per-row status.
 */
using System;
using System.Linq;
using System.Web.Http;
using System.Collections.Generic;
using RenraLix.Helpers;
using RenraLix.Models.Kredi;
using ErpEntityLibrary;


namespace RenraLix
{
    /// <summary>
    /// Each action opens its own contexts through AuthenticationHelper, so the controller holds no
    /// state between requests.
    /// </summary>
    public class KrediController : ApiController
    {
      
        /// <summary>
        /// Returns every open loan of the caller's company with plan-derived summary fields; a loan
        /// with no bank account still appears because the join keeps it with an empty account name.
        /// </summary>
        [HttpGet, Route("api/Kredi/GetAllKredi")]
        public IHttpActionResult GetAllKredi()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // 1. Kredi kayıtlarını çek (Kapandi != true)
                var kredilerRaw = authResult.Erp.Kredi
                    .GroupJoin(
                        authResult.Erp.BankaHesaplari,
                        k => k.BankaHesapId,
                        b => (int?)b.ID,
                        (k, bGroup) => new { k, bGroup })
                    .SelectMany(x => x.bGroup.DefaultIfEmpty(), (x, b) => new { x.k, b })
                    .Where(x => x.k.SirketKodu == authResult.Company.SirketKodu && x.k.Kapandi != true)
                    .Select(x => new
                    {
                        Id = x.k.Id,
                        No = x.k.No,
                        Tarih = x.k.Tarih.Value,
                        TaksitSayisi = x.k.TaksitSayisi ?? 0,
                        BankaHesapId = x.k.BankaHesapId ?? 0,
                        BankaHesapAdi = x.b == null ? "" : x.b.HesapAdi,
                        FaizOrani = x.k.FaizOrani ?? 0,
                        VergiOrani = x.k.VergiOrani ?? 0,
                        Tutar = x.k.Tutar ?? 0,
                        Aciklama = x.k.Aciklama ?? "",
                        DovizTuru = x.k.DovizTuru ?? 1,
                        DovizKuru = x.k.DovizKuru ?? 1,
                        Turu = x.k.Turu ?? 0,
                        TuruSozel = x.k.Turu == 0 ? "Aylık Sabit Taksitli" : (x.k.Turu == 1 ? "Spot Kredi" : "Bilinmeyen")
                    })
                    .ToList();

                // Test kullanıcısı kontrolü
                if (authResult.User.KullaniciAdi == "TestUser")
                    kredilerRaw = kredilerRaw.Where(x => x.Id > 5).ToList();

                // 2. Tüm döviz kurlarını çek
                var dovizKurlari = authResult.Erp.DovizKurlari
                    .Where(d => d.SirketKodu == authResult.Company.SirketKodu)
                    .OrderByDescending(x => x.Tarih)

                    .ToList();

                // 3. Her kredi için ödeme planını ve kur bilgisini çek, view modele çevir
                var kredilerList = new List<KrediKayitViewModel>();
                // The installment plan is queried separately for each loan inside this loop, so
                // the loan list and the rate list are already in memory here.
                foreach (var item in kredilerRaw)
                {
                    // Null columns were replaced with defaults in the projection above (0, empty
                    // text, currency 1, rate 1), so the view model gets no nulls from these
                    // fields.
                    var kayit = new KrediKayitViewModel
                    {
                        Id = item.Id,
                        No = item.No,
                        Tarih = item.Tarih,
                        TaksitSayisi = item.TaksitSayisi,
                        BankaHesapId = item.BankaHesapId,
                        BankaHesapAdi = item.BankaHesapAdi,
                        FaizOrani = item.FaizOrani,
                        VergiOrani = item.VergiOrani,
                        Tutar = item.Tutar,
                        Aciklama = item.Aciklama,
                        DovizKuru = item.DovizKuru,
                        DovizTuru = item.DovizTuru,
                        Turu = item.Turu,
                        TuruSozel = item.TuruSozel
                    };

                    // Döviz cinsi bilgisi
                    kayit.DovizTuruSozel = dovizKurlari
                        .Where(x => x.DovizTuru == item.DovizTuru)
                        .Select(x => x.MerkezBankasiKodu)
                        .FirstOrDefault() ?? "TRY";

                    // Currency 1 is treated as the base currency with rate 1; for any other
                    // currency the rate list is sorted newest first, so this takes the latest
                    // SatisKuru, falling back to 1 when none exists; the loan's own stored
                    // DovizKuru is not used for this conversion.
                    decimal dovizKuru = item.DovizTuru == 1
                        ? 1
                        : dovizKurlari
                            .Where(x => x.DovizTuru == item.DovizTuru)
                            .Select(x => x.SatisKuru)
                            .FirstOrDefault() ?? 1;

                    // Ödeme planı
                    var odemePlaniRaw = authResult.Erp.KrediOdemePlani
                        .Where(t => t.KrediId == kayit.Id)
                        .ToList();
                    // Nulls become 0 here, which is what lets the later Sum calls use .Value
                    // without throwing; the null and empty checks below make each derived field
                    // fall back to 0 or null when a loan has no plan rows.
                    var odemePlani = odemePlaniRaw?.Select(x => new KrediOdemePlani
                    {
                        TaksitNo = x.TaksitNo,
                        Vade = x.Vade,
                        TaksitTutari = x.TaksitTutari ?? 0,
                        AnaParaTutar = x.AnaParaTutar ?? 0,
                        VergiTutari = x.VergiTutari ?? 0,
                        OdenenTutar = x.OdenenTutar ?? 0
                    })?.ToList() ?? null;

                    // The first installment date is the Vade of the row with the lowest TaksitNo,
                    // not the earliest Vade.
                    kayit.IlkTaksitTarihi = odemePlani?.Count > 0
                        ? odemePlani.OrderBy(x => x.TaksitNo).Select(x => x.Vade).FirstOrDefault()
                        : null;

                    // The installment amount reported is that of the lowest-numbered installment;
                    // for twelve rows of 1000 each it is 1000.
                    kayit.AylikTaksitTutari = (odemePlani == null || odemePlani.Count == 0)
                        ? 0m
                        : odemePlani.OrderBy(x => x.TaksitNo).Select(x => x.TaksitTutari ?? 0).FirstOrDefault();

                    // An installment counts as remaining while any of its amount is unpaid; with
                    // 12 rows, 3 fully paid and 1 half paid, this gives 9.
                    kayit.KalanTaksitSayisi = (odemePlani == null || odemePlani.Count == 0)
                        ? 0
                        : odemePlani.Count(x => (x.TaksitTutari ?? 0) - (x.OdenenTutar??0) > 0);

                    // The earliest due installment not yet fully paid; null once every installment
                    // is paid.
                    kayit.SonrakiTaksitOdemeTarihi = (odemePlani?.Count > 0)
                        ? odemePlani
                            .Where(x => (x.TaksitTutari ?? 0) - (x.OdenenTutar ?? 0) > 0)
                            .OrderBy(x => x.Vade)
                            .Select(x => x.Vade)
                            .FirstOrDefault()
                        : null;

                    // Sum of all installment amounts, principal plus any other part, so it can
                    // exceed Tutar.
                    kayit.ToplamTaksitTutari = (odemePlani == null || odemePlani.Count == 0) ? 0m : odemePlani.Sum(x => x.TaksitTutari.Value);
                    kayit.OdenenTaksitTutari = (odemePlani == null || odemePlani.Count == 0) ? 0m : odemePlani.Sum(x => x.OdenenTutar.Value);


                    // Total principal across the plan, used as the starting point for KalanAnaPara
                    // below.
                    decimal anaPara = (odemePlani == null || odemePlani.Count == 0) ? 0m : odemePlani.Sum(x => x.AnaParaTutar.Value);

                    decimal odenenToplam = 0;
                    if (odemePlani != null && odemePlani.Count > 0)
                    {
                        // KalanTutar is the loan amount minus all payments, and goes negative once
                        // payments exceed Tutar.
                        odenenToplam = odemePlani.Sum(x => x.OdenenTutar??0);
                    }
                    kayit.KalanTutar = kayit.Tutar - odenenToplam;


                    // Status compares payments with the loan amount Tutar, not with the
                    // installment total: nothing paid gives Beklemede, paid at least Tutar gives
                    // Ödendi, otherwise Aktif; with Tutar 100000 and 30000 paid the result is
                    // Aktif.
                    if (kayit.OdenenTaksitTutari == 0)
                        kayit.Durum = "Beklemede";
                    else if (kayit.Tutar - kayit.OdenenTaksitTutari <= 0)
                        kayit.Durum = "Ödendi";
                    else
                        kayit.Durum = "Aktif";

                    // Paid principal is estimated per installment in proportion to what was paid:
                    // amount 1000, principal 800 and 500 paid gives 500 * 800 / 1000 = 400.
                    decimal odenenAnaPara = 0;
                    if (odemePlani != null && odemePlani.Count > 0)
                    {
                        // Rows with a zero amount are skipped so the division cannot be by zero;
                        // their principal is never subtracted and stays in KalanAnaPara.
                        odenenAnaPara = odemePlani
                            .Where(x => (x.TaksitTutari ?? 0) != 0)
                            .Sum(x => (x.OdenenTutar ?? 0) * (x.AnaParaTutar ?? 0) / (x.TaksitTutari ?? 1));
                    }
                    kayit.KalanAnaPara = anaPara - odenenAnaPara;
                    // Converts remaining principal with the latest sale rate picked above; 5000 at
                    // a rate of 30 gives 150000, and base-currency loans keep the same value.
                    kayit.KalanAnaParaTRY = kayit.KalanAnaPara * dovizKuru;

                    kredilerList.Add(kayit);
                }

                // The list can be empty when the company has no open loans; that still returns 200
                // with an empty array.
                return Ok(kredilerList);
            }
        }

        /// <summary>
        /// Returns one open loan of the caller's company with the same derived fields as
        /// GetAllKredi, computed by the same steps.
        /// </summary>
        [System.Web.Http.HttpGet, System.Web.Http.Route("api/Kredi/GetKrediById/{id}")]
        public IHttpActionResult GetKrediById(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The id filter is combined with the company and open-loan filters, so a closed
                // loan or one of another company is treated as not found.
                var kredi = authResult.Erp.Kredi
                    .GroupJoin(
                        authResult.Erp.BankaHesaplari,
                        k => k.BankaHesapId,
                        b => (int?)b.ID,
                        (k, bGroup) => new { k, bGroup })
                    .SelectMany(x => x.bGroup.DefaultIfEmpty(), (x, b) => new { x.k, b })
                    .Where(x => x.k.SirketKodu == authResult.Company.SirketKodu && x.k.Kapandi != true && x.k.Id == id)
                    .Select(x => new KrediKayitViewModel
                    {
                        Id = x.k.Id,
                        No = x.k.No,
                        Tarih = x.k.Tarih.Value,
                        TaksitSayisi = x.k.TaksitSayisi ?? 0,
                        BankaHesapId = x.k.BankaHesapId ?? 0,
                        BankaHesapAdi = x.b == null ? "" : x.b.HesapAdi,
                        FaizOrani = x.k.FaizOrani ?? 0,
                        VergiOrani = x.k.VergiOrani ?? 0,
                        Tutar = x.k.Tutar ?? 0,
                        Aciklama = x.k.Aciklama ?? "",
                        DovizTuru = x.k.DovizTuru ?? 1,
                        DovizKuru = x.k.DovizKuru ?? 1,
                        Turu = x.k.Turu ?? 0,
                        TuruSozel = x.k.Turu == 0 ? "Aylık Sabit Taksitli" : (x.k.Turu == 1 ? "Spot Kredi" : "Bilinmeyen")
                    })
                    .FirstOrDefault();

                // A missing loan gives 400 with a message, not 404.
                if (kredi == null)
                    return BadRequest("İlgili kredi kaydına ulaşılamamıştır. Lütfen girdiğiniz bilgileri kontrol ediniz.");

                // Döviz cinsi ve kuru
                var dovizKurlari = authResult.Erp.DovizKurlari
                    .Where(d => d.SirketKodu == authResult.Company.SirketKodu)
                    .OrderByDescending(x => x.Tarih)
                    .ToList();

                // The projected record is copied into a fresh view model, so only these fields
                // carry over before the derived ones are filled in.
                var kayit = new KrediKayitViewModel
                {
                    Id = kredi.Id,
                    No = kredi.No,
                    Tarih = kredi.Tarih,
                    TaksitSayisi = kredi.TaksitSayisi,
                    BankaHesapId = kredi.BankaHesapId,
                    BankaHesapAdi = kredi.BankaHesapAdi,
                    FaizOrani = kredi.FaizOrani,
                    VergiOrani = kredi.VergiOrani,
                    Tutar = kredi.Tutar,
                    Aciklama = kredi.Aciklama,
                    DovizKuru = kredi.DovizKuru,
                    DovizTuru = kredi.DovizTuru,
                    Turu = kredi.Turu,
                    TuruSozel = kredi.TuruSozel
                };


                // Currency code comes from the newest rate row of that currency, or TRY when the
                // company has no rate for it.
                kayit.DovizTuruSozel = dovizKurlari.Where(x => x.DovizTuru == kredi.DovizTuru).Select(x => x.MerkezBankasiKodu).FirstOrDefault() ?? "TRY";
                // Same rate rule as in GetAllKredi: base currency 1 uses 1, others the latest
                // SatisKuru or 1.
                decimal dovizKuru = kayit.DovizTuru == 1
                      ? 1
                      : (dovizKurlari.Where(x => x.DovizTuru == kayit.DovizTuru).Select(x => x.SatisKuru).FirstOrDefault() ?? 1);

                // Ödeme planı
                var odemePlaniRaw = authResult.Erp.KrediOdemePlani
                    .Where(t => t.KrediId == kayit.Id)
                    .ToList();

                // Plan rows are filtered only by KrediId; the company check already happened on
                // the loan itself.
                var odemePlani = odemePlaniRaw?.Select(x => new KrediOdemePlani
                {
                    TaksitNo = x.TaksitNo,
                    Vade = x.Vade,
                    TaksitTutari = x.TaksitTutari ?? 0,
                    AnaParaTutar = x.AnaParaTutar ?? 0,
                    VergiTutari = x.VergiTutari ?? 0,
                    OdenenTutar = x.OdenenTutar ?? 0
                })?.ToList() ?? null;

                // First installment date follows TaksitNo order, as in GetAllKredi.
                kayit.IlkTaksitTarihi = odemePlani?.Count > 0
                    ? odemePlani.OrderBy(x => x.TaksitNo).Select(x => x.Vade).FirstOrDefault()
                    : null;

                // Installment amount of the lowest-numbered row, 0 when there is no plan.
                kayit.AylikTaksitTutari = (odemePlani == null || odemePlani.Count == 0)
                    ? 0m
                    : odemePlani.OrderBy(x => x.TaksitNo).Select(x => x.TaksitTutari ?? 0).FirstOrDefault();

                // Counts rows where some amount remains unpaid.
                kayit.KalanTaksitSayisi = (odemePlani == null || odemePlani.Count == 0)
                    ? 0
                    : odemePlani.Count(x => (x.TaksitTutari ?? 0) - (x.OdenenTutar ?? 0) > 0);

                // Earliest Vade among rows not yet fully paid.
                kayit.SonrakiTaksitOdemeTarihi = (odemePlani?.Count > 0)
                    ? odemePlani
                        .Where(x => (x.TaksitTutari ?? 0) - (x.OdenenTutar ?? 0) > 0)
                        .OrderBy(x => x.Vade)
                        .Select(x => x.Vade)
                        .FirstOrDefault()
                    : null;

                // The .Value calls rely on the mapping above having turned nulls into 0.
                kayit.ToplamTaksitTutari = (odemePlani == null || odemePlani.Count == 0) ? 0m : odemePlani.Sum(x => x.TaksitTutari.Value);
                kayit.OdenenTaksitTutari = (odemePlani == null || odemePlani.Count == 0) ? 0m : odemePlani.Sum(x => x.OdenenTutar.Value);


                // Total principal before subtracting the paid share.
                decimal anaPara = (odemePlani == null || odemePlani.Count == 0) ? 0m : odemePlani.Sum(x => x.AnaParaTutar.Value);

                // Total paid across all rows, which KalanTutar subtracts from Tutar.
                decimal odenenToplam = 0;
                if (odemePlani != null && odemePlani.Count > 0)
                {
                    odenenToplam = odemePlani.Sum(x => x.OdenenTutar ?? 0);
                }
                kayit.KalanTutar = kayit.Tutar - odenenToplam;

                // Beklemede, Ödendi or Aktif by comparing payments with Tutar, exactly as in the
                // list endpoint.
                if (kayit.OdenenTaksitTutari == 0)
                    kayit.Durum = "Beklemede";
                else if (kayit.Tutar - kayit.OdenenTaksitTutari <= 0)
                    kayit.Durum = "Ödendi";
                else
                    kayit.Durum = "Aktif";

                // Paid principal is split pro rata per installment; zero-amount rows are left out
                // to avoid dividing by zero.
                decimal odenenAnaPara = 0;
                if (odemePlani != null && odemePlani.Count > 0)
                {
                    odenenAnaPara = odemePlani
                        .Where(x => (x.TaksitTutari ?? 0) != 0)
                        .Sum(x => (x.OdenenTutar ?? 0) * (x.AnaParaTutar ?? 0) / (x.TaksitTutari ?? 1));
                }
                kayit.KalanAnaPara = anaPara - odenenAnaPara;
                kayit.KalanAnaParaTRY = kayit.KalanAnaPara * dovizKuru;

                // Returns the single view model, not a list.
                return Ok(kayit);
            }
        }

        /// <summary>
        /// Returns the installment rows of one loan for the caller's company, each with its own
        /// status; unlike the loan endpoints it does not check whether the loan is closed.
        /// </summary>
        [HttpGet, Route("api/Kredi/GetKrediOdemePlaniById/{id}")]
        public IHttpActionResult GetKrediOdemePlaniById(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Vade and TaksitNo are read with .Value, so each plan row is expected to have
                // both set.
                var odemeler = authResult.Erp.KrediOdemePlani
                    .Where(op => op.SirketKodu == authResult.Company.SirketKodu && op.KrediId == id)
                    .Select(op => new KrediOdemePlaniViewModel
                    {
                        Id = op.Id,
                        Aciklama = op.Aciklama,
                        TaksitTutari = op.TaksitTutari ?? 0,
                        AnaParaTutar = op.AnaParaTutar ?? 0,
                        Vade = op.Vade.Value,
                        FaizTutari = op.FaizTutari ?? 0,
                        TaksitNo = op.TaksitNo.Value,
                        OdenenTutar = op.OdenenTutar ?? 0,
                        Durum = (op.OdenenTutar ?? 0) >= (op.TaksitTutari ?? 0) ? "Ödendi"
                             : (op.Vade > DateTime.Now ? "Beklemede" : "Aktif")
                    })
                    .ToList();

                // An empty result gives 400, so a loan without a plan and an unknown or foreign
                // loan id get the same response.
                if (odemeler == null || !odemeler.Any())
                {
                    // The row status checks payment first: paid at least the amount gives Ödendi
                    // (a zero-amount row counts as paid), else a due date still in the future
                    // gives Beklemede, else Aktif for a due or past-due row.
                    return BadRequest("İlgili kredinin ödeme planına ulaşılamamıştır. Lütfen girdiğiniz bilgileri kontrol ediniz.");
                }
                // Rows are returned in the order the query yields them, with no sorting by
                // TaksitNo or Vade.
                return Ok(odemeler);
            }
        }
    }
}
