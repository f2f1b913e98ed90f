/*
 * Web API actions for restaurant mobile ordering. They create or update draft order lines, delete
 * draft lines and saved bill detail lines, and queue a bill print for a table. Every action first
 * authenticates and gets its database contexts through AuthenticationHelper, disposes them when it
 * returns, and turns any unexpected exception into a logged BadRequest. Prices for draft lines
 * come from RestaurantMobilOrderHelper, and DeletePrint moves a table's draft lines into its open
 * bill before it queues the print row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Configuration;
using System.Web.Http;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Entity;
using RenraLix.Utilities;
using ErpEntityLibrary;
using RenraLix.Helpers;
namespace RenraLix.Controllers
{
    public partial class RestOrderV1Controller : ApiController
    {
        /// <summary>
        /// Siparis.Id of 0 creates a new RestaurantAdisyonTemp row, and any other value updates the
        /// draft row with that Id. Validation failures return BadRequest with a message, and
        /// success returns Ok with a fixed text.
        /// </summary>
        public IHttpActionResult PostTemp([FromBody] RestaurantSiparis Siparis)
        {
            // Authentication must succeed before any context is touched; on failure the helper's
            // own error response is returned unchanged.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                // Both contexts belong to the auth result and are disposed at the end of this
                // block, so no entity loaded here should be used after the action returns.
                using (var erpSistem = auth.ErpSistem)
                using (var erp = auth.Erp)
                {
                    var Kullanici = auth.User;
                    if (Kullanici == null)
                        return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");

                    // The material is looked up once before branching. Creation and the full
                    // update require it, but the quantity-only update path never reads it.
                    var malzeme = erp.Malzemeler.Where(m => m.MalzemeId == Siparis.MalzemeId).FirstOrDefault();

                    if (Siparis.Id == 0)
                    {
                        if (malzeme == null)
                            return BadRequest("Malzeme bulunamadı.");
                        // The net price is resolved by the helper from the material, the user's
                        // active company and the client's price, and the VAT-inclusive price is
                        // derived from that net.
                        var fiyatNet = RestaurantMobilOrderHelper.GetRestaurantFiyatNet(malzeme, Kullanici.AktifSirket, erp, erpSistem, Siparis.Fiyat);
                        var fiyatKdvli = RestaurantMobilOrderHelper.GetRestaurantFiyatKdvli(malzeme, fiyatNet);
                        // Totals are unit price times quantity, and discounts start at zero.
                        // Example: FiyatNet 10, FiyatKdvli 11.8 and Miktar 2 give Net 20, Genel
                        // 23.6 and KdvTutar 3.6.
                        var sip = new RestaurantAdisyonTemp
                        {
                            Miktar = Siparis.Miktar,
                            MasaId = Siparis.MasaId,
                            GarsonId = Kullanici.ID,
                            KdvOran = malzeme.Kdv ?? 0m,
                            MalzemeId = malzeme.MalzemeId,
                            FiyatNet = fiyatNet,
                            FiyatKdvli = fiyatKdvli,
                            Genel = fiyatKdvli * Siparis.Miktar,
                            Net = fiyatNet * Siparis.Miktar,
                            IndirimOran = 0m,
                            IndirimTutar = 0m,
                            IndirimAciklama = ""
                        };
                        // Each optional field is set inside its own empty try/catch, so an
                        // exception while setting one leaves the rest assigned and the row is
                        // still saved.
                        try
                        {
                            sip.KdvTutar = sip.Genel - sip.Net;
                        }
                        catch { }
                        try
                        {
                            // A non-blank description wins, and otherwise the matching Ozellik
                            // value is stored as given, even if it is null.
                            sip.OzellikAciklama = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama) ? Siparis.Ozellik1 : Siparis.OzellikAciklama;
                        }
                        catch { }
                        try
                        {
                            sip.OzellikAciklama2 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama2) ? Siparis.Ozellik2 : Siparis.OzellikAciklama2;
                        }
                        catch { }
                        try
                        {
                            var o3 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama3) ? Siparis.Ozellik3 : Siparis.OzellikAciklama3;
                            // Only on creation, when no third description is supplied and
                            // AdisyonId is positive, the field becomes "ADISYON:" plus the id. For
                            // example, AdisyonId 42 gives "ADISYON:42".
                            if (string.IsNullOrWhiteSpace(o3) && Siparis.AdisyonId.HasValue && Siparis.AdisyonId.Value > 0)
                                o3 = "ADISYON:" + Siparis.AdisyonId.Value;
                            sip.OzellikAciklama3 = o3;
                        }
                        catch { }
                        try
                        {
                            // A null or blank Secenek is stored as an empty string rather than
                            // null.
                            sip.OzellikAciklama4 = string.IsNullOrWhiteSpace(Siparis.Secenek) ? "" : Siparis.Secenek;
                        }
                        catch { }

                        erp.RestaurantAdisyonTemp.Add(sip);
                        // The row is saved before logging so that sip.Id holds the generated key
                        // used in the log text and the LogEkle call.
                        erp.SaveChanges();

                        // Logging has its own try/catch, so a logging failure still returns Ok
                        // because the draft row is already saved.
                        try
                        {
                            var logIslem = string.Format("Restaurant temp sipariş eklendi. MasaId:{0} MalzemeId:{1}", Siparis.MasaId, Siparis.MalzemeId);
                            var logAck = string.Concat(
                                "Restaurant temp sipariş eklendi. TempId:", sip.Id, " MasaId:", Siparis.MasaId, " ",
                                "Malzeme:", malzeme != null ? (malzeme.Kodu + " - " + malzeme.Adi) : Siparis.MalzemeId.ToString(), " ",
                                string.Format("Miktar:{0:N2} FiyatNet:{1:N2} Genel:{2:N2}", sip.Miktar ?? 0m, sip.FiyatNet ?? 0m, sip.Genel ?? 0m));
                            Erp.LogEkle(logIslem, logAck, 99, 1, sip.Id, false, false, true, Kullanici, Kullanici.AktifSirket, erp);
                        }
                        catch { }
                    }
                    else
                    {
                        // On update the draft row must exist; an unknown Id returns BadRequest
                        // before anything changes.
                        var sa = erp.RestaurantAdisyonTemp.Where(r => r.Id == Siparis.Id).FirstOrDefault();
                        if (sa == null)
                            return BadRequest("Taslak sipariş bulunamadı.");

                        // Stored nulls count as zero when the old values are compared with the
                        // request.
                        var eskiMik = sa.Miktar ?? 0m;
                        var eskiGenel = sa.Genel ?? 0m;
                        // The helper decides from the old quantity, new quantity, old total and
                        // client price whether only the quantity changed. In that case
                        // ApplyTempMiktarOransal adjusts the stored amounts instead of pricing the
                        // line again.
                        if (RestaurantMobilOrderHelper.IsMiktarOnlyUpdate(eskiMik, Siparis.Miktar, eskiGenel, Siparis.Fiyat))
                        {
                            RestaurantMobilOrderHelper.ApplyTempMiktarOransal(sa, eskiMik, Siparis.Miktar);
                            try
                            {
                                sa.OzellikAciklama = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama) ? Siparis.Ozellik1 : Siparis.OzellikAciklama;
                            }
                            catch { }
                            try
                            {
                                sa.OzellikAciklama2 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama2) ? Siparis.Ozellik2 : Siparis.OzellikAciklama2;
                            }
                            catch { }
                            try
                            {
                                // Unlike creation, this path has no "ADISYON:" fallback for the
                                // third field.
                                sa.OzellikAciklama3 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama3) ? Siparis.Ozellik3 : Siparis.OzellikAciklama3;
                            }
                            catch { }
                            try
                            {
                                sa.OzellikAciklama4 = string.IsNullOrWhiteSpace(Siparis.Secenek) ? "" : Siparis.Secenek;
                            }
                            catch { }
                            // The quantity-only path saves without writing a log entry.
                            erp.SaveChanges();
                        }
                        else
                        {
                            // The full update needs the material. It rewrites table, waiter,
                            // material and prices, and clears any discount on the row.
                            if (malzeme == null)
                                return BadRequest("Malzeme bulunamadı.");
                            sa.Miktar = Siparis.Miktar;
                            sa.MasaId = Siparis.MasaId;
                            sa.GarsonId = Kullanici.ID;
                            // The VAT rate keeps its previous value when the material has none.
                            sa.KdvOran = malzeme.Kdv ?? sa.KdvOran;
                            sa.MalzemeId = malzeme.MalzemeId;
                            // If the newly resolved net price is zero or negative while the row
                            // already had a positive one, the old price is kept. For example, an
                            // old net of 15 with a resolved 0 stays 15.
                            var oldNet = sa.FiyatNet ?? 0m;
                            var netResolved = RestaurantMobilOrderHelper.GetRestaurantFiyatNet(malzeme, Kullanici.AktifSirket, erp, erpSistem, Siparis.Fiyat);
                            if (netResolved <= 0m && oldNet > 0m)
                                netResolved = oldNet;
                            sa.FiyatNet = netResolved;
                            sa.FiyatKdvli = RestaurantMobilOrderHelper.GetRestaurantFiyatKdvli(malzeme, netResolved);
                            // Totals are computed from the values just assigned, so Genel and Net
                            // follow the new quantity and the new price together.
                            sa.Genel = sa.FiyatKdvli * sa.Miktar;
                            sa.Net = sa.FiyatNet * sa.Miktar;
                            sa.IndirimOran = 0m;
                            sa.IndirimTutar = 0m;
                            sa.IndirimAciklama = "";
                            try
                            {
                                sa.KdvTutar = sa.Genel - sa.Net;
                            }
                            catch { }
                            try
                            {
                                sa.OzellikAciklama = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama) ? Siparis.Ozellik1 : Siparis.OzellikAciklama;
                            }
                            catch { }
                            try
                            {
                                sa.OzellikAciklama2 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama2) ? Siparis.Ozellik2 : Siparis.OzellikAciklama2;
                            }
                            catch { }
                            try
                            {
                                sa.OzellikAciklama3 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama3) ? Siparis.Ozellik3 : Siparis.OzellikAciklama3;
                            }
                            catch { }
                            try
                            {
                                sa.OzellikAciklama4 = string.IsNullOrWhiteSpace(Siparis.Secenek) ? "" : Siparis.Secenek;
                            }
                            catch { }
                            erp.SaveChanges();

                            try
                            {
                                // The update log uses the request's Id in the first text and the
                                // saved row's Id in the detail text; both refer to the same row
                                // here.
                                var logIslem = string.Format("Restaurant temp sipariş güncellendi. TempId:{0} MasaId:{1}", Siparis.Id, Siparis.MasaId);
                                var logAck = string.Concat(
                                    "Restaurant temp sipariş güncellendi. TempId:", sa.Id, " MasaId:", Siparis.MasaId, " ",
                                    "Malzeme:", malzeme != null ? (malzeme.Kodu + " - " + malzeme.Adi) : Siparis.MalzemeId.ToString(), " ",
                                    string.Format("Miktar:{0:N2} FiyatNet:{1:N2} Genel:{2:N2}", sa.Miktar ?? 0m, sa.FiyatNet ?? 0m, sa.Genel ?? 0m));
                                Erp.LogEkle(logIslem, logAck, 99, 1, sa.Id, false, true, false, Kullanici, Kullanici.AktifSirket, erp);
                            }
                            catch { }
                        }
                    }

                    return Ok("Kayıt edildi.");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostTemp Hata"); }
                catch { }
                return BadRequest("Hata Oluştu!");
            }
        }

        /// <summary>
        /// The id can come from the route segment or, through the second route, from the query
        /// string.
        /// </summary>
        [HttpDelete]
        [Route("RestOrderV1/DeleteTemp/{id}")]
        [Route("RestOrderV1/DeleteTemp")]
        public IHttpActionResult DeleteTemp(int id)
        {
            var DbInfo = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!DbInfo.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(DbInfo);
            try
            {
                using (var p = DbInfo.ErpSistem)
                using (var d = DbInfo.Erp)
                {
                    // Only the draft row is removed. No kitchen or print check applies, unlike
                    // Delete for saved bill lines.
                    var row = d.RestaurantAdisyonTemp.Where(t => t.Id == id).FirstOrDefault();
                    if (row == null)
                        return BadRequest("Taslak satır bulunamadı.");
                    d.RestaurantAdisyonTemp.Remove(row);
                    d.SaveChanges();
                    return Ok("Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller DeleteTemp Hata"); }
                catch { }
                // Unlike the other actions, this error response includes the exception message.
                return BadRequest("Hata: " + ex.Message);
            }
        }

        public void Put(int id, [FromBody] RestaurantSiparis Malzeme)
        {
        }

        /// <summary>
        /// Deletes a saved bill detail line (RestaurantAdisyonDetay), and a line already printed
        /// for the kitchen can be deleted only by a privileged user.
        /// </summary>
        public IHttpActionResult Delete(int id)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                using (var p = auth.ErpSistem)
                using (var d = auth.Erp)
                {
                    var Kullanici = auth.User;
                    var sa = d.RestaurantAdisyonDetay.Where(f => f.Id == id).FirstOrDefault();
                    if (sa == null)
                        return BadRequest("Satır bulunamadı.");

                    // Either the admin flag or the specific delete permission counts as
                    // privileged.
                    var isAdmin = Kullanici.AdminYetki == true || Kullanici.FastSellRestaurantAdisyonSil == true;

                    // This runs before the MutfakYazildi checks, so any change the helper makes to
                    // that flag is seen by the checks below.
                    RestaurantMobilOrderHelper.EnsureMutfakYazildiIfKitchenQueued(d, sa);

                    // A non-privileged user cannot delete a line already printed for the kitchen.
                    if (sa.MutfakYazildi == true && !isAdmin)
                        return BadRequest("Silinemez! Yazdırılmış");

                    // When a privileged user deletes a printed line with positive quantity, a
                    // cancel print for that quantity is queued before removal. A zero or null
                    // quantity queues nothing.
                    if (sa.MutfakYazildi == true)
                    {
                        var iptalMiktar = sa.Miktar ?? 0m;
                        if (iptalMiktar > 0m)
                        {
                            RestaurantAdisyonOperationsHelper.QueuePrintIptal(
                                d, sa.Id, iptalMiktar,
                                "MOBİL SİLME - İPTAL",
                                Kullanici);
                        }
                    }

                    d.RestaurantAdisyonDetay.Remove(sa);
                    d.SaveChanges();
                    return Ok("Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller Delete Hata"); }
                catch { }
                return BadRequest("Hata Oluştu!");
            }
        }

        /// <summary>
        /// Here id is a table id: the action queues a print of that table's open bill. When force
        /// is true, the duplicate guard is skipped.
        /// </summary>
        public IHttpActionResult DeletePrint(int id, bool miktardegisimi = false, decimal degisenmiktar = 0, bool force = false)
        {
            var DbInfo = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!DbInfo.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(DbInfo);
            try
            {
                using (DbInfo.ErpSistem)
                using (var d = DbInfo.Erp)
                {
                    var Kullanici = DbInfo.User;

                    // Taslak satırlarını önce adisyona al.
                    RestaurantMobilOrderHelper.FlushTempToAdisyon(d, id, Kullanici, 0);

                    // After the flush, the first bill for the table that is not closed is used.
                    // With none, the response is "Yazılacak Ürün Yok".
                    var sa = d.RestaurantAdisyonlar.Where(f => f.Kapatildi != true && f.MasaId == id).FirstOrDefault();
                    if (sa != null)
                    {
                        // The printer name is resolved in order: the table's Renk value, then the
                        // printer of a bill line's material when it is a restaurant product, then
                        // the parameters' AdisyonYazicisi.
                        string Yaziciadi = "";

                        var masa = DbInfo.Erp.RestaurantMasalar.Where(x => x.Id == sa.MasaId).Select(x => x.Renk).FirstOrDefault();

                        if (!string.IsNullOrWhiteSpace(masa))
                        {
                            Yaziciadi = masa;
                        }

                        // Only the first joined material is checked and no order is applied, so
                        // which bill line decides the printer is not fixed.
                        var MalzemeYaziciAdi = (from detay in d.RestaurantAdisyonDetay
                                                join m in d.Malzemeler on detay.MalzemeId equals m.MalzemeId
                                                where detay.AdisyonId == sa.Id
                                                select m).FirstOrDefault();

                        if (string.IsNullOrEmpty(Yaziciadi) && MalzemeYaziciAdi != null && !string.IsNullOrWhiteSpace(MalzemeYaziciAdi.RestaurantYazicisi))
                        {
                            if (MalzemeYaziciAdi.RestaurantUrunu == true)
                            {
                                Yaziciadi = MalzemeYaziciAdi.RestaurantYazicisi;
                            }
                        }

                        // The first parameters row supplies the fallback printer.
                        var restauranParametre = d.RestaurantParametreleri.Select(p => p).FirstOrDefault();
                        if (string.IsNullOrEmpty(Yaziciadi))
                        {
                            if (restauranParametre != null)
                            {
                                Yaziciadi = restauranParametre.AdisyonYazicisi;
                            }
                        }

                        // With no printer found, the error is logged to the ERP error log and
                        // returned to the caller, and nothing is queued.
                        if (string.IsNullOrEmpty(Yaziciadi))
                        {
                            Erp.HataLoguEkle(Kullanici, d, "RestOrderV1Controller DeletePrint", "Yazıcı Adı Belirlenemedi! Malzeme Yazıcısı ve Parametrelerdeki Adisyon Yazıcısı Kontrol Ediniz.");
                            return BadRequest("Yazıcı Adı Belirlenemedi! Malzeme Yazıcısı ve Parametrelerdeki Adisyon Yazıcısı Kontrol Ediniz.");
                        }

                        // This is the duplicate window: only print rows created within the last 20
                        // seconds count.
                        DateTime tarihbaskont = DateTime.Now.AddSeconds(-20);
                        RestaurantYazdirmalari yazield = null;

                        // Unless forced, a pending (Basarili not true) type-1 print for the same
                        // table and printer within the window blocks a new one. A request 10
                        // seconds after an unsent print is rejected, while one 25 seconds later
                        // queues a new row.
                        if (!force)
                        {
                            yazield = d.RestaurantYazdirmalari.Where(f => f.YazdirilacakBelgeId == id
                                                                        && f.YazdirilacakBelgeTuru == 1
                                                                        && f.YaziciAdi == Yaziciadi
                                                                        && f.Basarili != true
                                                                        && f.YazdirmaZamani > tarihbaskont
                                                                        ).FirstOrDefault();
                        }

                        if (yazield == null || force == true) // 20 sn icinde birden fazla basilmadigini kontrol ediyoruz
                        {
                            // The print row starts with Basarili false and stores the table id as
                            // YazdirilacakBelgeId with document type 1; a pending row is what the
                            // duplicate check above looks for.
                            RestaurantYazdirmalari yazdirma = new RestaurantYazdirmalari();
                            yazdirma.YaziciAdi = Yaziciadi;
                            yazdirma.Yazdiran = Kullanici.AdiSoyadi;
                            yazdirma.YazdirmaZamani = DateTime.Now;
                            yazdirma.Basarili = false;
                            yazdirma.YazdirilacakBelgeId = id;
                            yazdirma.YazdirilacakBelgeTuru = 1;

                            d.RestaurantYazdirmalari.Add(yazdirma);
                            // The print row is saved before the bill is flagged, so if the second
                            // save fails the queued print remains.
                            d.SaveChanges();

                            // The bill records that it was printed, by whom and when.
                            sa.AdisyonYazildi = true;
                            sa.AdisyonYazdiran = Kullanici.AdiSoyadi;
                            sa.AdisyonYazmaZamani = DateTime.Now;

                            d.SaveChanges();

                            return Ok("Başarılı.");
                        }
                        else
                        {
                            return BadRequest("Zaten! Yazdırılmış");
                        }
                    }
                    else
                        return BadRequest("Yazılacak Ürün Yok");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller DeletePrint Hata"); }
                catch { }
                return BadRequest("Hata Oluştu!");
            }
        }
    }
}
