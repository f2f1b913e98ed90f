/*
 * Lists every distinct table group code as RestaurantMasaGruplari objects. The request is
 * authenticated first, and that result supplies the two database contexts used for the query. Any
 * exception is logged and turned into a generic BadRequest.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;
using Serilog;
using Log = Serilog.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class RestTablesV1Controller : ApiController
    {
        /// <summary>
        /// Tüm restoran masa grupları listesini getirir
        /// </summary>
        /// <returns>Masa grupları listesi</returns>
        public IHttpActionResult GetMasaGruplari()
        {
            // No database access happens unless authentication succeeds.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                // Both contexts are disposed when the block exits, including on the return path.
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    // Grouping by GrupKodu gives one entry per distinct code, so tables coded A,
                    // A, B yield groups A and B.
                    var masaGruplari = authResult.Erp.RestaurantMasalar
                        .GroupBy(v => v.GrupKodu)
                        .Select(g => new { name = g.Key });

                    var result = new List<RestaurantMasaGruplari>();
                    // ToList runs the query while the contexts are still open.
                    foreach (var item in masaGruplari.ToList())
                    {
                        result.Add(new RestaurantMasaGruplari
                        {
                            GrupAdi = item.name
                        });
                    }

                    return Ok(result.ToList());
                }
            }
            catch (Exception ex)
            {
                // A logging failure is swallowed so the error response is still returned.
                try { Log.Error(ex, "RestTablesV1Controller GetMasaGruplari Hata"); } catch { }
                return BadRequest("Hata Oluştu");
            }
        }
    }
}
