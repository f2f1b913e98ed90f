/*
 * Serves a mobile waiter screen by returning the open tables whose current bill was opened by the
 * given user. The action authenticates and gets two database contexts from AuthenticationHelper.
 * It then projects every table with its newest unclosed bill id, loads each such bill and fills a
 * RestaurantMasa row with timing, guest count, quantity and amount totals, last ordered item and
 * the waiter's code and name. Each optional field is filled in its own try block, so a missing
 * value leaves that field at its default instead of failing the whole list, while any other error
 * is logged and returned as a bad request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using ErpEntityLibrary;
using Newtonsoft.Json;
using System.Data.SqlClient;
using RenraLix.Helpers;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    public partial class RestTablesV1Controller : ApiController
    {
        /// <summary>
        /// Mobil garson ekranı icin garsonun kendi açtığı açık masaları listeler
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGarson(int GarsonId)
        {
            // ?? Merkezi Authentication + DB Setup
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // When authentication or database setup fails, the helper's error response is returned
            // and no query runs.
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            var userFromToken = authResult.User;
            // Logging is wrapped so that a failing log sink cannot stop the request; the user name
            // is read with a null check because the token user may be absent.
            try
            {
                Serilog.Log.Information("GET /api/RestTablesV1/GetGarson (Garson Masalarını Listele) çağrıldı. GarsonId: {GarsonId}, Kullanıcı: {User}",
                    GarsonId, userFromToken?.AdiSoyadi);
            }
            catch { }

            try
            {
                // Both contexts come from the auth result and are disposed when this block ends,
                // so every query below, including the call to ApplyMasaMobilMeta, has to run
                // inside it.
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    // One query per table also gets the newest bill not marked closed (Kapatildi
                    // not true); a table with no such bill gets the default id value, and the
                    // lookup below then returns null unless a bill happens to have that id.
                    var masalar = authResult.Erp.RestaurantMasalar
                        .Select(masa => new
                        {
                            masa.Id,
                            masa.Adi,
                            masa.GrupKodu,
                            masa.No,
                            SonGarson = authResult.Erp.RestaurantAdisyonTemp
                                .Where(m => m.MasaId == masa.Id)
                                .OrderByDescending(m => m.Id)
                                .Select(m => m.GarsonId)
                                .FirstOrDefault(),
                            AdisyonID = authResult.Erp.RestaurantAdisyonlar
                                .Where(m => m.MasaId == masa.Id && m.Kapatildi != true)
                                .OrderByDescending(m => m.Id)
                                .Select(m => m.Id)
                                .FirstOrDefault()
                        })
                        .ToList();

                    List<RestaurantMasa> Masalar_Liste = new List<RestaurantMasa>();

                    foreach (var malz in masalar.ToList())
                    {
                        // Loads the full bill entity by the projected id, which is one extra query
                        // per table.
                        var adisyon = authResult.Erp.RestaurantAdisyonlar.FirstOrDefault(a => a.Id == malz.AdisyonID);

                        // Tables without a matching bill are skipped entirely.
                        if (adisyon != null) //aktif adisyonu var
                        { 
                            RestaurantMasa ms_dt = new RestaurantMasa();

                            ms_dt.Id = malz.Id;
                            ms_dt.Adi = malz.Adi;
                            ms_dt.MasaDurumu = "Açık";
                            ms_dt.MasaAcik = true;

                            try
                            {
                                ms_dt.AcanGarson = adisyon.AdisyonAcanKullaniciAdi;

                            }
                            catch (Exception ex)
                            {
                            }

                            // This and the other nullable reads use .Value, which throws when the
                            // column is null; the empty catch leaves the field at its default.
                            try
                            { 
                                ms_dt.AcilisZaman = adisyon.AcilisZaman.Value;
                            }
                            catch (Exception ex)
                            {
                            }


                            try
                            { 
                                ms_dt.AdisyonYazildi = adisyon.AdisyonYazildi.Value;
                            }
                            catch (Exception ex)
                            {
                            }

                            
                            try
                            {
                                // Elapsed minutes from opening to server local time; for example,
                                // opened at 10:00 and read at 10:45 gives 45.0, with fractional
                                // minutes kept.
                                TimeSpan sure = (DateTime.Now) - adisyon.AcilisZaman.Value;
                                ms_dt.SureDk = sure.TotalMinutes;

                            }
                            catch (Exception)
                            {
                            }
                                try
                                {
                                    ms_dt.KisiSayisi = adisyon.KisiSayisi.Value;
                                }
                                catch (Exception)
                                {
                                }

                                try
                                {


                                    // Total quantity across the bill's detail lines; if the
                                    // database sum comes back null, .Value throws and Miktar stays
                                    // at its default.
                                    ms_dt.Miktar = authResult.Erp.RestaurantAdisyonDetay
                                      .Where(adet => adet.AdisyonId == adisyon.Id)
                                      .Select(adet => adet.Miktar)
                                      .Sum()
                                      .Value;
                                }
                                catch (Exception)
                                {
                                }



                                try
                                {


                                    // Same pattern for the line totals taken from the Genel
                                    // column.
                                    ms_dt.Toplam = authResult.Erp.RestaurantAdisyonDetay
                                      .Where(adet => adet.AdisyonId == adisyon.Id)
                                      .Select(adet => adet.Genel)
                                      .Sum()
                                      .Value;
                                }
                                catch (Exception)
                                {
                                }

                                try
                                {

                                    // Takes the item id of the newest detail line (highest Id);
                                    // with no lines or a null item id, .Value on the next line
                                    // throws and SonUrun stays unset.
                                    var adisyonDetaylar = authResult.Erp.RestaurantAdisyonDetay
                                       .Where(md => md.AdisyonId == adisyon.Id)
                                       .OrderByDescending(md => md.Id)
                                       .Select(md => md.MalzemeId)
                                       .FirstOrDefault();

                                     int MalzemeId = adisyonDetaylar.Value;

                                    ms_dt.SonUrun = authResult.Erp.Malzemeler
                                       .Where(adet => adet.MalzemeId == MalzemeId)
                                       .Select(adet => adet.Adi)
                                       .FirstOrDefault();
                                }
                                catch (Exception)
                                {
                                }


                                // A null group code becomes an empty string.
                                ms_dt.GrupAdi = malz.GrupKodu == null ? "" : malz.GrupKodu;

                                // Called after the fields above are set, passing the row, the bill
                                // and the still-open context.
                                global::RenraLix.Helpers.RestaurantMobilOrderHelper.ApplyMasaMobilMeta(
                                    ms_dt, adisyon, authResult.Erp);

                            // Code and name of the requested waiter, not of the bill opener;
                            // looked up again for every table and set to empty when no user has
                            // that ID.
                            ms_dt.GarsonKodu = authResult.ErpSistem.Kullanicilar
                                .Where(k => k.ID == GarsonId)
                                .Select(k => k.KullaniciAdi)
                                .FirstOrDefault() ?? "";

                            ms_dt.GarsonAdi = authResult.ErpSistem.Kullanicilar
                                .Where(k => k.ID == GarsonId)
                                .Select(k => k.AdiSoyadi)
                                .FirstOrDefault() ?? "";


                            // Only bills opened by the requested user are returned; rows for other
                            // tables are fully built and then dropped here.
                            if (GarsonId == adisyon.AdisyonAcanKullaniciId)
                            {
                                Masalar_Liste.Add(ms_dt);

                            }
                        }
                    }


                    // An empty list is returned when the user has no open bills.
                    return Ok(Masalar_Liste.ToList());
                }
            }
            catch (Exception ex)
            {
                // The error log is itself guarded, and the response passes the exception message
                // back to the caller.
                try { Serilog.Log.Error(ex, "RestTablesV1Controller GetGarson Hata"); } catch { }
                return BadRequest("Hata Oluştu : " + ex.Message);
            }
        }

    }
}
