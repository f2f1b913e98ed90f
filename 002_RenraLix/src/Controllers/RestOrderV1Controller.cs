/*
 * Serves a GET request that returns every row of the temporary restaurant ticket table as
 * RestaurantSiparis objects. It first authenticates and gets database contexts from
 * AuthenticationHelper, returning that helper's error response on failure. Each row is joined to
 * its product name, then copied field by field with nulls replaced by zero or empty strings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using ErpEntityLibrary;
using System.Data.Entity;
using RenraLix.Helpers;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Restaurant v1 API Controller
    /// Tüm restaurant endpoint'leri bu controller'da toplanmıştır
    /// </summary>
    public partial class RestOrderV1Controller : ApiController
    {
        // =============================== RESTAURANT SİPARİS HAZIRLA (FRONTEND COMPATIBILITY) ==================================
        [HttpGet]
        public IHttpActionResult Get()
        {
            // Authentication has to succeed first, because the database contexts used below come
            // from its result.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts are disposed when the request ends, including on an exception.
            using (var dbSistem = authResult.ErpSistem)
            using (var db = authResult.Erp)
            {
                // No table or user filter is applied, so temporary rows for all tables are
                // returned; the name lookup becomes part of the SQL query and gives a null Adi
                // when no product matches.
                var result = db.RestaurantAdisyonTemp
                    .Select(malzeme => new
                    {
                        malzeme.MalzemeId,
                        malzeme.Id,
                        malzeme.MasaId,
                        malzeme.Miktar,
                        malzeme.FiyatKdvli,
                        malzeme.Genel,
                        malzeme.Net,
                        malzeme.OzellikAciklama,
                        malzeme.OzellikAciklama2,
                        malzeme.OzellikAciklama3,
                        malzeme.OzellikAciklama4,
                        Adi = db.Malzemeler.Where(m => m.MalzemeId == malzeme.MalzemeId).FirstOrDefault().Adi
                    })
                    .ToList();

                var siparisler = new List<RestaurantSiparis>();
                foreach (var item in result)
                {
                    var siparis = new RestaurantSiparis();
                    siparis.Id = item.Id;
                    // Null ids become 0.
                    siparis.MalzemeId = item.MalzemeId.GetValueOrDefault();
                    siparis.MasaId = item.MasaId.GetValueOrDefault();
                    siparis.Adi = item.Adi;
                    siparis.Resim = "";
                    siparis.Fiyat = item.FiyatKdvli ?? 0m;
                    siparis.Miktar = item.Miktar ?? 0m;
                    siparis.Genel = item.Genel ?? 0m;
                    siparis.Ozellik1 = item.OzellikAciklama ?? "";
                    siparis.Ozellik2 = item.OzellikAciklama2 ?? "";
                    siparis.Ozellik3 = item.OzellikAciklama3 ?? "";
                    // The descriptions are repeated under several property names; a null
                    // OzellikAciklama leaves Ozellik1, OzellikAciklama and Aciklama all "".
                    siparis.OzellikAciklama = siparis.Ozellik1;
                    siparis.OzellikAciklama2 = siparis.Ozellik2;
                    siparis.OzellikAciklama3 = siparis.Ozellik3;
                    siparis.Aciklama = siparis.Ozellik1;
                    // The fourth description is exposed only as Secenek.
                    siparis.Secenek = item.OzellikAciklama4 ?? "";
                    // Every returned row is marked temporary, since it comes from the temp table.
                    siparis.IsTemp = true;
                    siparisler.Add(siparis);
                }

                return Ok(siparisler.ToList());
            }
        }
    }
}
