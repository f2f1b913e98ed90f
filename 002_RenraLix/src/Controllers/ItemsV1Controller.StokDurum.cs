/*
 * Two authenticated, query-only endpoints report stock for the caller's company. The first lists
 * active materials of the requested types, each with a stock figure summed from document detail
 * lines, either in one warehouse or across all of them. The second lists the serial records of one
 * material whose movements in one warehouse still sum above zero. Both authenticate first, then
 * open the two contexts that the helper returns and dispose of them when the request ends. Every
 * query filters by the authenticated company code.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ErpEntityLibrary;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;
using System.Net.Http;
using System.Net.Http.Headers;

using RenraLix.Helpers;
using RenraLix.Models.Uretim;

namespace RenraLix.Controllers
{
    public partial class ItemsV1Controller : ApiController
    {
        public IHttpActionResult GetMalzemelerStokDurum(int ambarId, [FromUri] short[] malzemeTurleri = null)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            var liste = new List<Utilities.Malzemeler>();


            using (var erp = authResult.ErpSistem)
            using (var erpT = authResult.Erp)
            {
                var sirketKodu = authResult.SirketKodu;
                string ambarKodu = null;
                // If ambarId is zero or negative, ambarKodu stays null, and the stock sum below
                // then counts lines from every warehouse.
                if (ambarId > 0)
                {
                    // The lookup also matches the company code, so a warehouse ID that belongs to
                    // another company is rejected as not found.
                    var ambar = erpT.MalzemeAmbarlari.FirstOrDefault(x => x.ID == ambarId && x.SirketKodu == sirketKodu);
                    if (ambar == null)
                        return BadRequest("Ambar bulunamadı.");

                    ambarKodu = ambar.AmbarKodu;
                }

                // malzemeTurleri defaults to null, so a call with no types is treated as an empty
                // array; an empty array matches no material.
                var turler = malzemeTurleri ?? new short[0];
                var malzemeler = erpT.Malzemeler.Where(x=> turler.Any(t=> t == x.Turu) && x.SirketKodu == sirketKodu && x.Aktif == true);

                // Stock is the sum of GirisCikisKodu times AnaMiktari over the material's lines.
                // For example, lines with codes 1, 1 and -1 and amounts 10, 5 and 4 give 11. The
                // cast to decimal? lets a material with no lines sum to null, which ?? 0 turns
                // into zero.
                liste = malzemeler.Select(m => new Utilities.Malzemeler
                {
                    Id = m.MalzemeId,
                    SeriTakipli = m.TeknikServisTakipli ?? false,
                    Kodu = m.Kodu,
                    Adi = m.Adi,
                    Stok = erpT.BelgeDetaylari
                    .Where(h => h.MalzemeId == m.MalzemeId
                    && h.SirketKodu == sirketKodu
                    && (ambarKodu == null || h.AmbarKodu == ambarKodu))
                    .Sum(h => (decimal?)h.GirisCikisKodu * h.AnaMiktari) ?? 0,
                    Brm1 = m.Brm1
                })
                .OrderBy(x => x.Kodu)
                .ToList();
            }

            return Ok(liste);
        }

        [HttpGet]
        public IHttpActionResult GetMalzemeSerileri(int malzemeId, int ambarId)
        {
            // Both IDs are checked before authentication runs, so a missing selection returns 400
            // at once.
            if (malzemeId <= 0)
                return BadRequest("MalzemeId seçilmelidir.");

            if (ambarId <= 0)
                return BadRequest("Ambar seçilmelidir.");

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erp = authResult.ErpSistem)
            using (var erpT = authResult.Erp)
            {
                var sirketKodu = authResult.SirketKodu;
                var ambar = erpT.MalzemeAmbarlari.FirstOrDefault(a => a.SirketKodu == sirketKodu && a.ID == ambarId);
                // A warehouse with a blank code is also rejected, because its code is the key used
                // to match serial movements.
                if (ambar == null || string.IsNullOrWhiteSpace(ambar.AmbarKodu))
                    return BadRequest("Ambar bulunamadı.");

                // This sums only GirisCikisKodu for each serial ID and ignores quantities. A
                // serial with one line coded 1 and one coded -1 sums to 0 and is dropped. The
                // query is only composed here and runs as part of the join below.
                var stokluSeriIdleri = erpT.BelgeDetaySeriler
                    .Where(s =>
                        s.SirketKodu == sirketKodu &&
                        s.AmbarKodu == ambar.AmbarKodu &&
                        s.MalzemeId == malzemeId &&
                        s.MalzemeSeriId.HasValue)
                    .GroupBy(s => s.MalzemeSeriId.Value)
                    .Where(g => (g.Sum(x => (int?)x.GirisCikisKodu) ?? 0) > 0)
                    .Select(g => g.Key);

                // The join keeps only serial records whose Id appears among the stocked serial
                // IDs, then filters again by company and material.
                var seriler = erpT.TeknikServisMalzemeler
                    .Join(stokluSeriIdleri, t => t.Id, s => s, (t, s) => new { t, s })
                    .Where(x => x.t.SirketKodu == sirketKodu && x.t.MalzemeId == malzemeId)
                    .OrderBy(x => x.t.Id)
                    .Select(x => new OperasyonSeriItemViewModel
                    {
                        Id = x.t.Id,
                        Kodu = x.t.Kodu,
                        SeriNo = x.t.SeriNo,
                        SeriNo2 = x.t.SeriNo2,
                        SeriNo3 = x.t.SeriNo3,
                        Adi = x.t.Adi,
                        Tarih = x.t.Tarih,
                    })
                    .ToList();

                return Ok(seriler);
            }
        }

    }
}
