/*
 * Lets mobile clients list, inspect and decide on records in the IadeTalepOnaylari table with
 * their child rows in IadeTalepOnayDetaylari. Each action first authenticates through
 * AuthenticationHelper, then requires admin or MobilKasaYetki rights through MobilIadeYetkisiVar,
 * then works through positional-parameter SQL on authResult.Erp inside using blocks that dispose
 * both contexts. Every query on IadeTalepOnaylari scopes by company the same way: rows with the
 * caller's SirketKodu match, rows with a null SirketKodu match too, and an empty company code
 * matches everything. A decision moves a record from Bekliyor to Onaylandi or Reddedildi once, and
 * the nested classes carry the query results and the decision payload.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using RenraLix.Helpers;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Mobil iade talep onay / ret (IadeTalepOnaylari + IadeTalepOnayDetaylari).
    /// </summary>
    public class IadeController : ApiController
    {
        /// <summary>
        /// Admin rights alone are enough; otherwise MobilKasaYetki decides. A null user or a null
        /// flag counts as no right.
        /// </summary>
        private static bool MobilIadeYetkisiVar(ErpEntityLibrary.Kullanicilar user)
        {
            if (user == null) return false;
            if (user.AdminYetki.GetValueOrDefault()) return true;
            return user.MobilKasaYetki.GetValueOrDefault();
        }

        /// <summary>
        /// Defaults list pending records, newest first, at most 100 of them; cariKodu narrows by
        /// either cari column and is mandatory for non-admin callers.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetMobilIadeTalepleri(string durum = "Bekliyor", string cariKodu = "", int limit = 100)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            if (!MobilIadeYetkisiVar(authResult.User))
                return BadRequest("İade onay yetkiniz bulunmuyor. (Mobil kasa / admin yetkisi gerekir)");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var adminYetki = authResult.User.AdminYetki.GetValueOrDefault();
                var cariFiltre = (cariKodu ?? "").Trim();
                // Non-admins without a cariKodu get an empty 200 list, not an error.
                if (!adminYetki && string.IsNullOrWhiteSpace(cariFiltre))
                {
                    // Cari olmayan personele tüm iade listesini gösterme — talep zorunlu
                    return Ok(new List<IadeTalepDto>());
                }

                var durumFiltre = (durum ?? "").Trim();
                // These words, in any letter case, become an empty filter, which makes the SQL
                // branch @p2='' match every status.
                if (string.Equals(durumFiltre, "hepsi", System.StringComparison.OrdinalIgnoreCase)
                    || string.Equals(durumFiltre, "tumu", System.StringComparison.OrdinalIgnoreCase)
                    || string.Equals(durumFiltre, "all", System.StringComparison.OrdinalIgnoreCase))
                    durumFiltre = "";

                // Either cancel spelling sets @p4 to 1 so that both Iptal and IptalEdildi rows
                // match; for any other status @p4 is 0 and Durum must equal the filter exactly.
                var iptalFiltre = string.Equals(durumFiltre, "Iptal", System.StringComparison.OrdinalIgnoreCase)
                    || string.Equals(durumFiltre, "IptalEdildi", System.StringComparison.OrdinalIgnoreCase);

                // Zero or negative falls back to 100 and larger values are capped: limit 0 gives
                // 100, 750 gives 500, 20 stays 20.
                int max = limit <= 0 ? 100 : Math.Min(limit, 500);
                // An empty company code turns the company clause off, because @p1='' is then true
                // for every row.
                var sirket = authResult.Company.SirketKodu ?? "";

                try
                {
                    // Parameters bind by position: @p0 row cap, @p1 company, @p2 status, @p3 cari,
                    // @p4 cancel flag. The cari filter matches MarketCariKodu or CariKodu with
                    // NULLs read as empty, and DetaySayisi counts each header's child rows in a
                    // subquery.
                    var list = authResult.Erp.Database.SqlQuery<IadeTalepDto>(
                        @"SELECT TOP (@p0)
                        t.Id, t.SirketKodu, t.KaynakModul, t.AmbarKodu, t.MarketCariKodu, t.CariKodu, t.CariId,
                        t.PlasiyerKodu, t.KasaKodu, t.KullaniciKodu, t.KullaniciAdi,
                        t.KaynakFisNo, t.KaynakBelgeNo, t.KaynakBelgeTarihi, t.KaynakBelgeToplami,
                        t.TalepZamani, t.OnayZamani, t.RetZamani, t.KullanildiZamani,
                        t.Durum, t.OnayKodu, t.IadeKapsami,
                        t.TalepEdilenIadeTutari, t.OnaylananIadeTutari,
                        t.IadeOdemeTipi, t.NakitIadeTutari, t.KartIadeTutari,
                        t.TalepNedeni, t.IadeDetayMesaji, t.RetMesaji,
                        t.OnaylayanKodu, t.OnaylayanAdi, t.IadeFisNo,
                        DetaySayisi = (SELECT COUNT(*) FROM dbo.IadeTalepOnayDetaylari d WHERE d.TalepId = t.Id)
                      FROM dbo.IadeTalepOnaylari t
                      WHERE (@p1='' OR ISNULL(t.SirketKodu,'')=@p1 OR t.SirketKodu IS NULL)
                        AND (
                              @p2='' 
                              OR (@p4=1 AND (t.Durum='Iptal' OR t.Durum='IptalEdildi'))
                              OR (@p4=0 AND t.Durum=@p2)
                            )
                        AND (@p3='' OR ISNULL(t.MarketCariKodu,'')=@p3 OR ISNULL(t.CariKodu,'')=@p3)
                      ORDER BY t.TalepZamani DESC",
                        max, sirket, durumFiltre, cariFiltre, iptalFiltre ? 1 : 0).ToList();
                    return Ok(list);
                }
                catch (Exception ex)
                {
                    var msg = ex.Message ?? "";
                    // A missing table surfaces as an Invalid object name SQL error and is answered
                    // with 501, so clients can tell it apart from other failures, which come back
                    // as 400 with the message.
                    if (msg.IndexOf("Invalid object name", StringComparison.OrdinalIgnoreCase) >= 0)
                        return Content(HttpStatusCode.NotImplemented, "REST/tablo güncel değil: IadeTalepOnaylari bulunamadı.");
                    return BadRequest("İade listesi alınamadı: " + msg);
                }
            }
        }

        [HttpGet]
        public IHttpActionResult GetMobilIadeTalepDetay(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            if (!MobilIadeYetkisiVar(authResult.User))
                return BadRequest("İade onay yetkiniz bulunmuyor.");
            // Ids of zero or below are rejected before the contexts are used.
            if (id <= 0)
                return BadRequest("Geçersiz talep Id");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var sirket = authResult.Company.SirketKodu ?? "";
                // The header lookup applies the company clause, so an id belonging to another
                // company returns null and then 404.
                var talep = authResult.Erp.Database.SqlQuery<IadeTalepDto>(
                    @"SELECT TOP 1
                        t.Id, t.SirketKodu, t.KaynakModul, t.AmbarKodu, t.MarketCariKodu, t.CariKodu, t.CariId,
                        t.PlasiyerKodu, t.KasaKodu, t.KullaniciKodu, t.KullaniciAdi,
                        t.KaynakFisNo, t.KaynakBelgeNo, t.KaynakBelgeTarihi, t.KaynakBelgeToplami,
                        t.TalepZamani, t.OnayZamani, t.RetZamani, t.KullanildiZamani,
                        t.Durum, t.OnayKodu, t.IadeKapsami,
                        t.TalepEdilenIadeTutari, t.OnaylananIadeTutari,
                        t.IadeOdemeTipi, t.NakitIadeTutari, t.KartIadeTutari,
                        t.TalepNedeni, t.IadeDetayMesaji, t.RetMesaji,
                        t.OnaylayanKodu, t.OnaylayanAdi, t.IadeFisNo,
                        DetaySayisi = (SELECT COUNT(*) FROM dbo.IadeTalepOnayDetaylari d WHERE d.TalepId = t.Id)
                      FROM dbo.IadeTalepOnaylari t WHERE t.Id=@p0
                        AND (@p1='' OR ISNULL(t.SirketKodu,'')=@p1 OR t.SirketKodu IS NULL)",
                    id, sirket).FirstOrDefault();

                if (talep == null)
                    return NotFound();

                // Detail rows are filtered by TalepId alone and are read only after the header
                // passed the company check. They sort by SatirSira with NULL taken as 0, then by
                // Id, so rows without a SatirSira come before rows numbered 1 and up.
                var detaylar = authResult.Erp.Database.SqlQuery<IadeTalepDetayDto>(
                    @"SELECT Id, TalepId, SatirSira, MalzemeId, MalzemeKodu, MalzemeAdi, Barkodu, Brm,
                             SatilanMiktar, IadeEdilebilirMiktar, TalepEdilenMiktar, OnaylananMiktar,
                             DovBirimFiyat, TalepEdilenSatirTutari, OnaylananSatirTutari,
                             IadeNedeni, SatirDetayMesaji
                      FROM dbo.IadeTalepOnayDetaylari WHERE TalepId=@p0
                      ORDER BY ISNULL(SatirSira,0), Id",
                    id).ToList();

                // Detaylar is filled only here; list results leave it null and carry just
                // DetaySayisi.
                talep.Detaylar = detaylar;
                return Ok(talep);
            }
        }

        /// <summary>
        /// Approving stores OnaylananIadeTutari when it is positive and otherwise the record's
        /// TalepEdilenIadeTutari; rejecting stores Aciklama as RetMesaji and HataMesaji.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostMobilIadeKarar([FromBody] IadeKararRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            if (!MobilIadeYetkisiVar(authResult.User))
                return BadRequest("İade onay yetkiniz bulunmuyor.");
            if (request == null || request.TalepId <= 0)
                return BadRequest("Geçersiz talep");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The approver is recorded with the user name as code and the full name, or the
                // user name when that is null, as display name.
                var onayKodu = (authResult.User.KullaniciAdi ?? "").Trim();
                var onayAdi = (authResult.User.AdiSoyadi ?? authResult.User.KullaniciAdi ?? "").Trim();
                var aciklama = (request.Aciklama ?? "").Trim();
                var yeniDurum = request.Onaylandi ? "Onaylandi" : "Reddedildi";
                var sirket = authResult.Company.SirketKodu ?? "";

                decimal? onaylanan = request.OnaylananIadeTutari;
                if (request.Onaylandi)
                {
                    // A missing, zero or negative amount means the requested amount is approved:
                    // sending 0 for a record whose TalepEdilenIadeTutari is 250 stores 250. When
                    // the record is not found or has no requested amount, this yields null.
                    if (!onaylanan.HasValue || onaylanan.Value <= 0)
                    {
                        // Talep edilen tutar ile onayla
                        onaylanan = authResult.Erp.Database.SqlQuery<decimal?>(
                            "SELECT TOP 1 TalepEdilenIadeTutari FROM dbo.IadeTalepOnaylari WHERE Id=@p0 AND (@p1='' OR ISNULL(SirketKodu,'')=@p1 OR SirketKodu IS NULL)",
                            request.TalepId, sirket).FirstOrDefault();
                    }
                }

                // The Durum='Bekliyor' guard lets a record be decided only once; a repeated call,
                // or one for a decided or cancelled record, updates nothing. With @p4=1 only
                // OnayZamani and the amount change; with @p4=0 only RetZamani, RetMesaji and
                // HataMesaji change, and an empty Aciklama is stored as NULL through NULLIF. A
                // null amount is bound as DBNull.Value.
                var affected = authResult.Erp.Database.ExecuteSqlCommand(
                    @"UPDATE dbo.IadeTalepOnaylari
                      SET Durum=@p1,
                          OnaylayanKodu=@p2,
                          OnaylayanAdi=@p3,
                          OnayZamani=CASE WHEN @p4=1 THEN GETDATE() ELSE OnayZamani END,
                          RetZamani=CASE WHEN @p4=0 THEN GETDATE() ELSE RetZamani END,
                          RetMesaji=CASE WHEN @p4=0 THEN NULLIF(@p5,'') ELSE RetMesaji END,
                          HataMesaji=CASE WHEN @p4=0 THEN NULLIF(@p5,'') ELSE HataMesaji END,
                          OnaylananIadeTutari=CASE WHEN @p4=1 THEN @p6 ELSE OnaylananIadeTutari END
                      WHERE Id=@p0 AND Durum='Bekliyor'
                        AND (@p7='' OR ISNULL(SirketKodu,'')=@p7 OR SirketKodu IS NULL)",
                    request.TalepId,
                    yeniDurum,
                    onayKodu,
                    onayAdi,
                    request.Onaylandi ? 1 : 0,
                    aciklama,
                    (object)(onaylanan ?? (decimal?)null) ?? DBNull.Value,
                    sirket);

                // Zero rows covers an unknown id, a company mismatch and a status other than
                // Bekliyor alike; the message does not tell them apart.
                if (affected <= 0)
                    return BadRequest("Talep bulunamadı veya beklemede değil.");

                if (request.Onaylandi)
                {
                    try
                    {
                        // Each detail row whose approved quantity or line amount is null or zero
                        // takes the requested value, while rows that already hold a non-zero
                        // approved value keep it. The header update has already run, so an error
                        // here is swallowed and the response still reports success.
                        authResult.Erp.Database.ExecuteSqlCommand(
                            @"UPDATE dbo.IadeTalepOnayDetaylari
                              SET OnaylananMiktar = ISNULL(NULLIF(OnaylananMiktar,0), TalepEdilenMiktar),
                                  OnaylananSatirTutari = ISNULL(NULLIF(OnaylananSatirTutari,0), TalepEdilenSatirTutari)
                              WHERE TalepId=@p0",
                            request.TalepId);
                    }
                    catch { /* opsiyonel kolonlar */ }
                }

                // Success is returned only after the header update changed at least one row.
                return Ok(new
                {
                    success = true,
                    talepId = request.TalepId,
                    durum = yeniDurum,
                    mesaj = request.Onaylandi ? "İade talebi onaylandı" : "İade talebi reddedildi"
                });
            }
        }

        /// <summary>
        /// Shared result shape of both GET actions; SqlQuery maps columns by name, so each alias in
        /// the SELECT lists must match a property here.
        /// </summary>
        public class IadeTalepDto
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
            public string KaynakFisNo { get; set; }
            public string KaynakBelgeNo { get; set; }
            public DateTime? KaynakBelgeTarihi { get; set; }
            public decimal? KaynakBelgeToplami { get; set; }
            public DateTime? TalepZamani { get; set; }
            public DateTime? OnayZamani { get; set; }
            public DateTime? RetZamani { get; set; }
            public DateTime? KullanildiZamani { get; set; }
            public string Durum { get; set; }
            public string OnayKodu { get; set; }
            public string IadeKapsami { get; set; }
            public decimal? TalepEdilenIadeTutari { get; set; }
            public decimal? OnaylananIadeTutari { get; set; }
            public string IadeOdemeTipi { get; set; }
            public decimal? NakitIadeTutari { get; set; }
            public decimal? KartIadeTutari { get; set; }
            public string TalepNedeni { get; set; }
            public string IadeDetayMesaji { get; set; }
            public string RetMesaji { get; set; }
            public string OnaylayanKodu { get; set; }
            public string OnaylayanAdi { get; set; }
            public string IadeFisNo { get; set; }
            /// <summary>
            /// Filled from the COUNT subquery, so it has a value even when there are no detail
            /// rows.
            /// </summary>
            public int DetaySayisi { get; set; }
            public List<IadeTalepDetayDto> Detaylar { get; set; }
        }

        /// <summary>
        /// One child row of a record, read in SatirSira then Id order.
        /// </summary>
        public class IadeTalepDetayDto
        {
            public int Id { get; set; }
            public int TalepId { get; set; }
            public int? SatirSira { get; set; }
            public int? MalzemeId { get; set; }
            public string MalzemeKodu { get; set; }
            public string MalzemeAdi { get; set; }
            public string Barkodu { get; set; }
            public string Brm { get; set; }
            public decimal? SatilanMiktar { get; set; }
            public decimal? IadeEdilebilirMiktar { get; set; }
            public decimal? TalepEdilenMiktar { get; set; }
            public decimal? OnaylananMiktar { get; set; }
            public decimal? DovBirimFiyat { get; set; }
            public decimal? TalepEdilenSatirTutari { get; set; }
            public decimal? OnaylananSatirTutari { get; set; }
            public string IadeNedeni { get; set; }
            public string SatirDetayMesaji { get; set; }
        }

        /// <summary>
        /// Request body of PostMobilIadeKarar; when Onaylandi is false, OnaylananIadeTutari is
        /// ignored by the UPDATE.
        /// </summary>
        public class IadeKararRequest
        {
            public int TalepId { get; set; }
            public bool Onaylandi { get; set; }
            public string Aciklama { get; set; }
            public decimal? OnaylananIadeTutari { get; set; }
        }
    }
}
