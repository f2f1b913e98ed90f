/*
 * Exposes HTTP actions that list, fetch, create or update, and delete carrier personnel and
 * carrier firm records for the caller's company. Every action first calls
 * AuthenticationHelper.AuthenticateAndSetupDatabase and returns that helper's error response when
 * authentication fails. On success, the result supplies the company code, the user and two
 * database contexts, which are disposed when the action ends. Every read and lookup is filtered by
 * the company's SirketKodu, so no action returns, changes or removes a record from another
 * company. Create and update share one action per entity, chosen by whether the request Id is
 * zero, and write a log entry after saving.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Irsaliye;
using RenraLix.Utilities;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Holds two parallel sets of four actions, one for carrier personnel and one for carrier
    /// firms; the class has no fields, so each action works only from its own request and
    /// authentication result.
    /// </summary>
    public class TasiyiciController : ApiController
    {
        #region TÜM TAŞIYICI PERSONELLERİ
        /// <summary>
        /// Tüm Taşıyıcı Personelleri Getirir
        /// </summary>
        public IHttpActionResult GetAllTasiyiciPersonel()
        {
            // Authentication must run before any database access, because the contexts used below
            // come from its result; a failed result short-circuits with the helper's own error
            // response.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed on leaving this block, early returns included, so every
            // query has to be executed before the action returns.
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Only rows whose Aktif is exactly true are listed, so a null Aktif is excluded
                // along with false. The projection to an anonymous type limits each item to five
                // fields.
                var q = erp.TasiyiciPersoneller.Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.Aktif == true)
                                      .Select(kul => new
                                      {
                                          Id = kul.Id,
                                          Adi = kul.Adi,
                                          Soyadi = kul.Soyadi,
                                          Plaka = kul.Plaka,
                                          TckNo = kul.TckNo
                                      });

                // ToList runs the query while the context is still open; handing the unexecuted
                // query to Ok would defer execution until serialization, after the context has
                // been disposed.
                return Ok(q.ToList());
            }
        }

        /// <summary>
        /// Id Göre Taşıyıcı Personel Getirir
        /// </summary>
        /// <returns>Taşıyıcı Personelleri getirir</returns>
        public IHttpActionResult GetTasiyiciPersonel(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Unlike the list, this lookup ignores Aktif, so inactive personnel can still be
                // fetched by Id. The null-coalescing maps nullable columns to plain DTO values: a
                // stored null Aktif becomes false, and a null Dara or OnTanimliCariId becomes 0.
                var q = erp.TasiyiciPersoneller.Where(x => x.Id == id && x.SirketKodu == authResult.Company.SirketKodu)
                                      .Select(kul => new TasiyiciPersonelDto
                                      {
                                          Id = kul.Id,
                                          Adi = kul.Adi,
                                          Soyadi = kul.Soyadi,
                                          Plaka = kul.Plaka,
                                          TckNo = kul.TckNo,
                                          Aktif = kul.Aktif ?? false,
                                          Dara = kul.Dara ?? 0,
                                          Tel = kul.Tel,
                                          OnTanimliCariId = kul.OnTanimliCariId ?? 0,
                                      });

                // An Id that does not exist or belongs to another company gives Ok with null
                // content rather than a not-found error.
                return Ok(q.FirstOrDefault());
            }
        }
        /// <summary>
        /// Taşıyıcı Personel Oluşturur
        /// </summary>
        /// <returns>Hatayı veya Ok Bilgisini Geri döndürür</returns>
        public IHttpActionResult CreateOrUpdateTasiyiciPersonel([FromBody] TasiyiciPersonelDto request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                TasiyiciPersoneller TasiyiciPersonel = null;

                // An Id of 0 selects an insert; any other value is treated as an update of an
                // existing row.
                bool isNew = (request.Id == 0);

                if (isNew)
                {
                    // The new entity is added to the set before its fields are filled; Entity
                    // Framework tracks it as Added, and SaveChanges writes the values assigned
                    // below.
                    TasiyiciPersonel = new TasiyiciPersoneller();
                    authResult.Erp.TasiyiciPersoneller.Add(TasiyiciPersonel);
                }
                else
                {
                    // The company filter makes an Id from another company behave like a missing
                    // one, so the request gets BadRequest and the other company's record stays
                    // untouched.
                    TasiyiciPersonel = authResult.Erp.TasiyiciPersoneller
                                                .FirstOrDefault(x => x.Id == request.Id
                                                && x.SirketKodu == authResult.Company.SirketKodu);

                    if (TasiyiciPersonel == null)
                        return BadRequest("Taşıyıcı Personel bulunamadı.");

                    // Marking the entry Modified makes SaveChanges write every mapped column, not
                    // only those whose values differ.
                    authResult.Erp.Entry(TasiyiciPersonel).State = System.Data.Entity.EntityState.Modified;
                }

                // The company code always comes from the authenticated company and never from the
                // request, so a record cannot be moved to another company. Every other field is
                // copied as sent, so a string left null in the request overwrites the stored value
                // with null.
                TasiyiciPersonel.SirketKodu = authResult.Company.SirketKodu;
                TasiyiciPersonel.TckNo = request.TckNo;
                TasiyiciPersonel.Adi = request.Adi;
                TasiyiciPersonel.Soyadi = request.Soyadi;
                TasiyiciPersonel.Tel = request.Tel;
                TasiyiciPersonel.Plaka = request.Plaka;
                TasiyiciPersonel.Aktif = request.Aktif;
                TasiyiciPersonel.Dara = request.Dara;
                TasiyiciPersonel.OnTanimliCariId = request.OnTanimliCariId;
                
                // Saving comes before logging: if the save throws, the exception leaves the action
                // and no log entry is written. The log text below reads the Id from the saved
                // entity.
                authResult.Erp.SaveChanges();


                // Any exception while building or writing the log is swallowed, so the action
                // still returns Ok once the save has succeeded.
                try
                {
                    if (isNew)
                    {
                        // The title is built by concatenation and the detail by interpolation, and
                        // only the detail includes the Id. A null Adi, Soyadi or Plaka appears as
                        // empty text in both strings.
                        var logBaslik = "Taşıyıcı Personel Ekledi. Adı: " + TasiyiciPersonel.Adi + " " + TasiyiciPersonel.Soyadi + " Plaka: " + TasiyiciPersonel.Plaka;
                        var logDetay = $"Taşıyıcı Personel Ekledi. Id: {TasiyiciPersonel.Id} Adı: {TasiyiciPersonel.Adi} {TasiyiciPersonel.Soyadi} Plaka: {TasiyiciPersonel.Plaka}";

                        // Both branches pass the same log type and level and differ only in the
                        // text and in which of the deleted, changed and new flags is true; the
                        // last three arguments pass the user, company code and context.
                        Erp.LogEkle(logBaslik,                //@LOGBASLIK
                                        logDetay,                 //@LOGDETAY
                                        17,                       //@LOGTURU
                                        1,                        //@LOGSEVIYE 
                                        TasiyiciPersonel.Id,   //@ILGILIKAYITID
                                        false,                    //@SILINENKAYIT
                                        false,                    //@DEGISENKAYIT
                                        true,                     //@YENIKAYIT
                                        authResult.User,
                                        authResult.Company.SirketKodu,
                                        authResult.Erp);
                    }
                    else
                    {
                        // Matches the insert branch except for the verb, with the changed-record
                        // flag set instead of the new-record flag below.
                        var logBaslik = "Taşıyıcı Personel Değiştirdi. Adı: " + TasiyiciPersonel.Adi + " " + TasiyiciPersonel.Soyadi + " Plaka: " + TasiyiciPersonel.Plaka;
                        var logDetay = $"Taşıyıcı Personel Değiştirdi. Id: {TasiyiciPersonel.Id} Adı: {TasiyiciPersonel.Adi} {TasiyiciPersonel.Soyadi} Plaka: {TasiyiciPersonel.Plaka}";

                        Erp.LogEkle(logBaslik,                //@LOGBASLIK
                                        logDetay,                 //@LOGDETAY
                                        17,                       //@LOGTURU
                                        1,                        //@LOGSEVIYE 
                                        TasiyiciPersonel.Id,      //@ILGILIKAYITID
                                        false,                    //@SILINENKAYIT
                                        true,                     //@DEGISENKAYIT
                                        false,                    //@YENIKAYIT
                                        authResult.User,
                                        authResult.Company.SirketKodu,
                                        authResult.Erp);
                    }
                }
                catch { }




                // Ok carries no body, so the caller gets no Id back, even for a newly created
                // record.
                return Ok();

            }
        }
        /// <summary>
        /// Taşıyıcı Personel Siler
        /// </summary>
        /// <returns>Hatayı veya Ok Bilgisini Geri döndürür</returns>
        public IHttpActionResult RemoveTasiyiciPersonel([FromUri] int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Deletion uses the same company-scoped lookup as update, so an Id from another
                // company is reported as not found.
                var TasiyiciPersonel = authResult.Erp.TasiyiciPersoneller
                                            .FirstOrDefault(x => x.Id == id
                                            && x.SirketKodu == authResult.Company.SirketKodu);

                if (TasiyiciPersonel == null)
                    return BadRequest("Taşıyıcı Personel bulunamadı.");

                // The row is removed outright rather than having Aktif cleared, and unlike create
                // and update, deletion writes no log entry.
                authResult.Erp.TasiyiciPersoneller.Remove(TasiyiciPersonel);
                authResult.Erp.SaveChanges();

                return Ok();
            }
        }

        #endregion






        #region T A Ş I Y I C I  F İ R M A


        /// <summary>
        /// Tüm Taşıyıcı Firmaları Getirir
        /// </summary>
        public IHttpActionResult GetAllTasiyiciFirma()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Uses the same active-only, company-scoped filter as the personnel list, but
                // returns only Id, Adi and Kodu.
                var q = erp.TasiyiciFirma.Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.Aktif == true)
                                      .Select(kul => new
                                      {
                                          Id = kul.Id,
                                          Adi = kul.Adi,
                                          Kodu = kul.Kodu,
                                      });

                // The query is executed here, before the context is disposed, for the same reason
                // as in the personnel list.
                return Ok(q.ToList());
            }
        }

        /// <summary>
        /// Id Göre Taşıyıcı Firma Getirir
        /// </summary>
        /// <returns>Taşıyıcı Firmaları getirir</returns>
        public IHttpActionResult GetTasiyiciFirma(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Inactive firms can be fetched by Id. Only Aktif is null-coalesced; the other
                // fields pass through as stored, nulls included.
                var q = erp.TasiyiciFirma.Where(x => x.Id == id && x.SirketKodu == authResult.Company.SirketKodu)
                                      .Select(kul => new TasiyiciFirmaDto
                                      {
                                          Id = kul.Id,
                                          Adi = kul.Adi,
                                          Aktif = kul.Aktif ?? false,
                                          Adres = kul.Adres,
                                          CepTel = kul.CepTel,
                                          Il = kul.Il,
                                          Ilce = kul.Ilce,
                                          Kodu = kul.Kodu,
                                          OnTanimliTasiciPersonelKodu = kul.OnTanimliTasiciPersonelKodu,
                                          VergiDaire = kul.VergiDaire,
                                          VergiNo = kul.VergiNo
                                      });

                // A missing Id, or one belonging to another company, yields Ok with null content.
                return Ok(q.FirstOrDefault());
            }
        }
        /// <summary>
        /// Taşıyıcı Firma Oluşturur
        /// </summary>
        /// <returns>Hatayı veya Ok Bilgisini Geri döndürür</returns>
        public IHttpActionResult CreateOrUpdateTasiyiciFirma([FromBody] TasiyiciFirmaDto request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                TasiyiciFirma TasiyiciFirma = null;

                // Follows the same insert-or-update choice as for personnel: an Id of 0 inserts.
                bool isNew = (request.Id == 0);

                if (isNew)
                {
                    TasiyiciFirma = new TasiyiciFirma();
                    authResult.Erp.TasiyiciFirma.Add(TasiyiciFirma);
                }
                else
                {
                    // The lookup is scoped to the caller's company, so an Id from another company
                    // gets BadRequest.
                    TasiyiciFirma = authResult.Erp.TasiyiciFirma
                                                .FirstOrDefault(x => x.Id == request.Id
                                                && x.SirketKodu == authResult.Company.SirketKodu);

                    if (TasiyiciFirma == null)
                        return BadRequest("Taşıyıcı Firma bulunamadı.");

                    // As in the personnel update, every column is written on save.
                    authResult.Erp.Entry(TasiyiciFirma).State = System.Data.Entity.EntityState.Modified;


                }

                // Kodu is taken from the request like the other fields; only SirketKodu comes from
                // the authenticated company, and null strings in the request clear the stored
                // values.
                TasiyiciFirma.Kodu = request.Kodu;
                TasiyiciFirma.SirketKodu = authResult.Company.SirketKodu;
                TasiyiciFirma.Adres = request.Adres;
                TasiyiciFirma.Adi = request.Adi;
                TasiyiciFirma.Aktif = request.Aktif;
                TasiyiciFirma.CepTel = request.CepTel;
                TasiyiciFirma.VergiNo = request.VergiNo;
                TasiyiciFirma.VergiDaire = request.VergiDaire;
                TasiyiciFirma.Il = request.Il;
                TasiyiciFirma.Ilce = request.Ilce;
                TasiyiciFirma.OnTanimliTasiciPersonelKodu = request.OnTanimliTasiciPersonelKodu;

                // The save runs before the log, so a failed save throws out of the action and
                // produces no entry.
                authResult.Erp.SaveChanges();



                // Logging failures are ignored, as for personnel; the title carries Kodu and Adi,
                // and the detail adds the Id.
                try
                {
                    if (isNew)
                    {
                        var logBaslik = "Taşıyıcı Firma Ekledi. Kodu: " + TasiyiciFirma.Kodu + " Adı: " + TasiyiciFirma.Adi;
                        var logDetay = $"Taşıyıcı Firma Ekledi. Id: {TasiyiciFirma.Id} Kodu: {TasiyiciFirma.Kodu} Adı: {TasiyiciFirma.Adi}";

                        Erp.LogEkle(logBaslik,                //@LOGBASLIK
                                        logDetay,                 //@LOGDETAY
                                        17,                       //@LOGTURU
                                        1,                        //@LOGSEVIYE 
                                        TasiyiciFirma.Id,   //@ILGILIKAYITID
                                        false,                    //@SILINENKAYIT
                                        false,                    //@DEGISENKAYIT
                                        true,                     //@YENIKAYIT
                                        authResult.User,
                                        authResult.Company.SirketKodu,
                                        authResult.Erp);
                    }
                    else
                    {
                        var logBaslik = "Taşıyıcı Firma Değiştirdi. Kodu: " + TasiyiciFirma.Kodu + " Adı: " + TasiyiciFirma.Adi;
                        var logDetay = $"Taşıyıcı Firma Değiştirdi. Id: {TasiyiciFirma.Id} Kodu: {TasiyiciFirma.Kodu} Adı: {TasiyiciFirma.Adi}";

                        Erp.LogEkle(logBaslik,                //@LOGBASLIK
                                        logDetay,                 //@LOGDETAY
                                        17,                       //@LOGTURU
                                        1,                        //@LOGSEVIYE 
                                        TasiyiciFirma.Id,      //@ILGILIKAYITID
                                        false,                    //@SILINENKAYIT
                                        true,                     //@DEGISENKAYIT
                                        false,                    //@YENIKAYIT
                                        authResult.User,
                                        authResult.Company.SirketKodu,
                                        authResult.Erp);
                    }
                }
                catch { }





                // Returns Ok without a body for both insert and update.
                return Ok();

            }
        }
        /// <summary>
        /// Taşıyıcı Firma Siler
        /// </summary>
        /// <returns>Hatayı veya Ok Bilgisini Geri döndürür</returns>
        public IHttpActionResult RemoveTasiyiciFirma([FromUri] int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // The lookup is scoped to the caller's company, and a miss gives BadRequest.
                var TasiyiciFirma = authResult.Erp.TasiyiciFirma
                                            .FirstOrDefault(x => x.Id == id
                                            && x.SirketKodu == authResult.Company.SirketKodu);

                if (TasiyiciFirma == null)
                    return BadRequest("Taşıyıcı Firma bulunamadı.");

                // Deletes the row outright and writes no log entry, unlike create and update.
                authResult.Erp.TasiyiciFirma.Remove(TasiyiciFirma);
                authResult.Erp.SaveChanges();

                return Ok();
            }
        }

        #endregion
    }
}
