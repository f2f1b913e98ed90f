/*
 * Serves the caller's company's personnel records over Web API: listing, fetching one, creating or
 * editing, deleting, and recording per-project daily work entries. Every action first calls
 * AuthenticationHelper.AuthenticateAndSetupDatabase and returns its error response on failure. On
 * success it takes two contexts from the result: ErpSistem, which holds departments, and Erp,
 * which holds personnel and work rows. Both are disposed when the action ends. Personnel rows are
 * matched against the company's SirketKodu before being returned, changed or removed. Card and
 * work-entry writes are logged through Utilities.Erp.LogEkle with the same Erp context, so logging
 * has to stay inside the using blocks.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Personel;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public class PersonelController : ApiController
    {
        /// <summary>
        /// Returns the company's personnel as view models, optionally narrowed to the calling
        /// user's department.
        /// </summary>
        public IHttpActionResult GetAllPersonel([FromUri] GetAllPersonelRequest request)
        {
            // When no query string values bind, the request is null and falls back to defaults, so
            // the department filter is off.
            request = request ?? new GetAllPersonelRequest();

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var ErpSistem = authResult.ErpSistem)
            using (var Erp = authResult.Erp)
            {
                string sirketKodu = authResult.Company.SirketKodu;

                // Departments are loaded into memory up front because they live in the ErpSistem
                // context, separate from the Erp context queried below.
                var departmanlar = ErpSistem.PersonelDepertman.Where(x => x.SirketKodu == sirketKodu).ToList();

                // The projection is part of the database query. Null names are coalesced before
                // trimming, so Adi "Ali" with a null Soyad gives "Ali". Null Aktif and
                // IstenAyrildi read as false.
                var personeller = Erp.Personel
                    .Where(p => p.SirketKodu == sirketKodu).Select(p => new PersonelViewModel
                    {
                        PersonelId = p.PersonelId,
                        Kodu = p.Kodu,
                        Adi = p.Adi,
                        Soyad = p.Soyad,
                        AdiSoyadi = ((p.Adi ?? "") + " " + (p.Soyad ?? "")).Trim(),
                        DepartmanKodu = p.DepartmanKodu,
                        Aktif = p.Aktif ?? false,
                        TckNo = p.TckNo,
                        EmailAdres = p.EmailAdres,
                        Adres = p.Adres,
                        IstenAyrildi = p.IstenAyrildi ?? false,
                        IsTanimi = p.IsTanimi,
                        Cinsiyet = p.Cinsiyet
                    }).ToList();

                if (request.KullaniciDepartmaninaGoreGetir)
                {
                    var kullaniciDepartmanId = authResult.User?.DepartmanId;
                    // A user with no department, or department 0, skips the filter and gets the
                    // full company list.
                    if (kullaniciDepartmanId != null && kullaniciDepartmanId != 0)
                    {
                        // If the user's department id has no match among this company's
                        // departments, the filter is skipped as well.
                        var departman = departmanlar.FirstOrDefault(x => x.ID == kullaniciDepartmanId);
                        if (departman != null)
                        {
                            // The match is by department code, not id. For example, a department
                            // with ID 5 and Kodu "D01" keeps only personnel whose DepartmanKodu is
                            // "D01".
                            personeller = personeller.Where(x => x.DepartmanKodu == departman.Kodu).ToList();
                        }
                    }
                }

                return Ok(personeller);
            }
        }

        /// <summary>
        /// Returns one personnel record of the caller's company, with its department id and name
        /// filled in when the code resolves.
        /// </summary>
        public IHttpActionResult GetPersonelById(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var ErpSistem = authResult.ErpSistem)
            using (var Erp = authResult.Erp)
            {
                string sirketKodu = authResult.Company.SirketKodu;

                var departmanlar = ErpSistem.PersonelDepertman
                    .Where(x => x.SirketKodu == sirketKodu)
                    .ToList();

                // An id belonging to another company gives the same "not found" 400 response as a
                // missing id.
                var p = Erp.Personel.FirstOrDefault(x => x.SirketKodu == sirketKodu && x.PersonelId == id);
                if (p == null)
                    return BadRequest("Personel bulunamadı.");

                // This runs in memory. C# string concatenation treats a null part as empty, so the
                // trimmed full name comes out as in the list query.
                var personel = new PersonelViewModel
                {
                    PersonelId = p.PersonelId,
                    Kodu = p.Kodu,
                    Adi = p.Adi,
                    Soyad = p.Soyad,
                    AdiSoyadi = (p.Adi + " " + p.Soyad).Trim(),
                    DepartmanKodu = p.DepartmanKodu,
                    Aktif = p.Aktif ?? false,
                    TckNo = p.TckNo,
                    EmailAdres = p.EmailAdres,
                    Adres = p.Adres,
                    IstenAyrildi = p.IstenAyrildi ?? false,
                    IsTanimi = p.IsTanimi,
                    Cinsiyet = p.Cinsiyet
                };

                // A blank code, or one with no matching department, leaves DepartmanId and
                // DepartmanAdi at their defaults.
                if (!string.IsNullOrWhiteSpace(personel.DepartmanKodu))
                {
                    var departman = departmanlar.FirstOrDefault(x => x.Kodu == personel.DepartmanKodu);
                    if (departman != null)
                    {
                        personel.DepartmanId = departman.ID;
                        personel.DepartmanAdi = departman.Adi ?? "";
                    }
                }

                return Ok(personel);
            }
        }

        /// <summary>
        /// Creates a personnel card when Id is 0, otherwise edits the company's card with that id.
        /// Then it assigns the request fields, saves, and logs the change.
        /// </summary>
        public IHttpActionResult PostPersonelEkleVeyaDuzenle([FromBody] PostPersonelEkleVeyaDuzenleRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var ErpSistem = authResult.ErpSistem)
            using (var Erp = authResult.Erp)
            {
                var user = authResult.User;
                bool ekleme = false, duzenleme = false;

                Personel personel = null;
                if (request.Id == 0)
                {
                    // A new card records who created it and when; the row is only inserted at the
                    // first SaveChanges below.
                    personel = new Personel();
                    ekleme = true;
                    personel.EklemeZamani = DateTime.Now;
                    personel.EkleyenKullaniciAdiSoyadi = user.KullaniciAdi;
                    personel.EkleyenKullaniciId = user.ID;
                    Erp.Personel.Add(personel);
                }
                else
                {
                    duzenleme = true;
                    string sirketKodu = authResult.Company.SirketKodu;
                    // Edits are limited to the caller's company, so a foreign id returns "not
                    // found" before anything changes.
                    personel = Erp.Personel.FirstOrDefault(x => x.SirketKodu == sirketKodu && x.PersonelId == request.Id);
                    if (personel == null)
                        return BadRequest("Personel bulunamadı.");
                    personel.DuzeltmeZamani = DateTime.Now;
                    personel.DuzeltenKullaniciAdiSoyadi = user.KullaniciAdi;
                    personel.DuzeltenKullaniciId = user.ID;
                    // Marking the whole entity Modified makes the update write every mapped
                    // column, not only the ones assigned below.
                    Erp.Entry(personel).State = EntityState.Modified;
                }

                // The incoming code is kept so the code can tell, after saving, whether it
                // substituted a generated one.
                string gelenKodu = request.Kodu;
                if(string.IsNullOrWhiteSpace(request.Kodu))
                {
                    // A GUID fills a blank code so the row can be saved before its numeric id is
                    // known.
                    request.Kodu = Guid.NewGuid().ToString();
                }

                // SirketKodu is always taken from the authenticated company, never from the
                // request.
                personel.SirketKodu = authResult.Company.SirketKodu;
                personel.Kodu = request.Kodu;
                personel.Adi = request.Adi;
                personel.Adres = request.Adres;
                personel.Maasi = request.Maas;
                personel.TckNo = request.TckNo;
                personel.CepTelNo = request.CepTel;
                personel.AyrilmaTarihi = request.AyrilmaTarihi;
                personel.Aktif = request.Aktif;
                personel.Cinsiyet = request.Cinsiyet;
                personel.DogumTarihi = request.DogumTarihi;
                personel.IseBaslangicTarihi = request.IseBaslangicTarihi;
                personel.SigortaBaslangicTarihi = request.SigortaBaslangicTarihi;

                // The first save makes the database-assigned PersonelId available, which the
                // generated code below depends on.
                Erp.SaveChanges();

                if(string.IsNullOrWhiteSpace(gelenKodu))
                {
                    // A blank incoming code is replaced by the id padded to eight digits: id 42
                    // becomes "00000042". PadLeft never truncates, so longer ids stay as they are.
                    personel.Kodu = personel.PersonelId.ToString().PadLeft(8,'0');
                }

                // The second save runs on every call and persists the replaced code when there is
                // one.
                Erp.SaveChanges();

                // The three boolean arguments to LogEkle differ by operation: add passes false,
                // false, true; edit passes false, true, false; delete passes true, false, false.
                if (ekleme)
                    Utilities.Erp.LogEkle("Personel Kartı Eklendi. Personel Adı : " + personel.Adi, "Personel Kartı Eklendi. Personel Adı : " + personel.Adi + " Kodu:" + personel.Kodu + " Adres:" + personel.Adres, 18, 1, personel.PersonelId, false, false, true, user, authResult.Company.SirketKodu, authResult.Erp);

                if (duzenleme)
                    Utilities.Erp.LogEkle("Personel Kartı Değiştirdi. Personel Adı : " + personel.Adi, "Personel Kartı Değiştirdi. Personel Adı : " + personel.Adi + " Kodu:" + personel.Kodu + " Adres:" + personel.Adres, 18, 1, personel.PersonelId, false, true, false, user, authResult.Company.SirketKodu, authResult.Erp);

                return Ok();
            }
        }

        /// <summary>
        /// Deletes one personnel card of the caller's company and logs the deletion.
        /// </summary>
        public IHttpActionResult PostPersonelSil([FromUri] int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var ErpSistem = authResult.ErpSistem)
            using (var Erp = authResult.Erp)
            {
                var user = authResult.User;

                string sirketKodu = authResult.Company.SirketKodu;
                var personel = Erp.Personel.Where(x => x.SirketKodu == sirketKodu && x.PersonelId == id).FirstOrDefault();
                if (personel == null)
                {
                    return BadRequest("Belirtilen Id’ye sahip personel bulunamadı.");
                }

                Erp.Personel.Remove(personel);
                Erp.SaveChanges();

                // The log reads name, code and address from the entity object still held in memory
                // after the row is deleted.
                Utilities.Erp.LogEkle("Personel Kartı Silindi. Personel Adı : " + personel.Adi, "Personel Kartı Silindi. Personel Adı : " + personel.Adi + " Kodu:" + personel.Kodu + " Adres:" + personel.Adres, 18, 1, personel.PersonelId, true, false, false, user, authResult.Company.SirketKodu, authResult.Erp);

                return Ok();
            }
        }

        /// <summary>
        /// Records a personnel member's work on a project for today under a daily main record. It
        /// creates or updates both the main record and the work row.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostPersonelCalismaEkleVeyaDuzenle([FromBody] PostPersonelCalismaEkleVeyaDuzenle request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var ErpSistem = authResult.ErpSistem)
            using (var Erp = authResult.Erp)
            {
                var user = authResult.User;
                DateTime now = DateTime.Now;
                // today is midnight of the current local date. It bounds the main lookup and is
                // stored as the work row's date.
                DateTime today = DateTime.Today;

                PersonelCalismaMain main = null;
                string sirketKodu = authResult.Company.SirketKodu;

                // The personnel id must belong to the caller's company before any work rows are
                // touched.
                if (!Erp.Personel.Any(x => x.SirketKodu == sirketKodu && x.PersonelId == request.PersonelId))
                {
                    return BadRequest("Personel bulunamadı.");
                }

                // A non-zero MainId must exist, or the call stops with a 400.
                if (request.MainId != 0)
                {
                    // Verilen MainId ile arama
                    main = Erp.PersonelCalismaMain.Where(x => x.Id == request.MainId).FirstOrDefault();
                    if (main == null)
                    {
                        return BadRequest("Belirtilen Id’ye sahip personel çalışma kaydı bulunamadı.");
                    }
                }
                else
                {
                    // Bugüne ait main kayıt var mı?
                    DateTime tomorrow = today.AddDays(1);
                    // With MainId 0, a main dated anywhere from today's midnight up to, but not
                    // including, tomorrow's midnight is reused, for example one stamped 14:30
                    // today.
                    main = Erp.PersonelCalismaMain
                                .Where(x => x.Tarih >= today && x.Tarih < tomorrow)
                                .FirstOrDefault();
                }

                bool yeniMain = false;
                if (main == null)
                {
                    // Yoksa yeni ekle
                    main = new PersonelCalismaMain();
                    yeniMain = true;
                    Erp.PersonelCalismaMain.Add(main);
                }
                else
                {
                    Erp.Entry(main).State = EntityState.Modified;
                }

                // Üst kaydı hazırla
                main.VardiyaId = 0;
                // VardiyaId, Durumu and DurumYazi are overwritten on every call, even for an
                // existing main. Aciklama and Tarih are set only when the main is new.
                main.Durumu = 1;
                main.DurumYazi = "Gerçek";
                if (yeniMain)
                {
                    main.Aciklama = today.ToString("dd.MM.yyyy") + " tarihli çalışma";
                    main.Tarih = today;
                }

                // The save gives a new main its Id, which the lookup and the MainId assignment
                // below need.
                Erp.SaveChanges();

                // Aynı personel için aynı projede kayıt var mı?
                var existing = Erp.PersonelCalisma
                    .Where(x => x.PersonelId == request.PersonelId
                             && x.MainId == main.Id
                             && x.ProjeId == request.ProjeId)
                    .FirstOrDefault();

                // There is at most one work row per personnel, main and project. Posting the same
                // three values again updates that row instead of adding one.
                bool ekleme = (existing == null);

                if (existing == null)
                {
                    existing = new PersonelCalisma();
                    Erp.PersonelCalisma.Add(existing);
                }
                else
                {
                    Erp.Entry(existing).State = EntityState.Modified;
                }

                // Alanları ata
                existing.PersonelId = request.PersonelId;
                existing.ProjeId = request.ProjeId;
                // The work row's date is always today, whatever date the chosen main carries.
                existing.Tarih = today;
                existing.MainId = main.Id;
                existing.VardiyaId = 0;
                // Shortfall and overtime hours are reset to zero on every save, so an update
                // clears earlier values.
                existing.EksikCalismaSaat = 0;
                existing.FazlaCalismaSaat = 0;
                existing.TamCalisma = request.TamGun;
                existing.GirisSaati = request.GirisSaat;
                existing.CikisSaati = request.CikisSaat;
                existing.Aciklama = request.Aciklama;

                Erp.SaveChanges();

                // The name is read only for the log text; an unknown id yields an empty name.
                string personelAdi = Erp.Personel
                                .Where(x => x.PersonelId == request.PersonelId)
                                .Select(x => x.Adi)
                                .FirstOrDefault() ?? "";

                if (ekleme)
                {
                    string logBasligi = "Personel Çalışma Ekledi. " +
                                        "Personel Adı : " + personelAdi +
                                        " Tarih: " + today.ToString("dd.MM.yyyy");
                    string logAciklama = "Personel Çalışma Ekledi. " +
                                         "Personel Adı : " + personelAdi +
                                         " Tarih: " + today.ToString("dd.MM.yyyy");
                    // existing.Id is only populated after the save above, so a new row's log entry
                    // can reference it.
                    Utilities.Erp.LogEkle(logBasligi, logAciklama, 18, 1, existing.Id, false, false, true,
                                user, authResult.Company.SirketKodu, authResult.Erp);
                }
                else
                {
                    string logBasligi = "Personel Çalışma Değiştirdi. " +
                                        "Personel Adı : " + personelAdi +
                                        " Tarih: " + today.ToString("dd.MM.yyyy");
                    string logAciklama = "Personel Çalışma Değiştirdi. " +
                                         "Personel Adı : " + personelAdi +
                                         " Tarih: " + today.ToString("dd.MM.yyyy");
                    Utilities.Erp.LogEkle(logBasligi, logAciklama, 18, 1, existing.Id, false, true, false,
                                user, authResult.Company.SirketKodu, authResult.Erp);
                }

                return Ok();
            }
        }

        /// <summary>
        /// Deletes one work row whose personnel belongs to the caller's company. The daily main
        /// record is removed too if no work rows remain under it.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostRemovePersonelCalisma([FromUri] int calismaid)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var ErpSistem = authResult.ErpSistem)
            using (var Erp = authResult.Erp)
            {
                var user = authResult.User;

                string sirketKodu = authResult.Company.SirketKodu;
                // The company check goes through the Personel table, because the work row is
                // matched only by its own id here.
                var calisma = Erp.PersonelCalisma.Where(x => x.Id == calismaid
                                && Erp.Personel.Any(p => p.PersonelId == x.PersonelId && p.SirketKodu == sirketKodu))
                                .FirstOrDefault();
                if (calisma == null)
                {
                    return BadRequest("Belirtilen Id’ye sahip çalışma bulunamadı.");
                }

                Erp.PersonelCalisma.Remove(calisma);
                Erp.SaveChanges();

                // calisma.MainId is still readable from the in-memory entity after deletion. The
                // check runs only after the save, so the deleted row is not counted.
                bool exists = Erp.PersonelCalisma
                                .Where(x => x.MainId == calisma.MainId)
                                .Any();

                if(exists == false)
                {
                    // The main is removed only once its last work row is gone, and the second save
                    // commits that removal.
                    var main = Erp.PersonelCalismaMain.Where(x => x.Id == calisma.MainId).FirstOrDefault();
                    Erp.PersonelCalismaMain.Remove(main);
                    Erp.SaveChanges();
                }

                return Ok();
            }
        }
    }
}
