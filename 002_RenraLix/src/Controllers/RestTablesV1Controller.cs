/*
 * Serves the restaurant table list. It first authenticates the caller and opens the ERP
 * connections, then reads every row of RestaurantMasalar in one projected query. It then walks
 * those rows and runs further queries per table to decide its state and fill its figures. A table
 * is open if it has an adisyon not marked closed, using that adisyon and its detail lines.
 * Otherwise it is open if it has temp rows, summing those rows; failing both, it is closed. Most
 * optional fields are read inside their own empty catch, so a missing value leaves just that field
 * at its default instead of failing the whole list.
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
        // Filtreleme yapılmayacak
        public IHttpActionResult Get()
        {
            // JWT doğrulama + DB başlatma
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Authentication failure returns early, before any logging or database access; on
            // success the result carries the user and both connections used below.
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);
            Kullanicilar kullanici = authResult.User;

            try
            {
                // The logger call is wrapped so a logging failure cannot stop the request.
                Log.Information("GET /api/RestTablesV1 (Masa Listesi) çağrıldı. Kullanıcı: {User}", kullanici?.AdiSoyadi);
            }
            catch { }

            try
            {
                // Both connections come from authResult and are disposed when this block ends, so
                // all queries must run inside it.
                using (var erpSistem = authResult.ErpSistem)
                using (var conn = authResult.Erp)
                {
                    // Deferred until ToList below. AdisyonID is the Id of the first adisyon for
                    // this table whose Kapatildi is not true, or the default when none exists.
                    var q1 = from malz in conn.RestaurantMasalar
                             select new
                             {
                                 malz.Id,
                                 malz.Adi,
                                 malz.GrupKodu,
                                 malz.No,
                                    SonGarson = (int?)(

                                                                     from m in conn.RestaurantAdisyonTemp
                                                                     where m.MasaId == (int?)malz.Id
                                                                     orderby m.Id descending
                                                                     select m.GarsonId
                                                                 ).FirstOrDefault(),

                                                                AdisyonID = (
                                        from a in conn.RestaurantAdisyonlar
                                        where a.MasaId == (int?)malz.Id && a.Kapatildi != (bool?)true
                                        select a.Id
                                    ).FirstOrDefault()
                                 };

                    // Materialises the table rows first, so the per-table queries in the loop do
                    // not run while this result is still being read.
                    var q2 = q1.ToList();

                    var list = new List<RestaurantMasa>();
                    foreach (var malz in q2)
                    {
                        var item = new RestaurantMasa();
                        item.Id = malz.Id;
                        item.Adi = malz.Adi;

                        // ✅ Adisyon kontrol: RestaurantAdisyonlar + RestaurantAdisyonDetay
                        var adisyon = conn.RestaurantAdisyonlar
                            .FirstOrDefault(a => a.Id == malz.AdisyonID);

                        // A second lookup by the Id found above; a null result sends the table to
                        // the temp-row check.
                        if (adisyon != null)
                        {
                            item.MasaDurumu = "Açık";
                            item.MasaAcik = true;

                            try { item.AcanGarson = adisyon.AdisyonAcanKullaniciAdi; } catch { }
                            // Minutes since opening, e.g. an adisyon opened 45 minutes ago gives
                            // about 45.0; a null AcilisZaman throws on .Value and the catch leaves
                            // the field at its default.
                            try { item.SureDk = (DateTime.Now - adisyon.AcilisZaman.Value).TotalMinutes; } catch { }
                            try { item.AcilisZaman = adisyon.AcilisZaman.Value; } catch { }
                            try { item.AdisyonYazildi = adisyon.AdisyonYazildi.GetValueOrDefault(); } catch { }
                            try { item.KisiSayisi = adisyon.KisiSayisi.Value; } catch { }

                            try
                            {
                                // Sums the nullable Miktar of the detail lines; if the sum is
                                // null, .Value throws and Miktar keeps its default.
                                item.Miktar = conn.RestaurantAdisyonDetay
                                    .Where(adet => adet.AdisyonId == (int?)adisyon.Id)
                                    .Select(adet => adet.Miktar)
                                    .Sum().Value;
                            }
                            catch { }

                            try
                            {
                                item.Toplam = conn.RestaurantAdisyonDetay
                                    .Where(adet => adet.AdisyonId == (int?)adisyon.Id)
                                    .Select(adet => adet.Genel)
                                    .Sum().Value;
                            }
                            catch { }

                            try
                            {
                                // The MalzemeId of the highest-Id detail line is taken as the
                                // latest product; with no lines, .Value throws and SonUrun stays
                                // unset.
                                var sonDetay = conn.RestaurantAdisyonDetay
                                    .Where(md => md.AdisyonId == (int?)adisyon.Id)
                                    .OrderByDescending(md => md.Id)
                                    .Select(md => md.MalzemeId)
                                    .FirstOrDefault().Value;

                                item.SonUrun = conn.Malzemeler
                                    .Where(adet => adet.MalzemeId == sonDetay)
                                    .Select(adet => adet.Adi)
                                    .FirstOrDefault();
                            }
                            catch { }

                            item.GrupAdi = malz.GrupKodu == null ? "" : malz.GrupKodu;

                            // Called only after the adisyon fields above are filled, passing the
                            // item, the adisyon and the open connection.
                            RestaurantMobilOrderHelper.ApplyMasaMobilMeta(item, adisyon, conn);
                        }
                        else
                        {
                            // Temp masalar varsa masa açık say
                            var temp = conn.RestaurantAdisyonTemp
                                .Where(t => t.MasaId == (int?)malz.Id)
                                .ToList();

                            // Temp rows are already in memory, so the sums and ordering below run
                            // without further queries. AdisyonYazildi is forced false because no
                            // adisyon exists yet.
                            if (temp.Any())
                            {
                                item.MasaDurumu = "Açık";
                                item.MasaAcik = true;
                                item.AdisyonYazildi = false;

                                // Null Genel and Miktar count as zero, e.g. rows with Genel 10,
                                // null and 5 give a Toplam of 15.
                                try { item.Toplam = temp.Sum(t => t.Genel ?? 0m); } catch { }
                                try { item.Miktar = temp.Sum(t => t.Miktar ?? 0m); } catch { }

                                try
                                {
                                    var sonTemp = temp.OrderByDescending(t => t.Id).FirstOrDefault();
                                    // A null MalzemeId on the latest temp row leaves SonUrun unset
                                    // instead of looking up a product.
                                    if (sonTemp != null && sonTemp.MalzemeId.HasValue)
                                    {
                                        item.SonUrun = conn.Malzemeler
                                            .Where(adet => adet.MalzemeId == sonTemp.MalzemeId.Value)
                                            .Select(adet => adet.Adi)
                                            .FirstOrDefault();
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                // No open adisyon and no temp rows: the table is reported closed.
                                item.MasaDurumu = "Kapalı";
                                item.MasaAcik = false;
                                item.AdisyonYazildi = false;
                            }

                            item.GrupAdi = malz.GrupKodu == null ? "" : malz.GrupKodu;
                        }

                        list.Add(item);
                    }

                    // Returns 200 with one entry per table row read; an exception not caught
                    // inside the loop falls through to the handler below.
                    return Ok(list.ToList());
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestTablesV1Controller Get Hata"); } catch { }
                // The client gets only a generic 400 message; the exception details go only to the
                // log.
                return BadRequest("Hata Oluştu");
            }
        }
    }
}
