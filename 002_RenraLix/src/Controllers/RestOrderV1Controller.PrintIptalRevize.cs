/*
 * Serves HTTP POST endpoints for restaurant orders. Each endpoint follows the same order:
 * authenticate, which also prepares the database contexts; validate the input; work inside
 * disposable contexts; and map the outcome to Ok or BadRequest. Two of the endpoints pass the
 * printer work to a helper and return that helper's Success and Message. The third writes the
 * guest count directly. A static helper decides whether an order line counts as already printed by
 * comparing when the line was added with when the check was printed.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using Kutuphanem;
using Newtonsoft.Json.Linq;
using Serilog;
using Log = Serilog.Log;
using RenraLix.Helpers;
using RenraLix.Models.Erp;
using RenraLix.Models.Restaurant;

namespace RenraLix.Controllers
{
    public partial class RestOrderV1Controller : ApiController
    {
        /// <summary>
        /// The result is false unless the flag is exactly true. If either timestamp is missing, the
        /// flag alone decides. Otherwise, a line added one minute after the print time gives false,
        /// and a line added at or before that time gives true.
        /// </summary>
        private static bool ComputeLineAdisyonYazildi(bool? adisyonYazildi, DateTime? adisyonYazmaZamani, DateTime? satirEklemeZamani)
        {
            if (adisyonYazildi != true)
                return false;
            if (!adisyonYazmaZamani.HasValue || !satirEklemeZamani.HasValue)
                return true;
            return satirEklemeZamani.Value <= adisyonYazmaZamani.Value;
        }

        /// <summary>İptal sonrası ek (-) yazıcı satırı kuyruklar.</summary>
        [HttpPost]
        [Route("RestOrderV1/PostPrintIptal")]
        public IHttpActionResult PostPrintIptal([FromBody] RestaurantPrintIptal req)
        {
            // On failure, the helper's own error response is returned unchanged, before any
            // validation or database work.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // A missing body, a non-positive detail id or a zero or negative quantity is rejected
            // before any context is opened.
            if (req == null || req.DetayId <= 0 || req.AzaltilanMiktar <= 0)
                return BadRequest("Geçersiz istek: DetayId ve AzaltilanMiktar gerekli.");

            try
            {
                // Both contexts are disposed when the block ends, including on the early
                // BadRequest return.
                using (authResult.ErpSistem)
                using (var erp = authResult.Erp)
                {
                    var op = RestaurantAdisyonOperationsHelper.QueuePrintIptal(
                        erp,
                        req.DetayId,
                        req.AzaltilanMiktar,
                        req.Aciklama,
                        authResult.User);

                    if (!op.Success)
                        return BadRequest(op.Message);

                    // A null message from the helper falls back to a default success text.
                    return Ok(op.Message ?? "Başarılı.");
                }
            }
            catch (Exception ex)
            {
                // The logging call is wrapped so that a logging failure cannot replace the error
                // response.
                try { Log.Error(ex, "RestOrderV1Controller PostPrintIptal Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>Miktar artışı / Revize sonrası ek yazıcı satırı (+).</summary>
        [HttpPost]
        [Route("RestOrderV1/PostPrintRevize")]
        public IHttpActionResult PostPrintRevize([FromBody] RestaurantPrintRevize req)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // This is the same check as in PostPrintIptal but on the increased quantity, and no
            // description is passed on to the helper.
            if (req == null || req.DetayId <= 0 || req.ArtirilanMiktar <= 0)
                return BadRequest("Geçersiz istek: DetayId ve ArtirilanMiktar gerekli.");

            try
            {
                using (authResult.ErpSistem)
                using (var erp = authResult.Erp)
                {
                    var op = RestaurantAdisyonOperationsHelper.QueuePrintRevize(
                        erp,
                        req.DetayId,
                        req.ArtirilanMiktar,
                        authResult.User);

                    if (!op.Success)
                        return BadRequest(op.Message);

                    return Ok(op.Message ?? "Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller PostPrintRevize Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Masa verilmişse masa için, değilse açık adisyon için kişi sayısını kaydeder.
        /// </summary>
        [HttpPost]
        [Route("RestOrderV1/PostKisiSayisi")]
        public IHttpActionResult PostKisiSayisi(int adisyonId = 0, int masaId = 0, int kisiSayisi = 0)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // At least one id is required. When both are given, the table id takes priority and
            // adisyonId is ignored.
            if (adisyonId <= 0 && masaId <= 0)
                return BadRequest("adisyonId veya masaId gerekli.");

            // Counts below one, including the default zero when the parameter is omitted, are
            // stored as 1.
            if (kisiSayisi < 1)
                kisiSayisi = 1;

            try
            {
                using (authResult.ErpSistem)
                using (var erp = authResult.Erp)
                {
                    var kullanici = authResult.User;
                    if (masaId > 0)
                    {
                        // The helper applies the count, and this method commits it with
                        // SaveChanges.
                        RestaurantMobilOrderHelper.ApplyKisiSayisiForMasa(erp, masaId, kullanici, kisiSayisi);
                        erp.SaveChanges();
                        return Ok("Başarılı.");
                    }

                    // Only open checks match, and a null Kapatildi counts as open. A closed or
                    // unknown id yields BadRequest.
                    var ad = erp.RestaurantAdisyonlar.FirstOrDefault(x => x.Id == adisyonId && x.Kapatildi != true);
                    if (ad == null)
                        return BadRequest("Açık adisyon bulunamadı.");

                    ad.KisiSayisi = kisiSayisi;
                    erp.SaveChanges();
                    return Ok("Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Log.Error(ex, "RestOrderV1Controller PostKisiSayisi Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        public class GarsonKullaniciDto
        {
            public int Id { get; set; }
            public string AdiSoyadi { get; set; }
            public string KullaniciAdi { get; set; }
            public bool RestaurantGarson { get; set; }
        }
    }
}
