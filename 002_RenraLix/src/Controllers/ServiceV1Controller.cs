/*
 * Exposes mobile Web API actions over an Entity Framework context: open technical service tickets,
 * restaurant table groups, restaurant table status, and creating or editing a service ticket. Each
 * action reads a token from the "Auth" request header, opens its own context, and resolves the
 * caller with AuthenticationHelper.FindUserByToken. If the header or the user is missing, it
 * returns BadRequest before any data query runs. The resolved user's AktifSirket and ID then scope
 * the service-ticket queries and writes. Nothing is kept between requests, and each context is
 * disposed when its using block ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Has no fields, so every action depends only on its own request headers, arguments and
    /// freshly created context.
    /// </summary>
    public class ServiceV1Controller : ApiController
    {
        // GET api/<controller>
        public IHttpActionResult Get()
        {

            // Any exception from the header read, token lookup or query becomes the same generic
            // BadRequest, and the exception detail is discarded.
            try
            {

                string kulID = "";
                HttpRequestMessage httpRequestMessage = this.Request;
                System.Net.Http.Headers.HttpRequestHeaders headers = httpRequestMessage.Headers;
                if (headers.Contains("Auth"))
                {
                    // If the header is repeated, only its first value is used as the token.
                    kulID = headers.GetValues("Auth").First();
                }
                else
                {
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                }
                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    // With proxies and lazy loading off, only what the projection names is loaded,
                    // so serialization cannot trigger queries after the context is disposed;
                    // CommandTimeout is in seconds.
                    erp.Configuration.ProxyCreationEnabled = false; erp.Configuration.LazyLoadingEnabled = false; erp.Database.CommandTimeout = 300;
                    string authError;
                    // A null user means the token did not resolve; authError carries the reason,
                    // and the fixed message is the fallback when it is null.
                    Kullanicilar user = AuthenticationHelper.FindUserByToken(erp, kulID, out authError);
                    if (user == null) return BadRequest(authError ?? "Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");

                    // Returns only tickets for the caller's active company that are assigned to
                    // this mobile user and have DurumKodu below 5; for example, DurumKodu 4 is
                    // listed and 5 is not.
                    var list = (from masa in erp.TeknikServisFisi
                                where masa.SirketKodu == user.AktifSirket && masa.DurumKodu < 5 && masa.MobilKullaniciId == user.ID
                                select new
                                {
                                    masa.Id,
                                    masa.FisNo,
                                    masa.ServisKonusu,
                                    masa.Aciklama,
                                    masa.Tarih,
                                    masa.DurumKodu,
                                    masa.Durumu,
                                    MusteriAdi = (from m in erp.Cariler where m.CariId == masa.CariId select m.Adi).FirstOrDefault(),
                                    MusteriTel = (from m in erp.Cariler where m.CariId == masa.CariId select m.Tel1).FirstOrDefault(),
                                    MusteriCepTel = (from m in erp.Cariler where m.CariId == masa.CariId select m.CepTel).FirstOrDefault(),
                                    masa.TeknisyenNot1
                                }).ToList();
                    // ToList has already run the query, so the list is complete before the context
                    // is disposed.
                    return Ok(list);
                }
            }
            catch (Exception)
            {
                return BadRequest("Hata Oluştu.");
            }
        }
        public IHttpActionResult GetMasaGruplari()
        {
            try
            {
                string kulID = "";
                HttpRequestMessage httpRequestMessage = this.Request;
                System.Net.Http.Headers.HttpRequestHeaders headers = httpRequestMessage.Headers;
                if (headers.Contains("Auth"))
                {
                    kulID = headers.GetValues("Auth").First();
                }
                else
                {
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                }
                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    erp.Configuration.ProxyCreationEnabled = false; erp.Configuration.LazyLoadingEnabled = false; erp.Database.CommandTimeout = 300;
                    string authError;
                    Kullanicilar user = AuthenticationHelper.FindUserByToken(erp, kulID, out authError);
                    if (user == null) return BadRequest(authError ?? "Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                    // Grouping yields one entry per distinct GrupKodu across all RestaurantMasalar
                    // rows, for example tables in groups A, A, B give A and B; a null GrupKodu
                    // forms its own group.
                    var list = (from v in erp.RestaurantMasalar group v by v.GrupKodu into g select new { name = g.Key }).ToList();
                    // The anonymous groups are copied into RestaurantMasaGruplari so the response
                    // carries only GrupAdi.
                    List<RestaurantMasaGruplari> rl = new List<RestaurantMasaGruplari>();
                    foreach (var ll in list)
                    {
                        RestaurantMasaGruplari xj = new RestaurantMasaGruplari();
                        xj.GrupAdi = ll.name;
                        rl.Add(xj);
                    }

                    return Ok(rl.ToList());
                }
            }
            catch (Exception ex)
            {
                return BadRequest("Hata Oluştu.");
            }
        }
        /// <summary>
        /// Status picks which tables are returned: 0 gives closed tables only, 1 open only, 2 both,
        /// and any other value an empty list. Unlike the other actions, this method has no
        /// try/catch.
        /// </summary>
        public IHttpActionResult GetStatus(int Status)
        {
            string kulID = "";
            HttpRequestMessage httpRequestMessage = this.Request;
            System.Net.Http.Headers.HttpRequestHeaders headers = httpRequestMessage.Headers;
            if (headers.Contains("Auth"))
            {
                kulID = headers.GetValues("Auth").First();
            }
            else
            {
                return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
            }
            using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
            {
                erp.Configuration.ProxyCreationEnabled = false; erp.Configuration.LazyLoadingEnabled = false; erp.Database.CommandTimeout = 300;
                string authError;
                Kullanicilar user = AuthenticationHelper.FindUserByToken(erp, kulID, out authError);
                if (user == null) return BadRequest(authError ?? "Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                var list = (from masa in erp.RestaurantMasalar
                            select new
                            {
                                masa.Id,
                                masa.Adi,
                                masa.GrupKodu,
                                masa.No,
                                SonGarson = (from m in erp.RestaurantAdisyonTemp where m.MasaId == masa.Id orderby m.Id descending select m.GarsonId).FirstOrDefault(),
                                AdisyonID = (from m in erp.RestaurantAdisyonlar where m.MasaId == masa.Id && m.Kapatildi != true select m.Id).FirstOrDefault(),
                            }).ToList();

                List<RestaurantMasa> li = new List<RestaurantMasa>();

                foreach (var malz in list)
                {
                    RestaurantMasa rm = new RestaurantMasa();
                    rm.Id = malz.Id;
                    rm.Adi = malz.Adi;
                    // Loads the full RestaurantAdisyonlar entity for the chosen Id; with Id 0, no
                    // row is found unless one actually has Id 0, so the table is treated as
                    // closed.
                    var adisyon = erp.RestaurantAdisyonlar.Where(a => a.Id == malz.AdisyonID).FirstOrDefault();

                    if (adisyon != null)
                    {
                        rm.MasaDurumu = "Açık";
                        rm.MasaAcik = true;
                        // Each copy has its own empty catch, so a null nullable (where .Value
                        // throws) leaves only that property at its default and the rest are still
                        // filled.
                        try
                        {
                            rm.AcanGarson = adisyon.AdisyonAcanKullaniciAdi;
                        }
                        catch { }
                        try
                        {
                            // Elapsed minutes since opening, measured against server local time;
                            // for example, opened 45 minutes ago gives 45.0.
                            TimeSpan ts = DateTime.Now - adisyon.AcilisZaman.Value;
                            rm.SureDk = ts.TotalMinutes;
                        }
                        catch { }
                        try
                        {
                            rm.KisiSayisi = adisyon.KisiSayisi.Value;
                        }
                        catch { }
                        try
                        {
                            rm.AcilisZaman = adisyon.AcilisZaman.Value;
                        }
                        catch { }
                        try
                        {
                            rm.AdisyonYazildi = adisyon.AdisyonYazildi.Value;
                        }
                        catch { }

                        try
                        {
                            // On a table with no detail rows, the SQL sum is null, .Value throws,
                            // and Miktar keeps its default; the same applies to Toplam below.
                            rm.Miktar = erp.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).Select(adet => adet.Miktar).Sum().Value;
                        }
                        catch { }
                        try
                        {
                            rm.Toplam = erp.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).Select(adet => adet.Genel).Sum().Value;
                        }
                        catch { }
                        try
                        {
                            // Takes the MalzemeId of the highest-Id detail row; with no rows or a
                            // null MalzemeId, .Value throws and SonUrun stays unset.
                            var MalzemeId = erp.RestaurantAdisyonDetay
                                .Where(adet => adet.AdisyonId == adisyon.Id)
                                .OrderByDescending(adet => adet.Id)
                                .Select(adet => adet.MalzemeId)
                                .FirstOrDefault().Value;
                            rm.SonUrun = erp.Malzemeler.Where(adet => adet.MalzemeId == MalzemeId).Select(adet => adet.Adi).FirstOrDefault();
                        }
                        catch { }
                        rm.GrupAdi = malz.GrupKodu == null ? "" : malz.GrupKodu;
                        // Open tables are added only for Status 1 or 2, after all their fields
                        // have been filled.
                        if (Status == 1 || Status == 2) li.Add(rm);
                    }
                    else
                    {
                        rm.MasaDurumu = "Kapalı";
                        rm.MasaAcik = false;
                        rm.AdisyonYazildi = false;
                        rm.GrupAdi = malz.GrupKodu == null ? "" : malz.GrupKodu;
                        // Closed tables get only name, group and flags, and are added for Status 0
                        // or 2.
                        if (Status == 0 || Status == 2) li.Add(rm);
                    }
                }
                return Ok(li.ToList());
            }
        }
        // POST api/<controller>
        public IHttpActionResult Post([FromBody] ServiceNew Siparis)
        {
            try
            {
                string kulID = "";
                HttpRequestMessage httpRequestMessage = this.Request;
                System.Net.Http.Headers.HttpRequestHeaders headers = httpRequestMessage.Headers;
                if (headers.Contains("Auth"))
                {
                    kulID = headers.GetValues("Auth").First();
                }
                else
                {
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                }
                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    string authError;
                    Kullanicilar user = AuthenticationHelper.FindUserByToken(erp, kulID, out authError);
                    if (user == null) return BadRequest(authError ?? "Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                    erp.SaveChanges();
                    if (Siparis.Id == 0)
                    {
                        TeknikServisFisi ts = new TeknikServisFisi();
                        ts.SirketKodu = user.AktifSirket;
                        // DurumKodu 0, together with MobilKullaniciId set to the caller, makes the
                        // new ticket appear in this user's Get list, which shows DurumKodu below
                        // 5.
                        ts.DurumKodu = 0;
                        ts.Durumu = "Mobil Servis Açıldı";
                        ts.Faturalandi = false;
                        ts.Tur = 1;
                        ts.Aciklama = Siparis.Aciklama;
                        ts.CariId = Siparis.CariId;
                        ts.OzelMusteri = Siparis.YeniMusteri;
                        ts.OzelMusteriAdiSoyadi = Siparis.YeniMusteriAdi;
                        ts.OzelMusteriAdresi = Siparis.YeniMusteriAdres;
                        ts.OzelMusteriCepTel = Siparis.YeniMusteriTel;
                        // The single phone value from the request fills both the mobile and the
                        // first phone field.
                        ts.OzelMusteriTel1 = Siparis.YeniMusteriTel;
                        ts.OzelMusteriEposta = Siparis.YeniMusteriEmail;
                        ts.ServiseAlan = user.AdiSoyadi;
                        ts.ServiseAlanId = user.ID;
                        ts.MobilKullaniciId = user.ID;
                        ts.ServisKonusu = Siparis.Konu;
                        ts.Aciklama = Siparis.Aciklama;
                        ts.BakimTsMalzemeId = Siparis.SeriId;
                        ts.ServisTipiKodu = -1;
                        ts.ServisTipi = "";
                        ts.Ucretli = true;
                        ts.GarantiKapsami = false;
                        ts.TeknisyenNot1 = "";
                        ts.TeknisyenNot2 = "";
                        ts.TeknisyenNot3 = "";
                        ts.Tarih = DateTime.Now;
                        erp.TeknikServisFisi.Add(ts);
                        // Saving before logging means ts.Id reflects the stored record when it is
                        // written into the log text.
                        erp.SaveChanges();
                        // A logging failure is swallowed because the ticket is already saved; the
                        // caller still gets the success message.
                        try
                        {
                            string aciklama = string.Format("Servis Kaydı Ekledi. Id: {0} Konu: {1}", ts.Id, ts.ServisKonusu);
                            // Tarih is formatted as day.month.year; it was set just above, so
                            // .Value is not null here.
                            string kayitAciklama = string.Format("Servis Kaydı Ekledi. Id: {0} Tarih: {1} Konu: {2}", ts.Id, ts.Tarih.Value.ToString("dd.MM.yyyy"), ts.ServisKonusu);
                            Utilities.Erp.LogEkle(aciklama, kayitAciklama, 29, 1, ts.Id, false, false, true, user, user.AktifSirket, erp);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // The lookup is scoped to the caller's company and user, so another user's
                        // ticket Id returns the same "not found" response as a nonexistent one.
                        var ts = erp.TeknikServisFisi.Where(r => r.Id == Siparis.Id && r.SirketKodu == user.AktifSirket && r.MobilKullaniciId == user.ID).FirstOrDefault();
                        if (ts == null) return BadRequest("Kayıt bulunamadı.");
                        // Only these request fields are overwritten; DurumKodu, Tarih and the
                        // technician notes keep their stored values, and null request values
                        // overwrite with null.
                        ts.Aciklama = Siparis.Aciklama;
                        ts.BakimTsMalzemeId = Siparis.SeriId;
                        ts.CariId = Siparis.CariId;
                        ts.OzelMusteri = Siparis.YeniMusteri;
                        ts.OzelMusteriAdiSoyadi = Siparis.YeniMusteriAdi;
                        ts.OzelMusteriAdresi = Siparis.YeniMusteriAdres;
                        ts.OzelMusteriCepTel = Siparis.YeniMusteriTel;
                        ts.OzelMusteriTel1 = Siparis.YeniMusteriTel;
                        ts.OzelMusteriEposta = Siparis.YeniMusteriEmail;
                        ts.ServisKonusu = Siparis.Konu;
                        erp.SaveChanges();
                        try
                        {
                            string aciklama = string.Format("Servis Kaydı Değiştirdi. Id: {0} Konu: {1}", ts.Id, ts.ServisKonusu);
                            // If the stored Tarih is null, .Value throws here, the empty catch
                            // absorbs it, and no log entry is written for the edit.
                            string kayitAciklama = string.Format("Servis Kaydı Değiştirdi. Id: {0} Tarih: {1} Konu: {2}", ts.Id, ts.Tarih.Value.ToString("dd.MM.yyyy"), ts.ServisKonusu);
                            Utilities.Erp.LogEkle(aciklama, kayitAciklama, 29, 1, ts.Id, false, true, false, user, user.AktifSirket, erp);
                        }
                        catch
                        {
                        }
                    }
                    // Creation and edit return the same message, so the new ticket's Id is not
                    // sent back to the caller.
                    return Ok("Kayıt edildi.");
                }

            }
            catch (Exception ex)
            {
                // Covers failed saves and a null body alike, with no detail returned.
                return BadRequest("Hata Oluştu!");
            }
        }

        // PUT api/<controller>/5
        public void Put(int id, [FromBody] ServiceNew Malzeme)
        {
        }

        // DELETE api/<controller>/5
        public void Delete(int id)
        {
        }
    }
}
