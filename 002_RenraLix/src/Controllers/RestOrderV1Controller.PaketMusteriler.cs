/*
 * Exposes HTTP endpoints for a restaurant table's open adisyonlar and for the paket müşteri
 * records that can be attached to them. Every action follows the same path: it authenticates and
 * opens the database, runs one query or helper call, and maps the outcome to an HTTP result. The
 * helper's failure result is returned before any database work starts. Both disposables from the
 * auth result are released when the action ends. Any exception is logged and returned as a 400
 * carrying the exception message.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Restaurant;
using Serilog;
using Log = Serilog.Log;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class RestOrderV1Controller : ApiController
    {
        /// <summary>
        /// Lists the table's open adisyonlar in ascending Id order, with any linked customer's name
        /// and phone attached to each row.
        /// </summary>
        [HttpGet, Route("RestOrderV1/GetOpenAdisyonlar")]
        public IHttpActionResult GetOpenAdisyonlar(int masaId)
        {
            // Must come first, because the db and ErpSistem objects used below are only created by
            // this call.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);
            // Zero and negative ids are rejected before a database connection is opened.
            if (masaId <= 0) return BadRequest("Geçersiz masa kimliği.");

            try
            {
                using (auth.ErpSistem)
                using (var db = auth.Erp)
                {
                    // Kapatildi != true also treats a null flag as open. A missing customer link
                    // becomes PaketMusteriId 0 with empty name and phone. A link to a customer row
                    // that no longer exists also yields empty strings, through the ?? ""
                    // fallbacks.
                    var list = db.RestaurantAdisyonlar
                        .Where(a => a.MasaId == masaId && a.Kapatildi != true)
                        .OrderBy(a => a.Id)
                        .Select(a => new
                        {
                            a.Id,
                            a.MasaId,
                            a.KisiSayisi,
                            a.AdisyonAcanKullaniciAdi,
                            PaketMusterisi = a.PaketMusterisi == true,
                            PaketMusteriId = a.PaketMusteriId ?? 0,
                            PaketMusteriAdi = a.PaketMusteriId != null ? (db.RestaurantPaketMusterileri.Where(p => p.Id == a.PaketMusteriId.Value).Select(p => p.Adi).FirstOrDefault() ?? "") : "",
                            PaketMusteriTel = a.PaketMusteriId != null ? (db.RestaurantPaketMusterileri.Where(p => p.Id == a.PaketMusteriId.Value).Select(p => p.Tel).FirstOrDefault() ?? "") : ""
                        })
                        .ToList();
                    return Ok(list);
                }
            }
            catch (Exception ex)
            {
                // The inner catch stops a logging failure from replacing the 400 response below.
                try { Log.Error(ex, "RestOrderV1Controller GetOpenAdisyonlar Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Closes an adisyon through CloseEmptyAdisyon, which decides whether the adisyon
        /// qualifies.
        /// </summary>
        [HttpDelete, Route("RestOrderV1/DeleteEmptyAdisyon/{adisyonId}")]
        public IHttpActionResult DeleteEmptyAdisyon(int adisyonId)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                using (auth.ErpSistem)
                using (var db = auth.Erp)
                {
                    Kullanicilar kullanici = auth.User;
                    // A null permission flag counts as not granted, so a user needs one of the two
                    // flags to be explicitly true.
                    if (kullanici.AdminYetki != true && kullanici.FastSellRestaurantAdisyonKapat != true)
                        return Content(HttpStatusCode.Forbidden, "Yetkileriniz yetersiz.");
                    var r = RestaurantAdisyonOperationsHelper.CloseEmptyAdisyon(db, adisyonId, kullanici);
                    if (!r.Success) return BadRequest(r.Message);
                    // When the helper succeeds without a message, a default success text is sent.
                    return Ok(r.Message ?? "Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller DeleteEmptyAdisyon Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the customer list exactly as RestaurantPaketMusteriHelper.List builds it, with
        /// no filtering here.
        /// </summary>
        [HttpGet, Route("RestOrderV1/GetPaketMusteriler")]
        public IHttpActionResult GetPaketMusteriler()
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                using (auth.ErpSistem)
                using (var db = auth.Erp)
                {
                    var list = RestaurantPaketMusteriHelper.List(db);
                    return Ok(list);
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller GetPaketMusteriler Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates or updates a customer card, depending on how Save treats req.Id. Save's result
        /// object is returned as is.
        /// </summary>
        [HttpPost, Route("RestOrderV1/PostPaketMusteriKaydet")]
        public IHttpActionResult PostPaketMusteriKaydet([FromBody] RestaurantPaketMusteriKaydet req)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);
            // A missing body and a blank name are both rejected before authentication's database
            // objects are used.
            if (req == null || string.IsNullOrWhiteSpace(req.Adi)) return BadRequest("Müşteri adı zorunlu.");

            try
            {
                using (auth.ErpSistem)
                using (var db = auth.Erp)
                {
                    var r = RestaurantPaketMusteriHelper.Save(db, req.Id, req.Adi, req.Adres, req.Tel, req.VergiTcno, req.OnlineMusteri);
                    return Ok(r);
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller PostPaketMusteriKaydet Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// The second route has no {id} segment, so on that route Web API binds the simple int id
        /// from the query string.
        /// </summary>
        [HttpDelete, Route("RestOrderV1/DeletePaketMusteriKart/{id}")]
        [Route("RestOrderV1/DeletePaketMusteriKart")]
        public IHttpActionResult DeletePaketMusteriKart(int id)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                using (auth.ErpSistem)
                using (var db = auth.Erp)
                {
                    var r = RestaurantPaketMusteriHelper.Delete(db, id);
                    // A helper failure becomes a 400 with the helper's message. Success falls back
                    // to a default text.
                    if (!r.Success) return BadRequest(r.Message);
                    return Ok(r.Message ?? "Silindi.");
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller DeletePaketMusteriKart Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Links an adisyon to a customer. Both ids come from the query string, and all checks are
        /// left to SetPaketMusteri.
        /// </summary>
        [HttpPost, Route("RestOrderV1/PostPaketMusteri")]
        public IHttpActionResult PostPaketMusteri(int adisyonId, int paketMusteriId)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                using (auth.ErpSistem)
                using (var db = auth.Erp)
                {
                    var r = RestaurantAdisyonOperationsHelper.SetPaketMusteri(db, adisyonId, paketMusteriId);
                    if (!r.Success) return BadRequest(r.Message);
                    return Ok(r.Message ?? "Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller PostPaketMusteri Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends customer id 0, the same value GetOpenAdisyonlar reports for an adisyon with no
        /// customer. Authentication happens once, inside PostPaketMusteri.
        /// </summary>
        [HttpDelete, Route("RestOrderV1/DeletePaketMusteri")]
        public IHttpActionResult DeletePaketMusteri(int adisyonId)
        {
            return PostPaketMusteri(adisyonId, 0);
        }
    }
}
