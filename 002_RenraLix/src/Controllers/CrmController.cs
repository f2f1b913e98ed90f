/*
 * Serves CRM data over HTTP: customer meetings (CrmMusteriGorusme), the follow-up actions tied to
 * a meeting or a registered account (CrmGorusmeAksiyon), and opportunities (CrmFirsatlar). Each
 * resource has a list or read call, a save call that adds when the request Id is 0 and updates
 * otherwise, and a delete call. Every public method runs
 * AuthenticationHelper.AuthenticateAndSetupDatabase first and works through the two contexts in
 * its result, which are disposed when the method ends. Meetings and actions are narrowed by the
 * user's PlasiyerId, and saving a new meeting can also create its first action. Each save writes
 * an Erp.LogEkle entry after SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Crm;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Holds no fields, so nothing carries over between requests; each action builds its state from
    /// its own authentication result.
    /// </summary>
    public class CrmController : ApiController
    {
        /// <summary>
        /// Returns all meetings the user may see, newest Tarih first, as view models with the
        /// account name filled in.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetCrmMusteriGorusmeleri(bool sadecePotansiyelMusteriler = false)
        {
            // On failure the helper's error response is returned before any context is used.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts are disposed when the block exits, whether by the final return or by
            // an early one.
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // A value of 0 means no PlasiyerId restriction. For example,
                // MobilTemsilciKullanimi true and MobilTemsilciId 7 limit the list to meetings
                // with PlasiyerId 7, while MobilTemsilciKullanimi false lists every meeting.
                int plasiyerId = 0;
                if (authResult.User.MobilTemsilciKullanimi == true && authResult.User.MobilTemsilciId.HasValue)
                {
                    plasiyerId = authResult.User.MobilTemsilciId.Value;
                }

                // The SelectMany with DefaultIfEmpty is a left join to Cariler, so meetings with
                // no matching account are kept with car null. CariAdi uses the meeting's own name
                // unless it is null or empty, then the account's Adi, then "". The whole query
                // runs in the database at ToList, and a null PlasiyerId becomes 0.
                var musteriGorusmeleri = erp.CrmMusteriGorusme
                    .SelectMany(x => erp.Cariler.Where(c => c.CariId == x.CariId).DefaultIfEmpty(), (x, car) => new { x, car })
                    .Where(h => plasiyerId == 0 || h.x.PlasiyerId == plasiyerId)
                    .OrderByDescending(h => h.x.Tarih)
                    .Select(h => new CrmMusteriGorusmeViewModel
                    {
                        Id = h.x.Id,
                        Tarih = h.x.Tarih,
                        CariAdi = (h.x.CariAdi != null && h.x.CariAdi != "") ? h.x.CariAdi : (h.car != null ? h.car.Adi : ""),
                        CariKodu = h.x.CariKodu,
                        CariId = h.x.CariId,
                        GorusulenKisi = h.x.GorusulenKisi,
                        GorusmeYapan = h.x.GorusmeYapan,
                        Konu = h.x.Konu,
                        Aciklamalar = h.x.Aciklamalar,
                        CiroHedefi = h.x.CiroHedefi,
                        OnemSeviyesi = h.x.OnemSeviyesi,
                        IletiOnayi = h.x.IletiOnayi,
                        ReferansTuruYazi = h.x.ReferansTuruYazi,
                        Meslek = h.x.Meslek,
                        PlasiyerId = h.x.PlasiyerId ?? 0,
                        Tel = h.x.Tel,
                        Email = h.x.Email,
                        Durumu = h.x.Durumu,
                        SonDurumZamani = h.x.SonDurumZamani,
                        Il = h.x.Il,
                        Ilce = h.x.Ilce,
                        Adres = h.x.Adres,
                        Vkno = h.x.VergiTcNo
                    })
                    .ToList();

                // With no matching rows this returns an empty list, not an error.
                return Ok(musteriGorusmeleri);
            }
        }

        /// <summary>
        /// Adds a meeting when request.Id is 0 and updates the matching one otherwise. On success
        /// it returns Ok with no body.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostCrmMusteriGorusme([FromBody] CrmMusteriGorusmeRequest request)
        {
            // A missing body is rejected before authentication runs.
            if (request == null)
            {
                return BadRequest("Görüşme bilgileri boş olamaz.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Two values are kept on purpose. plasiyerId is stamped on new records whenever
            // MobilTemsilciId is set, but filtrePlasiyerId restricts updates only when
            // MobilTemsilciKullanimi is also true. So a user with id 7 and the flag false creates
            // meetings with PlasiyerId 7 but may update any meeting.
            int plasiyerId = authResult.User.MobilTemsilciId ?? 0;
            int filtrePlasiyerId = 0;
            if (authResult.User.MobilTemsilciKullanimi == true && authResult.User.MobilTemsilciId.HasValue)
            {
                filtrePlasiyerId = authResult.User.MobilTemsilciId.Value;
            }

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                var kullanici = authResult.User;
                bool yeniKayitMi = request.Id == 0;

                CrmMusteriGorusme kayit = new CrmMusteriGorusme();
                if (yeniKayitMi)
                {
                    // The fields below are set only for a new record: Tarih defaults to now, and
                    // the status and the creator fields come from the signed-in user.
                    kayit.Tarih = request.Tarih ?? System.DateTime.Now;
                    kayit.Durumu = "Yeni Kayıt";
                    kayit.KullaniciId = authResult.User.ID;
                    kayit.KullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                    kayit.GorusmeYapan = authResult.User.AdiSoyadi;
                    // The entity is added before its fields are filled in. The context tracks the
                    // object, so the assignments below are still written by SaveChanges.
                    erp.CrmMusteriGorusme.Add(kayit);
                }
                else
                {
                    // A meeting outside the user's PlasiyerId scope is treated the same as a
                    // missing one and gets the same error.
                    kayit = erp.CrmMusteriGorusme.FirstOrDefault(x => x.Id == request.Id && (filtrePlasiyerId == 0 || x.PlasiyerId == filtrePlasiyerId));
                    if (kayit == null)
                    {
                        return BadRequest("Güncellenecek görüşme bulunamadı.");
                    }
                    erp.Entry(kayit).State = System.Data.Entity.EntityState.Modified;
                }

                // Some fields are copied as sent, so a null clears them: CariAdi, IletiOnayi,
                // Aciklamalar, Il, Ilce, Adres and Vkno. The fields using ?? keep their stored
                // value when the request leaves them null.
                kayit.CariAdi = request.CariAdi;
                kayit.IletiOnayi = request.IletiOnayi;
                // PlasiyerId is assigned only when the record is added; an update never moves a
                // meeting to another PlasiyerId.
                kayit.PlasiyerId = yeniKayitMi ? plasiyerId : kayit.PlasiyerId;
                kayit.Tel = request.Tel ?? kayit.Tel;
                kayit.Email = request.Email ?? kayit.Email;
                kayit.ReferansTuruYazi = request.ReferansTuruYazi ?? kayit.ReferansTuruYazi;
                kayit.Meslek = request.Meslek ?? kayit.Meslek;
                kayit.CiroHedefi = request.CiroHedefi ?? kayit.CiroHedefi;
                kayit.OnemSeviyesi = request.OnemSeviyesi ?? kayit.OnemSeviyesi;
                kayit.GorusulenKisi = request.GorusulenKisi ?? kayit.GorusulenKisi;
                kayit.Konu = request.Konu ?? kayit.Konu;
                kayit.Aciklamalar = request.Aciklamalar;
                kayit.Il = request.Il;
                kayit.Ilce = request.Ilce;
                // Vkno is stored trimmed; a null Vkno stays null.
                kayit.VergiTcNo = request.Vkno?.Trim();
                kayit.Adres = request.Adres;
                kayit.Tarih = request.Tarih ?? kayit.Tarih;

                // This save comes first because the initial action and the log entries below read
                // kayit.Id.
                erp.SaveChanges();

                // Joins the non-blank Konu and Aciklamalar with a space. For example, Konu
                // "Teklif" with Aciklamalar "  " gives "Teklif". When both are blank the string is
                // empty and no action is created.
                string ilkNot = string.Join(" ", new string[] { request.Konu, request.Aciklamalar }.Where(s => !string.IsNullOrWhiteSpace(s)));
                if (yeniKayitMi && !string.IsNullOrWhiteSpace(ilkNot))
                {
                    // The initial action is linked to the meeting through CrmGorusmeId, with
                    // CariId 0, and takes its date and GorusmeMemnuniyeti from the saved meeting.
                    var ilkAksiyon = new CrmGorusmeAksiyon
                    {
                        CrmGorusmeId = kayit.Id,
                        CariId = 0,
                        Tarih = kayit.Tarih,
                        AksiyonTipi = "Müşteri Görüşmesi",
                        Aciklama = ilkNot.Trim(),
                        Olusturan = authResult.User.AdiSoyadi,
                        GorusmeMemnuniyeti = kayit.OnemSeviyesi,
                        OlusturmaZamani = DateTime.Now
                    };
                    erp.CrmGorusmeAksiyon.Add(ilkAksiyon);
                    // A second save; if it throws, the meeting from the first save is already
                    // stored.
                    erp.SaveChanges();
                }

                if (yeniKayitMi)
                {
                    string LangAdd = "CRM Müşteri Görüşmesi Ekledi. Cari Adı : " + kayit.CariAdi;
                    string LangTr = "CRM Müşteri Görüşmesi Ekledi. Cari Adı : " + kayit.CariAdi + " Id: " + kayit.Id;
                    // Adds and updates pass different values in the last three boolean arguments.
                    // authResult.Erp is the same object as erp, and it is still open at this
                    // point.
                    Erp.LogEkle(LangAdd, LangTr, 26, 1, kayit.Id, false, false, true, kullanici, authResult.SirketKodu, authResult.Erp);
                }
                else
                {
                    string LangAdd = "CRM Müşteri Görüşmesi Değiştirdi. Cari Adı : " + kayit.CariAdi;
                    string LangTr = "CRM Müşteri Görüşmesi Değiştirdi. Cari Adı : " + kayit.CariAdi + " Id: " + kayit.Id;
                    Erp.LogEkle(LangAdd, LangTr, 26, 1, kayit.Id, false, true, false, kullanici, authResult.SirketKodu, authResult.Erp);
                }

                return Ok();
            }
        }

        /// <summary>
        /// Deletes one meeting together with every action linked to it through CrmGorusmeId.
        /// </summary>
        [HttpDelete]
        public IHttpActionResult RemoveCrmMusteriGorusme(int id)
        {
            // Ids of 0 or below are rejected before authentication.
            if (id <= 0)
            {
                return BadRequest("Geçerli bir görüşme Id giriniz.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                int filtrePlasiyerId = 0;
                if (authResult.User.MobilTemsilciKullanimi == true && authResult.User.MobilTemsilciId.HasValue)
                {
                    filtrePlasiyerId = authResult.User.MobilTemsilciId.Value;
                }

                // Uses the same PlasiyerId scope as the update in PostCrmMusteriGorusme, so a
                // meeting out of scope reads as not found.
                var kayit = erp.CrmMusteriGorusme.FirstOrDefault(x => x.Id == id && (filtrePlasiyerId == 0 || x.PlasiyerId == filtrePlasiyerId));
                if (kayit == null)
                {
                    return BadRequest("Silinecek görüşme bulunamadı.");
                }

                // The linked actions and the meeting are removed in the single SaveChanges below,
                // so no action is left pointing at a deleted meeting.
                var bagliAksiyonlar = erp.CrmGorusmeAksiyon.Where(x => x.CrmGorusmeId == id).ToList();
                if (bagliAksiyonlar.Any())
                {
                    erp.CrmGorusmeAksiyon.RemoveRange(bagliAksiyonlar);
                }

                erp.CrmMusteriGorusme.Remove(kayit);
                erp.SaveChanges();
                return Ok();
            }
        }

        /// <summary>
        /// Adds or updates an action that belongs either to a registered account (KayitliCari true)
        /// or to a meeting (KayitliCari false).
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostCrmMusteriGorusmeAksiyonu([FromBody] CrmGorusmeAksiyonRequest request)
        {
            if (request == null)
            {
                return BadRequest("Aksiyon bilgileri boş olamaz.");
            }

            // For example, KayitliCari true requires CariId above 0, and KayitliCari false
            // requires CrmGorusmeId above 0. Both checks run before authentication.
            if (request.KayitliCari && (!request.CariId.HasValue || request.CariId.Value <= 0))
            {
                return BadRequest("Aksiyon girişi için cari seçimi zorunludur.");
            }

            if (!request.KayitliCari && (!request.CrmGorusmeId.HasValue || request.CrmGorusmeId.Value <= 0))
            {
                return BadRequest("Aksiyon girişi için potansiyel müşteri seçimi zorunludur.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                var kullanici = authResult.User;
                bool yeniKayitMi = request.Id == 0;

                CrmGorusmeAksiyon kayit = new CrmGorusmeAksiyon();
                if (yeniKayitMi)
                {
                    kayit.Olusturan = authResult.User.AdiSoyadi;
                    kayit.OlusturmaZamani = DateTime.Now;
                    erp.CrmGorusmeAksiyon.Add(kayit);
                }
                else
                {
                    // Updates can reach only the actions returned by DegistirilebilirAksiyonlar;
                    // any other Id gets the not-found error.
                    kayit = DegistirilebilirAksiyonlar(erp, authResult.User).FirstOrDefault(x => x.Id == request.Id);
                    if (kayit == null)
                    {
                        return BadRequest("Güncellenecek aksiyon bulunamadı.");
                    }
                    erp.Entry(kayit).State = System.Data.Entity.EntityState.Modified;
                }

                // Both links are cleared and then only one is set. For example, KayitliCari true
                // with CariId 15 and CrmGorusmeId 4 stores CariId 15 and CrmGorusmeId 0.
                kayit.CrmGorusmeId = 0;
                kayit.CariId = 0;

                if (request.KayitliCari)
                {
                    kayit.CariId = request.CariId.GetValueOrDefault();
                }
                else
                {
                    kayit.CrmGorusmeId = request.CrmGorusmeId.GetValueOrDefault();
                }

                // Tarih is replaced on every save, so an update sent without Tarih gets the
                // current time.
                kayit.Tarih = request.Tarih ?? DateTime.Now;
                kayit.AksiyonTipi = request.AksiyonTipi ?? kayit.AksiyonTipi;
                kayit.Aciklama = request.Aciklama ?? kayit.Aciklama;
                // GorusmeMemnuniyeti is copied as sent, cast to short, and a null clears the
                // stored value.
                kayit.GorusmeMemnuniyeti = request.GorusmeMemnuniyeti.HasValue ? (short?)request.GorusmeMemnuniyeti.Value : (short?)null;

                erp.SaveChanges();

                if (yeniKayitMi)
                {
                    string LangAdd = "CRM Görüşme Aksiyonu Ekledi. Aksiyon Tipi : " + kayit.AksiyonTipi;
                    string LangTr = "CRM Görüşme Aksiyonu Ekledi. Aksiyon Tipi : " + kayit.AksiyonTipi + " Id: " + kayit.Id;
                    Erp.LogEkle(LangAdd, LangTr, 26, 1, kayit.Id, false, false, true, kullanici, authResult.SirketKodu, authResult.Erp);
                }
                else
                {
                    string LangAdd = "CRM Görüşme Aksiyonu Değiştirdi. Aksiyon Tipi : " + kayit.AksiyonTipi;
                    string LangTr = "CRM Görüşme Aksiyonu Değiştirdi. Aksiyon Tipi : " + kayit.AksiyonTipi + " Id: " + kayit.Id;
                    Erp.LogEkle(LangAdd, LangTr, 26, 1, kayit.Id, false, true, false, kullanici, authResult.SirketKodu, authResult.Erp);
                }

                return Ok();
            }
        }

        /// <summary>
        /// The actions a user may change or delete: one restricted to his own meetings reaches only
        /// their actions, and those of registered accounts, which belong to no meeting.
        /// </summary>
        private static IQueryable<CrmGorusmeAksiyon> DegistirilebilirAksiyonlar(Erp_EntitiyEntities erp, Kullanicilar kullanici)
        {
            // Uses the same rule as the meeting calls: the filter applies only when
            // MobilTemsilciKullanimi is true and MobilTemsilciId has a value.
            int filtrePlasiyerId = 0;
            if (kullanici.MobilTemsilciKullanimi == true && kullanici.MobilTemsilciId.HasValue)
            {
                filtrePlasiyerId = kullanici.MobilTemsilciId.Value;
            }

            // The Any runs inside the same query, so nothing is loaded here. For example, with
            // filter 7, an action on meeting 12 is included only if meeting 12 has PlasiyerId 7.
            // An action with CrmGorusmeId 0 is always included.
            return erp.CrmGorusmeAksiyon.Where(x => filtrePlasiyerId == 0 || x.CrmGorusmeId == 0 || erp.CrmMusteriGorusme.Any(g => g.Id == x.CrmGorusmeId && g.PlasiyerId == filtrePlasiyerId));
        }

        /// <summary>
        /// Deletes one action, found through the same scope as updates.
        /// </summary>
        [HttpDelete]
        public IHttpActionResult RemoveCrmMusteriGorusmeAksiyonu(int id)
        {
            if (id <= 0)
            {
                return BadRequest("Geçerli bir aksiyon Id giriniz.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                var kayit = DegistirilebilirAksiyonlar(erp, authResult.User).FirstOrDefault(x => x.Id == id);
                if (kayit == null)
                {
                    return BadRequest("Silinecek aksiyon bulunamadı.");
                }

                erp.CrmGorusmeAksiyon.Remove(kayit);
                erp.SaveChanges();
                return Ok();
            }
        }

        /// <summary>
        /// Lists opportunities, all of them when gorusmeid is 0, otherwise only those whose
        /// PotansiyelMusteriId equals it.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetCrmFirsatlari(int gorusmeid = 0)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Two left joins, to Cariler by CariHesapId and to CrmMusteriGorusme by
                // PotansiyelMusteriId. Null columns become 0 or "". When a meeting row is found,
                // CariAdi comes from the meeting even if that value is null. Otherwise it comes
                // from the account's Adi or is "". Ek is not selected, so attachment bytes are not
                // loaded for the list.
                var query = erp.CrmFirsatlar
                    .SelectMany(f => erp.Cariler.Where(c => c.CariId == f.CariHesapId).DefaultIfEmpty(), (f, cari) => new { f, cari })
                    .SelectMany(x => erp.CrmMusteriGorusme.Where(g => g.Id == x.f.PotansiyelMusteriId).DefaultIfEmpty(), (h, g) => new
                    {
                        Id = h.f.Id,
                        PotansiyelMusteriId = h.f.PotansiyelMusteriId ?? 0,
                        CariHesapId = h.f.CariHesapId ?? 0,
                        FırsatKonusu = h.f.FırsatKonusu ?? "",
                        Detay = h.f.Detay ?? "",
                        HedefCiro = h.f.HedefCiro ?? 0,
                        KonumLan = h.f.KonumLan ?? "",
                        KonumLat = h.f.KonumLat ?? "",
                        CariAdi = g != null ? g.CariAdi : (h.cari != null ? (h.cari.Adi ?? "") : "")
                    }).AsQueryable();

                // The filter is added to the query before ToList, so it runs in the database on
                // the projected PotansiyelMusteriId.
                if (gorusmeid != 0)
                {
                    query = query.Where(x => x.PotansiyelMusteriId == gorusmeid);
                }

                var firsatlar = new List<CrmFirsatViewModel>();
                // The rows are copied into view models in memory after the query has run.
                foreach (var f in query.ToList())
                {
                    var firsatVM = new CrmFirsatViewModel
                    {
                        Id = f.Id,
                        PotansiyelMusteriId = f.PotansiyelMusteriId,
                        CariHesapId = f.CariHesapId,
                        FırsatKonusu = f.FırsatKonusu,
                        Detay = f.Detay,
                        HedefCiro = f.HedefCiro,
                        CariAdi = f.CariAdi,
                        KonumLan = f.KonumLan,
                        KonumLat = f.KonumLat
                    };
                    firsatlar.Add(firsatVM);
                }

                return Ok(firsatlar);
            }
        }

        /// <summary>
        /// Returns one opportunity with its attachment as a Base64 string.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetCrmFirsat(int id)
        {
            if (id <= 0)
            {
                return BadRequest("Geçerli bir fırsat Id giriniz.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                var queryFirsat = erp.CrmFirsatlar.Where(x => x.Id == id);

                // The same joins and defaults as GetCrmFirsatlari, plus Ek. FirstOrDefault returns
                // null when no opportunity has this Id.
                var dto = queryFirsat
                    .SelectMany(f => erp.Cariler.Where(c => c.CariId == f.CariHesapId).DefaultIfEmpty(), (f, cari) => new { f, cari })
                    .SelectMany(x => erp.CrmMusteriGorusme.Where(g => g.Id == x.f.PotansiyelMusteriId).DefaultIfEmpty(), (h, g) => new
                    {
                        Id = h.f.Id,
                        PotansiyelMusteriId = h.f.PotansiyelMusteriId ?? 0,
                        CariHesapId = h.f.CariHesapId ?? 0,
                        FırsatKonusu = h.f.FırsatKonusu ?? "",
                        Detay = h.f.Detay ?? "",
                        HedefCiro = h.f.HedefCiro ?? 0,
                        KonumLan = h.f.KonumLan ?? "",
                        KonumLat = h.f.KonumLat ?? "",
                        Ek = h.f.Ek,
                        CariAdi = g != null ? g.CariAdi : (h.cari != null ? (h.cari.Adi ?? "") : "")
                    }).FirstOrDefault();

                if (dto == null)
                {
                    return BadRequest("Fırsat bulunamadı.");
                }

                // The Base64 conversion is done after the row is fetched. A null Ek becomes "".
                var firsatVM = new CrmFirsatViewModel
                {
                    Id = dto.Id,
                    PotansiyelMusteriId = dto.PotansiyelMusteriId,
                    CariHesapId = dto.CariHesapId,
                    FırsatKonusu = dto.FırsatKonusu,
                    Detay = dto.Detay,
                    HedefCiro = dto.HedefCiro,
                    CariAdi = dto.CariAdi,
                    KonumLan = dto.KonumLan,
                    KonumLat = dto.KonumLat,
                    EkBase64 = dto.Ek != null ? Convert.ToBase64String(dto.Ek) : ""
                };

                return Ok(firsatVM);
            }
        }

        /// <summary>
        /// Adds or updates an opportunity linked either to an account (KayitliCari true) or to a
        /// meeting.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostCrmFirsat([FromBody] CrmFirsatRequest request)
        {
            if (request == null)
            {
                return BadRequest("Fırsat bilgileri boş olamaz.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Unlike the other save calls, these link checks run after authentication.
            if (request.KayitliCari && (!request.CariHesapId.HasValue || request.CariHesapId.Value <= 0))
            {
                return BadRequest("Aksiyon girişi için cari seçimi zorunludur.");
            }

            if (!request.KayitliCari && (!request.PotansiyelMusteriId.HasValue || request.PotansiyelMusteriId.Value <= 0))
            {
                return BadRequest("Aksiyon girişi için potansiyel müşteri seçimi zorunludur.");
            }


            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                var kullanici = authResult.User;
                bool yeniKayitMi = request.Id == 0;

                CrmFirsatlar kayit;
                if (yeniKayitMi)
                {
                    kayit = new CrmFirsatlar();
                    erp.CrmFirsatlar.Add(kayit);
                }
                else
                {
                    // Looked up by Id alone, with no PlasiyerId condition.
                    kayit = erp.CrmFirsatlar.FirstOrDefault(x => x.Id == request.Id);
                    if (kayit == null)
                    {
                        return BadRequest("Güncellenecek fırsat bulunamadı.");
                    }
                    erp.Entry(kayit).State = System.Data.Entity.EntityState.Modified;
                }

                kayit.PotansiyelMusteriId = request.PotansiyelMusteriId;
                kayit.CariHesapId = request.CariHesapId;

                kayit.FırsatKonusu = request.FırsatKonusu ?? kayit.FırsatKonusu;
                kayit.Detay = request.Detay ?? kayit.Detay;

                // The stored attachment is replaced only when Ek is non-empty; otherwise it is
                // kept. Text that is not valid Base64 makes FromBase64String throw before
                // SaveChanges, so nothing is written.
                if (!string.IsNullOrEmpty(request.Ek))
                {
                    kayit.Ek = Convert.FromBase64String(request.Ek);
                }

                // Whatever was assigned above, only one link survives. For example, KayitliCari
                // false with PotansiyelMusteriId 12 and CariHesapId 5 stores 12 and 0.
                kayit.PotansiyelMusteriId = 0;
                kayit.CariHesapId = 0;
                if (request.KayitliCari)
                {
                    kayit.CariHesapId = request.CariHesapId.GetValueOrDefault();
                }
                else
                {
                    kayit.PotansiyelMusteriId = request.PotansiyelMusteriId.GetValueOrDefault();
                }
                // A null HedefCiro keeps the stored value; on a new record it stays at the entity
                // default.
                kayit.HedefCiro = request.HedefCiro ?? kayit.HedefCiro;

                // Saved before logging so the log text can include kayit.Id.
                erp.SaveChanges();

                if (yeniKayitMi)
                {
                    string LangAdd = "CRM Fırsat Ekledi. Konu : " + kayit.FırsatKonusu;
                    string LangTr = "CRM Fırsat Ekledi. Konu : " + kayit.FırsatKonusu + " Id: " + kayit.Id;
                    Erp.LogEkle(LangAdd, LangTr, 26, 1, kayit.Id, false, false, true, kullanici, authResult.SirketKodu, authResult.Erp);
                }
                else
                {
                    string LangAdd = "CRM Fırsat Değiştirdi. Konu : " + kayit.FırsatKonusu;
                    string LangTr = "CRM Fırsat Değiştirdi. Konu : " + kayit.FırsatKonusu + " Id: " + kayit.Id;
                    Erp.LogEkle(LangAdd, LangTr, 26, 1, kayit.Id, false, true, false, kullanici, authResult.SirketKodu, authResult.Erp);
                }

                return Ok();
            }
        }

        [HttpDelete]
        public IHttpActionResult RemoveCrmFirsat(int id)
        {
            if (id <= 0)
            {
                return BadRequest("Geçerli bir fırsat Id giriniz.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Found by Id alone. Only this row is removed; no related rows are touched.
                var kayit = erp.CrmFirsatlar.FirstOrDefault(x => x.Id == id);
                if (kayit == null)
                {
                    return BadRequest("Silinecek fırsat bulunamadı.");
                }

                erp.CrmFirsatlar.Remove(kayit);
                erp.SaveChanges();
                return Ok();
            }
        }
    }
}
