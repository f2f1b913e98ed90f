/*
 * Serves discount approval requests from the IndirimTalepOnaylari table through three Web API
 * actions: a filtered list, one request with its item lines, and an approve or reject decision.
 * Each action first authenticates through AuthenticationHelper, then requires admin or mobile cash
 * register permission, and only then opens the two database contexts inside using blocks. Every
 * query is scoped to the caller's company code, and rows whose company code is null or empty match
 * any company. A decision changes only a request still in 'Bekliyor' state, then tries to copy the
 * same outcome into MarketIndirimOnayTalepleri by matching OnayKodu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Mobil kasa / admin indirim talepleri: listeleme, detay ve onay/ret kararı
    /// (IndirimTalepOnaylari tablosu).
    /// </summary>
    public class IndirimController : ApiController
    {
        /// <summary>
        /// Admin permission alone is enough; otherwise MobilKasaYetki must be exactly true, so a
        /// null flag counts as no permission, as does a null user.
        /// </summary>
        private static bool MobilIndirimYetkisiVar(Kullanicilar user)
        {
            if (user == null) return false;
            if (user.AdminYetki == true) return true;
            return user.MobilKasaYetki == true;
        }

        /// <summary>
        /// İndirim talepleri. durum: Bekliyor | Onaylandi | Reddedildi | IptalEdildi | hepsi
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetMobilIndirimTalepleri(string durum = "Bekliyor", string cariKodu = "", int limit = 100)
        {
            // On failure the helper's own error response is returned before any permission check
            // or database work.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!MobilIndirimYetkisiVar(authResult.User))
                return BadRequest("İndirim onay yetkiniz bulunmuyor. (Mobil kasa / admin yetkisi gerekir)");

            // Both contexts are disposed when the block ends, including on the early returns and
            // error paths inside it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // A non-admin caller who gives no customer code gets an empty list instead of
                // every request; only admins may list without a customer filter.
                bool adminYetki = authResult.User.AdminYetki == true;
                string tCari = (cariKodu ?? "").Trim();
                if (!adminYetki && string.IsNullOrWhiteSpace(tCari))
                    return Ok(new List<IndirimTalepDto>());

                // An empty filter means no status filter; the words hepsi, tumu and all (any
                // letter case) are turned into empty below for the same effect.
                string filtreDurum = (durum ?? "").Trim();
                // durum=hepsi/tumu/all → tüm durumlar
                if (string.Equals(filtreDurum, "hepsi", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(filtreDurum, "tumu", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(filtreDurum, "all", StringComparison.OrdinalIgnoreCase))
                    filtreDurum = "";
                // DB'de IptalEdildi / Iptal ikisi de gelebilir
                bool isIptalFiltre = string.Equals(filtreDurum, "Iptal", StringComparison.OrdinalIgnoreCase) ||
                                     string.Equals(filtreDurum, "IptalEdildi", StringComparison.OrdinalIgnoreCase);
                // The row count is clamped: 0 or -5 becomes 100, 50 stays 50, and 1000 is cut to
                // 500.
                int takeLimit = limit <= 0 ? 100 : Math.Min(limit, 500);
                // An empty company code turns the @p1='' test true, so requests from every company
                // are returned.
                string msirket = authResult.Company.SirketKodu ?? "";

                try
                {
                    // Parameters bind by position to @p0..@p4. With @p4=1 both cancel spellings
                    // match; otherwise Durum must equal the filter exactly. The customer code may
                    // match either MarketCariKodu or CariKodu, and results are newest first. Only
                    // the detail count is loaded here, so Detaylar stays null in list results.
                    var list = authResult.Erp.Database.SqlQuery<IndirimTalepDto>(
                        @"SELECT TOP (@p0)
                        t.Id, t.SirketKodu, t.KaynakModul, t.AmbarKodu, t.MarketCariKodu, t.CariKodu, t.CariId,
                        t.PlasiyerKodu, t.KasaKodu, t.KullaniciKodu, t.KullaniciAdi, t.FisNo,
                        t.TalepZamani, t.OnayZamani, t.RetZamani, t.KullanildiZamani,
                        t.MaxIndirimOrani, t.UygulananIndirimOrani, t.IndirimTutari, t.ToplamTutar,
                        t.OnayKodu, t.Durum, t.Kapsam, t.TalepNedeni, t.IndirimDetayMesaji, t.RetMesaji,
                        t.OnaylayanKodu, t.OnaylayanAdi,
                        DetaySayisi = (SELECT COUNT(*) FROM dbo.IndirimTalepOnayDetaylari d WHERE d.TalepId = t.Id)
                      FROM dbo.IndirimTalepOnaylari t
                      WHERE (@p1='' OR ISNULL(t.SirketKodu,'')=@p1 OR t.SirketKodu IS NULL)
                        AND (
                              @p2='' 
                              OR (@p4=1 AND (t.Durum='Iptal' OR t.Durum='IptalEdildi'))
                              OR (@p4=0 AND t.Durum=@p2)
                            )
                        AND (@p3='' OR ISNULL(t.MarketCariKodu,'')=@p3 OR ISNULL(t.CariKodu,'')=@p3)
                      ORDER BY t.TalepZamani DESC",
                        takeLimit,
                        msirket,
                        filtreDurum,
                        tCari,
                        isIptalFiltre ? 1 : 0).ToList();

                    return Ok(list);
                }
                catch (Exception ex)
                {
                    var msg = ex.Message ?? "";
                    // An 'Invalid object name' message means the table does not exist in this
                    // database, which is reported as 501 and not as a bad request.
                    if (msg.IndexOf("Invalid object name", StringComparison.OrdinalIgnoreCase) >= 0)
                        return Content(HttpStatusCode.NotImplemented, "REST/tablo güncel değil: IndirimTalepOnaylari bulunamadı.");
                    // Any other database error is returned as 400 with the raw exception message
                    // appended.
                    return BadRequest("İndirim listesi alınamadı: " + msg);
                }
            }
        }

        [HttpGet]
        public IHttpActionResult GetMobilIndirimTalepDetay(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!MobilIndirimYetkisiVar(authResult.User))
                return BadRequest("İndirim onay yetkiniz bulunmuyor.");

            // The id is checked before any database context is used.
            if (id <= 0) return BadRequest("Geçersiz talep Id");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Only the id and the company scope select the row; no customer code is required
                // here, even for non-admins.
                var row = authResult.Erp.Database.SqlQuery<IndirimTalepDto>(
                    @"SELECT TOP 1
                        t.Id, t.SirketKodu, t.KaynakModul, t.AmbarKodu, t.MarketCariKodu, t.CariKodu, t.CariId,
                        t.PlasiyerKodu, t.KasaKodu, t.KullaniciKodu, t.KullaniciAdi, t.FisNo,
                        t.TalepZamani, t.OnayZamani, t.RetZamani, t.KullanildiZamani,
                        t.MaxIndirimOrani, t.UygulananIndirimOrani, t.IndirimTutari, t.ToplamTutar,
                        t.OnayKodu, t.Durum, t.Kapsam, t.TalepNedeni, t.IndirimDetayMesaji, t.RetMesaji,
                        t.OnaylayanKodu, t.OnaylayanAdi,
                        DetaySayisi = (SELECT COUNT(*) FROM dbo.IndirimTalepOnayDetaylari d WHERE d.TalepId = t.Id)
                      FROM dbo.IndirimTalepOnaylari t WHERE t.Id=@p0
                        AND (@p1='' OR ISNULL(t.SirketKodu,'')=@p1 OR t.SirketKodu IS NULL)",
                    id, authResult.Company.SirketKodu ?? "").FirstOrDefault();

                // A missing id and a request belonging to another company both give 404.
                if (row == null) return NotFound();

                // Lines sort by SatirSira with null counted as 0, then by Id, so unnumbered lines
                // come first in insertion order.
                row.Detaylar = authResult.Erp.Database.SqlQuery<IndirimTalepDetayDto>(
                    @"SELECT Id, TalepId, SatirSira, MalzemeId, MalzemeKodu, MalzemeAdi, Barkodu, Brm, Miktar,
                             IndirimOrani, IndirimTutari, EskiDovBirimFiyat, YeniDovBirimFiyat, SatirDetayMesaji
                      FROM dbo.IndirimTalepOnayDetaylari WHERE TalepId=@p0 ORDER BY ISNULL(SatirSira,0), Id", id).ToList();

                return Ok(row);
            }
        }

        [HttpPost]
        public IHttpActionResult PostMobilIndirimKarar([FromBody] IndirimKararRequest request)
        {
            // Same authentication and permission sequence as the read actions; the body is checked
            // only after the permission test.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!MobilIndirimYetkisiVar(authResult.User))
                return BadRequest("İndirim onay yetkiniz bulunmuyor.");

            // A missing body or a TalepId of 0 or less is rejected before any database work.
            if (request == null || request.TalepId <= 0)
                return BadRequest("Geçersiz talep");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The approver code is the login name. The display name falls back to the login
                // name only when AdiSoyadi is null; an empty AdiSoyadi stays empty.
                string onayKodu = (authResult.User.KullaniciAdi ?? "").Trim();
                string onayAdi = (authResult.User.AdiSoyadi ?? authResult.User.KullaniciAdi ?? "").Trim();
                string aciklama = (request.Aciklama ?? "").Trim();
                // These are the exact status strings that the list filter compares against.
                string durum = request.Onaylandi ? "Onaylandi" : "Reddedildi";

                // The Durum='Bekliyor' condition makes a decision apply once; a second call
                // matches no row. On approval only OnayZamani is set. On rejection RetZamani is
                // set, and RetMesaji and HataMesaji take the note, where NULLIF stores an empty
                // note as NULL and overwrites any earlier text.
                int affected = authResult.Erp.Database.ExecuteSqlCommand(
                    @"UPDATE dbo.IndirimTalepOnaylari
                      SET Durum=@p1,
                          OnaylayanKodu=@p2,
                          OnaylayanAdi=@p3,
                          OnayZamani=CASE WHEN @p4=1 THEN GETDATE() ELSE OnayZamani END,
                          RetZamani=CASE WHEN @p4=0 THEN GETDATE() ELSE RetZamani END,
                          RetMesaji=CASE WHEN @p4=0 THEN NULLIF(@p5,'') ELSE RetMesaji END,
                          HataMesaji=CASE WHEN @p4=0 THEN NULLIF(@p5,'') ELSE HataMesaji END
                      WHERE Id=@p0 AND Durum='Bekliyor'
                        AND (@p6='' OR ISNULL(SirketKodu,'')=@p6 OR SirketKodu IS NULL)",
                    request.TalepId,
                    durum,
                    onayKodu,
                    onayAdi,
                    request.Onaylandi ? 1 : 0,
                    aciklama,
                    authResult.Company.SirketKodu ?? "");

                // Zero affected rows covers three cases: an unknown id, a request from another
                // company, or a request already decided.
                if (affected <= 0)
                    return BadRequest("Talep bulunamadı veya beklemede değil.");

                // Market tarafındaki log ile de senkron tutalım (kolon/tablo yoksa sessiz atla)
                try
                {
                    // OnayKodu is read after the main update and is the only link to the market
                    // table. Any exception in this block is swallowed, so the decision above stays
                    // saved and the response still reports success.
                    string onayKoduStr = authResult.Erp.Database.SqlQuery<string>(
                        "SELECT TOP 1 OnayKodu FROM dbo.IndirimTalepOnaylari WHERE Id=@p0",
                        request.TalepId).FirstOrDefault();
                    // Requests without an approval code have no market counterpart, so the mirror
                    // step is skipped.
                    if (!string.IsNullOrWhiteSpace(onayKoduStr))
                    {
                        // This update has no company filter and no RetMesaji column; a rejection
                        // note goes only to HataMesaji, and only market rows still pending are
                        // changed.
                        authResult.Erp.Database.ExecuteSqlCommand(
                            @"UPDATE dbo.MarketIndirimOnayTalepleri
                              SET Durum=@p1, OnaylayanKodu=@p2, OnaylayanAdi=@p3,
                                  OnayZamani=CASE WHEN @p4=1 THEN GETDATE() ELSE OnayZamani END,
                                  RetZamani=CASE WHEN @p4=0 THEN GETDATE() ELSE RetZamani END,
                                  HataMesaji=CASE WHEN @p4=0 THEN NULLIF(@p5,'') ELSE HataMesaji END
                              WHERE OnayKodu=@p0 AND Durum='Bekliyor'",
                            onayKoduStr.Trim(),
                            durum,
                            onayKodu,
                            onayAdi,
                            request.Onaylandi ? 1 : 0,
                            aciklama);
                    }
                }
                catch { }

                // The response repeats the new status string so the client can update its view
                // without reloading.
                return Ok(new
                {
                    success = true,
                    talepId = request.TalepId,
                    durum,
                    mesaj = request.Onaylandi ? "İndirim talebi onaylandı" : "İndirim talebi reddedildi"
                });
            }
        }

        #region DTOs

        /// <summary>
        /// SqlQuery fills properties by column name, so each property must match a selected column
        /// or alias such as DetaySayisi.
        /// </summary>
        public class IndirimTalepDto
        {
            public int Id { get; set; }
            public string SirketKodu { get; set; }
            public string KaynakModul { get; set; }
            public string AmbarKodu { get; set; }
            public string MarketCariKodu { get; set; }
            public string CariKodu { get; set; }
            public int? CariId { get; set; }
            public string PlasiyerKodu { get; set; }
            public string KasaKodu { get; set; }
            public string KullaniciKodu { get; set; }
            public string KullaniciAdi { get; set; }
            public string FisNo { get; set; }
            public DateTime? TalepZamani { get; set; }
            public DateTime? OnayZamani { get; set; }
            public DateTime? RetZamani { get; set; }
            public DateTime? KullanildiZamani { get; set; }
            public decimal? MaxIndirimOrani { get; set; }
            public decimal? UygulananIndirimOrani { get; set; }
            public decimal? IndirimTutari { get; set; }
            public decimal? ToplamTutar { get; set; }
            public string OnayKodu { get; set; }
            public string Durum { get; set; }
            public string Kapsam { get; set; }
            public string TalepNedeni { get; set; }
            public string IndirimDetayMesaji { get; set; }
            public string RetMesaji { get; set; }
            public string OnaylayanKodu { get; set; }
            public string OnaylayanAdi { get; set; }
            /// <summary>
            /// Non-nullable because COUNT(*) always returns a number, 0 when the request has no
            /// lines.
            /// </summary>
            public int DetaySayisi { get; set; }
            /// <summary>
            /// Filled only by the detail action; list responses leave it null.
            /// </summary>
            public List<IndirimTalepDetayDto> Detaylar { get; set; }
        }

        /// <summary>
        /// One item line of a request, loaded by TalepId in the detail action.
        /// </summary>
        public class IndirimTalepDetayDto
        {
            public int Id { get; set; }
            public int TalepId { get; set; }
            /// <summary>
            /// Nullable; a null value sorts as 0 when lines are ordered.
            /// </summary>
            public int? SatirSira { get; set; }
            public int? MalzemeId { get; set; }
            public string MalzemeKodu { get; set; }
            public string MalzemeAdi { get; set; }
            public string Barkodu { get; set; }
            public string Brm { get; set; }
            public decimal? Miktar { get; set; }
            public decimal? IndirimOrani { get; set; }
            public decimal? IndirimTutari { get; set; }
            public decimal? EskiDovBirimFiyat { get; set; }
            public decimal? YeniDovBirimFiyat { get; set; }
            public string SatirDetayMesaji { get; set; }
        }

        /// <summary>
        /// Body of the decision call.
        /// </summary>
        public class IndirimKararRequest
        {
            public int TalepId { get; set; }
            /// <summary>
            /// True records Onaylandi and false records Reddedildi; if the field is absent from the
            /// body it defaults to false, which is a rejection.
            /// </summary>
            public bool Onaylandi { get; set; }
            /// <summary>
            /// Trimmed before use, and stored only when the request is rejected.
            /// </summary>
            public string Aciklama { get; set; }
        }

        #endregion
    }
}
