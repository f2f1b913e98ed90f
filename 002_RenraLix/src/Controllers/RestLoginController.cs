/*
 * Handles sign-in, token checks and restaurant table orders over Web API. Most actions open their
 * own Erp_EntitiyEntities context, run Erp.SistemKatalogunuUygula on it, turn off proxies and lazy
 * loading, set a 300-second timeout, and dispose the context before returning. The login actions
 * find a user by name and encrypted password, push TokenExtDate one month ahead, save it, and
 * return a TokenGenerator token, either alone or with permission flags. The guarded actions
 * resolve the Auth header through AuthenticationHelper.FindUserByToken, while Post uses
 * AuthenticationHelper.AuthenticateAndSetupDatabase instead. The table actions list tables with
 * their open bills, and Post adds, merges, edits or deletes bill lines and queues kitchen print
 * jobs.
 */
using ErpEntityLibrary;
using Kutuphanem;
using RenraLix.Helpers;
using RenraLix.Models.Erp;
using RenraLix.Models.Restaurant;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Controllers
{
    /// <summary>
    /// An ApiController that reports every failure it builds itself as BadRequest (HTTP 400) with a
    /// Turkish message, including missing tokens and wrong credentials. Successful results are
    /// wrapped in Ok, either as a plain string or as a result object.
    /// </summary>
    public class RestLoginController : ApiController
    {
        // GET: api/RestLogin
        public IHttpActionResult Get()
        {
            // Returns Ok with an empty string when the Auth header's token resolves to a user, and
            // BadRequest otherwise. Nothing is read or written beyond that lookup, so the reply
            // carries no data.
            string authToken = "";
            var requestHeader = base.Request;
            var headers = requestHeader.Headers;
            if (headers.Contains("Auth"))
            {
                // Contains guards the GetValues call, which throws InvalidOperationException for a
                // header that is absent. When the header is repeated, only its first value is
                // used.
                authToken = headers.GetValues("Auth").First();
            }
            else
            {
                return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
            }

            using (Erp_EntitiyEntities entity = new Erp_EntitiyEntities())
            {
                // The catalog call is made on the fresh context before any query. The settings
                // after it return plain entity objects without proxies or lazy loading.
                Erp.SistemKatalogunuUygula(entity);
                entity.Configuration.ProxyCreationEnabled = false;
                entity.Configuration.LazyLoadingEnabled = false;
                // CommandTimeout is in seconds, so a query may run up to five minutes before it
                // fails.
                entity.Database.CommandTimeout = 300;

                string jsonString;
                // FindUserByToken reports its failure reason through jsonString. When it returns
                // null and leaves jsonString null, the fixed Turkish message is sent instead.
                var User = (AuthenticationHelper.FindUserByToken(entity, authToken, out jsonString));
                if (User == null)
                    return BadRequest(jsonString ?? "Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
            }

            return Ok("");
        }




        /// <summary>
        /// Basic login that replies with only the token string. A missing body leaves login null,
        /// and reading login.Email then throws NullReferenceException, which ends in the general
        /// catch below with the generic sign-in message.
        /// </summary>
        public IHttpActionResult Login([FromBody] LoginModel login)
        {
            try
            {
                // TokenGenerator için gerekli bilgiler
                string sifrekey;
                using (Erp_EntitiyEntities entity = new Erp_EntitiyEntities())
                {
                    Erp.SistemKatalogunuUygula(entity);
                    entity.Configuration.ProxyCreationEnabled = false;
                    entity.Configuration.LazyLoadingEnabled = false;
                    entity.Database.CommandTimeout = 300;
                    #region şifreddecrypt
                    // The password is never compared in clear. It goes through _CryptoEngine keyed
                    // by the Email, and the result must equal the stored ParolaKey of the row
                    // whose KullaniciAdi equals that same Email.
                    _CryptoEngine crp = new _CryptoEngine(login.Email);
                    sifrekey = crp.Encrypt(login.Parola, true);
                    // A wrong name and a wrong password both yield null and the same message, so
                    // the response does not say which part failed.
                    var user =
                        entity.Kullanicilar
                        .Where(kullanici => kullanici.KullaniciAdi == login.Email && kullanici.ParolaKey == sifrekey).FirstOrDefault();

                    if (user == null)
                        return BadRequest("Hatalı Kullanıcı Bilgileri.");



                    // The expiry is one month after the server's local time. AddMonths clamps to
                    // the month's last day, so a login on the 31st ahead of a 30-day month expires
                    // on the 30th.
                    DateTime? time = DateTime.Now.AddMonths(1);
                    // TokenExtDate is tracked by the context and written by the SaveChanges below.
                    // The token is built from the same time value, so the stored expiry and the
                    // token agree.
                    user.TokenExtDate = time;



                    // CreateToken receives the user's AktifSirket and ID. SaveChanges comes after
                    // it, so if token creation throws, the new expiry is not stored.
                    string token = new TokenGenerator().CreateToken(user.AktifSirket, user.ID, time);
                    entity.SaveChanges();

                    return Ok(token);
                    #endregion
                }
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException ecee)
            {
                // EntityCommandExecutionException derives from EntityException, so its catch has
                // to stay ahead of the next one. The full exception text goes only to the log
                // file, and the client gets a short message.
                Erp.LogYazDosya("EntityCommandExecutionException.Sorgu çalıştırma hatası.: " + ecee.ToString());

                return BadRequest("Sorgu çalıştırma hatası.");
            }
            catch (System.Data.Entity.Core.EntityException ee)
            {
                // Any other EntityException ends here and is reported to the client as a database
                // connection error, whatever its real cause.
                Erp.LogYazDosya("EntityException.Veritabanı bağlantı hatası.: " + ee.ToString());

                return BadRequest("Veritabanı bağlantı hatası.");
            }
            catch (Exception ex)
            {
                // Everything else ends here, including a null body or an exception from the crypto
                // or token code. It is logged with its stack trace and answered with a generic
                // message.
                Erp.LogYazDosya("Login Failed: " + ex.ToString());
                return BadRequest("Giriş sırasında bir hata oluştu.");
            }
        }

        /// <summary>
        /// Uses the same credential check, expiry update and token as Login, but replies with a
        /// LoginResult carrying the token and mobile permission flags. Admins get every flag set,
        /// and the flags of other users copy their nullable columns with null read as false.
        /// </summary>
        public IHttpActionResult LoginV2([FromBody] LoginModel login)
        {

            try
            {
                // TokenGenerator için gerekli bilgiler
                string sifrekey;
                using (Erp_EntitiyEntities entity = new Erp_EntitiyEntities())
                {
                    Erp.SistemKatalogunuUygula(entity);
                    entity.Configuration.ProxyCreationEnabled = false;
                    entity.Configuration.LazyLoadingEnabled = false;
                    entity.Database.CommandTimeout = 300;
                    #region şifreddecrypt
                    // _key is just the Email, so the encryption key and the user name being looked
                    // up come from the same field.
                    string _key = login.Email;
                    _CryptoEngine crp = new _CryptoEngine(_key);
                    sifrekey = crp.Encrypt(login.Parola, true);
                    var user =
                        entity.Kullanicilar
                        .Where(kullanici => kullanici.KullaniciAdi == login.Email && kullanici.ParolaKey == sifrekey).FirstOrDefault();

                    if (user == null)
                        return BadRequest("Hatalı Kullanıcı Bilgileri.");

                    DateTime? time = DateTime.Now.AddMonths(1);
                    user.TokenExtDate = time;
                    string token = new TokenGenerator().CreateToken(user.AktifSirket, user.ID, time);
                    // The expiry is saved before the result object is built, so a failure while
                    // mapping flags still leaves the extended TokenExtDate in the database.
                    entity.SaveChanges();
                    LoginResult returnUser = null;
                    // A null AdminYetki counts as non-admin, the same as false.
                    if(user.AdminYetki == null || user.AdminYetki == false)
                    {
                        // Each "== true ? true : false" turns a nullable column into a plain bool,
                        // mapping both null and false to false. MobilIrsaliyeYetkisi is fixed at
                        // false here whatever the user's column holds, while admins receive it as
                        // true.
                        returnUser = new LoginResult
                        {
                            ID = user.ID,
                            Token = token,
                            AktifSirketKodu = user.AktifSirket,
                            MobilIrsaliyeYetkisi = false,
                            MobilCariYetki = user.MobilCariYetki == true ? true : false,
                            MobilMalzemeYetki = user.MobilMalzemeYetki == true ? true:false,
                            MobilFaturaSatisFaturaYetki = user.MobilFaturaSatisFaturaYetki == true ? true : false,
                            MobilFaturaAlisFaturaYetki = user.MobilFaturaAlisFaturaYetki == true ? true : false,
                            MobilEfaturaGidenYetki = user.MobilEfaturaGidenYetki == true ? true : false,
                            MobilEfaturaGelenYetki = user.MobilEfaturaGelenYetki == true ? true : false,
                            MobilCekYetki = user.MobilCekYetki == true ? true : false,
                            MobilSenetYetki = user.MobilSenetYetki == true ? true : false,
                            MobilHizmetYetki = user.MobilHizmetYetki == true ? true : false,
                            MobilBankaYetki = user.MobilBankaYetki == true ? true : false,
                            MobilCanliBankaYetki = user.MobilCanliBankaYetki == true ? true : false,
                            MobilRaporSatisYetki = user.MobilRaporSatisYetki == true ? true : false,
                            MobilRaporAlisYetki = user.MobilRaporAlisYetki == true ? true : false,
                            MobilRaporGiderYetki = user.MobilRaporGiderYetki == true ? true : false,
                            MobilTahsilatYetki = user.MobilTahsilatYetki == true ? true : false,
                            MobilOdemeYetki = user.MobilOdemeYetki == true ? true : false,
                            MobilKasaYetki = user.MobilKasaYetki == true ? true : false,
                            MobilKrediKartiYetki = user.MobilKrediKartiYetki == true ? true : false,
                            MobilKrediYetki = user.MobilKrediYetki == true ? true : false,
                            MobilTalepYetki = user.MobilTalepYetki == true ? true : false,
                            MobilDashboardYetki = user.MobilDashboardYetki == true ? true : false,
                            MobilInsaatSantiyeYetki = user.MobilInsaatSantiyeYetki == true ? true : false,
                            MobilDemirbasYetki = user.MobilDemirbasYetki == true ? true : false,
                            MobilSiparisOnayYetkisi = user.MobilSiparisOnayYetkisi == true ? true : false,
                            MobilTeklifYetkiVerilen = user.MobilTeklifYetkiVerilen == true ? true : false,
                            MobilSahaGelenTahsilatYetki = user.MobilSahaGelenTahsilatYetki == true ? true : false,
                            MobilPersonelYetki = user.MobilPersonelYetki == true ? true : false,
                            MobilTeklifYetkiAlinan = user.MobilTeklifYetkiAlinan == true ? true : false,
                            MobilSiparisYetkiAlinan = user.MobilSiparisYetkiAlinan == true ? true : false,
                            MobilNakitAkisRaporYetki = user.MobilNakitAkisRaporYetki == true ? true : false,
                            MobilSatisYoneticiKonsYetki = user.MobilSatisYoneticiKonsYetki == true ? true : false,
                            MobilSantiyeYetki = user.MobilSantiyeYetki == true ? true : false,
                            MobilTeknikServisYetki = user.MobilTeknikServisYetki == true ? true : false,
                            MobilSiparisYetkiVerilen = user.MobilSiparisYetkiVerilen == true ? true : false,
                            MobilYetkiCrm = user.MobilYetkiCrm == true ? true : false
                        };
                    }
                    else
                    {
                        // Admins skip the per-user columns entirely, and every flag listed is
                        // true.
                        returnUser = new LoginResult
                        {
                            ID = user.ID,
                            Token = token,
                            AktifSirketKodu = user.AktifSirket,
                            MobilCariYetki = true,
                            MobilIrsaliyeYetkisi = true,
                            MobilMalzemeYetki = true,
                            MobilFaturaSatisFaturaYetki = true,
                            MobilFaturaAlisFaturaYetki = true,
                            MobilEfaturaGidenYetki = true,
                            MobilEfaturaGelenYetki = true,
                            MobilCekYetki = true,
                            MobilSenetYetki = true,
                            MobilHizmetYetki = true,
                            MobilBankaYetki = true,
                            MobilCanliBankaYetki = true,
                            MobilRaporSatisYetki = true,
                            MobilRaporAlisYetki = true,
                            MobilRaporGiderYetki = true,
                            MobilTahsilatYetki = true,
                            MobilOdemeYetki = true,
                            MobilKasaYetki = true,
                            MobilKrediKartiYetki = true,
                            MobilKrediYetki = true,
                            MobilTalepYetki = true,
                            MobilDashboardYetki = true,
                            MobilInsaatSantiyeYetki = true,
                            MobilDemirbasYetki = true,
                            MobilSiparisOnayYetkisi = true,
                            MobilTeklifYetkiVerilen = true,
                            MobilSahaGelenTahsilatYetki = true,
                            MobilPersonelYetki = true,
                            MobilTeklifYetkiAlinan = true,
                            MobilSiparisYetkiAlinan = true,
                            MobilNakitAkisRaporYetki = true,
                            MobilSatisYoneticiKonsYetki = true,
                            MobilSantiyeYetki = true,
                            MobilTeknikServisYetki = true,
                            MobilSiparisYetkiVerilen = true,
                            MobilYetkiCrm = true
                        };
                    }
                    // A null AktifAmbarKodu becomes an empty string, so the response never carries
                    // null there.
                    returnUser.AktifAmbarKodu = user.AktifAmbarKodu == null ? "" : user.AktifAmbarKodu;
                    // Set after the branch so both result shapes carry it, with null reported as
                    // false.
                    returnUser.AdminYetki = user.AdminYetki ?? false;

                    return Ok(returnUser);
                    #endregion
                }
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException ecee)
            {
                Erp.LogYazDosya("EntityCommandExecutionException.Sorgu çalıştırma hatası.: " + ecee.ToString());

                return BadRequest("Sorgu çalıştırma hatası.");
            }
            catch (System.Data.Entity.Core.EntityException ee)
            {
                Erp.LogYazDosya("EntityException.Veritabanı bağlantı hatası.: " + ee.ToString());

                return BadRequest("Veritabanı bağlantı hatası.");
            }
            catch (Exception ex)
            {
                Erp.LogYazDosya("Login Failed: " + ex.ToString());
                return BadRequest("Giriş sırasında bir hata oluştu.");
            }
        }

        /// <summary>
        /// Extends LoginV2 in several ways. It validates the body, lets the caller pick a company
        /// through SirketNo and computes the multi-company flag. It also attaches company data and
        /// a CRM address, and masks many flags when MobilTemsilciKullanimi is set.
        /// </summary>
        [System.Web.Http.HttpPost]
        public IHttpActionResult LoginV3([FromBody] LoginModel login)
        {
            try
            {
                // TokenGenerator için gerekli bilgiler
                string sifrekey;
                using (Erp_EntitiyEntities entity = new Erp_EntitiyEntities())
                {
                    Erp.SistemKatalogunuUygula(entity);
                    entity.Configuration.ProxyCreationEnabled = false;
                    entity.Configuration.LazyLoadingEnabled = false;
                    entity.Database.CommandTimeout = 300;

                    // The body is checked only after the context exists. An empty or whitespace
                    // name or password is rejected before any encryption or query runs.
                    if (login == null || string.IsNullOrWhiteSpace(login.Email) || string.IsNullOrWhiteSpace(login.Parola))
                        return BadRequest("Kullanıcı adı ve parola boş olamaz.");

                    #region şifre decrypt
                    string _key = login.Email;
                    _CryptoEngine crp = new _CryptoEngine(_key);
                    sifrekey = crp.Encrypt(login.Parola, true);

                    var user = entity.Kullanicilar
                        .Where(kullanici => kullanici.KullaniciAdi == login.Email && kullanici.ParolaKey == sifrekey)
                        .FirstOrDefault();

                    if (user == null)
                        return BadRequest("Hatalı Kullanıcı Bilgileri.");

                    // Firma bölüm yetkileri kontrol
                    if (!string.IsNullOrWhiteSpace(login.SirketNo))
                    {
                        // When SirketNo is sent, the user needs at least one KullaniciBolumYetki
                        // row with YetkiVar true for that company, or login stops here before the
                        // expiry changes. ToList never returns null, so only the Count test
                        // decides.
                        var bolumYetki = entity.KullaniciBolumYetki
                            .Where(x => x.KullaniciId == user.ID && x.YetkiVar == true && x.SirketNo == login.SirketNo)
                            .ToList();

                        if (bolumYetki == null || bolumYetki.Count == 0)
                            return BadRequest("Şirket Bölüm Yetkiniz Yok! Veya Tanımlanmamış!");
                    }

                    // Çoklu şirket yetkisi hesapla
                    var allBolumYetki = entity.KullaniciBolumYetki
                        .Where(x => x.KullaniciId == user.ID && x.YetkiVar == true)
                        .ToList();

                    // cokluSirket is true when the user's granted rows name exactly one distinct
                    // company, and the response inverts it. For example, rows for A, A and B give
                    // 2 distinct codes, so cokluSirket is false and CokluSirketYetkisi is true.
                    // With no granted rows the count is 0, which also gives CokluSirketYetkisi
                    // true.
                    bool cokluSirket = true;
                    try
                    {
                        // The Distinct runs in memory over the loaded list, so a null SirketNo
                        // counts as its own distinct value.
                        cokluSirket = allBolumYetki.Select(x => x.SirketNo).Distinct().Count() == 1;
                    }
                    catch
                    {
                        // If the count throws, the user is treated as single-company, so
                        // CokluSirketYetkisi comes out false.
                        cokluSirket = true;
                    }

                    // Token oluştur
                    string sirketno = string.IsNullOrWhiteSpace(login.SirketNo) ? user.AktifSirket : login.SirketNo;
                    // The expiry is saved here, before the company lookup, so a BadRequest for an
                    // unknown company still leaves TokenExtDate extended.
                    DateTime? time = DateTime.Now.AddMonths(1);
                    user.TokenExtDate = time;

                    // The token names sirketno, which is the requested SirketNo or else
                    // AktifSirket. A token can therefore name a company other than the stored
                    // active one, and AktifSirket itself is not changed.
                    string token = new TokenGenerator().CreateToken(sirketno, user.ID, time);
                    entity.SaveChanges();

                    // temsilciMode is on only when MobilTemsilciKullanimi is true; null counts as
                    // off.
                    bool temsilciMode = user.MobilTemsilciKullanimi == true;

                    // Şirket verisi
                    var sirketVerisi = entity.Sirketler
                        .Where(s => s.SirketKodu == sirketno)
                        .Select(s => new SirketVerisiDto
                        {
                            SeriNo1Adi = s.TeknikServisSeriNo1Adi,
                            SeriNo2Adi = s.TeknikServisSeriNo2Adi,
                            SeriNo3Adi = s.TeknikServisSeriNo3Adi,
                            SirketTuru = s.SirketTuru,
                            Vkn = s.VNo,
                            Tckn = s.TckNo
                        })
                        .FirstOrDefault();

                    // A company code with no Sirketler row ends the login here, after the token
                    // was created and the expiry saved.
                    if (sirketVerisi == null)
                        return BadRequest("Şirket bulunamadı.");

                    // Sirketler tablosundan CRM URL
                    try
                    {
                        // CrmUrl is read with raw SQL and an @p0 parameter instead of through the
                        // projection above. Any failure of this query is swallowed and leaves
                        // CrmUrl null, so login does not depend on it.
                        sirketVerisi.CrmUrl = entity.Database
                            .SqlQuery<string>("SELECT CrmUrl FROM Sirketler WHERE SirketKodu = @p0", sirketno)
                            .FirstOrDefault();
                    }
                    catch
                    {
                        sirketVerisi.CrmUrl = null;
                    }

                    // Vkno takes Vkn when SirketTuru is 1 and Tckn otherwise, including when
                    // SirketTuru is null. For example, SirketTuru 2 returns the Tckn.
                    string Vkno = sirketVerisi.Tckn;
                    if (sirketVerisi.SirketTuru == 1)
                        Vkno = sirketVerisi.Vkn;

                    LoginResult returnUser = null;

                    if (user.AdminYetki == null || user.AdminYetki == false)
                    {
                        // Flags ending in "&& !temsilciMode" are forced false in temsilciMode.
                        // Those that survive it are Cari, FaturaSatis, FaturaAlis, SiparisOnay,
                        // TeklifVerilen, SiparisVerilen, TeklifAlinan, SiparisAlinan, YetkiCrm,
                        // MobilTemsilciKullanimi and MobilKasaSadeceGizliBakiye. For example,
                        // MobilBankaYetki true with MobilTemsilciKullanimi true is sent as false.
                        // MobilRaporYetki and MobilPosYetki are false for every non-admin.
                        returnUser = new LoginResult
                        {
                            SirketVerisi = sirketVerisi,
                            Vkno = Vkno,
                            CokluSirketYetkisi = !cokluSirket,
                            ID = user.ID,
                            Token = token,
                            AktifSirketKodu = sirketno,
                            MobilCariYetki = user.MobilCariYetki == true,
                            MobilIrsaliyeYetkisi = user.MobilIrsaliyeYetkisi == true && !temsilciMode,
                            MobilMalzemeYetki = user.MobilMalzemeYetki == true && !temsilciMode,
                            MobilFaturaSatisFaturaYetki = user.MobilFaturaSatisFaturaYetki == true,
                            MobilFaturaAlisFaturaYetki = user.MobilFaturaAlisFaturaYetki == true,
                            MobilEfaturaGidenYetki = user.MobilEfaturaGidenYetki == true && !temsilciMode,
                            MobilEfaturaGelenYetki = user.MobilEfaturaGelenYetki == true && !temsilciMode,
                            MobilCekYetki = user.MobilCekYetki == true && !temsilciMode,
                            MobilSenetYetki = user.MobilSenetYetki == true && !temsilciMode,
                            MobilHizmetYetki = user.MobilHizmetYetki == true && !temsilciMode,
                            MobilBankaYetki = user.MobilBankaYetki == true && !temsilciMode,
                            MobilCanliBankaYetki = user.MobilCanliBankaYetki == true && !temsilciMode,
                            MobilRaporSatisYetki = user.MobilRaporSatisYetki == true && !temsilciMode,
                            MobilRaporAlisYetki = user.MobilRaporAlisYetki == true && !temsilciMode,
                            MobilRaporGiderYetki = user.MobilRaporGiderYetki == true && !temsilciMode,
                            MobilTahsilatYetki = user.MobilTahsilatYetki == true && !temsilciMode,
                            MobilOdemeYetki = user.MobilOdemeYetki == true && !temsilciMode,
                            MobilKasaYetki = user.MobilKasaYetki == true && !temsilciMode,
                            MobilKrediKartiYetki = user.MobilKrediKartiYetki == true && !temsilciMode,
                            MobilKrediYetki = user.MobilKrediYetki == true && !temsilciMode,
                            MobilTalepYetki = user.MobilTalepYetki == true && !temsilciMode,
                            MobilDashboardYetki = user.MobilDashboardYetki == true && !temsilciMode,
                            MobilInsaatSantiyeYetki = user.MobilInsaatSantiyeYetki == true && !temsilciMode,
                            MobilDemirbasYetki = user.MobilDemirbasYetki == true && !temsilciMode,
                            MobilSiparisOnayYetkisi = user.MobilSiparisOnayYetkisi == true,
                            MobilTeklifYetkiVerilen = user.MobilTeklifYetkiVerilen == true,
                            MobilSiparisYetkiVerilen = user.MobilSiparisYetkiVerilen == true,
                            MobilSahaGelenTahsilatYetki = user.MobilSahaGelenTahsilatYetki == true && !temsilciMode,
                            MobilPersonelYetki = user.MobilPersonelYetki == true && !temsilciMode,
                            MobilTeklifYetkiAlinan = user.MobilTeklifYetkiAlinan == true,
                            MobilSiparisYetkiAlinan = user.MobilSiparisYetkiAlinan == true,
                            MobilNakitAkisRaporYetki = user.MobilNakitAkisRaporYetki == true && !temsilciMode,
                            MobilSatisYoneticiKonsYetki = user.MobilSatisYoneticiKonsYetki == true && !temsilciMode,
                            MobilSantiyeYetki = user.MobilSantiyeYetki == true && !temsilciMode,
                            MobilTeknikServisYetki = user.MobilTeknikServisYetki == true && !temsilciMode,
                            MobilYetkiCrm = user.MobilYetkiCrm == true,
                            MobilTemsilciKullanimi = user.MobilTemsilciKullanimi == true,
                            EBelgeGonderimYetkisi = user.EBelgeGonderimYetkisi == true && !temsilciMode,
                            MobilTemsilciId = user.MobilTemsilciId ?? 0,
                            UretimIstasyonId = user.UretimIstasyonId ?? 0,
                            MobilKasaSadeceGizliBakiye = user.MobilKasaSadeceGizliBakiye == true,
                            MobilRaporYetki = false,
                            MobilPosYetki = false
                        };
                    }
                    else
                    {
                        // Admins get every flag true, including MobilTemsilciKullanimi,
                        // MobilRaporYetki and MobilPosYetki. MobilKasaSadeceGizliBakiye is false,
                        // and temsilciMode is not consulted. MobilTemsilciId and UretimIstasyonId
                        // still come from the user, with null sent as 0.
                        returnUser = new LoginResult
                        {
                            SirketVerisi = sirketVerisi,
                            Vkno = Vkno,
                            CokluSirketYetkisi = !cokluSirket,
                            ID = user.ID,
                            Token = token,
                            AktifSirketKodu = sirketno,
                            MobilCariYetki = true,
                            MobilMalzemeYetki = true,
                            MobilFaturaSatisFaturaYetki = true,
                            MobilFaturaAlisFaturaYetki = true,
                            MobilEfaturaGidenYetki = true,
                            MobilEfaturaGelenYetki = true,
                            MobilIrsaliyeYetkisi = true,
                            MobilCekYetki = true,
                            MobilSenetYetki = true,
                            MobilHizmetYetki = true,
                            MobilBankaYetki = true,
                            MobilCanliBankaYetki = true,
                            MobilRaporSatisYetki = true,
                            MobilRaporAlisYetki = true,
                            MobilRaporGiderYetki = true,
                            MobilTahsilatYetki = true,
                            MobilOdemeYetki = true,
                            MobilKasaYetki = true,
                            MobilKrediKartiYetki = true,
                            MobilKrediYetki = true,
                            MobilTalepYetki = true,
                            MobilDashboardYetki = true,
                            MobilInsaatSantiyeYetki = true,
                            MobilDemirbasYetki = true,
                            MobilSiparisOnayYetkisi = true,
                            MobilTeklifYetkiVerilen = true,
                            MobilSahaGelenTahsilatYetki = true,
                            MobilPersonelYetki = true,
                            MobilTeklifYetkiAlinan = true,
                            MobilSiparisYetkiAlinan = true,
                            MobilNakitAkisRaporYetki = true,
                            MobilSatisYoneticiKonsYetki = true,
                            MobilSantiyeYetki = true,
                            MobilTeknikServisYetki = true,
                            MobilSiparisYetkiVerilen = true,
                            MobilYetkiCrm = true,
                            MobilTemsilciKullanimi = true,
                            EBelgeGonderimYetkisi = true,
                            MobilTemsilciId = user.MobilTemsilciId ?? 0,
                            UretimIstasyonId = user.UretimIstasyonId ?? 0,
                            MobilKasaSadeceGizliBakiye = false,
                            MobilRaporYetki = true,
                            MobilPosYetki = true
                        };
                    }

                    returnUser.AktifAmbarKodu = user.AktifAmbarKodu == null ? "" : user.AktifAmbarKodu;
                    returnUser.AdminYetki = user.AdminYetki ?? false;

                    return Ok(returnUser);

                    #endregion
                }
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException ecee)
            {
                Erp.LogYazDosya("EntityCommandExecutionException.Sorgu çalıştırma hatası.: " + ecee.ToString());
                return BadRequest("Sorgu çalıştırma hatası.");
            }
            catch (System.Data.Entity.Core.EntityException ee)
            {
                Erp.LogYazDosya("EntityException.Veritabanı bağlantı hatası.: " + ee.ToString());
                return BadRequest("Veritabanı bağlantı hatası.");
            }
            catch (Exception ex)
            {
                Erp.LogYazDosya("Login Failed: " + ex.ToString());
                return BadRequest("Giriş sırasında bir hata oluştu.");
            }
        }


        //GET:api/RestLogin/5?sirketkodu=ABC
        public IHttpActionResult GetKullaniciSirketDegistir(string sirketkodu)
        {
            // Issues a token for another company without asking for the password again. The Auth
            // token must resolve to a user who has a granted KullaniciBolumYetki row for
            // sirketkodu. Nothing is saved, so TokenExtDate is unchanged and the new token keeps
            // the stored expiry.
            string authToken = "";
            var requestHeader = base.Request;
            var headers = requestHeader.Headers;
            if (headers.Contains("Auth"))
            {
                authToken = headers.GetValues("Auth").First();
            }
            else
            {
                return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
            }

            using (Erp_EntitiyEntities entity = new Erp_EntitiyEntities())
            {
                Erp.SistemKatalogunuUygula(entity);
                entity.Configuration.ProxyCreationEnabled = false;
                entity.Configuration.LazyLoadingEnabled = false;
                entity.Database.CommandTimeout = 300;

                string jsonString;
                // Unlike Get, a null result without a reason falls back to the wrong-credentials
                // message.
                var user = AuthenticationHelper.FindUserByToken(entity, authToken, out jsonString);
                if (user == null)
                    return BadRequest(jsonString ?? "Hatalı Kullanıcı Bilgileri.");

                var bolumYetki = entity.KullaniciBolumYetki
                    .Where(x => x.KullaniciId == user.ID && x.YetkiVar == true && x.SirketNo == sirketkodu)
                    .ToList();

                // ToList never yields null, so only an empty list leads to this rejection.
                if (bolumYetki == null || bolumYetki.Count == 0)
                    return BadRequest("Şirket Bölüm Yetkiniz Yok! Veya Tanımlanmamış!");

                // Only a user with a null TokenExtDate gets a month from now, and that value is
                // not written back to the user row.
                DateTime exp = user.TokenExtDate ?? DateTime.Now.AddMonths(1);

                string newToken = new TokenGenerator().CreateToken(sirketkodu, user.ID, exp);

                return Ok(newToken);
            }
        }

        /// <summary>
        /// Restaurant login. It uses the same validation, password check and one-month expiry as
        /// the other logins, with a token for the user's AktifSirket. It replies with a
        /// RestaurantLoginModel holding the user's name, token, expiry, CRM address and seven
        /// restaurant flags.
        /// </summary>
        [System.Web.Http.HttpPost]
        public IHttpActionResult LoginRestaurant([FromBody] LoginModel login)
        {
            try
            {
                string sifrekey;
                using (Erp_EntitiyEntities entity = new Erp_EntitiyEntities())
                {
                    Erp.SistemKatalogunuUygula(entity);
                    entity.Configuration.ProxyCreationEnabled = false;
                    entity.Configuration.LazyLoadingEnabled = false;
                    entity.Database.CommandTimeout = 300;

                    if (login == null || string.IsNullOrWhiteSpace(login.Email) || string.IsNullOrWhiteSpace(login.Parola))
                        return BadRequest("Kullanıcı adı ve parola boş olamaz.");

                    _CryptoEngine crp = new _CryptoEngine(login.Email);
                    sifrekey = crp.Encrypt(login.Parola, true);

                    var user = entity.Kullanicilar
                        .Where(k => k.KullaniciAdi == login.Email && k.ParolaKey == sifrekey)
                        .FirstOrDefault();

                    if (user == null)
                        return BadRequest("Hatalı Kullanıcı Bilgileri.");

                    string sirketKodu = user.AktifSirket;

                    // Unlike the other logins this is a plain DateTime, and the TokenExtDate
                    // echoed below is this same value after the save.
                    DateTime time = DateTime.Now.AddMonths(1);
                    user.TokenExtDate = time;

                    string token = new TokenGenerator().CreateToken(sirketKodu, user.ID, time);

                    entity.SaveChanges();

                    // This first instance is replaced in both branches below. The token and user
                    // fields are set after the branch so that both shapes carry them.
                    RestaurantLoginModel returnUser = new RestaurantLoginModel();

                    // GetValueOrDefault makes a null AdminYetki non-admin. Admins get all seven
                    // restaurant flags true, and others get their own columns with null read as
                    // false.
                    if (user.AdminYetki.GetValueOrDefault() == true)
                    {
                        returnUser = new RestaurantLoginModel()
                        {
                            RestaurantGarson = true,
                            FastSellRestaurantAdisyonKapat = true,
                            FastSellRestaurantAdisyonSil = true,
                            FastSellRestaurantAdisyonYaz = true,
                            FastSellRestaurantFiyat = true,
                            FastSellRestaurantIkramIade = true,
                            FastSellRestaurantYazilanMiktarDegisim = true,
                        };
                    }
                    else
                    {
                        returnUser = new RestaurantLoginModel
                        {
                            RestaurantGarson = user.RestaurantGarson.GetValueOrDefault(),
                            FastSellRestaurantAdisyonKapat = user.FastSellRestaurantAdisyonKapat.GetValueOrDefault(),
                            FastSellRestaurantAdisyonSil = user.FastSellRestaurantAdisyonSil.GetValueOrDefault(),
                            FastSellRestaurantAdisyonYaz = user.FastSellRestaurantAdisyonYaz.GetValueOrDefault(),
                            FastSellRestaurantFiyat = user.FastSellRestaurantFiyat.GetValueOrDefault(),
                            FastSellRestaurantIkramIade = user.FastSellRestaurantIkramIade.GetValueOrDefault(),
                            FastSellRestaurantYazilanMiktarDegisim = user.FastSellRestaurantYazilanMiktarDegisim.GetValueOrDefault(),
                        };
                    }

                    returnUser.Token = token;
                    returnUser.AdiSoyadi = user.AdiSoyadi;
                    returnUser.KullaniciAdi = user.KullaniciAdi;
                    returnUser.AdminYetki = user.AdminYetki ?? false;
                    returnUser.TokenExtDate = user.TokenExtDate;
                    try
                    {
                        // Reads the CRM address for the token's company with the same
                        // parameterized query as LoginV3. A failure is swallowed and leaves CrmUrl
                        // null.
                        returnUser.CrmUrl = entity.Database
                            .SqlQuery<string>("SELECT CrmUrl FROM Sirketler WHERE SirketKodu = @p0", sirketKodu)
                            .FirstOrDefault();
                    }
                    catch
                    {
                        returnUser.CrmUrl = null;
                    }

                    return Ok(returnUser);
                }
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException ecee)
            {
                Erp.LogYazDosya("EntityCommandExecutionException.Sorgu çalıştırma hatası.: " + ecee.ToString());

                return BadRequest("Sorgu çalıştırma hatası.");
            }
            catch (System.Data.Entity.Core.EntityException ee)
            {
                Erp.LogYazDosya("EntityException.Veritabanı bağlantı hatası.: " + ee.ToString());

                return BadRequest("Veritabanı bağlantı hatası.");
            }
            catch (Exception ex)
            {
                Erp.LogYazDosya("Login Failed: " + ex.ToString());
                return BadRequest("Giriş sırasında bir hata oluştu.");
            }
        }

        // GET: api/RestLogin
        public IHttpActionResult GetGarson(int GarsonId)
        {
            // Lists the open tables whose bill was opened by user GarsonId. GarsonId is bound from
            // the query string, not taken from the token's user. The token check runs in its own
            // context, which is disposed before the listing opens a second one.
            string authToken = "";
            var requestHeader = base.Request;
            var headers = requestHeader.Headers;
            if (headers.Contains("Auth"))
            {
                authToken = headers.GetValues("Auth").First();
            }
            else
            {
                return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
            }
            using (Erp_EntitiyEntities entity = new Erp_EntitiyEntities())
            {
                Erp.SistemKatalogunuUygula(entity);
                entity.Configuration.ProxyCreationEnabled = false;
                entity.Configuration.LazyLoadingEnabled = false;
                entity.Database.CommandTimeout = 300;

                string jsonString;
                var User = (AuthenticationHelper.FindUserByToken(entity, authToken, out jsonString));
                if (User == null)
                    return BadRequest(jsonString ?? "Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
            }

            using (var entity = new Erp_EntitiyEntities())
            {
                try
                {
                    entity.Configuration.ProxyCreationEnabled = false;
                    entity.Configuration.LazyLoadingEnabled = false;
                    entity.Database.CommandTimeout = 300;

                    // Every table is loaded into memory with ToList. For each one, a separate
                    // query takes the Id of one of its bills whose Kapatildi is not true, and
                    // FirstOrDefault over ints gives 0 when there is none.
                    var resultMasalar = (from masa in entity.RestaurantMasalar.ToList()
                                         select
                                         new
                                         {
                                             masa.Id,
                                             masa.Adi,
                                             masa.GrupKodu,
                                             masa.No,
                                             AdisyonID = (from m in entity.RestaurantAdisyonlar
                                                          where m.MasaId == masa.Id && m.Kapatildi != true
                                                          select m.Id).FirstOrDefault()
                                         }).ToList();



                    // Only tables with a matching open bill are ever added. A result object is
                    // still built for the others and then dropped.
                    List<RestaurantMasa> masalar = new List<RestaurantMasa>();
                    foreach (var malz in resultMasalar)
                    {

                        // The bill is looked up by that Id without filtering Kapatildi again. For
                        // a table with no open bill this searches for Id 0, which finds a bill
                        // only if a row has that Id.
                        var adisyon = entity.RestaurantAdisyonlar.Where(a => a.Id == malz.AdisyonID).FirstOrDefault();
                        var result = new RestaurantMasa();
                        result.Id = malz.Id;
                        result.Adi = malz.Adi;
                        if (adisyon != null)
                        {
                            // Each field below is filled in its own try. A null value or an empty
                            // sum then leaves only that field at its default instead of losing the
                            // table.
                            result.MasaDurumu = "Açık";
                            result.MasaAcik = true;
                            try
                            {
                                result.AcanGarson = adisyon.AdisyonAcanKullaniciAdi;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                // SureDk is the minutes since opening, so a bill opened at 12:00
                                // and read at 12:45 gives 45.0. A null AcilisZaman throws on
                                // .Value and leaves SureDk unset.
                                TimeSpan tsfark = DateTime.Now - (adisyon.AcilisZaman.Value);
                                result.SureDk = tsfark.TotalMinutes;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                result.KisiSayisi = adisyon.KisiSayisi.Value;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                // Sum over nullable Miktar is null when the bill has no detail
                                // rows, and .Value then throws and leaves Miktar at its default.
                                // Toplam below works the same way over Genel.
                                result.Miktar = entity.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).Select(adet => adet.Miktar).Sum().Value;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                result.Toplam = entity.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).Select(adet => adet.Genel).Sum().Value;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                // The last product is the detail row with the highest Id. With no
                                // rows, FirstOrDefault yields null and .Value throws, so SonUrun
                                // stays unset.
                                var MalzemeId = entity.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).OrderByDescending(md => md.Id).Select(md => md.MalzemeId).FirstOrDefault().Value;
                                result.SonUrun = entity.Malzemeler.Where(adet => adet.MalzemeId == MalzemeId).Select(adet => adet.Adi).FirstOrDefault();

                            }
                            catch (Exception ex)
                            {

                            }

                            // The waiter filter runs only after all the per-field queries, so
                            // every open table costs the same number of queries whether it is kept
                            // or not.
                            if (GarsonId == adisyon.AdisyonAcanKullaniciId)
                                masalar.Add(result);
                        }

                    }
                    // masalar is already a filled list, so the reply does not need the context
                    // after it is disposed.
                    return Ok(masalar.ToList());
                }
                finally
                {
                    if (entity != null)
                        entity.Dispose();
                }

            }


        }


        // POST: api/RestLogin
        public IHttpActionResult Post([FromBody] RestaurantSiparis Siparis)
        {
            // Records a table order in three modes. MalzemeId <= 0 only opens the table's bill or
            // updates its guest count. Id 0 adds a product line or merges it into an unprinted
            // line with the same product and Secenek. A nonzero Id edits or deletes that line,
            // logging reductions and queuing print jobs for lines already printed for the kitchen.
            try
            {
                // Helper ile auth + veritabanı ayarı
                var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
                // On failure the helper's own error response is returned unchanged.
                if (!authResult.IsSuccess)
                    return AuthenticationHelper.ToAuthErrorResponse(authResult);

                // Entity bağlantıları
                var erpSistem = authResult.ErpSistem;
                var entity = authResult.Erp;

                // Kullanıcı objesi
                var User = authResult.User;

                try
                {
                    // Siparis may be null here, so null-conditional access keeps logging from
                    // throwing on it. Any failure inside logging is swallowed so it cannot stop
                    // the order.
                    Serilog.Log.Information(
                        "POST /api/RestLogin (Sipariş Girişi) çağrıldı. MasaId: {MasaId}, MalzemeId: {MalzemeId}, Miktar: {Miktar}, SiparisId: {SiparisId}, Kullanıcı: {User}",
                        Siparis?.MasaId,
                        Siparis?.MalzemeId,
                        Siparis?.Miktar,
                        Siparis?.Id,
                        User?.AdiSoyadi);
                }
                catch { /* Logging hatasını yutuyoruz */ }

                // Both contexts come from the helper and are disposed when this block ends,
                // whichever way the action returns.
                using (erpSistem)
                using (entity)
                {
                    // Authentication has already succeeded at this point, so a success without a
                    // user still ends with the token message.
                    if (User == null)
                    {
                        // Api'den geldi ise buraya girecek

                        return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");

                    }

                    #region masayı sipariş ekle

                    // The product is looked up before the bill is touched, but a missing product
                    // is reported only after the bill has been created and saved. A null Siparis
                    // throws here and ends in the outer catch.
                    var _malzeme = entity.Malzemeler.Where(m => m.MalzemeId == Siparis.MalzemeId).FirstOrDefault();

                    //restoran adisyon masa ıd ile acik olanı arıyor
                    var restaurantAdisyon = entity.RestaurantAdisyonlar.Where(f => (f.Kapatildi != true && f.MasaAdisyonPcdeAcik != true) && f.MasaId == Siparis.MasaId).FirstOrDefault();
                    //acık adisyon yok ise adisyonu olusturup save eder
                    if (restaurantAdisyon == null)
                    {
                        // An open bill has Kapatildi and MasaAdisyonPcdeAcik both not true, with
                        // null counting as not true. When the table has none, a new bill opened by
                        // the current user at the server's local time is added.
                        restaurantAdisyon = new RestaurantAdisyonlar();
                        restaurantAdisyon.Kapatildi = false;
                        restaurantAdisyon.MasaId = Siparis.MasaId;
                        restaurantAdisyon.AdisyonAcanKullaniciAdi = User.AdiSoyadi;
                        restaurantAdisyon.AdisyonAcanKullaniciId = User.ID;
                        restaurantAdisyon.AcilisZaman = DateTime.Now;
                        entity.RestaurantAdisyonlar.Add(restaurantAdisyon);
                    }
                    // A bill-only call changes KisiSayisi only for a positive count, so 0 leaves
                    // any stored count as it is.
                    if (Siparis.MalzemeId <= 0)
                    {
                        // Adisyon içine ürün eklenmemiş sadece masayı doldurmuş
                        // KisiSayisi ADISYON ilk acilisda ekranda masaya tıklanınca gelen ekranda girilince 
                        //adisyon tablosuna kisisayisisi sütununa save yapılıyor.ilk adisyon acım olduğu için
                        // fakat henuz malzeme eklenmediği için pos era tarafında ödeme için gelen request
                        //sonucunda detay kaydı bulunmadıgı için kapatıldı extra özelliği ile kapatıyor.
                        //bu yüzden
                        //kişi sayısı pos ekranı tarafından bu temsil yani nulldan gelebilir.
                        //1değerinin sabit düşünülmemesini misafir en az 10 kişi olsa 0 olarak
                        //sistemde kullaniliyor detust 1 peki nasıl bu çatışmayı çözeriz. en iyi çözüm  null ya da 0 da olsa
                        //adisyon ile ilk etkine masayla ilgili adisyon kapatılmadığı zaman adisyonda kayıtlı goruntulenmiş sonuc
                        //sekil ile POS sonlendırmesi rerste yapılmadı ise 
                        //1 degerini al  gonderilen kisi sayisi 1 den fazla ise onu al. yukarda kaydedilmiş kisi sayısı 1 den fazla ise
                        //onu al katlamayacak.
                        if (Siparis.KisiSayisi > 0)
                            restaurantAdisyon.KisiSayisi = Siparis.KisiSayisi;
                    }
                    else
                    {
                        // Masa adina bir ürş
                        // KİSİ SAYISI ADISYONDA dolu geliyorsa ve sipariş ile gelen kisi sayisi > 0 viya ya da daha büyükse 
                        // sipariş kisi sayisi mevcut kisi sayisindan buyukse 
                        // adisyonun kisi sayisi alanını siparişin bu alanı ile degistir
                        int detust_deger = 1;
                        // With a product, the guest count only grows. The stored count (1 when
                        // null) is compared with the sent count raised to at least 1. For example,
                        // stored null and sent 4 gives 4, stored 6 and sent 3 keeps 6, and stored
                        // null with sent 0 stores 1.
                        detust_deger = restaurantAdisyon.KisiSayisi.GetValueOrDefault(1);
                        int sipariskisi = Siparis.KisiSayisi > 1 ? Siparis.KisiSayisi : 1;
                        if (sipariskisi > detust_deger)
                            restaurantAdisyon.KisiSayisi = sipariskisi;
                        else
                            if (restaurantAdisyon.KisiSayisi == null)
                            restaurantAdisyon.KisiSayisi = detust_deger;
                    }
                    // This save has to come before the line work, because a newly added bill gets
                    // its Id here and the lines below copy restaurantAdisyon.Id as their
                    // AdisyonId.
                    entity.SaveChanges();

                    if (Siparis.MalzemeId <= 0)
                    {
                        // Adisyon içine ürş eklenmemiş sadece masayı doldurmuş
                        return Ok("Kayıt edildi.");
                    }

                    // Reached only for a positive MalzemeId. The bill and guest count saved above
                    // stay in the database even when the product is missing.
                    if (_malzeme == null)
                    {
                        return BadRequest($"Malzeme bulunamadı (MalzemeId={Siparis.MalzemeId}). ERP'de ürün tanımlı değil veya silinmiş olabilir.");
                    }

                    // İstenirse adisyon detaya kaydedilmiş olabilirdir

                    if (Siparis.Id == 0)
                    {
                        // A merge targets only a line not yet sent to the kitchen (MutfakYazildi
                        // not true) with the same product and Secenek. A line already printed for
                        // the kitchen is never raised by a new order and gets a separate line
                        // instead.
                        var adisyonDetaylari = entity.RestaurantAdisyonDetay.Where(r => r.AdisyonId == restaurantAdisyon.Id && r.MalzemeId == Siparis.MalzemeId && r.MutfakYazildi != true && r.Secenek == Siparis.Secenek).FirstOrDefault();
                        //Adisyonda biz malzemeden var ise sadece miktar fiyat genel tutar güncellenecek yoksa ekle
                        if (adisyonDetaylari != null)
                        {
                            // The merged line keeps its stored Fiyat and no new price is fetched.
                            // For example, Fiyat 100, Kdv 18 and Miktar 2 plus 1 give a unit of
                            // 118, Genel 354, Net 300 and KdvTutar 54.
                            adisyonDetaylari.Miktar = (adisyonDetaylari.Miktar.GetValueOrDefault() + Siparis.Miktar);
                            decimal BirimHesap = (adisyonDetaylari.Fiyat.GetValueOrDefault());
                            // Kdv is read as a percentage, so the unit price grows by Fiyat/100 ×
                            // Kdv. A null Kdv adds nothing and makes Genel equal to Net.
                            decimal HesaplananBirim = BirimHesap + ((BirimHesap / 100) * _malzeme.Kdv.GetValueOrDefault());

                            adisyonDetaylari.Genel = HesaplananBirim * adisyonDetaylari.Miktar;
                            adisyonDetaylari.Net = BirimHesap * adisyonDetaylari.Miktar;
                            try
                            {
                                adisyonDetaylari.KdvTutar = adisyonDetaylari.Genel - adisyonDetaylari.Net;
                            }
                            catch (Exception exx) { }

                            // EklemeZamani moves to now on each merge, so it shows the latest
                            // addition and not the first.
                            adisyonDetaylari.EklemeZamani = System.DateTime.Now;
                            entity.SaveChanges();

                            return Ok("Kayıt edildi.");
                        }
                        else
                        {
                            // A new line prices the product through Erp.SatisFiyatGetir for the
                            // user's AktifSirket at the current time. It starts with no discount,
                            // not printed for the kitchen or the bill, and records the current
                            // user as the one who added it.
                            RestaurantAdisyonDetay adisyonDetay = new RestaurantAdisyonDetay();
                            adisyonDetay.Miktar = Siparis.Miktar;
                            adisyonDetay.KdvOran = _malzeme.Kdv.GetValueOrDefault();

                            adisyonDetay.MalzemeId = _malzeme.MalzemeId;


                            decimal SatisFiyat = Erp.SatisFiyatGetir(_malzeme.MalzemeId, 0, _malzeme.Kdv.GetValueOrDefault(), System.DateTime.Now, User.AktifSirket, entity, erpSistem);
                            adisyonDetay.Fiyat = SatisFiyat;
                            decimal BirimHesap = (SatisFiyat);
                            decimal HesaplananBirim = BirimHesap + ((BirimHesap / 100) * _malzeme.Kdv.GetValueOrDefault());

                            // Genel uses the price with Kdv and Net the price without it. For
                            // example, price 50, Kdv 10 and Miktar 3 give Genel 165, Net 150 and
                            // KdvTutar 15.
                            adisyonDetay.Genel = HesaplananBirim * adisyonDetay.Miktar;
                            adisyonDetay.Net = adisyonDetay.Fiyat * adisyonDetay.Miktar;
                            adisyonDetay.AdisyonId = restaurantAdisyon.Id;
                            adisyonDetay.IndirimOran = 0;
                            adisyonDetay.IndirimTutar = 0;
                            adisyonDetay.IndirimAciklama = "";
                            try
                            {
                                adisyonDetay.KdvTutar = adisyonDetay.Genel - adisyonDetay.Net;
                            }
                            catch (Exception exx) { }

                            try
                            {
                                // Secenek is set to empty first and then overwritten by the sent
                                // value, which may itself be null.
                                adisyonDetay.Secenek = "";
                                adisyonDetay.Secenek = Siparis.Secenek;
                            }
                            catch (Exception exx1) { }


                            adisyonDetay.MutfakYazildi = false;
                            adisyonDetay.AdisyonYazildi = false;

                            adisyonDetay.EklemeZamani = System.DateTime.Now;
                            adisyonDetay.EkleyenKullaniciAdi = User.AdiSoyadi;
                            adisyonDetay.EkleyenKullanici = User.ID;
                            entity.RestaurantAdisyonDetay.Add(adisyonDetay);
                            // The new line is saved here, and the action falls through to the
                            // shared success reply at the end.
                            entity.SaveChanges();
                        }
                    }
                    else
                    {
                        // An edit finds line Siparis.Id only when it belongs to the table's
                        // current open bill. An Id from another bill, or one already removed,
                        // finds nothing, and the action still replies that the record was saved.
                        int acikAdisyonId = restaurantAdisyon.Id;
                        RestaurantAdisyonDetay restaurantAdisyonTemp = entity.RestaurantAdisyonDetay.Where(r => r.Id == Siparis.Id && r.AdisyonId == acikAdisyonId).FirstOrDefault();


                        if (restaurantAdisyonTemp != null)
                        {

                            // A quantity of 0 or less deletes the line. The full quantity is
                            // logged in RestaurantAdisyonKalemSilme, and the bill is removed once
                            // it has no lines left.
                            if (Siparis.Miktar <= 0)
                            {
                                #region ml kalemsilmeye ekliyecek
                                // AdisyonId is read before the line is removed because the
                                // remaining lines are counted against it afterwards.
                                int adisyonId = restaurantAdisyonTemp.AdisyonId.Value;

                                RestaurantAdisyonKalemSilme kalemSilResult = new RestaurantAdisyonKalemSilme()
                                {
                                    Tarih = DateTime.Now,
                                    AdisyonId = restaurantAdisyonTemp.AdisyonId,
                                    MalzemeId = restaurantAdisyonTemp.MalzemeId,
                                    SilinenMiktar = restaurantAdisyonTemp.Miktar,
                                    SilenKullanici = User.ID,
                                    SilenKullaniciAdi = User.AdiSoyadi,
                                    SilinenFiyat = restaurantAdisyonTemp.Fiyat,
                                    AdisyonYazilmis = false,
                                    MutfakYazilmis = restaurantAdisyonTemp.MutfakYazildi.GetValueOrDefault(),
                                    IptalBilgisiMutfagaYazildi = false,
                                    MalzemeAdi = entity.Malzemeler.Where(m => m.MalzemeId == restaurantAdisyonTemp.MalzemeId).Select(m => m.Adi).FirstOrDefault() ?? "",
                                    Secenek = restaurantAdisyonTemp.Secenek,
                                    Aciklama = "Mobil miktar sıfırlama"
                                };
                                entity.RestaurantAdisyonKalemSilme.Add(kalemSilResult);
                                // The log row is saved first so that its database Id exists, since
                                // the print job below refers to it through YazdirilacakBelgeId.
                                entity.SaveChanges();
                                // A type 3 print job is queued only when the line was already
                                // printed for the kitchen. It goes to the product's
                                // RestaurantYazicisi, or to an empty printer name, and is stored
                                // by the next SaveChanges together with the line removal.
                                if (kalemSilResult.MutfakYazilmis.GetValueOrDefault() == true)
                                {
                                    string yaziciAdi = entity.Malzemeler.Where(m => m.MalzemeId == restaurantAdisyonTemp.MalzemeId).Select(m => m.RestaurantYazicisi).FirstOrDefault() ?? "";
                                    RestaurantYazdirmalari cagriDetay = new RestaurantYazdirmalari()
                                    {
                                        YazdirilacakBelgeTuru = 3,
                                        YazdirilacakBelgeId = kalemSilResult.Id,
                                        Basarili = false,
                                        YazdirmaZamani = System.DateTime.Now,
                                        Yazdiran = User.AdiSoyadi,
                                        YaziciAdi = yaziciAdi
                                    };
                                    entity.RestaurantYazdirmalari.Add(cagriDetay);
                                }
                                entity.RestaurantAdisyonDetay.Remove(restaurantAdisyonTemp);
                                entity.SaveChanges();

                                // Silme sonrası adisyonda detay kalmadı mı? (aksi halde masa açık görünur)
                                int kalanDetay = entity.RestaurantAdisyonDetay.Count(d => d.AdisyonId == adisyonId);
                                // With no lines left the bill row itself is deleted rather than
                                // marked Kapatildi. The table then has no open bill and shows as
                                // closed in GetStatus.
                                if (kalanDetay == 0)
                                {
                                    var adisyonKapat = entity.RestaurantAdisyonlar.FirstOrDefault(a => a.Id == adisyonId);
                                    if (adisyonKapat != null)
                                    {
                                        entity.RestaurantAdisyonlar.Remove(adisyonKapat);
                                        entity.SaveChanges();
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                #region ml Kalem silme kayıt atıcak
                                //Sadece miktarı azaltacak
                                if (Siparis.Miktar < restaurantAdisyonTemp.Miktar)
                                {

                                    // Lowering the quantity logs only the difference at the line's
                                    // current Fiyat. For example, going from 5 down to 2 logs
                                    // SilinenMiktar 3, and a type 3 job is queued if the line was
                                    // printed for the kitchen.
                                    decimal SilinenMiktar = restaurantAdisyonTemp.Miktar.Value - Siparis.Miktar;
                                    RestaurantAdisyonKalemSilme kalemSilResult = new RestaurantAdisyonKalemSilme()
                                    {
                                        Tarih = DateTime.Now,
                                        AdisyonId = restaurantAdisyonTemp.AdisyonId,
                                        MalzemeId = restaurantAdisyonTemp.MalzemeId,
                                        SilinenMiktar = SilinenMiktar,
                                        SilenKullanici = User.ID,
                                        SilenKullaniciAdi = User.AdiSoyadi,
                                        SilinenFiyat = restaurantAdisyonTemp.Fiyat,
                                        AdisyonYazilmis = false,
                                        MutfakYazilmis = restaurantAdisyonTemp.MutfakYazildi.GetValueOrDefault(),
                                        IptalBilgisiMutfagaYazildi = false,
                                        MalzemeAdi = entity.Malzemeler.Where(m => m.MalzemeId == restaurantAdisyonTemp.MalzemeId).Select(m => m.Adi).FirstOrDefault() ?? "",
                                        Secenek = restaurantAdisyonTemp.Secenek,
                                        Aciklama = "Mobil miktar azaltma"
                                    };
                                    entity.RestaurantAdisyonKalemSilme.Add(kalemSilResult);
                                    // Saved at once so that kalemSilResult.Id is known for the
                                    // print job. The job itself is stored by the final save of
                                    // this branch.
                                    entity.SaveChanges();
                                    if (kalemSilResult.MutfakYazilmis.GetValueOrDefault() == true)
                                    {
                                        string yaziciAdi = entity.Malzemeler.Where(m => m.MalzemeId == restaurantAdisyonTemp.MalzemeId).Select(m => m.RestaurantYazicisi).FirstOrDefault() ?? "";
                                        RestaurantYazdirmalari cagriDetay = new RestaurantYazdirmalari()
                                        {
                                            YazdirilacakBelgeTuru = 3,
                                            YazdirilacakBelgeId = kalemSilResult.Id,
                                            Basarili = false,
                                            YazdirmaZamani = System.DateTime.Now,
                                            Yazdiran = User.AdiSoyadi,
                                            YaziciAdi = yaziciAdi
                                        };
                                        entity.RestaurantYazdirmalari.Add(cagriDetay);
                                    }

                                }
                                else
                                    if (Siparis.Miktar > restaurantAdisyonTemp.Miktar)
                                {
                                    //Bu durumda kalemin miktarı artıyor,
                                    //kalem mutfağa yazılmış ise
                                    //mutfak yazdirmalara YazdirmaTuru 4 yani miktarı arttırma olarak kayıt atılıcak.

                                    if (restaurantAdisyonTemp.MutfakYazildi.GetValueOrDefault() == true)
                                    {
                                        // Raising the quantity writes no log row. For a line
                                        // printed for the kitchen, a type 4 job is queued that
                                        // points at the line itself, with the added amount and the
                                        // user packed into Yazdiran. For example, going from 2 up
                                        // to 5 gives Miktar=3|Kullanici= followed by the name. The
                                        // invariant culture always writes a decimal point.
                                        decimal ArtanMiktar = Siparis.Miktar - restaurantAdisyonTemp.Miktar.GetValueOrDefault();
                                        string yaziciAdi = entity.Malzemeler.Where(m => m.MalzemeId == restaurantAdisyonTemp.MalzemeId).Select(m => m.RestaurantYazicisi).FirstOrDefault() ?? "";
                                        RestaurantYazdirmalari cagriDetay = new RestaurantYazdirmalari()
                                        {
                                            YazdirilacakBelgeTuru = 4,
                                            YazdirilacakBelgeId = restaurantAdisyonTemp.Id,
                                            Basarili = false,
                                            YazdirmaZamani = System.DateTime.Now,
                                            Yazdiran = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Miktar={0}|Kullanici={1}", ArtanMiktar, User.AdiSoyadi),
                                            YaziciAdi = yaziciAdi
                                        };
                                        entity.RestaurantYazdirmalari.Add(cagriDetay);

                                    }
                                }
                                #endregion



                                //Tüm Durumlarda bilgiler güncellenecek.
                                restaurantAdisyonTemp.Miktar = Siparis.Miktar;
                                // Every edit rewrites the line, including one that keeps the same
                                // quantity. MalzemeId becomes the product sent, the price is
                                // fetched again, totals are recomputed, discounts are reset to 0
                                // and Secenek is replaced; MutfakYazildi stays as it was.
                                restaurantAdisyonTemp.KdvOran = _malzeme.Kdv.GetValueOrDefault();

                                restaurantAdisyonTemp.MalzemeId = _malzeme.MalzemeId;


                                decimal SatisFiyat = Erp.SatisFiyatGetir(_malzeme.MalzemeId, 0, _malzeme.Kdv.GetValueOrDefault(), System.DateTime.Now, User.AktifSirket, entity, erpSistem);
                                restaurantAdisyonTemp.Fiyat = SatisFiyat;
                                decimal BirimHesap = (SatisFiyat);
                                decimal HesaplananBirim = BirimHesap + ((BirimHesap / 100) * _malzeme.Kdv.GetValueOrDefault());

                                restaurantAdisyonTemp.Genel = HesaplananBirim * restaurantAdisyonTemp.Miktar;
                                restaurantAdisyonTemp.Net = restaurantAdisyonTemp.Fiyat * restaurantAdisyonTemp.Miktar;
                                // This assigns the same open bill the line was found on, so the
                                // line does not move.
                                restaurantAdisyonTemp.AdisyonId = restaurantAdisyon.Id;
                                restaurantAdisyonTemp.IndirimOran = 0;
                                restaurantAdisyonTemp.IndirimTutar = 0;
                                restaurantAdisyonTemp.Secenek = "";


                                try
                                {
                                    restaurantAdisyonTemp.Secenek = Siparis.Secenek;
                                }
                                catch (Exception exx1) { }
                                try
                                {
                                    restaurantAdisyonTemp.KdvTutar = restaurantAdisyonTemp.Genel - restaurantAdisyonTemp.Net;
                                }
                                catch (Exception exx) { }
                                // This single save stores the edited line together with any print
                                // job queued above.
                                entity.SaveChanges();
                            }
                        }
                    }
                    #endregion
                    // Bill-only calls and merges return earlier. New lines, edits, deletions and
                    // edits that found no line all end here.
                    return Ok("Kayıt edildi.");
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // The exception's own message is sent to the client. For example, a null
                    // Siparis surfaces here as a NullReferenceException message.
                    Serilog.Log.Error(ex, "RestLoginController Post Hata");
                }
                catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        // GET: api/RestLogin
        public IHttpActionResult GetStatus(int Status)
        {
            // Lists tables by state. Status 0 returns only tables without an open bill, 1 only
            // tables with one, and 2 every table; any other value gives an empty list. The token
            // check and the listing use two separate contexts, as in GetGarson.
            string authToken = "";
            var requestHeader = base.Request;
            var headers = requestHeader.Headers;
            if (headers.Contains("Auth"))
            {
                authToken = headers.GetValues("Auth").First();
            }
            else
            {
                return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
            }
            using (Erp_EntitiyEntities entity = new Erp_EntitiyEntities())
            {
                Erp.SistemKatalogunuUygula(entity);
                entity.Configuration.ProxyCreationEnabled = false;
                entity.Configuration.LazyLoadingEnabled = false;
                entity.Database.CommandTimeout = 300;

                string jsonString;
                var User = (AuthenticationHelper.FindUserByToken(entity, authToken, out jsonString));
                if (User == null)
                    return BadRequest(jsonString ?? "Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
            }

            using (var entity = new Erp_EntitiyEntities())
            {
                try
                {
                    entity.Configuration.ProxyCreationEnabled = false;
                    entity.Configuration.LazyLoadingEnabled = false;
                    entity.Database.CommandTimeout = 300;

                    // This is the same in-memory table scan as in GetGarson: one bill query per
                    // table, plus several more for each open table.
                    var resultMasalar = (from masa in entity.RestaurantMasalar.ToList()
                                         select
                                         new
                                         {
                                             masa.Id,
                                             masa.Adi,
                                             masa.GrupKodu,
                                             masa.No,
                                             AdisyonID = (from m in entity.RestaurantAdisyonlar
                                                          where m.MasaId == masa.Id && m.Kapatildi != true
                                                          select m.Id).FirstOrDefault()
                                         }).ToList();



                    List<RestaurantMasa> masalar = new List<RestaurantMasa>();
                    foreach (var malz in resultMasalar)
                    {

                        // Unlike GetGarson this lookup repeats the Kapatildi filter, so a table
                        // whose matched Id is 0 or belongs to a closed bill is reported as closed.
                        var adisyon = entity.RestaurantAdisyonlar.Where(a => a.Kapatildi != true && a.Id == malz.AdisyonID).FirstOrDefault();
                        var result = new RestaurantMasa();
                        result.Id = malz.Id;
                        result.Adi = malz.Adi;
                        if (adisyon != null)
                        {
                            result.MasaDurumu = "Açık";
                            result.MasaAcik = true;
                            try
                            {
                                result.AcanGarson = adisyon.AdisyonAcanKullaniciAdi;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                TimeSpan tsfark = DateTime.Now - (adisyon.AcilisZaman.Value);
                                result.SureDk = tsfark.TotalMinutes;

                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                // AcilisZaman falls back to the current time when null, while
                                // SureDk above stays unset in that case.
                                result.AcilisZaman = adisyon.AcilisZaman ?? DateTime.Now;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                result.KisiSayisi = adisyon.KisiSayisi.Value;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                result.Miktar = entity.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).Select(adet => adet.Miktar).Sum().Value;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                result.Toplam = entity.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).Select(adet => adet.Genel).Sum().Value;
                            }
                            catch (Exception ex)
                            {

                            }
                            try
                            {
                                var MalzemeId = entity.RestaurantAdisyonDetay.Where(adet => adet.AdisyonId == adisyon.Id).OrderByDescending(md => md.Id).Select(md => md.MalzemeId).FirstOrDefault().Value;
                                result.SonUrun = entity.Malzemeler.Where(adet => adet.MalzemeId == MalzemeId).Select(adet => adet.Adi).FirstOrDefault();

                            }
                            catch (Exception ex)
                            {

                            }

                            // Open tables are added for Status 1 and 2. Their per-field queries
                            // still run when Status 0 then drops them.
                            if (Status == 1 || Status == 2)
                                masalar.Add(result);
                        }
                        else
                        {
                            // Closed tables carry only Id, Adi, MasaDurumu and MasaAcik, and every
                            // other field keeps its default.
                            result.MasaDurumu = "Kapalı";
                            result.MasaAcik = false;
                            if (Status == 0 || Status == 2)
                                masalar.Add(result);
                        }


                    }
                    return Ok(masalar.ToList());
                }
                finally
                {
                    if (entity != null)
                        entity.Dispose();
                }

            }


        }
    }
}
