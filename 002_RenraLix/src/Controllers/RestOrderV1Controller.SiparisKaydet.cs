/*
 * Adds or updates restaurant order lines on a table's open bill, and separately rewrites only a
 * line's three feature notes. Both endpoints authenticate first, then work inside the ERP contexts
 * returned by authentication, which the using blocks dispose on exit. Post finds or opens the
 * table's unclosed bill and saves it before touching any line, so a line can carry the bill's Id.
 * Line totals are unit price times quantity, minus a clamped discount percentage, plus VAT on the
 * discounted net. When an existing line's quantity changes after the kitchen already has it, a
 * revision or cancellation print is queued for the difference. Log writes and optional field
 * assignments are wrapped so that their failures do not fail the request.
 */
using ErpEntityLibrary;
using RenraLix.Utilities;
using Serilog;
using Log = Serilog.Log;
using System;
using System.Linq;
using RenraLix.Helpers;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class RestOrderV1Controller : ApiController
    {


        /// <summary>
        /// Siparis.Id of 0 adds a new line, and any other value updates the line with that Id.
        /// Failures return BadRequest, either with a specific message or, for any thrown exception,
        /// the generic one.
        /// </summary>
        public IHttpActionResult Post([FromBody] RestaurantSiparis Siparis)
        {
            // Declared outside the try so the catch block can tell how far the request got before
            // it failed.
            Kullanicilar user = null;
            Erp_EntitiyEntities erp = null;
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);
            try
            {
                using (auth.ErpSistem)
                {
                    using (auth.Erp)
                    {
                        var erpSistem = auth.ErpSistem;
                        erp = auth.Erp;
                        user = auth.User;
                        // The material may be missing. Only a new line or a full update requires
                        // it, so a quantity-only update still works without it.
                        var malzeme = erp.Malzemeler.Where(m => m.MalzemeId == Siparis.MalzemeId).FirstOrDefault();
                        if (Siparis.Id == 0 && malzeme == null)
                            return BadRequest("Malzeme bulunamadı.");

                        // A bill counts as open when Kapatildi is null or false. If several match,
                        // the first one is used.
                        var ADISYON = erp.RestaurantAdisyonlar.Where(f => f.Kapatildi != true && f.MasaId == Siparis.MasaId).FirstOrDefault();

                        if (ADISYON == null)
                        {
                            ADISYON = new RestaurantAdisyonlar();
                            ADISYON.Kapatildi = false;
                            ADISYON.MasaId = Siparis.MasaId;
                            ADISYON.AdisyonAcanKullaniciAdi = user.AdiSoyadi;
                            ADISYON.AdisyonAcanKullaniciId = user.ID;
                            ADISYON.AcilisZaman = DateTime.Now;
                            erp.RestaurantAdisyonlar.Add(ADISYON);
                            // A person count of 0 or below in the request becomes 1.
                            ADISYON.KisiSayisi = Siparis.KisiSayisi > 0 ? Siparis.KisiSayisi : 1;
                        }
                        else
                        {
                            // A stored count of 1 or more is kept. It is replaced only when it is
                            // null or below 1.
                            if (ADISYON.KisiSayisi == null || ADISYON.KisiSayisi < 1)
                                ADISYON.KisiSayisi = Siparis.KisiSayisi > 0 ? Siparis.KisiSayisi : 1;
                        }

                        // Saved here so a newly added bill gets its Id before lines reference it
                        // through AdisyonId.
                        erp.SaveChanges();

                        if (Siparis.Id == 0)
                        {
                            RestaurantAdisyonDetay detay = new RestaurantAdisyonDetay();
                            detay.Miktar = Siparis.Miktar;
                            detay.KdvOran = malzeme.Kdv.GetValueOrDefault();
                            detay.MalzemeId = malzeme.MalzemeId;
                            // Net unit price for the material and the user's active company,
                            // derived by the helper from the requested price.
                            decimal fis = RestaurantMobilOrderHelper.GetRestaurantFiyatNet(malzeme, user.AktifSirket, erp, erpSistem, Siparis.Fiyat);
                            detay.Fiyat = fis;
                            // Clamps the discount to 0–100. For example, -5 becomes 0 and 150
                            // becomes 100.
                            decimal ind = Siparis.IndirimOran < 0 ? 0 : Siparis.IndirimOran > 100 ? 100 : Siparis.IndirimOran;
                            // Example: price 50, quantity 2, discount 10 and VAT 8. Then topTut is
                            // 100, indTut is 10, the net is 90, kdvTut is 90/100*8 = 7.2, and
                            // Genel is 97.2.
                            decimal topTut = fis * detay.Miktar.Value;
                            decimal indTut = (topTut / 100) * ind;
                            decimal netAmk = topTut - indTut;
                            decimal kdvi = netAmk / 100;
                            decimal kdvTut = kdvi * malzeme.Kdv.GetValueOrDefault();

                            detay.Net = netAmk;
                            detay.Genel = netAmk + kdvTut;
                            detay.AdisyonId = ADISYON.Id;
                            detay.IndirimOran = ind;
                            detay.IndirimTutar = indTut;
                            detay.IndirimAciklama = "";
                            // Optional assignments are wrapped individually, so a failure in one
                            // leaves the rest of the line unaffected.
                            try { detay.KdvTutar = kdvTut; } catch { }
                            try
                            {
                                detay.Secenek = "";
                                // The request value replaces the empty default even when it is
                                // null.
                                detay.Secenek = Siparis.Secenek;
                            }
                            catch { }
                            // The explicit note wins when it has non-whitespace text, otherwise
                            // Ozellik1 is used. The same rule applies to notes 2 and 3.
                            try { detay.OzellikAciklama = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama) ? Siparis.Ozellik1 : Siparis.OzellikAciklama; } catch { }
                            try { detay.OzellikAciklama2 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama2) ? Siparis.Ozellik2 : Siparis.OzellikAciklama2; } catch { }
                            try { detay.OzellikAciklama3 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama3) ? Siparis.Ozellik3 : Siparis.OzellikAciklama3; } catch { }
                            detay.EklemeZamani = DateTime.Now;
                            detay.EkleyenKullaniciAdi = user.AdiSoyadi;
                            detay.EkleyenKullanici = user.ID;
                            erp.RestaurantAdisyonDetay.Add(detay);
                            // Second save, so detay.Id exists before the log entry references it.
                            erp.SaveChanges();
                            try
                            {
                                var logIslem = string.Format("Restaurant sipariş eklendi. MasaId:{0} MalzemeId:{1}", Siparis.MasaId, Siparis.MalzemeId);
                                var logDetay = string.Format("Restaurant sipariş eklendi. AdisyonId:{0} SatirId:{1} ", ADISYON.Id, detay.Id)
                                    + string.Format("MasaId:{0} Malzeme:{1} ", Siparis.MasaId, malzeme != null ? malzeme.Kodu + " - " + malzeme.Adi : Siparis.MalzemeId.ToString())
                                    + string.Format("Miktar:{0:N2} FiyatNet:{1:N2} Genel:{2:N2}", Siparis.Miktar, detay.Fiyat.GetValueOrDefault(), detay.Genel.GetValueOrDefault());
                                // A failed log write is swallowed, because the line is already
                                // saved and the caller still gets Ok.
                                Erp.LogEkle(logIslem, logDetay, 99, 1, detay.Id, false, false, true, user, user.AktifSirket, erp);
                            }
                            catch { }

                        }
                        else
                        {
                            // Update path. The line is found by its own Id alone.
                            var detay = erp.RestaurantAdisyonDetay.Where(r => r.Id == Siparis.Id).FirstOrDefault();
                            if (detay == null)
                                return BadRequest("Sipariş bulunamadı.");

                            // Old values are captured before any change. The quantity-only test,
                            // the price fallbacks and the kitchen print difference all use them.
                            decimal eskiMiktar = detay.Miktar.GetValueOrDefault();
                            decimal eskiFiyat = detay.Fiyat.GetValueOrDefault();
                            decimal eskiNet = detay.Net.GetValueOrDefault();
                            decimal eskiGenel = detay.Genel.GetValueOrDefault();

                            // When the helper judges that only the quantity changed, it rescales
                            // the stored totals in proportion instead of recomputing them from a
                            // price.
                            if (RestaurantMobilOrderHelper.IsMiktarOnlyUpdate(eskiMiktar, Siparis.Miktar, eskiGenel, Siparis.Fiyat))
                            {
                                RestaurantMobilOrderHelper.ApplyDetayMiktarOransal(detay, eskiMiktar, Siparis.Miktar);
                                // Unlike the full update, a null Secenek keeps the stored value.
                                try { detay.Secenek = Siparis.Secenek ?? detay.Secenek; } catch { }
                                try { detay.OzellikAciklama = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama) ? Siparis.Ozellik1 : Siparis.OzellikAciklama; } catch { }
                                try { detay.OzellikAciklama2 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama2) ? Siparis.Ozellik2 : Siparis.OzellikAciklama2; } catch { }
                                try { detay.OzellikAciklama3 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama3) ? Siparis.Ozellik3 : Siparis.OzellikAciklama3; } catch { }
                                erp.SaveChanges();
                                // Runs after the save so the print queue sees the new quantity.
                                // Print failures do not fail the request.
                                try { QueueMutfakMiktarPrint(erp, detay, eskiMiktar, Siparis.Miktar, user); } catch { }
                                try
                                {
                                    var logIslemM = string.Format("Restaurant sipariş miktarı güncellendi. SatirId:{0} MasaId:{1}", Siparis.Id, Siparis.MasaId);
                                    var logDetayM = string.Format("Miktar {0:N2} → {1:N2}. ", eskiMiktar, Siparis.Miktar)
                                        + string.Format("Genel:{0:N2} FiyatNet:{1:N2}", detay.Genel.GetValueOrDefault(), detay.Fiyat.GetValueOrDefault());
                                    Erp.LogEkle(logIslemM, logDetayM, 99, 1, detay.Id, false, true, false, user, user.AktifSirket, erp);
                                }
                                catch { }
                            }
                            else
                            {
                                // A full update recomputes everything from the material, so the
                                // material must exist.
                                if (malzeme == null)
                                    return BadRequest("Malzeme bulunamadı.");
                                detay.Miktar = Siparis.Miktar;
                                detay.KdvOran = malzeme.Kdv.GetValueOrDefault();
                                detay.MalzemeId = malzeme.MalzemeId;
                                // Fallback chain for the unit price: the helper's price, then the
                                // old unit price, then old net divided by old quantity, then old
                                // gross per unit with VAT removed, then the requested price. Each
                                // step runs only while fis is still 0 or below.
                                decimal fis = RestaurantMobilOrderHelper.GetRestaurantFiyatNet(malzeme, user.AktifSirket, erp, erpSistem, Siparis.Fiyat);
                                if (fis <= 0 && eskiFiyat > 0)
                                    fis = eskiFiyat;
                                if (fis <= 0 && eskiNet > 0 && eskiMiktar > 0)
                                    fis = eskiNet / eskiMiktar;
                                // Example: old gross 108, old quantity 2 and VAT 8 give 54 per
                                // unit, and 54 / 1.08 = 50 net.
                                if (fis <= 0 && eskiGenel > 0 && eskiMiktar > 0)
                                {
                                    decimal kdvTutTake = eskiGenel / eskiMiktar;
                                    decimal kdvTake = malzeme.Kdv.GetValueOrDefault();
                                    if (kdvTake > 0)
                                        fis = kdvTutTake / (1 + kdvTake / 100m);
                                    else
                                        fis = kdvTutTake;
                                }
                                // Last resort. If the requested price equals the old gross per
                                // unit within 0.01, it is treated as VAT-inclusive and reduced.
                                // For example, 54 with VAT 8 becomes 50. Otherwise it is taken as
                                // net.
                                if (fis <= 0 && Siparis.Fiyat > 0)
                                {
                                    decimal tut = Siparis.Fiyat;
                                    if (eskiGenel > 0 && eskiMiktar > 0)
                                    {
                                        decimal eskiGenelPb = eskiGenel / eskiMiktar;
                                        decimal kdvY = malzeme.Kdv.GetValueOrDefault();
                                        if (kdvY > 0 && Math.Abs(Siparis.Fiyat - eskiGenelPb) < 0.01m)
                                            tut = Siparis.Fiyat / (1 + kdvY / 100m);
                                    }
                                    fis = tut;
                                }
                                // Stays 0 or below when every fallback fails, which gives zero
                                // totals below.
                                detay.Fiyat = fis;
                                // Same clamp and total formula as for a new line, but based on the
                                // resolved price.
                                decimal ind = Siparis.IndirimOran < 0 ? 0 : Siparis.IndirimOran > 100 ? 100 : Siparis.IndirimOran;
                                decimal topTut = detay.Fiyat.GetValueOrDefault() * detay.Miktar.GetValueOrDefault();
                                decimal indTut = (topTut / 100) * ind;
                                decimal netAmk = topTut - indTut;
                                decimal kdvi = netAmk / 100;
                                decimal kdvTut = kdvi * malzeme.Kdv.GetValueOrDefault();

                                detay.IndirimOran = ind;
                                detay.IndirimTutar = indTut;
                                detay.Genel = netAmk + kdvTut;
                                detay.Net = netAmk;
                                // Moves the line to the table's current open bill.
                                detay.AdisyonId = ADISYON.Id;
                                // Here Secenek is overwritten with the request value, even when
                                // that value is null.
                                try { detay.Secenek = ""; detay.Secenek = Siparis.Secenek; } catch { }
                                try { detay.OzellikAciklama = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama) ? Siparis.Ozellik1 : Siparis.OzellikAciklama; } catch { }
                                try { detay.OzellikAciklama2 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama2) ? Siparis.Ozellik2 : Siparis.OzellikAciklama2; } catch { }
                                try { detay.OzellikAciklama3 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama3) ? Siparis.Ozellik3 : Siparis.OzellikAciklama3; } catch { }
                                try { detay.KdvTutar = kdvTut; } catch { }

                                erp.SaveChanges();
                                // Queues a kitchen print for the quantity difference, as in the
                                // quantity-only branch.
                                try { QueueMutfakMiktarPrint(erp, detay, eskiMiktar, Siparis.Miktar, user); } catch { }
                                try
                                {
                                    var logIslem = string.Format("Restaurant sipariş güncellendi. SatirId:{0} MasaId:{1}", Siparis.Id, Siparis.MasaId);
                                    var logDetay = string.Format("Restaurant sipariş güncellendi. AdisyonId:{0} SatirId:{1} ", ADISYON.Id, detay.Id)
                                        + string.Format("MasaId:{0} Malzeme:{1} ", Siparis.MasaId, malzeme != null ? malzeme.Kodu + " - " + malzeme.Adi : Siparis.MalzemeId.ToString())
                                        + string.Format("Miktar:{0:N2} FiyatNet:{1:N2} Genel:{2:N2}", Siparis.Miktar, detay.Fiyat.GetValueOrDefault(), detay.Genel.GetValueOrDefault());
                                    Erp.LogEkle(logIslem, logDetay, 99, 1, detay.Id, false, true, false, user, user.AktifSirket, erp);
                                }
                                catch { }
                            }
                        }

                        // Both the add path and the update path end with the same success message.
                        return Ok("Kayıt edildi.");
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // Errors thrown before the user and contexts are taken from auth are not
                    // logged.
                    if (user != null && erp != null)
                        Log.Error(ex, "RestOrderV1Controller Post Hata");
                }
                catch { }
                // The caller gets only a generic message, never the exception details.
                return BadRequest("Hata Oluştu!");
            }
        }

        /// <summary>
        /// Mevcut satırda yalnız miktar artırıldı/düşürüldüyse mutfak fişi kuyruğu (POST güncelle).
        /// </summary>
        private static void QueueMutfakMiktarPrint(Erp_EntitiyEntities erp, RestaurantAdisyonDetay detay, decimal eskiMiktar, decimal yeniMiktar, Kullanicilar user)
        {
            // A null line means there is nothing to print.
            if (detay == null)
                return;
            // The helper may mark the line as written to the kitchen when it is already queued
            // there. Lines never sent to the kitchen get no print.
            RestaurantMobilOrderHelper.EnsureMutfakYazildiIfKitchenQueued(erp, detay);
            if (!detay.MutfakYazildi.GetValueOrDefault())
                return;
            // Example: going from 2 to 5 queues a revision for 3, and going from 5 to 2 queues a
            // cancellation for 3 with the reduced-quantity reason. An unchanged quantity queues
            // nothing.
            if (yeniMiktar > eskiMiktar)
                RestaurantAdisyonOperationsHelper.QueuePrintRevize(erp, detay.Id, yeniMiktar - eskiMiktar, user);
            else if (yeniMiktar < eskiMiktar)
                RestaurantAdisyonOperationsHelper.QueuePrintIptal(erp, detay.Id, eskiMiktar - yeniMiktar, "ÜRÜN MİKTARI DÜŞÜRÜLDÜ", user);
        }

        /// <summary>
        /// Rewrites only the three feature notes of an existing line. Quantity, price and totals
        /// stay as stored.
        /// </summary>
        public IHttpActionResult PostDetails([FromBody] RestaurantSiparis Siparis)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);
            try
            {
                using (auth.ErpSistem)
                {
                    using (auth.Erp)
                    {
                        var erp = auth.Erp;
                        var user = auth.User;
                        // If no line has this Id, the next statement throws, and the catch below
                        // returns the generic error.
                        var detay = erp.RestaurantAdisyonDetay.Where(r => r.Id == Siparis.Id).FirstOrDefault();
                        // Uses the same preference as Post: the explicit note first, the Ozellik
                        // value otherwise.
                        detay.OzellikAciklama = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama) ? Siparis.Ozellik1 : Siparis.OzellikAciklama;
                        detay.OzellikAciklama2 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama2) ? Siparis.Ozellik2 : Siparis.OzellikAciklama2;
                        detay.OzellikAciklama3 = string.IsNullOrWhiteSpace(Siparis.OzellikAciklama3) ? Siparis.Ozellik3 : Siparis.OzellikAciklama3;


                        erp.SaveChanges();

                        try
                        {
                            var logIslem = string.Format("Restaurant sipariş detay güncellendi. SatirId:{0}", Siparis.Id);
                            var logDetay = string.Format("Restaurant sipariş detay güncellendi. SatirId:{0} ", Siparis.Id)
                                + "Ozellik1:" + detay.OzellikAciklama + " Ozellik2:" + detay.OzellikAciklama2 + " Ozellik3:" + detay.OzellikAciklama3;
                            // The notes are already saved, so a failed log write is ignored.
                            Erp.LogEkle(logIslem, logDetay, 99, 1, detay.Id, false, true, false, user, user.AktifSirket, erp);
                        }
                        catch { }

                        return Ok("Kayıt edildi.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike Post, this handler logs every caught exception without checking how far
                // the request got.
                try { Log.Error(ex, "RestOrderV1Controller PostDetails Hata"); } catch { }
                return BadRequest("Hata Oluştu!");
            }
        }


    }
}
