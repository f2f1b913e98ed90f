/*
 * Returns one page of the caller's company's non-potential customer accounts, optionally filtered
 * by a search term, each with its computed balance. The authentication helper supplies the user,
 * the company and two database contexts, and both contexts are disposed when the action ends.
 * Filtering, ordering, paging and the balance sums all run in the database. Only the final mapping
 * to CariLite happens in memory.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using System.Transactions;
using System.Security.Claims;

namespace RenraLix.Controllers
{
    public partial class CariController : ApiController
    {
        [System.Web.Http.HttpGet]
        public System.Web.Http.IHttpActionResult GetCarilerLite(string search = "", int page = 1, int size = 99999)
        {
            // This must succeed before either context or the company is touched, because the
            // helper is what provides them.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            {
                using (authResult.Erp)
                {
                    if (authResult.User == null)
                    { return BadRequest("Api Loginden Token Key Aliniz.Auth Token Bulunamadi!!"); }

                    // A null search becomes empty, which switches off the text filter below.
                    search = (search ?? "").Trim();
                    page = page < 1 ? 1 : page;
                    // Zero or negative sizes fall back to 99999, and larger sizes are capped
                    // there. For example, page 3 with size 50 skips 100 rows.
                    size = size < 1 ? 99999 : Math.Min(size, 99999);
                    string sirketKodu = authResult.Company.SirketKodu;

                    // Null PotansiyelMusteri counts as a regular customer. Sorting by CariId after
                    // Kodu keeps page boundaries stable when codes repeat.
                    var baseQuery = authResult.Erp.Cariler
                        .Where(cari => cari.SirketKodu == sirketKodu
                                       && (cari.PotansiyelMusteri != true || cari.PotansiyelMusteri == null)
                                       && (search == "" ||
                                           cari.Kodu.Contains(search) ||
                                           cari.Adi.Contains(search) ||
                                           cari.TckNo.Contains(search) ||
                                           cari.VergiNo.Contains(search) ||
                                           cari.Tel1.Contains(search)))
                        .OrderBy(cari => cari.Kodu)
                        .ThenBy(cari => cari.CariId);

                    // DefaultIfEmpty gives a balance of 0 for accounts with no movements. Borc 100
                    // and Alacak 30 give a balance of 70.
                    var carilerLite = baseQuery
                        .Select(cari => new
                        {
                            cari.CariId,
                            cari.Kodu,
                            cari.Adi,
                            Bakiye = authResult.Erp.CariHareketleri
                        .Where(har => har.CariId == cari.CariId && har.SirketKodu == sirketKodu)
                    .Select(har => (decimal?)((har.Borc ?? 0m) - (har.Alacak ?? 0m)))
                    .DefaultIfEmpty(0m)
                    .Sum() ?? 0m
                        })
                        .Skip((page - 1) * size)
                        .Take(size)
                        .ToList()
                        .Select(cari => new CariLite { Id = cari.CariId, Kodu = cari.Kodu ?? "", Unvan = cari.Adi ?? "", Bakiye = cari.Bakiye })
                        .ToList();

                    return Ok(carilerLite);
                }
            }
        }
    }
}
