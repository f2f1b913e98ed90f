/*
 * Authenticated Web API endpoints that let a user create, update or delete their own requests
 * (Talepler) and set a request's approval state, all limited to the caller's company. Each action
 * first calls AuthenticationHelper.AuthenticateAndSetupDatabase and returns its error response
 * when that fails. Otherwise it works through the ERP context the call supplies and disposes both
 * contexts when the action ends. Ownership and approval are checked before any write, then changes
 * are saved, and create, update and status changes are recorded through Erp.LogEkle using the same
 * context.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Erp;
using RenraLix.Models.Talep;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public class TalepController : ApiController
    {
        #region Talepleri listeleme
        #endregion

        #region Mobilden gelen talepi silme
        /// <summary>
        /// Deletes a request only when it belongs to the caller's company, was created by the
        /// caller and is not approved. The checks run in that order, so a missing or
        /// foreign-company record reports not found before ownership is tested.
        /// </summary>
        public IHttpActionResult DeleteMobilErpId(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts come from the authentication result and are disposed when the method
            // returns.
            using var erpSistem = authResult.ErpSistem;
            using var erp = authResult.Erp;

            var talepEntity = erp.Talepler.Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.Id == id).FirstOrDefault();
            if (talepEntity == null)
                return BadRequest("Silinecek Talep Bulunamadı.");

            if (talepEntity.TalepEdenKullaniciId != authResult.User.ID)
                return BadRequest("Talep Eden Kullanıcı Değilsiniz.Talep Silinemez!!.");

            // A null approval flag counts as not approved, so such a request can still be deleted.
            if (talepEntity.Onaylandi.GetValueOrDefault())
            {
                return BadRequest("Talep Onaylanmış.Talep Silinemez!!.");
            }



            erp.Talepler.Remove(talepEntity);
            erp.SaveChanges();
            return Ok();
        }

        #endregion

        #region Talep Ekleme Veya Güncelleme Desktop'taki Talep Olarak Ekleme
        /// <summary>
        /// Creates a request when no record with request.Id exists in the caller's company, and
        /// otherwise updates it under the same owner and approval rules as deletion; returns the
        /// record's Id.
        /// </summary>
        public IHttpActionResult PostTalepEkleVeyaGuncelle([FromBody] PostTalepEkleVeyaGuncelleRequest request)
        {


            // Default unit multiplier, kept unless the chosen unit slot and the material below
            // supply another.
            int ck = 1;

            // Auth
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using var erpSistem = authResult.ErpSistem;
            using var erp = authResult.Erp;

            // When no warehouse has the given code, this yields the ID type's default value, which
            // is then stored as AmbarId.
            var ambarId = erp.MalzemeAmbarlari.Where(x => x.AmbarKodu == request.AmbarKodu).Select(x => x.ID).FirstOrDefault();

            ErpEntityLibrary.Talepler talepEntity = null;
            bool yeniKayit = false;

            // An Id of 0, or one belonging to another company, finds nothing and falls through to
            // creating a new record.
            talepEntity = erp.Talepler.Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.Id == request.Id).FirstOrDefault();
            // Yeni kayıt oluştur
            if (talepEntity == null)
            {
                yeniKayit = true;
                talepEntity = new ErpEntityLibrary.Talepler
                {
                    SirketKodu = authResult.Company.SirketKodu,
                    OnaylananMiktar = 0
                };
                // Added before its properties are set; the context tracks the entity, so the
                // assignments below are still saved.
                erp.Talepler.Add(talepEntity);
            }
            else
            {
                if (talepEntity.TalepEdenKullaniciId != authResult.User.ID)
                    return BadRequest("Talep Eden Kullanıcı Değilsiniz.Talep Güncellenemez!!.");

                if (talepEntity.Onaylandi.GetValueOrDefault())
                    return BadRequest("Talep Onaylanmış.Talep Güncellenemez!!.");
            }

            // Set properties
            talepEntity.Aciklama = request.Aciklama;
            talepEntity.AmbarId = ambarId;
            talepEntity.Birim = request.Brm;
            talepEntity.IsteyenCariId = request.CariId;
            talepEntity.KalemAciklama = request.KalemAciklama;
            talepEntity.MalzemeId = request.MalzemeId;
            talepEntity.No = request.No;
            // For updates this equals the existing owner, already checked above; for new records
            // it makes the caller the owner.
            talepEntity.TalepEdenKullaniciId = authResult.User.ID;
            talepEntity.TalepFiyat = request.Fiyat;
            talepEntity.Tarih = request.Tarih;
            talepEntity.TalepMiktari = request.Miktar;
            talepEntity.BrmSira = request.BrmSira;
            talepEntity.BrmCarpan = ck;
            talepEntity.Turu = 1;
            talepEntity.ProjeId = request.ProjeId;
            var Brmmalzeme = erp.Malzemeler.Where(m => m.MalzemeId == talepEntity.MalzemeId).FirstOrDefault();

            if (Brmmalzeme != null)
            {
                // Unit slots 2, 3 and 4 take their multiplier from the material, e.g. BrmSira 3
                // with Brm3Carpan 12 stores 12. Slot 1, any other value, or a material that is not
                // found keeps 1.
                if (talepEntity.BrmSira == 2)
                {
                    talepEntity.BrmCarpan = Brmmalzeme.Brm2Carpan;
                }
                else if (talepEntity.BrmSira == 3)
                {
                    talepEntity.BrmCarpan = Brmmalzeme.Brm3Carpan;
                }
                else if (talepEntity.BrmSira == 4)
                {
                    talepEntity.BrmCarpan = Brmmalzeme.Brm4Carpan;
                }
            }

            // Saved before logging so the Id passed to the log belongs to the stored record.
            erp.SaveChanges();

            // Log kaydet
            string tarih = talepEntity.Tarih.HasValue
                ? talepEntity.Tarih.Value.ToString("dd.MM.yyyy")
                : "";

            // Yeni kayıt için tüm değerlerle log
            if (yeniKayit)
            {
                var logBaslik1 = $"Talep Ekledi. Talep No : {talepEntity.No}";
                // Headline and description differ only in that the description adds the date,
                // which is an empty string when Tarih has no value.
                var logAciklama1 = $"Talep Ekledi. Talep No : {talepEntity.No} Tarihi: {tarih}";
                Erp.LogEkle(logBaslik1, logAciklama1, 42, 1, talepEntity.Id,
                    false, false, true, // Ekleme
                    authResult.User, authResult.Company.SirketKodu, authResult.Erp);
            }
            else
            {
                // Güncelleme logu
                var logBaslik2 = $"Talep Değiştirdi. Talep No : {talepEntity.No}";
                var logAciklama2 = $"Talep Değiştirdi. Talep No : {talepEntity.No} Tarihi: {tarih}";
                Erp.LogEkle(logBaslik2, logAciklama2, 42, 1, talepEntity.Id,
                    false, true, false, // Güncelleme
                    authResult.User, authResult.Company.SirketKodu, authResult.Erp);
            }
            // Talep ID'sini döndür
            return Ok(talepEntity.Id);
        }
        #endregion

        #region Talep Durum Onaylandi Guncelleme
        /// <summary>
        /// Sets or clears a request's approval within the caller's company. Unlike delete and
        /// update, it does not compare the caller with the requester or check the current approval
        /// state.
        /// </summary>
        [HttpPut]
        public IHttpActionResult PutTalepDurumGuncelleme(
            [FromBody] PutTalepDurumGuncelleRequest request)
        {
            // Parameter validation
            if (request == null || request.Id <= 0)
                return BadRequest("Talep Id'si girilmelidir.");

            // Auth
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using var erpSistem = authResult.ErpSistem;
            using var erp = authResult.Erp;

            // Talebi bul
            var talep = erp.Talepler
                .FirstOrDefault(x => x.Id == request.Id && x.SirketKodu == authResult.Company.SirketKodu);

            if (talep == null)
                return BadRequest("Talep bulunamadı.");




            // Onay durumuna göre güncelle
            if (request.Onaylandi)
            {
                // Approval copies the requested quantity and price as the approved values and
                // records who approved and when.
                talep.Onaylandi = true;
                talep.OnaylananMiktar = talep.TalepMiktari;
                talep.Onaylayan = authResult.User.AdiSoyadi;
                talep.OnayliFiyat = talep.TalepFiyat;
                talep.OnayZamani = DateTime.Now;
               
            }
            else
            {
                // Rejection zeroes the approved quantity and price but still stamps the caller's
                // name and the time, so OnayZamani marks the latest decision either way.
                talep.Onaylayan = authResult.User.AdiSoyadi;
                talep.Onaylandi = false;
                talep.OnaylananMiktar = 0;
                talep.OnayliFiyat = 0;
                talep.OnayZamani = DateTime.Now;
              
            }

            // If SaveChanges throws, execution never reaches the log call below, so no entry is
            // written for an unsaved change.
            erp.SaveChanges();

            // Log kaydet
            string durum = request.Onaylandi ? "Onaylandı" : "Onaylanmadı";
            var logBaslik = $"Talep Durum Değiştirdi. Talep No : {talep.No} Durum: {durum}";
            var logAciklama = $"Talep Durum Değiştirdi. Talep No : {talep.No} Durum: {durum}";

            // Logged with the same flag pattern as an update in PostTalepEkleVeyaGuncelle.
            Erp.LogEkle(logBaslik, logAciklama, 42, 1, talep.Id,
                false, true, false, // Güncelleme tipi
                authResult.User, authResult.Company.SirketKodu, authResult.Erp);

            return Ok();
        }
        #endregion
    }
}
