/*
 * Serves read-only HTTP endpoints for material categories, limited to the company of the
 * authenticated caller. Each Get first calls AuthenticationHelper.AuthenticateAndSetupDatabase and
 * returns its error response on failure. Otherwise it queries the ERP contexts it gets back and
 * disposes them when the request ends. Query results are copied into Utilities.MalzemeKategori
 * objects before being returned, so only Id, Adi and Kodu reach the client.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models;
using RenraLix.Utilities;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.UI.WebControls;

namespace RenraLix.Controllers
{
    public class ItemsCategoriV1Controller : ApiController
    {
        public IHttpActionResult Get()
        {
            // Authentication must run before any query, because the company filter and both
            // database contexts come from its result.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts are disposed at the end of this block, so the ToList calls below must
            // load the data before it closes.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Only materials flagged as restaurant products drive the list, so a category with
                // no such material is left out. Each group's code is looked up in the category
                // table twice, once for ID and once for name, and FirstOrDefault yields default
                // values when no row matches. Example: three materials with code A and one with
                // code B give two entries.
                var malzemeKategorileri = authResult.Erp.Malzemeler
                    .Where(m => m.SirketKodu == authResult.Company.SirketKodu && m.RestaurantUrunu == true)
                    .GroupBy(m => m.Kategorikodu)
                    .Select(g => new
                    {
                        Kategorikodu = g.Key,
                         KateGoriId = authResult.Erp.MalzemeKategorileri
                                .Where(k => k.SirketKodu == authResult.Company.SirketKodu && k.Kategorikodu == g.Key)
                                .Select(k => k.ID)
                                .FirstOrDefault(),
                         KategoriAdi = authResult.Erp.MalzemeKategorileri
                                .Where(k => k.SirketKodu == authResult.Company.SirketKodu && k.Kategorikodu == g.Key)
                                .Select(k => k.Adi)
                                .FirstOrDefault(),
                    })
                    .ToList();
                List<Utilities.MalzemeKategori> malzemeKategorilerist = new List<Utilities.MalzemeKategori>();
                foreach (var item in malzemeKategorileri)
                {
                    Utilities.MalzemeKategori kat = new Utilities.MalzemeKategori();
                    kat.Id = item.KateGoriId;
                    kat.Adi = item.KategoriAdi;
                    kat.Kodu = item.Kategorikodu;
                    malzemeKategorilerist.Add(kat);
                }
                return Ok(malzemeKategorilerist.ToList());
            }
        }




        public IHttpActionResult Get(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Matching on both ID and company means an ID that belongs to another company
                // yields an empty array with a 200 response, not an error.
                var malzemeler = authResult.Erp.MalzemeKategorileri
                    .Where(malzeme => malzeme.ID == id && malzeme.SirketKodu == authResult.Company.SirketKodu)
                    .Select(malzeme => new { malzeme.ID, malzeme.Kategorikodu,malzeme.Adi})
                    .ToList();
                List<Utilities.MalzemeKategori> malzemeList = new List<Utilities.MalzemeKategori>();
                foreach (var item in malzemeler)
                {
                    Utilities.MalzemeKategori malzemeItem = new Utilities.MalzemeKategori();
                    malzemeItem.Id = item.ID;
                    malzemeItem.Adi = item.Adi;
                    malzemeItem.Kodu = item.Kategorikodu;
                    malzemeList.Add(malzemeItem);
                }
                return Ok(malzemeList.ToArray());
            }
        }

        public void Post([FromBody] Utilities.Malzemeler Malzeme)
        {
        }

        public void Put(int id, [FromBody] string value)
        {
        }

        public void Delete(int id)
        {
        }
    }
}
