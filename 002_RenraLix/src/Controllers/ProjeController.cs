/*
 * Web API endpoints for project codes, construction work types and construction work records, each
 * scoped to the authenticated caller's company. Every action starts the same way:
 * AuthenticationHelper authenticates the request and returns a result carrying two database
 * contexts, the company, the user and the Bolumler collection, or an error response that is
 * returned at once. Each action then filters its main table on the company's SirketKodu. Read
 * actions project rows into view models or anonymous objects. The post action validates the
 * referenced ids, then inserts or updates a record, saves it and writes a log entry.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Banka;
using RenraLix.Models.Insaat;
using RenraLix.Models.Proje;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{

    public class ProjeController : ApiController
    {
        /// <summary>
        /// Lists active project codes, meaning Durumu is 0 or null, for the caller's company.
        /// ResimStr is always empty here; only GetProjeKoduById fills in the image.
        /// </summary>
        public IHttpActionResult GetAllProjeKodlari()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);
            // Both contexts are disposed when the block exits, including on the early BadRequest
            // returns inside it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {

                var model = authResult.Erp.ProjeKodlari
                    .Where(kodlar => (kodlar.Durumu == 0 || kodlar.Durumu == null) &&
                    kodlar.SirketKodu == authResult.Company.SirketKodu)
                    .Select(kodlar => new ProjeKoduViewModel()
                    {
                        Id = kodlar.Id,
                        Kodu = kodlar.Kodu,
                        Adi = kodlar.Adi,
                        Not = kodlar.DetayliTextNote,
                        ResimStr = "",
                        InsaatMahalle = kodlar.InsaatMahalle,
                        InsaatSirket = kodlar.InsaatSirket,
                        InsaatIl = kodlar.InsaatSehir,
                        InsaatIlce = kodlar.InsaatIlce,
                        InsaatAda = kodlar.InsaatAda,
                        InsaatUlke = kodlar.InsaatUlke,
                        BaslamaTarihi = kodlar.BaslamaTarihi,
                        BitirmeTarihi = kodlar.BitirmeTarihi
                    })
                    .AsNoTracking()
                    .ToList();
                return Ok(model);
            }
        }

        public IHttpActionResult GetProjeKoduById(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The same active and company filters apply as in the list, so an inactive project
                // or one from another company also yields the 400 response below.
                var projeKodu = authResult.Erp.ProjeKodlari
                    .Where(kodlar => (kodlar.Durumu == 0 || kodlar.Durumu == null)
                    && kodlar.Id == id
                    && kodlar.SirketKodu == authResult.Company.SirketKodu)
                    .Select(kodlar => new ProjeKoduViewModel()
                    {
                        Id = kodlar.Id,
                        Kodu = kodlar.Kodu,
                        Adi = kodlar.Adi,
                        Not = kodlar.DetayliTextNote,
                        ResimStr = "",
                        InsaatMahalle = kodlar.InsaatMahalle,
                        InsaatSirket = kodlar.InsaatSirket,
                        InsaatIl = kodlar.InsaatSehir,
                        InsaatIlce = kodlar.InsaatIlce,
                        InsaatAda = kodlar.InsaatAda,
                        InsaatUlke = kodlar.InsaatUlke,
                        BaslamaTarihi = kodlar.BaslamaTarihi,
                        BitirmeTarihi = kodlar.BitirmeTarihi
                    })
                    .AsNoTracking()
                    .FirstOrDefault();
                if (projeKodu == null)
                {
                    return BadRequest("Proje Kodu Bulunamadı.");
                }
                // Only the img1 column of the first matching image row is used. When no row
                // exists, ResimStr stays the empty string set in the projection.
                var projeResim = authResult.Erp.ProjeResimleri
                    .Where(r => r.ProjeId == projeKodu.Id)
                    .Select(r => r.img1)
                    .AsNoTracking()
                    .FirstOrDefault();
                if (projeResim != null)
                {
                    projeKodu.ResimStr = Convert.ToBase64String(projeResim);
                }
                return Ok(projeKodu);
            }
        }


        public IHttpActionResult GetAllInsaatImalatTurleri()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Returns only Id, Kodu, Adi and Birim, as anonymous objects, for the caller's
                // company.
                var imalatlar = authResult.Erp.InsaatImalatTurleri
                    .Where(x=>x.SirketKodu==authResult.Company.SirketKodu)
                    .Select(t => new { t.Id, t.Kodu, t.Adi, t.Birim }).AsNoTracking().ToList();
                return Ok(imalatlar);
            }
        }

        /// <summary>
        /// Creates a work record when request.Id is 0 and otherwise updates the company's existing
        /// record with that Id. The work type, account and project must all exist for the caller's
        /// company before anything is written. Returns the record's Id.
        /// </summary>
        public IHttpActionResult PostCreateOrUpdateInsaatImalatlari([FromBody] PostCreateOrUpdateInsaatImalatlariRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The work type entity is kept because its Adi and Id are copied onto the record
                // further down.
                var imalatTuru = authResult.Erp.InsaatImalatTurleri
                    .Where(x => x.Id == request.TurId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                if (imalatTuru == null)
                {
                    return BadRequest("Belirtilen Id'ye sahip imalat türü bulunamadı.");
                }

                // Like the work-type and project checks, this check is limited to the caller's
                // company.
                var cariExists = authResult.Erp.Cariler
                    .Where(x => x.CariId == request.CariId && x.SirketKodu == authResult.Company.SirketKodu).Any();
                if (!cariExists)
                {
                    return BadRequest("Belirtilen Id'ye sahip cari bulunamadı.");
                }

                var projeKoduExists = authResult.Erp.ProjeKodlari
                    .Where(x => x.Id == request.ProjeId && x.SirketKodu == authResult.Company.SirketKodu).Any();
                if (!projeKoduExists)
                {
                    return BadRequest("Belirtilen Id'ye sahip proje kodu bulunamadı.");
                }

                // One timestamp is shared by EklemeTarihi and Tarih, so a new record gets
                // identical values. Tarih is also reset to the current time on every update.
                var now = DateTime.Now;

                decimal toplamTutar;
                // If computing the product throws, for example because it exceeds the decimal
                // range, the total falls back to 0 and the request still succeeds. Example: Miktar
                // 2.5 and BirimFiyat 40 give 100.
                try
                {
                    toplamTutar = request.Miktar * request.BirimFiyat;
                }
                catch (Exception)
                {
                    toplamTutar = 0;
                }

                InsaatImalatlari img = null;
                bool create = (request.Id == 0);
                // Ekleyen and EklemeTarihi are set only on creation, so updates keep the original
                // creator and creation time.
                if (request.Id == 0)
                {
                    img = new InsaatImalatlari();
                    img.Ekleyen = authResult.User.KullaniciAdi;
                    img.EklemeTarihi = now;
                    authResult.Erp.InsaatImalatlari.Add(img);
                }
                else
                {
                    // The lookup is restricted to the caller's company, so an Id belonging to
                    // another company is reported as not found rather than being overwritten.
                    img = authResult.Erp.InsaatImalatlari
                        .Where(x => x.Id == request.Id && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    if (img == null)
                    {
                        return BadRequest("Belirtilen Id'ye sahip imalat kaydı bulunamadı.");
                    }
                    // The entity is already tracked by this query. Marking it Modified makes
                    // SaveChanges write all of its columns, not only the ones that changed.
                    authResult.Erp.Entry(img).State = EntityState.Modified;
                }
                img.Aciklama = request.Aciklama;
                img.CariId = request.CariId;
                // Takes the smallest Bolumler value in the collection's default ordering, or the
                // type's default value when the collection is empty.
                img.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                img.SirketKodu = authResult.Company.SirketKodu;
                img.ImalatTuruAdi = imalatTuru.Adi;
                img.ImalatTuruId = imalatTuru.Id;
                img.Miktar = request.Miktar;
                img.BirimFiyat = request.BirimFiyat;
                img.ProjeId = request.ProjeId;
                img.Tarih = now;
                img.ToplamTutar = toplamTutar;
                // A blank or missing ResimBase64 leaves the stored image unchanged on update.
                // Non-Base64 text makes Convert.FromBase64String throw a FormatException.
                if (!string.IsNullOrWhiteSpace(request.ResimBase64))
                {
                    img.Resim = Convert.FromBase64String(request.ResimBase64);
                }
                // Logging happens after SaveChanges so that img.Id in the log text and in the
                // response is the saved record's Id.
                authResult.Erp.SaveChanges();
                if (create)
                {
                    string logBaslik = $"İnşaat İmalat Ekledi. Id: {img.Id} Tür: {img.ImalatTuruAdi}";
                    string logDetay = $"İnşaat İmalat Ekledi. Id: {img.Id} Tür: {img.ImalatTuruAdi} Miktar: {img.Miktar}";
                    // Apart from the message text, the create and update log calls differ only in
                    // the last two of their three boolean flags.
                    Utilities.Erp.LogEkle(logBaslik, logDetay, 21, 1, img.Id, false, false, true, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                }
                else
                {
                    string logBaslik = $"İnşaat İmalat Değiştirdi. Id: {img.Id} Tür: {img.ImalatTuruAdi}";
                    string logDetay = $"İnşaat İmalat Değiştirdi. Id: {img.Id} Tür: {img.ImalatTuruAdi} Miktar: {img.Miktar}";
                    Utilities.Erp.LogEkle(logBaslik, logDetay, 21, 1, img.Id, false, true, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                }
                return Ok(img.Id);
            }
        }

        /// <summary>
        /// Lists the company's work records. A projeid of 0, the default, returns every project.
        /// </summary>
        public IHttpActionResult GetAllInsaatImalatlari(int projeid=0)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var insaatImalatlari = authResult.Erp.InsaatImalatlari
                    .Where(i => i.SirketKodu == authResult.Company.SirketKodu);

                // SelectMany over Cariler with DefaultIfEmpty acts as a left outer join. Records
                // without a matching account are still returned, with CariAdi set to "". A record
                // whose CariId matches several account rows appears once per match.
                var query = insaatImalatlari
                    .SelectMany(
                        i => authResult.Erp.Cariler.Where(x => x.CariId == i.CariId).DefaultIfEmpty(),
                        (i, c) => new
                        {
                        i.Id,
                        i.Aciklama,
                        i.BirimFiyat,
                        i.Miktar,
                        ProjeId=(i.ProjeId??0),
                        i.ToplamTutar,
                        i.Tarih,
                        i.ImalatTuruAdi,
                        i.Resim,
                        CariAdi=(c==null?"":c.Adi)
                        });

                // A null ProjeId is turned into 0 in the projection, so such records appear only
                // in the unfiltered list. For example, with projeid=5 only rows whose ProjeId is 5
                // remain.
                if (projeid != 0) { 
                    query=query.Where(x=>x.ProjeId == projeid);
                }
                // Filtering and the join run in the database here. The mapping below runs in
                // memory, where the ?? defaults are applied.
                var list=query.ToList();


                // Missing numbers become 0 and a missing Tarih becomes DateTime.MinValue.
                // ResimBase64 is always empty in the list; only the by-id endpoint encodes the
                // image.
                var items = list.Select(x => new InsaatImalatlariViewModel
                {
                    Id = x.Id,
                    Aciklama = x.Aciklama,
                    BirimFiyat = x.BirimFiyat ?? 0,
                    Miktar = x.Miktar ?? 0,
                    ProjeId = x.ProjeId,
                    ToplamTutar = x.ToplamTutar ?? 0,
                    Tarih = x.Tarih ?? DateTime.MinValue,
                    ImalatTurAdi = x.ImalatTuruAdi,
                    CariAdi =x.CariAdi,
                    ResimBase64 =""
                }).ToList();
                return Ok(items);
            }
        }

        public IHttpActionResult GetAllInsaatImalatlariById(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var insaatImalatlari = authResult.Erp.InsaatImalatlari
                    .Where(i => i.SirketKodu == authResult.Company.SirketKodu);

                // Uses the same left join as the list, then filters on id. If the account join
                // yields several rows, FirstOrDefault keeps only one of them.
                var x = insaatImalatlari
                    .SelectMany(
                            i => authResult.Erp.Cariler.Where(cari => cari.CariId == i.CariId).DefaultIfEmpty(),
                            (i, c) => new { i, c }
                        ).
                        Where(h => h.i.Id == id)
                        .Select(h => new {
                            h.i.Id,
                            h.i.Aciklama,
                            h.i.BirimFiyat,
                            h.i.Miktar,
                            h.i.ProjeId,
                            h.i.ToplamTutar,
                            h.i.Tarih,
                            h.i.ImalatTuruAdi,
                            h.i.Resim,
                            CariAdi = h.c == null ? "" : h.c.Adi
                        }).FirstOrDefault();
                // This also covers an id that exists but belongs to another company, because the
                // source query is already company-filtered.
                if (x == null)
                {
                    return BadRequest("Belirtilen Id'ye sahip imalat kaydı bulunamadı.");
                }

                // A null or zero-length image gives an empty ResimBase64, and any other image is
                // Base64-encoded. A null ProjeId maps to 0 here, matching the list endpoint.
                var model = new InsaatImalatlariViewModel
                {
                    Id = x.Id,
                    Aciklama = x.Aciklama,
                    BirimFiyat = x.BirimFiyat ?? 0,
                    Miktar = x.Miktar ?? 0,
                    ProjeId = x.ProjeId ?? 0,
                    ToplamTutar = x.ToplamTutar ?? 0,
                    Tarih = x.Tarih ?? DateTime.MinValue,
                    ImalatTurAdi = x.ImalatTuruAdi,
                    CariAdi = x.CariAdi,
                    ResimBase64 = x.Resim == null || x.Resim.Length == 0 ? "" : Convert.ToBase64String(x.Resim)
                };
                return Ok(model);
            }
        }

        /// <summary>
        /// Deletion is exposed as a POST that takes the id from the URI. It permanently removes the
        /// row with Remove and SaveChanges.
        /// </summary>
        [HttpPost]
        public IHttpActionResult DeleteInsaatImalatlari([FromUri] int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The company filter means a record can only be deleted by a caller from its own
                // company. Any other id returns 400.
                var img = authResult.Erp.InsaatImalatlari.Where(x => x.Id == id && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                if (img == null)
                {
                    return BadRequest("Belirtilen Id'ye sahip imalat kaydı bulunamadı.");
                }
                authResult.Erp.InsaatImalatlari.Remove(img);
                authResult.Erp.SaveChanges();
                return Ok();
            }
        }
    }
}
