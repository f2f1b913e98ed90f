/*
 * Lets mobile users list markets, cash boxes (kasa) and exchange rates, and move a market's cash
 * into the salesperson's (plasiyer) own kasa or a transfer kasa through paired virman slips. It
 * also saves single cash slips together with a matching current-account movement, and renders a
 * cash status report as a base64 PDF. Each action authenticates through AuthenticationHelper and
 * disposes both ERP contexts it gets back; the mobile actions also require the kasa permission.
 * Kasa roles are not read from a column but inferred from codes by IsTransferKasa,
 * MatchesPlasiyerKasa and MatchesMarketKasa, and the listing and saving actions share these
 * matchers. Balances everywhere are the sum of Borc minus Alacak over slips with Durumu 0, and
 * every write runs inside a transaction that is committed only after all its rows have been saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Kasa;
using RenraLix.Utilities;
using static RenraLix.Utilities.Erp;

namespace RenraLix.Controllers
{
    /// <summary>
    /// The GET actions only read. KasaVirmanKaydet, TarihliKasaVirmanKaydet and KasaFisiKaydet
    /// write KasaFisi rows, and KasaFisiKaydet also writes a CariHareketleri row for each slip.
    /// </summary>
    public class KasaController : ApiController
    {
        /// <summary>
        /// Trimmed snapshot of the active Plasiyer row resolved for the current user. Callers use
        /// null to mean "no salesperson", a state that only admins are allowed to continue in.
        /// </summary>
        private sealed class PlasiyerContext
        {
            public int Id { get; set; }
            public string Kodu { get; set; }
            public string Adi { get; set; }
        }

        /// <summary>
        /// Code prefix checked by IsTransferKasa. A kasa whose code starts with it counts as a
        /// transfer kasa whatever its other fields hold.
        /// </summary>
        private const string TransferKasaKoduOnEki = "999.";

        /// <summary>
        /// Tüm plasiyerlerin transfer / ara kasası (ör. 999.999.001)
        /// </summary>
        private static bool IsTransferKasa(KasaKarti kasa)
        {
            // Any one of four signals is enough, all compared without regard to case: the code
            // prefix, a special code of "999" or "TRANSFER", or "Transfer" anywhere in the name.
            // For example, code "999.999.001" matches on the prefix, and a kasa coded "100.001"
            // whose name contains "Transfer" matches on its name. Null fields are treated as empty
            // strings, so a card with no data at all is not a transfer kasa.
            if (kasa == null) return false;
            var kod = (kasa.KasaKodu ?? "").Trim();
            var ozel = (kasa.OzelKodu ?? "").Trim();
            var adi = (kasa.Adi ?? "").Trim();
            return kod.StartsWith(TransferKasaKoduOnEki, StringComparison.OrdinalIgnoreCase)
                || ozel.Equals("999", StringComparison.OrdinalIgnoreCase)
                || ozel.Equals("TRANSFER", StringComparison.OrdinalIgnoreCase)
                || adi.IndexOf("Transfer", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Kasa kodunun üst grup kısmı (200.200.001 -> 200)
        /// </summary>
        private static string GetKasaGrupKodu(KasaKarti kasa)
        {
            // Only a positive dot index cuts the code. "200.200.001" gives "200", "300" with no
            // dot gives "300", and a code that starts with a dot is returned whole. A null or
            // blank code gives "", which equals no non-blank candidate in the matchers.
            var kod = (kasa.KasaKodu ?? "").Trim();
            var first = kod.IndexOf('.');
            return first > 0 ? kod.Substring(0, first) : kod;
        }

        /// <summary>
        /// Seçilen markete ait teslim kasasını kaynak olarak tanır:
        /// ozelkod=ambar veya cari, kasa grubu=ambar, eski kasa kodu=200.
        /// </summary>
        private static bool MatchesMarketKasa(KasaKarti kasa, string ambarKodu, string cariKodu = null)
        {
            if (kasa == null) return false;

            // The ambar and cari codes form up to two candidates, and the set ignores case, so
            // "a1" and "A1" count once. If neither code is given nothing matches, so a blank ambar
            // never claims every kasa.
            var adaylar = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrWhiteSpace(ambarKodu)) adaylar.Add(ambarKodu.Trim());
            if (!string.IsNullOrWhiteSpace(cariKodu)) adaylar.Add(cariKodu.Trim());
            if (adaylar.Count == 0) return false;

            var ozel = (kasa.OzelKodu ?? "").Trim();
            var kod = (kasa.KasaKodu ?? "").Trim();
            var grup = GetKasaGrupKodu(kasa);

            // Each candidate is tried five ways: special code equal, group equal, code equal, or
            // code or special code starting with the candidate plus ".". For example, candidate
            // "M12" matches code "M12.001" both by group and by prefix, but it does not match
            // "M123.001", because the dot is part of the prefix test.
            foreach (var aday in adaylar)
            {
                if (ozel.Equals(aday, StringComparison.OrdinalIgnoreCase)) return true;
                if (grup.Equals(aday, StringComparison.OrdinalIgnoreCase)) return true;
                if (kod.StartsWith(aday + ".", StringComparison.OrdinalIgnoreCase)) return true;
                if (kod.Equals(aday, StringComparison.OrdinalIgnoreCase)) return true;
                if (ozel.StartsWith(aday + ".", StringComparison.OrdinalIgnoreCase)) return true;
            }

            return false;
        }

        private static PlasiyerContext ResolvePlasiyer(Erp_EntitiyEntities erp, string sirketKodu, Kullanicilar user)
        {
            if (user == null) return null;

            // The link from user to salesperson is MobilTemsilciId. A null or non-positive value
            // means no plasiyer, and the database is not queried.
            int plasiyerId = user.MobilTemsilciId ?? 0;
            if (plasiyerId <= 0) return null;

            // The row must belong to the given company and be Aktif. An inactive plasiyer, or one
            // in another company, therefore also yields null, and callers treat the user as
            // unmatched.
            var plasiyer = erp.Plasiyer.FirstOrDefault(p =>
                p.SirketKodu == sirketKodu &&
                p.PlasiyerId == plasiyerId &&
                p.Aktif == true);

            if (plasiyer == null) return null;

            // Code and name are trimmed once here. The matchers then compare this code with kasa
            // fields that they trim as well.
            return new PlasiyerContext
            {
                Id = plasiyer.PlasiyerId,
                Kodu = (plasiyer.Kodu ?? "").Trim(),
                Adi = (plasiyer.Adi ?? "").Trim()
            };
        }

        private static MobilPlasiyerViewModel ToPlasiyerViewModel(PlasiyerContext plasiyer)
        {
            // A null context maps to a null view model, so responses for admins without a plasiyer
            // carry a null Plasiyer.
            if (plasiyer == null) return null;
            return new MobilPlasiyerViewModel
            {
                PlasiyerId = plasiyer.Id,
                PlasiyerKodu = plasiyer.Kodu,
                PlasiyerAdi = plasiyer.Adi
            };
        }

        /// <summary>
        /// Plasiyerin teslim aldığı kasalar: plasiyer kodu ile eşleşen veya plasiyer üst grubundaki alt kasalar.
        /// </summary>
        private static bool MatchesPlasiyerKasa(KasaKarti kasa, string plasiyerKodu)
        {
            // A blank plasiyer code matches nothing. Callers pass "" for users without a plasiyer,
            // which turns every plasiyer test false.
            if (kasa == null || string.IsNullOrWhiteSpace(plasiyerKodu)) return false;

            plasiyerKodu = plasiyerKodu.Trim();
            var ozel = (kasa.OzelKodu ?? "").Trim();
            var yetki = (kasa.YetkiKodu ?? "").Trim();
            var kod = (kasa.KasaKodu ?? "").Trim();
            var grup = GetKasaGrupKodu(kasa);

            // One test is enough: special code, YetkiKodu or group code equal to the plasiyer
            // code, or a kasa code starting with the plasiyer code plus ".". For example, plasiyer
            // "P05" matches kasa "200.200.001" when its YetkiKodu is "P05", and matches kasa
            // "P05.002" by group.
            return ozel.Equals(plasiyerKodu, StringComparison.OrdinalIgnoreCase)
                || yetki.Equals(plasiyerKodu, StringComparison.OrdinalIgnoreCase)
                || grup.Equals(plasiyerKodu, StringComparison.OrdinalIgnoreCase)
                || kod.StartsWith(plasiyerKodu + ".", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Virman hedefi: plasiyerin kendi kasası veya transfer kasası (999.xxx).
        /// </summary>
        private static bool IsValidTeslimHedefKasa(KasaKarti kasa, string plasiyerKodu)
        {
            // With an empty plasiyer code only transfer kasas pass here, because
            // MatchesPlasiyerKasa then returns false.
            return IsTransferKasa(kasa) || MatchesPlasiyerKasa(kasa, plasiyerKodu);
        }

        /// <summary>
        /// Mobil teslim al ekranı için tanımlı döviz listesini ERP'den döndürür.
        /// </summary>
        private static List<DovizKuruViewModel> GetDovizKurlariList(Erp_EntitiyEntities erp, string sirketKodu)
        {
            // One entry per Dovizturleri row. Each rate is taken from the company's DovizKurlari
            // row with the latest Tarih. When the company has no rate for that currency, or the
            // value is null, the rate falls back to 1. The sale and buy rates are selected with
            // the same filter and ordering.
            return erp.Dovizturleri.Select(doviz => new DovizKuruViewModel
            {
                DovizTuru = doviz.DovizTuru,
                Aciklama = doviz.Aciklama,
                MerkezBankasıKodu = doviz.MerkezBankasıKodu,
                SatisKuru = erp.DovizKurlari
                    .Where(kur => (int?)kur.DovizTuru == (int?)doviz.DovizTuru && kur.SirketKodu == sirketKodu)
                    .OrderByDescending(kur => kur.Tarih)
                    .Select(kur => kur.SatisKuru)
                    .FirstOrDefault() ?? 1m,
                AlisKuru = erp.DovizKurlari
                    .Where(kur => (int?)kur.DovizTuru == (int?)doviz.DovizTuru && kur.SirketKodu == sirketKodu)
                    .OrderByDescending(kur => kur.Tarih)
                    .Select(kur => kur.AlisKuru)
                    .FirstOrDefault() ?? 1m
            }).ToList();
        }

        private static decimal ResolveDovizKuru(Erp_EntitiyEntities erp, string sirketKodu, int dovizTuru, decimal istenenKur)
        {
            // Currency type 1 is priced at 1 whatever rate is sent. For other types a positive
            // caller rate wins; zero or a negative rate falls back to the company's latest sale
            // rate, and then to 1. For example, a non-1 type sent with rate 0 and a latest
            // SatisKuru of 32.5 gives 32.5.
            if (dovizTuru == 1) return 1m;
            if (istenenKur > 0m) return istenenKur;

            return erp.DovizKurlari
                .Where(x => (int?)x.DovizTuru == dovizTuru && x.SirketKodu == sirketKodu)
                .OrderByDescending(x => x.Tarih)
                .Select(x => x.SatisKuru)
                .FirstOrDefault() ?? 1m;
        }

        /// <summary>
        /// Döviz türüne göre hedef kasa: plasiyer kasası (200.200.xxx) veya Transfer kasası (999.xxx).
        /// Önce plasiyerin kendi kasası aranır, yoksa transfer kasası kullanılır.
        /// </summary>
        private static KasaKarti FindHedefKasaForDoviz(IEnumerable<KasaKarti> kasalar, int dovizTuru, string plasiyerKodu)
        {
            // The list is built once so both searches read it in the same order. A kasa whose
            // DovizTuru is null counts as type 1 in both searches.
            var liste = kasalar.ToList();

            // The first matching plasiyer kasa wins, so a salesperson's own kasa takes priority
            // over any transfer kasa of the same currency.
            var plasiyerKasa = liste.FirstOrDefault(k =>
                MatchesPlasiyerKasa(k, plasiyerKodu) &&
                (k.DovizTuru ?? 1) == dovizTuru);

            if (plasiyerKasa != null) return plasiyerKasa;

            var transferKasa = liste.FirstOrDefault(k =>
                IsTransferKasa(k) &&
                (k.DovizTuru ?? 1) == dovizTuru);

            // Null when neither kind exists for the currency. TarihliKasaVirmanKaydet treats that
            // as "skip this source kasa".
            return transferKasa;
        }

        private static decimal GetKasaBakiye(Erp_EntitiyEntities erp, string sirketKodu, int kasaId)
        {
            // Only slips with Durumu 0 count, and null Borc or Alacak count as 0. The nullable
            // cast makes Sum return null for a kasa with no slips, which then becomes 0. For
            // example, slips with Borc 500 and Alacak 200 give a balance of 300.
            return erp.KasaFisleri
                .Where(k => k.KasaId == kasaId && k.SirketKodu == sirketKodu && k.Durumu == 0)
                .Sum(x => (decimal?)((x.Borc ?? 0) - (x.Alacak ?? 0))) ?? 0m;
        }

        private static KasaViewModel ToKasaViewModel(KasaKarti kasa, Erp_EntitiyEntities erp, string sirketKodu, bool bakiyeGizli)
        {
            // Each call runs its own currency lookup and balance query, so mapping n kasas costs
            // 2n queries. If no currency row matches, the label falls back to "TRY".
            var doviz = erp.Dovizturleri.FirstOrDefault(d => (int?)d.DovizTuru == (int?)kasa.DovizTuru);
            decimal bakiye = GetKasaBakiye(erp, sirketKodu, kasa.ID);

            // The balance is always computed. For hidden users it is replaced by 0, so clients
            // still receive the field but cannot see the amount.
            return new KasaViewModel
            {
                Adi = kasa.Adi,
                Aktif = kasa.Aktif,
                DovizTuru = kasa.DovizTuru,
                ID = kasa.ID,
                KasaKodu = kasa.KasaKodu,
                OzelKodu = kasa.OzelKodu,
                DovizturuSozel = doviz == null ? "TRY" : doviz.MerkezBankasıKodu,
                SirketKodu = kasa.SirketKodu,
                YetkiKodu = kasa.YetkiKodu,
                Bakiye = bakiyeGizli ? 0m : bakiye
            };
        }

        // Yetkici kontrolü
        private static bool MobilKasaYetkisiVar(Kullanicilar user)
        {
            // A null user fails. Admins pass whatever MobilKasaYetki holds, and a null flag counts
            // as false.
            if (user == null) return false;
            if ((user.AdminYetki ?? false) == true) return true;
            return (user.MobilKasaYetki ?? false) == true;
        }

        /// <summary>
        /// Satış temsilcisi ekranı: tüm marketlerin (ambar + cari) listesi.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetMobilTeslimMarketleri(string search = "")
        {
            // Authentication comes first and the permission check second; no ERP query runs before
            // both pass. A failed authentication returns the helper's own error response.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!MobilKasaYetkisiVar(authResult.User))
                return BadRequest("Kasa teslim al yetkiniz bulunmuyor.");

            // Both contexts from the auth result are disposed when the action leaves this block,
            // including on the early returns inside it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                search = (search ?? "").Trim();
                // This uses the raw MobilTemsilciId rather than ResolvePlasiyer. A user linked to
                // an inactive plasiyer row is therefore still filtered by that id.
                int plasiyerId = authResult.User.MobilTemsilciId ?? 0;
                bool admin = authResult.User.AdminYetki ?? false;

                // A market is an ambar whose Ozelkod3 holds a cari code. The trimmed Ozelkod3 is
                // joined to Cariler.Kodu within the same company, so ambars with a blank Ozelkod3
                // or no matching cari are left out.
                var list = authResult.Erp.MalzemeAmbarlari
                    .Where(ambar =>
                        ambar.SirketKodu == authResult.Company.SirketKodu &&
                        ambar.Ozelkod3 != null &&
                        ambar.Ozelkod3.Trim() != "")
                    .Join(
                        authResult.Erp.Cariler,
                        ambar => new { ambar.SirketKodu, Kodu = ambar.Ozelkod3.Trim() },
                        cari => new { cari.SirketKodu, Kodu = cari.Kodu },
                        (ambar, cari) => new { ambar, cari })
                    .Where(x =>
                        x.cari.Aktif == true &&
                        (admin || plasiyerId == 0 || (x.cari.PlasiyerId ?? 0) == plasiyerId) &&
                        (search == "" ||
                         x.cari.Kodu.Contains(search) ||
                         x.cari.Adi.Contains(search) ||
                         x.ambar.AmbarKodu.Contains(search) ||
                         x.ambar.Adi.Contains(search)))
                    .OrderBy(x => x.cari.Adi)
                    .ThenBy(x => x.ambar.AmbarKodu)
                    .Select(x => new MobilMarketViewModel
                    {
                        CariId = x.cari.CariId,
                        CariKodu = x.cari.Kodu,
                        CariAdi = x.cari.Adi,
                        AmbarKodu = x.ambar.AmbarKodu,
                        AmbarAdi = x.ambar.Adi
                    })
                    .ToList();

                return Ok(list);
            }
        }

        /// <summary>
        /// Kasa plasiyerinin sağa kaydıracağı (Bende kasa) kasaları — mobil teslim al ekranı.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetMobilBendekiKasalar()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!MobilKasaYetkisiVar(authResult.User))
                return BadRequest("Kasa teslim al yetkiniz bulunmuyor.");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Non-admins must resolve to an active plasiyer. An admin may continue without one
                // and then gets an empty kasa list, although the currency list is still filled.
                var plasiyer = ResolvePlasiyer(authResult.Erp, authResult.Company.SirketKodu, authResult.User);
                if (plasiyer == null && !(authResult.User.AdminYetki ?? false))
                {
                    return BadRequest("Kullanıcıya plasiyer kaydı (MobilTemsilciId) tanımlı değil. ERP kullanıcı kartından plasiyer eşleştirmesi yapın.");
                }

                // Hiding applies only to non-admins with MobilKasaSadeceGizliBakiye set. Admins
                // always see balances.
                bool bakiyeGizli = (authResult.User.AdminYetki ?? false) == false
                                   && (authResult.User.MobilKasaSadeceGizliBakiye ?? false) == true;

                // Only active kasas of the company are loaded, sorted by code in the query, so
                // every list filtered from it keeps that code order.
                var tumKasalar = authResult.Erp.KasaKartlari
                    .Where(k => k.SirketKodu == authResult.Company.SirketKodu && k.Aktif == true)
                    .OrderBy(k => k.KasaKodu)
                    .ToList();

                // These are the kasas the plasiyer already holds, found with the same matcher that
                // KasaVirmanKaydet uses to accept a target.
                var kasalar = plasiyer == null
                    ? new List<KasaViewModel>()
                    : tumKasalar
                        .Where(k => MatchesPlasiyerKasa(k, plasiyer.Kodu))
                        .Select(k => ToKasaViewModel(k, authResult.Erp, authResult.Company.SirketKodu, bakiyeGizli))
                        .ToList();

                var dovizKurlari = GetDovizKurlariList(authResult.Erp, authResult.Company.SirketKodu);

                return Ok(new MobilBendekiKasalarResponse
                {
                    Plasiyer = ToPlasiyerViewModel(plasiyer),
                    Kasalar = kasalar,
                    DovizKurlari = dovizKurlari,
                });
            }
        }

        [HttpGet]
        public IHttpActionResult GetMobilDovizKurlari()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!MobilKasaYetkisiVar(authResult.User))
                return BadRequest("Kasa teslim al yetkiniz bulunmuyor.");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The same checks as the other mobile actions apply; the response is the bare
                // currency list from GetDovizKurlariList.
                return Ok(GetDovizKurlariList(authResult.Erp, authResult.Company.SirketKodu));
            }
        }

        /// <summary>
        /// Marketin kendi kasalarını plasiyer teslim listesinden ayırır.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetMobilTeslimKasalari(string ambarKodu, string cariKodu = null)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!MobilKasaYetkisiVar(authResult.User))
                return BadRequest("Kasa teslim al yetkiniz bulunmuyor.");

            // The ambar code is checked before any context is used, and a blank or whitespace-only
            // code is rejected. The cari code is optional.
            ambarKodu = (ambarKodu ?? "").Trim();
            if (ambarKodu == "")
                return BadRequest("Ambar kodu zorunludur.");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var plasiyer = ResolvePlasiyer(authResult.Erp, authResult.Company.SirketKodu, authResult.User);
                if (plasiyer == null && !(authResult.User.AdminYetki ?? false))
                    return BadRequest("Kullanıcıya plasiyer kaydı (MobilTemsilciId) tanımlı değil. ERP kullanıcı kartından plasiyer eşleştirmesi yapın.");

                bool bakiyeGizli = (authResult.User.AdminYetki ?? false) == false
                                   && (authResult.User.MobilKasaSadeceGizliBakiye ?? false) == true;

                var tumKasalar = authResult.Erp.KasaKartlari
                    .Where(k => k.SirketKodu == authResult.Company.SirketKodu && k.Aktif == true)
                    .OrderBy(k => k.KasaKodu)
                    .ToList();

                cariKodu = (cariKodu ?? "").Trim();
                // A user without a plasiyer gets "". MatchesPlasiyerKasa then excludes nothing
                // from the market list, and the plasiyer list below stays empty.
                string plasiyerKodu = plasiyer == null ? "" : plasiyer.Kodu;

                // Market kasas exclude transfer and plasiyer kasas even when those also match the
                // ambar or cari, so no kasa is offered both as a source and as a target. These are
                // the same three tests KasaVirmanKaydet applies to a source.
                var marketKasalar = tumKasalar
                    .Where(k =>
                        !IsTransferKasa(k) &&
                        !MatchesPlasiyerKasa(k, plasiyerKodu) &&
                        MatchesMarketKasa(k, ambarKodu, cariKodu))
                    .Select(k => ToKasaViewModel(k, authResult.Erp, authResult.Company.SirketKodu, bakiyeGizli))
                    .ToList();

                // A transfer kasa that also matches the plasiyer code appears both here and in
                // TransferKasalar.
                var plasiyerKasalar = plasiyer == null
                    ? new List<KasaViewModel>()
                    : tumKasalar
                        .Where(k => MatchesPlasiyerKasa(k, plasiyerKodu))
                        .Select(k => ToKasaViewModel(k, authResult.Erp, authResult.Company.SirketKodu, bakiyeGizli))
                        .ToList();

                // Every active transfer kasa of the company is listed whatever plasiyer the user
                // has, because any of them is a valid target.
                var transferKasalar = tumKasalar
                    .Where(IsTransferKasa)
                    .Select(k => ToKasaViewModel(k, authResult.Erp, authResult.Company.SirketKodu, bakiyeGizli))
                    .ToList();

                var dovizKurlari = GetDovizKurlariList(authResult.Erp, authResult.Company.SirketKodu);

                return Ok(new MobilTeslimKasaResponse
                {
                    Plasiyer = ToPlasiyerViewModel(plasiyer),
                    MarketKasalar = marketKasalar,
                    PlasiyerKasalar = plasiyerKasalar,
                    TransferKasalar = transferKasalar,
                    DovizKurlari = dovizKurlari,
                });
            }
        }

        /// <summary>
        /// Mobil — Teslim al (virman) fişi oluşturur.
        /// Marketin kasası (200.xxx) -> plasiyer kasası veya Transfer kasası (999.xxx).
        /// </summary>
        [HttpPost]
        public IHttpActionResult KasaVirmanKaydet([FromBody] KasaVirmanKaydetRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // The cheap checks run in order before any ERP work: authentication, permission,
            // non-null body, ambar code, and at least one line.
            if (!MobilKasaYetkisiVar(authResult.User))
                return BadRequest("Kasa teslim al yetkiniz bulunmuyor.");

            if (request == null)
                return BadRequest("İstek gövdesi boş olamaz.");

            request.AmbarKodu = (request.AmbarKodu ?? "").Trim();
            if (request.AmbarKodu == "")
                return BadRequest("Ambar kodu zorunludur.");

            // Each line carries one currency. An empty list is rejected here, while lines that
            // turn out empty later are skipped and caught by the count check after the loop.
            if (request.Satirlar == null || request.Satirlar.Count == 0)
                return BadRequest("En az bir döviz satırı girilmelidir.");

            var olusanFisIdleri = new List<int>();
            // A missing date becomes the current time. The same date goes on every slip of the
            // request, and the description falls back to a fixed text when blank.
            var tarih = request.Tarih ?? DateTime.Now;
            string aciklama = (request.Aciklama ?? "").Trim();
            if (aciklama == "") aciklama = "Mobil Kasa Teslim Al";

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var plasiyer = ResolvePlasiyer(authResult.Erp, authResult.Company.SirketKodu, authResult.User);
                if (plasiyer == null && !(authResult.User.AdminYetki ?? false))
                    return BadRequest("Kullanıcıya plasiyer kaydı (MobilTemsilciId) tanımlı değil. ERP kullanıcı kartından plasiyer eşleştirmesi yapın.");
                // An admin without a resolved plasiyer still gets the raw MobilTemsilciId stamped
                // on the slips, or 0 if there is none. The plasiyer code stays "", so only
                // transfer kasas are valid targets for that admin.
                int plasiyerId = plasiyer?.Id ?? (authResult.User.MobilTemsilciId ?? 0);
                string plasiyerKodu = plasiyer?.Kodu ?? "";

                // Everything up to Commit runs in one transaction. The early BadRequest returns
                // inside the loop leave it uncommitted, so disposing it discards any pairs already
                // saved for earlier lines. The catch block rolls back explicitly when an exception
                // is thrown.
                using (var transaction = authResult.Erp.Database.BeginTransaction())
                {
                    try
                    {
                        // Kasas are loaded once, active and same-company only. A source or target
                        // id outside this set is reported as not found.
                        var tumKasalar = authResult.Erp.KasaKartlari
                            .Where(k => k.SirketKodu == authResult.Company.SirketKodu && k.Aktif == true)
                            .ToList();

                        foreach (var satir in request.Satirlar)
                        {
                            if (satir == null) continue;

                            // DovizTutar is used when positive, and Tutar otherwise; for example,
                            // DovizTutar 0 and Tutar 150 give 150. Lines still at zero or below
                            // are skipped without an error.
                            decimal dovizTutar = satir.DovizTutar > 0m ? satir.DovizTutar : satir.Tutar;
                            if (dovizTutar <= 0m) continue;

                            var kaynak = tumKasalar.FirstOrDefault(k => k.ID == satir.KaynakKasaId);
                            var hedef = tumKasalar.FirstOrDefault(k => k.ID == satir.HedefKasaId);

                            if (kaynak == null || hedef == null)
                                return BadRequest("Kaynak veya hedef kasa bulunamadı.");

                            // The source must belong to the market chosen on the screen. It is
                            // checked with the same matcher GetMobilTeslimKasalari used to list
                            // it.
                            if (!MatchesMarketKasa(kaynak, request.AmbarKodu, request.MarketCariKodu))
                                return BadRequest($"Kaynak kasa ({kaynak.KasaKodu}) seçilen market ambarına ait değil.");

                            if (!IsValidTeslimHedefKasa(hedef, plasiyerKodu))
                                return BadRequest($"Hedef kasa ({hedef.KasaKodu}) plasiyer veya transfer kasası değil.");

                            // A target that is a transfer kasa, but not the user's own kasa, is
                            // refused when plasiyerId is 0 or less. The id stamped on both slips
                            // is then the only thing that ties the transfer to a salesperson.
                            if (!MatchesPlasiyerKasa(hedef, plasiyerKodu) && IsTransferKasa(hedef) && plasiyerId <= 0)
                                return BadRequest("Transfer kasasına virman için plasiyer kaydı zorunludur.");

                            short kaynakDoviz = kaynak.DovizTuru ?? 1;
                            short hedefDoviz = hedef.DovizTuru ?? 1;
                            // A line currency of 0 or less means "same as the source". Source,
                            // target and line currency must all agree, so no conversion happens
                            // between kasas.
                            int seciliDoviz = satir.DovizTuru > 0 ? satir.DovizTuru : kaynakDoviz;

                            if (kaynakDoviz != hedefDoviz || kaynakDoviz != seciliDoviz)
                                return BadRequest($"Kaynak ve hedef kasa döviz türleri uyuşmuyor ({kaynak.KasaKodu} / {hedef.KasaKodu}).");

                            decimal dovizKuru = ResolveDovizKuru(authResult.Erp, authResult.Company.SirketKodu, kaynakDoviz, satir.DovizKuru);
                            // Type 1 amounts are used as they are; other types are multiplied by
                            // the rate. For example, 100 at rate 32.5 gives a Toplam of 3250,
                            // while DovizToplami, Borc and Alacak keep the 100 in the kasa's own
                            // currency.
                            decimal tlTutar = kaynakDoviz == 1 ? dovizTutar : (dovizTutar * dovizKuru);

                            // The check uses the source's balance across all dates. The 0.0001
                            // tolerance absorbs rounding, so a balance of 99.99995 still allows
                            // 100. Earlier lines of this request are already saved in this
                            // transaction, so a second line drawing on the same source sees the
                            // reduced balance.
                            decimal bakiye = GetKasaBakiye(authResult.Erp, authResult.Company.SirketKodu, kaynak.ID);
                            if (bakiye + 0.0001m < dovizTutar)
                                return BadRequest($"{kaynak.KasaKodu} kasasında yeterli bakiye yok. Bakiye: {bakiye:N2}, istenen: {dovizTutar:N2}");

                            // The next number for slip type 91 is read and then advanced. Both
                            // slips of the pair share this one number.
                            string fisNo = YeniKayitNumarasiGetir(Modul.Kasa, 91, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                            YeniKayitNumaraArtir(Modul.Kasa, 91, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);

                            string marketAciklama = string.IsNullOrWhiteSpace(request.MarketCariAdi)
                                ? request.AmbarKodu
                                : request.MarketCariAdi.Trim();
                            // The description names the market (the cari name if given, otherwise
                            // the ambar code) and the source and target codes. It goes into both
                            // Aciklama and EkAciklama of both slips.
                            string ekAciklama = $"{aciklama} — {marketAciklama}: {kaynak.KasaKodu} → {hedef.KasaKodu}";

                            // Outgoing slip: an Alacak on the source lowers its balance by the
                            // currency amount.
                            var cikisFis = new KasaFisi
                            {
                                Turu = 91,
                                KasaId = kaynak.ID,
                                Alacak = dovizTutar,
                                Borc = 0m,
                                Toplam = tlTutar,
                                DovizToplami = dovizTutar,
                                DovizTuru = kaynakDoviz,
                                DovizKuru = dovizKuru,
                                No = fisNo,
                                BelgeNo = "MobilApp",
                                Ozelkod = request.AmbarKodu,
                                Aciklama = ekAciklama,
                                EkAciklama = ekAciklama,
                                SirketKodu = authResult.Company.SirketKodu,
                                BolumKodu = authResult.Bolumler
                                    .OrderBy(x => x)
                                    .FirstOrDefault(),
                                Tarih = tarih,
                                VadeTarihi = tarih,
                                Durumu = 0,
                                GizliBelge = false,
                                CariId = request.MarketCariId > 0 ? request.MarketCariId : 0,
                                PlasiyerId = plasiyerId,
                                EklemeZamani = DateTime.Now,
                                EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi,
                                EkleyenKullaniciId = authResult.User.ID
                            };
                            // Saved before the incoming slip is built, so the database has
                            // assigned cikisFis.ID. The incoming slip stores that id in KasaFisId,
                            // which links the pair.
                            authResult.Erp.KasaFisleri.Add(cikisFis);
                            authResult.Erp.SaveChanges();

                            // Incoming slip: a Borc on the target with the same amount, number,
                            // dates and department code, so the pair nets to zero across the two
                            // kasas.
                            var girisFis = new KasaFisi
                            {
                                Turu = 91,
                                KasaId = hedef.ID,
                                Borc = dovizTutar,
                                Alacak = 0m,
                                Toplam = tlTutar,
                                DovizToplami = dovizTutar,
                                DovizTuru = hedefDoviz,
                                DovizKuru = dovizKuru,
                                No = fisNo,
                                BelgeNo = "MobilApp",
                                Ozelkod = request.AmbarKodu,
                                Aciklama = ekAciklama,
                                EkAciklama = ekAciklama,
                                SirketKodu = authResult.Company.SirketKodu,
                                BolumKodu = cikisFis.BolumKodu,
                                Tarih = tarih,
                                VadeTarihi = tarih,
                                Durumu = 0,
                                GizliBelge = false,
                                CariId = request.MarketCariId > 0 ? request.MarketCariId : 0,
                                PlasiyerId = plasiyerId,
                                KasaFisId = cikisFis.ID,
                                EklemeZamani = DateTime.Now,
                                EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi,
                                EkleyenKullaniciId = authResult.User.ID
                            };
                            authResult.Erp.KasaFisleri.Add(girisFis);
                            authResult.Erp.SaveChanges();

                            string log1 = $"Kasa Virman Fişi Ekledi. Fiş No: {fisNo} Tutar: {tlTutar:N2}";
                            string log2 = $"{ekAciklama} Tarih: {tarih:dd.MM.yyyy}";
                            // One log entry is written per pair, keyed to the outgoing slip's id.
                            Utilities.Erp.LogEkle(log1, log2, 4, 91, cikisFis.ID, false, false, true,
                                authResult.User, authResult.Company.SirketKodu, authResult.Erp);

                            // Only the outgoing id is collected, so FisIdleri holds one id per
                            // pair and the message counts pairs.
                            olusanFisIdleri.Add(cikisFis.ID);
                        }

                        // Every line was skipped, so nothing was saved. Returning without Commit
                        // leaves nothing behind.
                        if (olusanFisIdleri.Count == 0)
                            return BadRequest("Kaydedilecek tutar bulunamadı. Lütfen en az bir döviz için tutar girin.");

                        transaction.Commit();
                        return Ok(new KasaVirmanKaydetResponse
                        {
                            FisIdleri = olusanFisIdleri,
                            Mesaj = $"{olusanFisIdleri.Count} adet virman fişi oluşturuldu."
                        });
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        // The exception text is passed to the client as part of the message.
                        return BadRequest("Virman kaydı sırasında hata oluştu: " + ex.Message);
                    }
                }
            }
        }

        [HttpPost]
        public IHttpActionResult TarihliKasaVirmanKaydet([FromBody] TarihliKasaVirmanKaydetRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!MobilKasaYetkisiVar(authResult.User))
                return BadRequest("Kasa teslim al yetkiniz bulunmuyor.");

            if (request == null)
                return BadRequest("İstek gövdesi boş olamaz.");

            request.AmbarKodu = (request.AmbarKodu ?? "").Trim();
            // This check also rejects whitespace, although the code is already trimmed above.
            if (string.IsNullOrWhiteSpace(request.AmbarKodu))
                return BadRequest("Ambar kodu zorunludur.");

            // Dates are cut to whole days, running from 00:00 on the start day to the last tick of
            // the end day. For example, 1st to 3rd covers 1st 00:00 through 3rd 23:59:59.9999999.
            // A start after the end is rejected, and equal days are allowed.
            DateTime baslangic = request.BaslangicTarihi.Date;
            DateTime bitis = request.BitisTarihi.Date.AddDays(1).AddTicks(-1);
            if (baslangic > bitis)
                return BadRequest("Başlangıç tarihi bitiş tarihinden büyük olamaz.");

            string aciklama = (request.Aciklama ?? "").Trim();
            if (string.IsNullOrWhiteSpace(aciklama))
                aciklama = "Mobil Kasa Teslim Al (Tarihli)";

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var plasiyer = ResolvePlasiyer(authResult.Erp, authResult.Company.SirketKodu, authResult.User);
                if (plasiyer == null && !(authResult.User.AdminYetki ?? false))
                    return BadRequest("Kullanıcıya plasiyer kaydı (MobilTemsilciId) tanımlı değil. ERP kullanıcı kartından plasiyer eşleştirmesi yapın.");

                // As in KasaVirmanKaydet, an admin without a plasiyer keeps the raw
                // MobilTemsilciId (or 0) and an empty plasiyer code.
                int plasiyerId = plasiyer?.Id ?? (authResult.User.MobilTemsilciId ?? 0);
                string plasiyerKodu = plasiyer?.Kodu ?? "";

                using (var transaction = authResult.Erp.Database.BeginTransaction())
                {
                    try
                    {
                        var tumKasalar = authResult.Erp.KasaKartlari
                            .Where(k => k.SirketKodu == authResult.Company.SirketKodu && k.Aktif == true)
                            .ToList();

                        // Same market selection as GetMobilTeslimKasalari, so the kasas swept here
                        // are the ones that screen lists as market kasas.
                        var marketKasalar = tumKasalar
                            .Where(k =>
                                !IsTransferKasa(k) &&
                                !MatchesPlasiyerKasa(k, plasiyerKodu) &&
                                MatchesMarketKasa(k, request.AmbarKodu, request.MarketCariKodu))
                            .ToList();

                        // An ambar with no market kasa at all is reported separately from an ambar
                        // whose kasas simply had nothing to move.
                        if (marketKasalar.Count == 0)
                            return BadRequest($"Seçilen ambar ({request.AmbarKodu}) için teslim alınacak kasa kartı bulunamadı.");

                        var olusanFisIdleri = new List<int>();

                        // Each market kasa is handled on its own. Its currency picks the target,
                        // and a kasa with no target in that currency is skipped without an error.
                        foreach (var kaynak in marketKasalar)
                        {
                            short dovizTuru = kaynak.DovizTuru ?? 1;

                            var hedef = FindHedefKasaForDoviz(tumKasalar, dovizTuru, plasiyerKodu);
                            if (hedef == null)
                                continue;

                            // The amount is the net Borc minus Alacak of the source's active slips
                            // dated inside the range, not its overall balance, and no balance
                            // check is made. For example, receipts of 400 and payments of 150 in
                            // the range give 250.
                            decimal dovizTutar = authResult.Erp.KasaFisleri
                                .Where(k => k.KasaId == kaynak.ID
                                         && k.SirketKodu == authResult.Company.SirketKodu
                                         && k.Durumu == 0
                                         && k.Tarih >= baslangic
                                         && k.Tarih <= bitis)
                                .Sum(x => (decimal?)((x.Borc ?? 0) - (x.Alacak ?? 0))) ?? 0m;

                            // A kasa whose net movement in the range is zero or negative moves
                            // nothing.
                            if (dovizTutar <= 0m)
                                continue;

                            short hedefDoviz = hedef.DovizTuru ?? 1;
                            // The rate is the latest stored sale rate, or 1, because 0 is passed
                            // as the requested rate.
                            decimal dovizKuru = ResolveDovizKuru(authResult.Erp, authResult.Company.SirketKodu, dovizTuru, 0m);
                            decimal tlTutar = dovizTuru == 1 ? dovizTutar : (dovizTutar * dovizKuru);

                            string fisNo = YeniKayitNumarasiGetir(Modul.Kasa, 91, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                            YeniKayitNumaraArtir(Modul.Kasa, 91, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);

                            string marketAciklama = string.IsNullOrWhiteSpace(request.MarketCariAdi)
                                ? request.AmbarKodu
                                : request.MarketCariAdi.Trim();
                            string ekAciklama = $"{aciklama} [{request.BaslangicTarihi:dd.MM.yyyy}-{request.BitisTarihi:dd.MM.yyyy}] — {marketAciklama}: {kaynak.KasaKodu} → {hedef.KasaKodu}";
                            // The slips are dated at the moment of processing, not inside the
                            // range. The range appears only in the description.
                            DateTime islemTarihi = DateTime.Now;

                            var cikisFis = new KasaFisi
                            {
                                Turu = 91,
                                KasaId = kaynak.ID,
                                Alacak = dovizTutar,
                                Borc = 0m,
                                Toplam = tlTutar,
                                DovizToplami = dovizTutar,
                                DovizTuru = dovizTuru,
                                DovizKuru = dovizKuru,
                                No = fisNo,
                                BelgeNo = "MobilApp",
                                Ozelkod = request.AmbarKodu,
                                Aciklama = ekAciklama,
                                EkAciklama = ekAciklama,
                                SirketKodu = authResult.Company.SirketKodu,
                                BolumKodu = authResult.Bolumler
                                    .OrderBy(x => x)
                                    .FirstOrDefault(),
                                Tarih = islemTarihi,
                                VadeTarihi = islemTarihi,
                                Durumu = 0,
                                GizliBelge = false,
                                CariId = request.MarketCariId > 0 ? request.MarketCariId : 0,
                                PlasiyerId = plasiyerId,
                                EklemeZamani = DateTime.Now,
                                EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi,
                                EkleyenKullaniciId = authResult.User.ID
                            };
                            // Saved first, as in KasaVirmanKaydet, so its ID exists for the
                            // incoming slip's KasaFisId.
                            authResult.Erp.KasaFisleri.Add(cikisFis);
                            authResult.Erp.SaveChanges();

                            var girisFis = new KasaFisi
                            {
                                Turu = 91,
                                KasaId = hedef.ID,
                                Borc = dovizTutar,
                                Alacak = 0m,
                                Toplam = tlTutar,
                                DovizToplami = dovizTutar,
                                DovizTuru = hedefDoviz,
                                DovizKuru = dovizKuru,
                                No = fisNo,
                                BelgeNo = "MobilApp",
                                Ozelkod = request.AmbarKodu,
                                Aciklama = ekAciklama,
                                EkAciklama = ekAciklama,
                                SirketKodu = authResult.Company.SirketKodu,
                                BolumKodu = cikisFis.BolumKodu,
                                Tarih = islemTarihi,
                                VadeTarihi = islemTarihi,
                                Durumu = 0,
                                GizliBelge = false,
                                CariId = request.MarketCariId > 0 ? request.MarketCariId : 0,
                                PlasiyerId = plasiyerId,
                                KasaFisId = cikisFis.ID,
                                EklemeZamani = DateTime.Now,
                                EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi,
                                EkleyenKullaniciId = authResult.User.ID
                            };
                            authResult.Erp.KasaFisleri.Add(girisFis);
                            authResult.Erp.SaveChanges();

                            string log1 = $"Tarihli Kasa Virman Fişi Ekledi. Fiş No: {fisNo}";
                            string log2 = $"{ekAciklama} İşlem Tarihi: {islemTarihi:dd.MM.yyyy HH:mm}";
                            Utilities.Erp.LogEkle(log1, log2, 4, 91, cikisFis.ID, false, false, true,
                                authResult.User, authResult.Company.SirketKodu, authResult.Erp);

                            // One id per source kasa that produced a pair; the response reports
                            // only the count.
                            olusanFisIdleri.Add(cikisFis.ID);
                        }

                        // No source had both a target and a positive net amount, so nothing was
                        // saved and the uncommitted transaction is discarded.
                        if (olusanFisIdleri.Count == 0)
                            return BadRequest("Seçilen tarih aralığında bu markete ait devredilecek kasa tahsilatı / hareketi bulunamadı.");

                        transaction.Commit();

                        string marketGosterim = string.IsNullOrWhiteSpace(request.MarketCariAdi)
                            ? request.AmbarKodu
                            : request.MarketCariAdi.Trim();

                        return Ok(new TarihliKasaVirmanKaydetResponse
                        {
                            Success = true,
                            FisSayisi = olusanFisIdleri.Count,
                            Mesaj = $"{marketGosterim} marketine ait {request.BaslangicTarihi:dd.MM.yyyy} - {request.BitisTarihi:dd.MM.yyyy} tarihli kasa teslim alım işlemi başarıyla tamamlandı."
                        });
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        return BadRequest("Tarihli virman kaydı sırasında hata oluştu: " + ex.Message);
                    }
                }
            }
        }

        public IHttpActionResult Get()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Lists every kasa of the company, active or not. DefaultIfEmpty makes this a left
                // join, so a kasa with no currency row still yields an item labelled "TRY".
                // SelectMany flattens the per-kasa sequences, and sorting by code happens in
                // memory after ToList.
                var list = authResult.Erp.KasaKartlari.Where(kasa => kasa.SirketKodu == authResult.Company.SirketKodu)
                    .Select(kasa => authResult.Erp.Dovizturleri
                        .Where(doviz => (int?)doviz.DovizTuru == (int?)kasa.DovizTuru)
                        .DefaultIfEmpty()
                        .Select(doviz => new KasaViewModel
                        {
                            Adi = kasa.Adi,
                            Aktif = kasa.Aktif,
                            DovizTuru = kasa.DovizTuru,
                            ID = kasa.ID,
                            KasaKodu = kasa.KasaKodu,
                            OzelKodu = kasa.OzelKodu,
                            DovizturuSozel = doviz == null ? "TRY" : doviz.MerkezBankasıKodu,
                            SirketKodu = kasa.SirketKodu,
                            YetkiKodu = kasa.YetkiKodu,
                            Bakiye = authResult.Erp.KasaFisleri
                                .Where(k => k.KasaId == kasa.ID && k.SirketKodu == authResult.Company.SirketKodu && k.Durumu == 0)
                                .Sum(x => (decimal?)((x.Borc ?? 0) - (x.Alacak ?? 0))) ?? 0m
                        })).SelectMany(x => x).ToList().OrderBy(x => x.KasaKodu).ToList();

                var kullanici = authResult.User;
                bool bakiyeGizliYetki = true;
                bool adminYetki = kullanici.AdminYetki ?? false;
                bool bakiyeGizliAyar = kullanici.MobilKasaSadeceGizliBakiye ?? false;
                try
                {
                    // The same rule as bakiyeGizli in the mobile actions: balances are zeroed only
                    // for non-admins with MobilKasaSadeceGizliBakiye set.
                    bakiyeGizliYetki = (adminYetki == false) && (bakiyeGizliAyar == true);
                }
                catch
                {
                    bakiyeGizliYetki = false;
                }

                if (bakiyeGizliYetki)
                {
                    foreach (var item in list)
                    {
                        item.Bakiye = 0;
                    }
                }
                return Ok(list);
            }
        }
        public IHttpActionResult KasaFisiKaydet([FromBody] KasaFisiKaydetRequest request)
        {
            // When the rate, currency or currency amount is 0 and Tutar is positive, the slip
            // becomes currency type 1 at rate 1, with the currency amount equal to Tutar. For
            // example, Tutar 250 with DovizKuru 0 becomes 250 at rate 1. Otherwise the values are
            // used as sent.
            if (request.DovizKuru == 0 || request.DovizTuru == 0 || request.DovizTutar == 0)
            {
                if (request.Tutar > 0)
                {
                    request.DovizKuru = 1;
                    request.DovizTuru = 1;
                    request.DovizTutar = request.Tutar;
                }
            }

            int islemSonucu = 0;
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                using (var transaction = authResult.Erp.Database.BeginTransaction())
                {
                    try
                    {
                        KasaFisi kasafis;
                        // An Id of 0 creates a slip. Any other id edits a slip of the same
                        // company: the editor fields are stamped and the entity is marked
                        // Modified.
                        bool yeniKayit = request.Id == 0;
                        if (yeniKayit)
                        {
                            kasafis = new KasaFisi();
                            kasafis.EklemeZamani = DateTime.Now;
                            kasafis.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                            kasafis.EkleyenKullaniciId = authResult.User.ID;
                        }
                        else
                        {
                            kasafis = authResult.Erp.KasaFisleri.FirstOrDefault(x => x.ID == request.Id && x.SirketKodu == authResult.Company.SirketKodu);
                            if (kasafis == null)
                                return BadRequest("Güncellenecek kasa fişi bulunamadı!");
                            kasafis.DuzeltmeZamani = DateTime.Now;
                            kasafis.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                            kasafis.DuzeltenKullaniciId = authResult.User.ID;
                            authResult.Erp.Entry(kasafis).State = System.Data.Entity.EntityState.Modified;
                        }
                        kasafis.GizliBelge = request.GizliBelge;
                        kasafis.ProjeId = request.ProjeId;
                        kasafis.IslemFisiMuhasebeHesapId = 0;
                        kasafis.EkAciklama = request.Aciklama;
                        kasafis.KasaId = request.KasaId;
                        kasafis.BelgeNo = "MobilApp";
                        kasafis.DovizTuru = request.DovizTuru;
                        // The department is the lowest-sorting code in the user's Bolumler, or the
                        // default when the user has none.
                        kasafis.BolumKodu = authResult.Bolumler
                            .OrderBy(x => x)
                            .FirstOrDefault();
                        kasafis.VadeTarihi = request.Vade;

                        // When Odeme is true the slip is type 2 and the amount goes to Alacak,
                        // which lowers the kasa balance. Otherwise it is type 1 with Borc. Borc
                        // and Alacak hold the currency amount, while Toplam holds the Tutar that
                        // was sent.
                        if (request.Odeme == true)
                        {
                            kasafis.Turu = 2;
                            kasafis.Borc = 0;
                            kasafis.Alacak = request.DovizTutar;
                        }
                        else
                        {
                            kasafis.Borc = request.DovizTutar;
                            kasafis.Alacak = 0;
                            kasafis.Turu = 1;
                        }
                        kasafis.Toplam = request.Tutar;
                        kasafis.DovizToplami = request.DovizTutar;
                        kasafis.DovizKuru = request.DovizKuru;
                        kasafis.Durumu = 0;
                        // Numbering: a new slip whose No is "" takes and advances the next number
                        // for its type. A given number, or a number changed on edit, must not
                        // already exist for the same type and company; the slip itself is excluded
                        // by its id.
                        if (yeniKayit)
                        {
                            if (request.No == "")
                            {
                                request.No = YeniKayitNumarasiGetir(Modul.Kasa, kasafis.Turu.Value, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                                YeniKayitNumaraArtir(Modul.Kasa, kasafis.Turu.Value, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                            }
                            else
                            {
                                var kayitSonuc = authResult.Erp.KasaFisleri.Where(h => h.No == request.No && h.Turu == kasafis.Turu && h.SirketKodu == authResult.Company.SirketKodu && h.ID != request.Id);
                                if (kayitSonuc.Count() != 0)
                                    return BadRequest("Bu Numarada Kayıt Zaten Var. Lütfen Farklı Bir Numaralandırma Kullanın! " + request.No);
                            }
                        }
                        else
                        {
                            if (kasafis.No != request.No)
                            {
                                var kayitSonuc = authResult.Erp.KasaFisleri.Where(h => h.No == request.No && h.Turu == kasafis.Turu && h.SirketKodu == authResult.Company.SirketKodu && h.ID != request.Id);
                                if (kayitSonuc.Count() != 0)
                                    return BadRequest("Bu Numarada Kayıt Zaten Var. Lütfen Farklı Bir Numaralandırma Kullanın! " + request.No);
                            }
                        }

                        kasafis.No = request.No;
                        kasafis.Ozelkod = "";
                        kasafis.SirketKodu = authResult.Company.SirketKodu;
                        kasafis.Tarih = request.Tarih;
                        kasafis.CariId = request.CariId;
                        kasafis.BankaHesapId = 0;

                        // The cari is checked after the slip fields are set but before the first
                        // save. A missing or inactive cari therefore returns with nothing saved.
                        var cari = authResult.Erp.Cariler.Where(h => h.CariId == request.CariId && h.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (cari == null)
                            return BadRequest("Cari bulunamadı!");

                        if (cari.Aktif == false)
                            return BadRequest("Cari Hesap Aktif Değil İşlem Yapılamaz!");

                        // The cari name, passed through Soldan with 25, is appended in parentheses
                        // to the slip's current Aciklama.
                        kasafis.Aciklama = kasafis.Aciklama + " ( " + Kutuphanem.stringislem.Soldan(cari.Adi, 25) + " )";
                        kasafis.KrediKartId = 0;
                        kasafis.CekSenId = 0;
                        if (yeniKayit)
                            authResult.Erp.KasaFisleri.Add(kasafis);
                        // Saved here so a new slip has its ID before the current-account movement
                        // refers to it through HareketBelgeId.
                        authResult.Erp.SaveChanges();
                        // Kasa type 2 maps to movement type 10, and type 1 maps to movement type
                        // 1.
                        int carihareketTuru = 0;
                        if (kasafis.Turu == 2)
                        {
                            carihareketTuru = 10;
                        }
                        if (kasafis.Turu == 1)
                        {
                            carihareketTuru = 1;
                        }
                        if (kasafis.Turu == 1 || kasafis.Turu == 2)
                        {
                            // On edit, the earlier movement of type 1 or 10 for this slip in
                            // module 4 is removed before a new one is built, so the save replaces
                            // that movement rather than adding a second one.
                            if (!yeniKayit)
                            {
                                var miktarhareket = authResult.Erp.CariHareketleri.Where(x => x.HareketBelgeId == kasafis.ID && x.HareketModul == 4 && x.SirketKodu == authResult.Company.SirketKodu && (x.Turu == 1 || x.Turu == 10)).FirstOrDefault();
                                if (miktarhareket != null)
                                    authResult.Erp.CariHareketleri.Remove(miktarhareket);
                            }

                            var sqkhareket = new CariHareketleri();
                            sqkhareket.Aciklama = KasaFisi_Turu_SozelGetir(kasafis.Turu.Value) + " " + kasafis.EkAciklama;
                            sqkhareket.BolumKodu = kasafis.BolumKodu;
                            sqkhareket.CariId = kasafis.CariId;
                            sqkhareket.HareketBelgeId = kasafis.ID;
                            sqkhareket.HareketModul = 4;
                            sqkhareket.SirketKodu = authResult.Company.SirketKodu;
                            sqkhareket.ProjeId = kasafis.ProjeId;
                            sqkhareket.No = kasafis.No;
                            sqkhareket.KayitTarihi = DateTime.Now;
                            sqkhareket.Tarih = kasafis.Tarih;
                            sqkhareket.Vade = kasafis.VadeTarihi;
                            sqkhareket.PlasiyerId = kasafis.PlasiyerId;
                            sqkhareket.BelgeOzelKodu = kasafis.Ozelkod;
                            sqkhareket.BelgeNo = kasafis.No;
                            sqkhareket.AmbarId = -1;
                            sqkhareket.GizliBelge = kasafis.GizliBelge;
                            sqkhareket.Turu = Convert.ToInt16(carihareketTuru);
                            // The cari side mirrors the cash side. Cash out (type 2) debits the
                            // cari with GirisCikisKodu -1, and cash in credits it with 1. For
                            // currencies other than type 1, the local amount is the currency
                            // amount times the request rate, and the currency fields are filled
                            // too. For example, 100 at 32.5 gives Borc and Tutar of 3250 and a
                            // DovizTutar of 100.
                            if (kasafis.Turu == 2)
                            {
                                sqkhareket.GirisCikisKodu = -1;
                                sqkhareket.Alacak = 0;
                                if (kasafis.DovizTuru == 1)
                                {
                                    sqkhareket.Borc = kasafis.DovizToplami;
                                    sqkhareket.Tutar = kasafis.DovizToplami;
                                }
                                else
                                {
                                    sqkhareket.Borc = (kasafis.DovizToplami ?? 0) * request.DovizKuru;
                                    sqkhareket.Tutar = (kasafis.DovizToplami ?? 0) * request.DovizKuru;
                                    sqkhareket.DovizKuru = request.DovizKuru;
                                    sqkhareket.DovizTuru = Convert.ToInt16(kasafis.DovizTuru.Value);
                                    sqkhareket.DovizTutar = kasafis.DovizToplami;
                                }
                            }
                            else
                            {
                                sqkhareket.GirisCikisKodu = 1;
                                sqkhareket.Borc = 0;
                                if (kasafis.DovizTuru == 1)
                                {
                                    sqkhareket.Alacak = kasafis.DovizToplami;
                                    sqkhareket.Tutar = kasafis.DovizToplami;
                                }
                                else
                                {
                                    sqkhareket.Alacak = (kasafis.DovizToplami ?? 0) * request.DovizKuru;
                                    sqkhareket.Tutar = (kasafis.DovizToplami ?? 0) * request.DovizKuru;
                                    sqkhareket.DovizKuru = request.DovizKuru;
                                    sqkhareket.DovizTuru = Convert.ToInt16(kasafis.DovizTuru.Value);
                                    sqkhareket.DovizTutar = kasafis.DovizToplami;
                                }
                            }
                            // One of Borc and Alacak is 0, so AcikTutar equals the non-zero side.
                            sqkhareket.AcikTutar = sqkhareket.Borc + sqkhareket.Alacak;
                            // Durumu was set to 0 above, so on this path the movement is added.
                            if (kasafis.Durumu == 0)
                            {
                                sqkhareket.KayitTarihi = DateTime.Now;
                                sqkhareket.KaydedenKullanici = authResult.User.AdiSoyadi;
                                authResult.Erp.CariHareketleri.Add(sqkhareket);
                            }
                        }
                        // The second save writes the removal and the new movement. The slip id
                        // becomes the response value.
                        authResult.Erp.SaveChanges();
                        islemSonucu = kasafis.ID;

                        // New and edited slips get different log texts and flag arguments.
                        if (yeniKayit)
                        {
                            string log1 = "Kasa Fişi Ekledi. Fiş No: " + kasafis.No + " Tutar: " + kasafis.Toplam.Value.ToString("N2");
                            string log2 = "Kasa Fişi Ekledi. Fiş No: " + kasafis.No + " Tutar: " + kasafis.Toplam.Value.ToString("N2") +
                                " Tarih: " + kasafis.Tarih.Value.ToShortDateString();
                            Utilities.Erp.LogEkle(log1, log2, 4, 1, kasafis.ID, false, false, true,
                                authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                        }
                        else
                        {

                            string log1 = "Kasa Fişi Değiştirdi. Fiş No: " + kasafis.No + " Tutar: " + kasafis.Toplam.Value.ToString("N2");
                            string log2 = "Kasa Fişi Değiştirdi. Fiş No: " + kasafis.No + " Tutar: " + kasafis.Toplam.Value.ToString("N2") +
                                " Tarih: " + kasafis.Tarih.Value.ToShortDateString();
                            Utilities.Erp.LogEkle(log1, log2, 4, 1, kasafis.ID, false, true, false,
                                authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        return BadRequest("İşlem sırasında hata oluştu: " + ex.Message);
                    }
                }
            }
            // This is reached only after Commit, because every failure returns earlier.
            return Ok(islemSonucu);
        }

        [HttpGet]
        public IHttpActionResult GetKasaDurumRaporu([FromUri] KasaDurumRaporuRequest request)
        {
            // Parameters are checked before authentication, and at least one kasa id is required.
            if (request == null)
                return BadRequest("Rapor parametreleri boş olamaz.");

            if (request.KasaIdleri == null || request.KasaIdleri.Length == 0)
                return BadRequest("En az bir kasa seçmelisiniz.");

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var erp = authResult.Erp;
                    var sirketKodu = authResult.SirketKodu;
                    var baslangicTarihi = request.BaslangicTarihi.Date;
                    // The same whole-day range as TarihliKasaVirmanKaydet: from the start of the
                    // first day to the last tick of the end day.
                    var bitisTarihi = request.BitisTarihi.Date.AddDays(1).AddTicks(-1);

                    // The preferred layout is fetched with keys 4 and 1. If there is none, the
                    // report stops before any kasa query.
                    var property = Helpers.ReportsLayoutHelper.GetPreferred(erp, 4, 1);
                    if (property == null)
                        return BadRequest("Kasa durum raporu şablonu bulunamadı.");

                    // Ids that do not belong to the company are dropped without an error. Only
                    // when none remain is the request rejected.
                    var kasalar = erp.KasaKartlari
                        .Where(k => request.KasaIdleri.Contains(k.ID) && k.SirketKodu == sirketKodu)
                        .OrderBy(k => k.KasaKodu)
                        .ToList();

                    if (kasalar.Count == 0)
                        return BadRequest("Seçilen kasalar bulunamadı.");

                    string raporTarihleri = $"{baslangicTarihi:dd.MM.yyyy} / {bitisTarihi:dd.MM.yyyy}";
                    string raporFiltreleri = "Kasalar: " + string.Join(", ", kasalar.Select(k => $"{k.KasaKodu} - {k.Adi}"));

                    // A flat table with one row per movement. The opening and closing balances,
                    // the date text and the filter text are repeated on every row, so the template
                    // can print them from any row.
                    var data = new System.Data.DataSet("KasaDurumRaporu");
                    var tbl = new System.Data.DataTable("KasaDurumRaporu");
                    tbl.Columns.Add("KasaAdi", typeof(string));
                    tbl.Columns.Add("Tarih", typeof(DateTime));
                    tbl.Columns.Add("FisNo", typeof(string));
                    tbl.Columns.Add("FisTuru", typeof(string));
                    tbl.Columns.Add("Aciklama", typeof(string));
                    tbl.Columns.Add("EkAciklama", typeof(string));
                    tbl.Columns.Add("Borc", typeof(decimal));
                    tbl.Columns.Add("Alacak", typeof(decimal));
                    tbl.Columns.Add("YuruyenBakiye", typeof(decimal));
                    tbl.Columns.Add("AcilisBakiyesi", typeof(decimal));
                    tbl.Columns.Add("KapanisBakiyesi", typeof(decimal));
                    tbl.Columns.Add("RaporTarihleri", typeof(string));
                    tbl.Columns.Add("RaporFiltreleri", typeof(string));
                    data.Tables.Add(tbl);

                    foreach (var kasa in kasalar)
                    {
                        string kasaAdi = $"{kasa.KasaKodu} - {kasa.Adi}";

                        // Opening balance: active slips of this kasa dated before the start day.
                        decimal acilisBakiyesi = erp.KasaFisleri
                            .Where(kf => kf.KasaId == kasa.ID && kf.SirketKodu == sirketKodu && kf.Tarih < baslangicTarihi && kf.Durumu == 0)
                            .Sum(x => (decimal?)((x.Borc ?? 0) - (x.Alacak ?? 0))) ?? 0m;

                        var hareketler = erp.KasaFisleri
                            .Where(kf => kf.KasaId == kasa.ID && kf.SirketKodu == sirketKodu && kf.Tarih >= baslangicTarihi && kf.Tarih <= bitisTarihi && kf.Durumu == 0)
                            .OrderBy(kf => kf.Tarih)
                            .ThenBy(kf => kf.ID)
                            .Select(kf => new
                            {
                                kf.Tarih,
                                kf.No,
                                kf.Turu,
                                kf.Aciklama,
                                kf.EkAciklama,
                                Borc = kf.Borc,
                                Alacak = kf.Alacak
                            })
                            .ToList();

                        // The closing balance is summed before any row is written, so every row
                        // can carry it. It equals the running balance after the last row.
                        decimal kapanisBakiyesi = acilisBakiyesi;
                        foreach (var item in hareketler)
                        {
                            kapanisBakiyesi += (item.Borc ?? 0) - (item.Alacak ?? 0);
                        }

                        decimal yuruyenBakiye = acilisBakiyesi;
                        foreach (var item in hareketler)
                        {
                            // Type numbers map to display names, and any type not listed shows
                            // "Bilinmeyen".
                            string fisTuru =
                                item.Turu == 1 ? "Nakit Cari Tahsilat" :
                                item.Turu == 2 ? "Nakit Cari Ödeme" :
                                item.Turu == 5 ? "Muhtelif Giriş" :
                                item.Turu == 20 ? "Perakende Tahsilat Girişi" :
                                item.Turu == 30 ? "Çek Tahsilatı" :
                                item.Turu == 31 ? "Çek Ödeme" :
                                item.Turu == 32 ? "Senet Tahsilatı" :
                                item.Turu == 34 ? "Parçalı Senet Tahsilatı" :
                                item.Turu == 35 ? "Senet Ödeme" :
                                item.Turu == 38 ? "Dekont Fişi" :
                                item.Turu == 70 ? "Banka Hesabtan Çekme" :
                                item.Turu == 71 ? "Banka Hesaba Yatırma" :
                                item.Turu == 72 ? "Kredi Kartı Borç Ödemesi" :
                                item.Turu == 73 ? "Kredi Kartından Nakit Avans" :
                                item.Turu == 74 ? "Kredi Girişi" :
                                item.Turu == 80 ? "Muhtelif Fiş" :
                                item.Turu == 90 ? "Kasa Devir Girişi" :
                                item.Turu == 91 ? "Virman Fişi" :
                                "Bilinmeyen";

                            // Running balance after this row. For example, an opening of 1000
                            // followed by Borc 200 gives 1200, and then Alacak 500 gives 700.
                            yuruyenBakiye += (item.Borc ?? 0) - (item.Alacak ?? 0);

                            var row = tbl.NewRow();
                            row["KasaAdi"] = kasaAdi;
                            // A slip without a date is shown with the current time.
                            row["Tarih"] = item.Tarih ?? DateTime.Now;
                            row["FisNo"] = item.No ?? "";
                            row["FisTuru"] = fisTuru;
                            row["Aciklama"] = item.Aciklama ?? "";
                            row["EkAciklama"] = item.EkAciklama ?? "";
                            row["Borc"] = item.Borc ?? 0m;
                            row["Alacak"] = item.Alacak ?? 0m;
                            row["YuruyenBakiye"] = yuruyenBakiye;
                            row["AcilisBakiyesi"] = acilisBakiyesi;
                            row["KapanisBakiyesi"] = kapanisBakiyesi;
                            row["RaporTarihleri"] = raporTarihleri;
                            row["RaporFiltreleri"] = raporFiltreleri;
                            tbl.Rows.Add(row);
                        }

                        // A kasa with no movements still gets one "Devir" row dated on the end
                        // day. The opening balance is split by sign: -150 shows as Alacak 150, and
                        // +150 as Borc 150.
                        if (hareketler.Count == 0)
                        {
                            var row = tbl.NewRow();
                            row["KasaAdi"] = kasaAdi;
                            row["Tarih"] = bitisTarihi.Date;
                            row["FisNo"] = "";
                            row["FisTuru"] = "Devir";
                            row["Aciklama"] = "Devir";
                            row["EkAciklama"] = "";
                            row["Borc"] = acilisBakiyesi > 0 ? acilisBakiyesi : 0m;
                            row["Alacak"] = acilisBakiyesi < 0 ? Math.Abs(acilisBakiyesi) : 0m;
                            row["YuruyenBakiye"] = acilisBakiyesi;
                            row["AcilisBakiyesi"] = acilisBakiyesi;
                            row["KapanisBakiyesi"] = acilisBakiyesi;
                            row["RaporTarihleri"] = raporTarihleri;
                            row["RaporFiltreleri"] = raporFiltreleri;
                            tbl.Rows.Add(row);
                        }
                    }

                    // The template bytes are checked only now, after all the data has been built.
                    if (property.Report == null)
                        return BadRequest("Kasa durum raporu şablonu bulunamadı.");

                    // The layout is loaded from the stored bytes and bound to the data set by
                    // table name. The exported PDF goes back as a base64 string.
                    using (var ms = new System.IO.MemoryStream(property.Report))
                    using (var xt = DevExpress.XtraReports.UI.XtraReport.FromStream(ms, true))
                    {
                        xt.DataSource = data;
                        xt.DataMember = "KasaDurumRaporu";
                        using (var ms2 = new System.IO.MemoryStream())
                        {
                            xt.ExportToPdf(ms2);
                            string base64 = Convert.ToBase64String(ms2.ToArray());
                            return Ok(base64);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception yields a generic message, and the exception details are not
                    // returned.
                    return BadRequest("Rapor oluşturulurken bir hata oluştu.");
                }
            }
        }
    }
}
