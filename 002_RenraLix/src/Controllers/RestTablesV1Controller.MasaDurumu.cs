/*
 * Lists restaurant tables with their open or closed state, filtered by the Status argument. After
 * authentication supplies the ERP context, one query projects every table with the Id of an
 * unclosed check. Each table is then classified in order: an unclosed check makes it open with
 * check details, otherwise pending rows in RestaurantAdisyonTemp make it open but not yet written,
 * otherwise it is closed. Status 0 returns closed tables, 1 open ones, 2 both, and any other value
 * an empty list. Per-field lookups sit in empty catches, so a missing or null value leaves that
 * property at its default rather than failing the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Security.Cryptography;
using System.Web;
using System.Data.Entity;
using ErpEntityLibrary;
using RenraLix.Utilities;
using System.Data.SqlClient;
using System.Net.Http;
using RenraLix.Helpers;
using Newtonsoft.Json;

namespace RenraLix.Controllers
{
    public partial class RestTablesV1Controller : ApiController
    {
        [HttpGet]
        public IHttpActionResult GetStatus(int Status)
        {
            // Authentication must succeed before any database access; on failure the helper's
            // error response is returned and nothing is queried.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);
            // Logging is wrapped in an empty catch so a logging failure cannot abort the request.
            var user = authResult.User; try { Serilog.Log.Information("GET /api/RestTablesV1/GetStatus (Masaları Duruma Göre Listele) çağrıldı. Durum: {Status}, Kullanıcı: {User}", Status, user?.AdiSoyadi); } catch {}

            try
            {
                // Both contexts taken from the auth result are disposed when these blocks end,
                // whether the method returns or throws.
                using (authResult.ErpSistem)
                {
                    using (var db = authResult.Erp)
                    {
                        // AdisyonID is the Id of a check for the table whose Kapatildi is false or
                        // null; FirstOrDefault gives 0 when there is none.
                        var temp = (from masa in db.RestaurantMasalar
                                    select new
                                    {
                                        Id = masa.Id,
                                        Adi = masa.Adi,
                                        GrupKodu = masa.GrupKodu,
                                        No = masa.No,
                                        SonGarson = (from m in db.RestaurantAdisyonTemp where m.MasaId == masa.Id orderby m.Id descending select m.GarsonId).FirstOrDefault(),
                                        AdisyonID = (from a in db.RestaurantAdisyonlar where a.MasaId == masa.Id && a.Kapatildi != true select a.Id).FirstOrDefault()
                                    }).ToList();

                        var tables = new List<Utilities.RestaurantMasa>();

                        foreach (var malz in temp)
                        {
                            var tbl = new Utilities.RestaurantMasa { Id = malz.Id, Adi = malz.Adi };

                            // The check is loaded again by Id so its full row is available; a null
                            // result sends the table to the temp-row branch below.
                            var adisyon = db.RestaurantAdisyonlar.Where(a => a.Id == malz.AdisyonID).FirstOrDefault();
                            if (adisyon != null)
                            {
                                tbl.MasaDurumu = "Açık";
                                tbl.MasaAcik = true;
                                try { tbl.AcanGarson = adisyon.AdisyonAcanKullaniciAdi; } catch {}
                                // Minutes since opening, as a fraction: a check opened 90 seconds
                                // ago gives 1.5. A null AcilisZaman throws, and SureDk stays
                                // unset.
                                try { var elapsed = DateTime.Now - adisyon.AcilisZaman.Value; tbl.SureDk = elapsed.TotalMinutes; } catch {}
                                try { tbl.KisiSayisi = adisyon.KisiSayisi.Value; } catch {}
                                try { tbl.AcilisZaman = adisyon.AcilisZaman.Value; } catch {}
                                try { tbl.AdisyonYazildi = adisyon.AdisyonYazildi.Value; } catch {}
                                // If the summed value comes back null, .Value throws and the catch
                                // leaves the field unset; the same holds for Toplam below.
                                try { tbl.Miktar = db.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).Select(adet => adet.Miktar).Sum().Value; } catch {}
                                try { tbl.Toplam = db.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).Select(adet => adet.Genel).Sum().Value; } catch {}
                                try
                                {
                                    // The newest detail row's MalzemeId names the last product;
                                    // with no rows or a null id, .Value throws and SonUrun stays
                                    // unset.
                                    var MalzemeId = db.RestaurantAdisyonDetay.Where(md => md.AdisyonId == adisyon.Id).OrderByDescending(md => md.Id).Select(md => md.MalzemeId).FirstOrDefault().Value;
                                    tbl.SonUrun = db.Malzemeler.Where(adet => adet.MalzemeId == MalzemeId).Select(adet => adet.Adi).FirstOrDefault();
                                }
                                catch {}
                                tbl.GrupAdi = malz.GrupKodu == null ? "" : malz.GrupKodu;
                                RestaurantMobilOrderHelper.ApplyMasaMobilMeta(tbl, adisyon, db);
                                // Open tables with a check are kept for Status 1 or 2; continue
                                // skips the temp-row checks.
                                if (Status == 1 || Status == 2) tables.Add(tbl);
                                continue;
                            }

                            // Temp rows mean items were entered for the table without an unclosed
                            // check row, so the table counts as open but not written.
                            var sonTemp = (from t in db.RestaurantAdisyonTemp where t.MasaId == malz.Id select t).ToList();
                            if (sonTemp.Any())
                            {
                                tbl.MasaDurumu = "Açık";
                                tbl.MasaAcik = true;
                                tbl.AdisyonYazildi = false;
                                // Null Genel or Miktar count as 0, so a row with only a quantity
                                // still adds to Miktar.
                                try { tbl.Toplam = sonTemp.Sum(t => t.Genel.GetValueOrDefault()); } catch {}
                                try { tbl.Miktar = sonTemp.Sum(t => t.Miktar.GetValueOrDefault()); } catch {}
                                try
                                {
                                    var son = sonTemp.OrderByDescending(t => t.Id).FirstOrDefault();
                                    if (son != null && son.MalzemeId.HasValue)
                                        tbl.SonUrun = db.Malzemeler.Where(adet => adet.MalzemeId == son.MalzemeId).Select(adet => adet.Adi).FirstOrDefault();
                                }
                                catch {}
                            }
                            else
                            {
                                tbl.MasaDurumu = "Kapalı";
                                tbl.MasaAcik = false;
                                tbl.AdisyonYazildi = false;
                            }
                            tbl.GrupAdi = malz.GrupKodu == null ? "" : malz.GrupKodu;

                            // Closed tables go to Status 0 or 2, and open temp-row tables to
                            // Status 1 or 2; at most one of these two adds runs per table.
                            if ((Status == 0 || Status == 2) && !sonTemp.Any())
                                tables.Add(tbl);
                            if (sonTemp.Any() && (Status == 1 || Status == 2))
                                tables.Add(tbl);
                        }

                        return Ok(tables.ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestTablesV1Controller GetStatus Hata"); } catch {}
                // The response carries only a generic message; details go to the log.
                return BadRequest("Hata Oluştu");
            }
        }
    }
}
