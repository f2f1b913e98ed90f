/*
 * Exposes five POST endpoints that change a restaurant adisyon or one of its
 * RestaurantAdisyonDetay lines. Each one first calls AuthenticationHelper, which supplies the user
 * and the ErpSistem and Erp contexts used for the rest of the request. The first four check a
 * permission flag on that user, then hand the work to RestaurantAdisyonOperationsHelper and turn
 * its result into a 400 or a 200. PostLineAciklama edits the line directly and writes an audit log
 * entry. Any exception inside the try is logged and returned as a 400 carrying its message.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Web.Http;
using Serilog;
using Log = Serilog.Log;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    public partial class RestOrderV1Controller : ApiController
    {
        [HttpPost]
        [Route("RestOrderV1/PostAdisyonIndirim")]
        public IHttpActionResult PostAdisyonIndirim(int adisyonId, decimal indirimTutar)
        {
            // Authentication happens before the try, so an auth failure goes out through
            // ToAuthErrorResponse and never reaches the catch below.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                // The using blocks dispose both contexts however the block is left, including the
                // early Forbidden and BadRequest returns.
                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    var user = auth.User;
                    // The flags are compared with != true, so a null flag counts as not granted.
                    // Either AdminYetki or FastSellRestaurantIkramIade is enough to pass.
                    if (user.AdminYetki != true && user.FastSellRestaurantIkramIade != true)
                        return Content(HttpStatusCode.Forbidden, "Yetkiniz yetersiz.");

                    // This action never calls SaveChanges itself, unlike PostLineFiyat. The
                    // context is handed to ApplyAdisyonIndirim along with the check id and the raw
                    // amount.
                    var op = RestaurantAdisyonOperationsHelper.ApplyAdisyonIndirim(auth.Erp, adisyonId, indirimTutar);
                    if (!op.Success)
                        return BadRequest(op.Message);

                    // If the helper returns a null message, the default success text is sent
                    // instead.
                    return Ok(op.Message ?? "Başarılı.");
                }
            }
            catch (Exception ex)
            {
                // Logging has its own try, so a failing logger cannot replace the error response.
                try { Log.Error(ex, "RestOrderV1Controller PostAdisyonIndirim Hata"); } catch { }
                // The exception message is returned to the caller in the response body.
                return BadRequest("Hata: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("RestOrderV1/PostLineIade")]
        public IHttpActionResult PostLineIade(int detayId, string iadeNotu = "")
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    var user = auth.User;
                    // A line return needs the same permission as a check discount.
                    if (user.AdminYetki != true && user.FastSellRestaurantIkramIade != true)
                        return Content(HttpStatusCode.Forbidden, "Yetkiniz yetersiz.");

                    // The line is loaded here and passed to the helper as an entity together with
                    // the user. An unknown id is answered before the helper runs.
                    var detay = auth.Erp.RestaurantAdisyonDetay.FirstOrDefault(x => x.Id == detayId);
                    if (detay == null)
                        return BadRequest("Satır bulunamadı. DetayId=" + detayId);

                    var op = RestaurantAdisyonOperationsHelper.ApplyLineIade(auth.Erp, detay, iadeNotu, user);
                    if (!op.Success)
                        return BadRequest(op.Message);

                    return Ok(op.Message ?? "Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller PostLineIade Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("RestOrderV1/PostLineIkramKaldir")]
        public IHttpActionResult PostLineIkramKaldir(int detayId)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    var user = auth.User;
                    if (user.AdminYetki != true && user.FastSellRestaurantIkramIade != true)
                        return Content(HttpStatusCode.Forbidden, "Yetkiniz yetersiz.");

                    // Only the id is passed here, so finding the line and reporting a missing one
                    // are left to RemoveIkramIadeLine.
                    var op = RestaurantAdisyonOperationsHelper.RemoveIkramIadeLine(auth.Erp, detayId);
                    if (!op.Success)
                        return BadRequest(op.Message);

                    return Ok(op.Message ?? "Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller PostLineIkramKaldir Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("RestOrderV1/PostLineFiyat")]
        public IHttpActionResult PostLineFiyat(int detayId, decimal yeniFiyat)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    var user = auth.User;
                    // Price changes are gated by FastSellRestaurantFiyat rather than the IkramIade
                    // flag.
                    if (user.AdminYetki != true && user.FastSellRestaurantFiyat != true)
                        return Content(HttpStatusCode.Forbidden, "Yetkiniz yetersiz.");

                    var detay = auth.Erp.RestaurantAdisyonDetay.FirstOrDefault(x => x.Id == detayId);
                    if (detay == null)
                        return BadRequest("Satır bulunamadı. DetayId=" + detayId);

                    // ApplyLineFiyat gets no context, only the tracked line. The SaveChanges below
                    // runs only when the helper succeeds; on failure this action saves nothing.
                    var op = RestaurantAdisyonOperationsHelper.ApplyLineFiyat(detay, yeniFiyat);
                    if (!op.Success)
                        return BadRequest(op.Message);

                    auth.Erp.SaveChanges();
                    return Ok(op.Message ?? "Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller PostLineFiyat Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("RestOrderV1/PostLineAciklama")]
        public IHttpActionResult PostLineAciklama(int detayId, string aciklama = "")
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    // The line is looked up by id, and an unknown id returns a 400 naming that id.
                    var detay = auth.Erp.RestaurantAdisyonDetay.FirstOrDefault(x => x.Id == detayId);
                    if (detay == null)
                        return BadRequest("Satır bulunamadı. DetayId=" + detayId);

                    // A blank or whitespace-only note clears the field to null; any other text is
                    // stored trimmed, so "  no onions " becomes "no onions".
                    detay.OzellikAciklama = string.IsNullOrWhiteSpace(aciklama) ? null : aciklama.Trim();
                    // The change is saved before the log entry, so the log reports the value
                    // already stored.
                    auth.Erp.SaveChanges();

                    // The audit log is best effort: any failure is swallowed, the note stays saved
                    // and the caller still gets success.
                    try
                    {
                        var ozLogUser = auth.User;
                        var sInfo = string.Format("Mobil kalem notu güncellendi. DetayId:{0}", detayId);
                        var sDesc = "OzellikAciklama:" + detay.OzellikAciklama;
                        Utilities.Erp.LogEkle(sInfo, sDesc, 99, 1, detayId, false, true, false, ozLogUser, ozLogUser.AktifSirket, auth.Erp);
                    }
                    catch { }

                    return Ok("Açıklama güncellendi.");
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller PostLineAciklama Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }
    }
}
