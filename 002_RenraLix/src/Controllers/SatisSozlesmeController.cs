/*
 * Returns the authenticated company's sales contracts as view models, newest first. Authentication
 * runs first and decides the outcome; on success its ERP context is queried, joined to customer
 * records, mapped and released before the method returns.
 */
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Teklif;
using System;

namespace RenraLix.Controllers
{
    public partial class SatisSozlesmeController : ApiController
    {
        public IHttpActionResult GetMobilErp()
        {
            // Everything below uses this result: the Erp context, the ErpSistem and the Company
            // code that limits which contracts are read.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                // On failure the helper's error response is returned and no query runs.
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (var erpSistem = authResult.ErpSistem)
            {
                var erp = authResult.Erp;
                try
                {
                    // SelectMany over Cariler with DefaultIfEmpty acts as a left join, so a
                    // contract with no matching customer still appears, with cari null, and takes
                    // its name, phone, profession and email from its own columns. Missing strings
                    // become empty, a missing date becomes DateTime.MinValue and a missing
                    // TeklifId becomes 0. Ordering by Id descending puts contract 42 before 41.
                    var sonuc = erp.SatisSozlesmeleri
                        .Where(x => x.SirketKodu == authResult.Company.SirketKodu)
                        .SelectMany(sozlesme => erp.Cariler
                            .Where(c => c.CariId == sozlesme.CariId)
                            .DefaultIfEmpty(), (sozlesme, cari) => new { sozlesme, cari })
                        .OrderByDescending(x => x.sozlesme.Id)
                        .Select(x => new
                            {
                                Id = x.sozlesme.Id,
                                SozlesmeNo = x.sozlesme.No ?? "",
                                SozlesmeTarihi = x.sozlesme.Tarih ?? DateTime.MinValue,
                                Aciklama = x.sozlesme.Aciklama ?? "",
                                CariId = x.sozlesme.CariId,
                                CariAdi = x.cari != null ? x.cari.Adi : (x.sozlesme.CariAdi ?? ""),
                                DurumYazi = x.sozlesme.DurumYazi ?? "",
                                Tel = x.cari != null ? (x.cari.Tel1 ?? "") : (x.sozlesme.Tel ?? ""),
                                Meslek = x.cari != null ? (x.cari.SahisMeslek ?? "") : (x.sozlesme.Meslek ?? ""),
                                TeklifId = x.sozlesme.TeklifId ?? 0,
                                Email = x.cari != null ? (x.cari.Email ?? "") : (x.sozlesme.Email ?? "")
                            })
                        .ToList()
                        .Select(x => new SatisSozlesmeViewModel()
                        {
                            Id = x.Id,
                            SozlesmeNo = x.SozlesmeNo,
                            SozlesmeTarihi = x.SozlesmeTarihi,
                            Aciklama = x.Aciklama,
                            CariId = x.CariId,
                            CariAdi = x.CariAdi,
                            DurumYazi = x.DurumYazi,
                            Tel = x.Tel,
                            Meslek = x.Meslek,
                            TeklifId = x.TeklifId,
                            Email = x.Email
                        }).ToList();

                    return Ok(sonuc);
                }
                finally
                {
                    // Disposing in finally releases the context whether the query succeeds or
                    // throws.
                    if (erp != null) erp.Dispose();
                }
            }
        }
    }
}
