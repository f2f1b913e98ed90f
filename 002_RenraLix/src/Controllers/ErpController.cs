/*
 * Serves an ERP database over Web API. Two login actions issue tokens, and the other actions use
 * the "Auth" header to find the user and active company before they create, cancel, read or delete
 * that company's records. The invoice, cancel, XML, PDF and customer-list actions read the header
 * and call AuthenticationHelper.FindUserByToken themselves. The later lookup actions call
 * AuthenticationHelper.AuthenticateAndSetupDatabase, which returns the user, the company and two
 * contexts that each action disposes. Document numbers are read with
 * Utilities.Erp.YeniKayitNumarasiGetir and then advanced with YeniKayitNumaraArtir, so the two
 * calls belong together. Answers are Ok or BadRequest, and most successes are wrapped in
 * IslemResult with action, controller, hata, mesaj and Data.
 */
using ErpEntityLibrary;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenraLix.Helpers;
using RenraLix.Helpers.SmartDonusum;
using RenraLix.Models.Cari;
using RenraLix.Models.Kasa;
using RenraLix.Models.Tahsilat;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Http;
using Kutuphanem;
using static RenraLix.Utilities.BelgeBurada;
using static System.Net.Mime.MediaTypeNames;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Declares no fields. Each action creates and disposes its own contexts, so nothing carries
    /// over between requests and every call must authenticate again.
    /// </summary>
    public class ErpController : ApiController
    {
        /// <summary>
        /// Checks a user name and password against Kullanicilar and returns a token that holds the
        /// user's active company, user id and an expiry one month ahead. The same expiry is written
        /// to the user's TokenExtDate. Any exception, including a null body, ends in the catch as a
        /// BadRequest carrying the exception message.
        /// </summary>
        public IHttpActionResult ApiLogin([FromBody] LoginModel login)
        {
            try
            {
                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    // Parametrede gelen kullanıcı bilgisini şifreleyip db de bulup kıyasla burda  
                    _CryptoEngine crypto = new _CryptoEngine(login.Email);
                    // The cipher is keyed by the e-mail, so the stored ParolaKey matches only when
                    // login.Email is exactly the string used when the password was saved. The same
                    // password under a different e-mail gives a different key. Unlike
                    // CustomersLogin, neither value is trimmed here.
                    string sifrekey = crypto.Encrypt(login.Parola, true);
                    // The name and the encrypted password are matched in one query, so the
                    // password is compared only in encrypted form and is never decrypted.
                    Kullanicilar kullanici = erp.Kullanicilar.Where(k => k.KullaniciAdi == login.Email && k.ParolaKey == sifrekey).FirstOrDefault();
                    // A wrong name and a wrong password give the same message, because both leave
                    // the query with no row.
                    if (kullanici == null)
                    {
                        return BadRequest("Hatalı Kullanıcı Bilgileri.");
                    }
                    // This check compares strings in memory, which is ordinal. A row the database
                    // returned whose KullaniciAdi differs from login.Email, for example only in
                    // letter case under a case-insensitive collation, ends in the "Girişte Hata"
                    // answer.
                    if (kullanici.KullaniciAdi == login.Email)
                    {
                        // AddMonths keeps the day of month where it can and otherwise clamps it. A
                        // login on the 31st of a month followed by a 30-day month therefore
                        // expires on the 30th of that month.
                        DateTime today = DateTime.Now;
                        DateTime nextValidDate = today.AddMonths(1);
                        // TokenExtDate gets the same nextValidDate that is put into the token, so
                        // the stored expiry and the token's expiry agree.
                        kullanici.TokenExtDate = nextValidDate;
                        int userId = kullanici.ID;
                        // kullanici.AktifSirket decides which company every later token-based call
                        // works on. A user with no active company gets a token, but the invoice
                        // actions will then reject it.
                        string token = new TokenGenerator().CreateToken(kullanici.AktifSirket, userId, nextValidDate);
                        // The expiry is saved before the token is sent. If the save throws, the
                        // catch answers BadRequest and no token leaves the server.
                        erp.SaveChanges();

                        // Success is wrapped in IslemResult. The token is in Data, and hata is
                        // false so clients can tell it apart from the error wrappers used
                        // elsewhere.
                        var result = new IslemResult<string>
                        {
                            action = "Login",
                            controller = "Erp",
                            hata = false,
                            mesaj = "Giriş Başarılı",
                            Data = token // Dönücek Data.
                        };

                        return Ok(result);
                    }
                    else
                    {
                        return BadRequest("Girişte Hata");
                    }
                }

            }
            catch (Exception M)
            {
                // Login errors return the exception text. A null body or a null Email or Parola
                // throws a NullReferenceException and lands here.
                return BadRequest("Login Failed  " + M.Message);
            }
        }

        /// <summary>
        /// Logs in a web customer from WebMusteri. The e-mail is matched after trimming, and the
        /// stored password is compared as plain text with the trimmed input. A token built from the
        /// SirketNo in the request is stored on the customer row and returned.
        /// </summary>
        public IHttpActionResult CustomersLogin([FromBody] LoginModel login)
        {
            try
            {
                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    // Parametrede gelen kullanıcı bilgisini şifreleyip db de bulup kıyasla burda
                    WebMusteri m = erp.WebMusteri.Where(w => w.Email == login.Email.Trim()).FirstOrDefault();
                    // No customer with that e-mail gives the same message as a wrong password.
                    if (m == null)
                    {
                        return BadRequest("Hatalı Kullanıcı Bilgileri.");
                    }
                    // Only the input is trimmed, not the stored value. A stored "abc" matches an
                    // input of " abc ", but a stored " abc" matches nothing.
                    if (m.Sifre == login.Parola.Trim())
                    {
                        // This overload takes only the company number from the request, so the
                        // token is not tied to this customer's id or to an expiry passed from
                        // here.
                        string token = new TokenGenerator().CreateToken(login.SirketNo);
                        // Every successful login overwrites TokenKey with the new token.
                        m.TokenKey = token;
                        erp.SaveChanges();

                        var result = new IslemResult<string>
                        {
                            action = "Login",
                            controller = "Erp",
                            hata = false,
                            mesaj = "Giriş Başarılı",
                            Data = token // Dönücek Data.
                        };

                        return Ok(result);
                    }
                    else
                    {
                        return BadRequest("Girişte Hata");
                    }
                }

            }
            catch (Exception M)
            {
                // Exceptions from a null body, a null Email or Parola, or a failed save all return
                // here with the exception message.
                return BadRequest("Login Failed  " + M.Message);
            }
        }

        /// <summary>
        /// Creates a full invoice or dispatch note from the request body. It finds or creates the
        /// customer, picks the document number according to e-invoice settings, saves the header
        /// and the customer movement, and then optionally adds a cash slip or a transfer between
        /// two customer accounts. After that it finds or creates each material and adds the detail
        /// lines. Each SaveChanges commits on its own, so a failure partway leaves the rows saved
        /// before it in place.
        /// </summary>
        public IHttpActionResult InvoiceAdd([FromBody] Belge belge)
        {
            // idr is the fixed value 1, used as the unit multiplier and as the exchange rate on
            // transfer lines. ids is the discount percentage at which a line is marked as
            // VAT-exempt.
            int idr = 1;
            int ids = 100;
            // Sb collects a progress trail. Steps append to it, and it is the only detail the
            // error response returns.
            string Sb = "Belge Kaydetme Logu : " + DateTime.Now.ToShortDateString() + ": " + DateTime.Now.ToShortTimeString();
            try
            {
                Kullanicilar user;
                string TokenKey = "";

                var Request = this.Request;
                // Header'ı al
                var Headers = Request.Headers;
                // Only the first "Auth" header value is used. Without that header the call stops
                // before any database work.
                if (Headers.Contains("Auth"))
                {
                    TokenKey = Headers.GetValues("Auth").First();

                }
                else
                {
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                }

                // Two contexts are opened. erp does all reads and writes, and ErpSistem is passed
                // only to YeniKayitNumarasiGetir.
                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    using (Erp_EntitiyEntities ErpSistem = new Erp_EntitiyEntities())
                    {
                        string authError;
                        // FindUserByToken returns null when the token does not resolve, and
                        // authError may then hold the reason. The null check falls back to a fixed
                        // message when no reason is given.
                        user = AuthenticationHelper.FindUserByToken(erp, TokenKey, out authError);

                        if (user == null) return BadRequest(authError ?? "Hatalı Kullanıcı Bilgileri.");

                        // A null body is rejected only after authentication, so an unauthenticated
                        // caller sees the token error first.
                        if (belge == null) return BadRequest("Belge Geçersiz! Veya Boş!");

                        // When BelgeDetaylari is null the whole block is skipped and the method
                        // returns the "Belge Geçersiz" BadRequest at the end, without writing
                        // anything.
                        if (belge.BelgeDetaylari != null)
                        {
                            // Every record created below is stamped with this company's
                            // SirketKodu, so all customer, cash box, warehouse and material
                            // lookups stay inside the active company.
                            var aktifsirket = erp.Sirketler.Where(s => s.SirketKodu == user.AktifSirket).FirstOrDefault();
                            if (aktifsirket == null) return BadRequest("Hatalı Kullanıcı Yapılandırması.Aktif Şirket Seçiniz !!");
                            Sb = Sb + "Kullanıcı : " + user.AdiSoyadi + "\n";


                            // A missing customer code returns HTTP 200 with hata set to true, not
                            // BadRequest, so clients must check hata as well as the status.
                            if (belge.CariKodu == null || belge.CariKodu == "")
                            {
                                var result = new IslemResult<string>
                                {
                                    action = "InvoiceAdd",
                                    controller = "Erp",
                                    hata = true,
                                    mesaj = "Cari Kodu Alanı Gerekli",
                                    Data = "Aktarım Başarısız!"
                                };
                                return Ok(result);
                            }
                            // For cash payment the cash box with code "100" is checked before
                            // anything is saved. A company without it gets BadRequest before any
                            // customer or document is created.
                            if (belge.OdemeTuru == 1 && !erp.KasaKartlari.Any(k => k.SirketKodu == aktifsirket.SirketKodu && k.KasaKodu == "100"))
                                return BadRequest("100 Kodlu Kasa Bulunamadı!");
                            // The customer is looked up by code inside the active company. When
                            // found, the fields sent in the request are ignored and the existing
                            // customer is used as stored.
                            Cari c = erp.Cariler.Where(x => x.Kodu == belge.CariKodu && x.SirketKodu == user.AktifSirket).FirstOrDefault();
                            if (c == null)
                            {
                                // A new customer is built from the address and tax fields of the
                                // request. Turu, Aktif and the default SirketTuru of 0 are set
                                // here and may be changed by the tax-number checks below.
                                c = new Cari();
                                c.SirketKodu = user.AktifSirket;
                                c.Kodu = belge.CariKodu;
                                c.Adi = belge.CariAdi;
                                c.Adres = belge.Adres;
                                c.Ilce = belge.Ilce;
                                c.Il = belge.Il;
                                c.Ulke = belge.Ulke;
                                c.VergiDaire = belge.VergiDaire;
                                c.VergiNo = belge.VergiNo;
                                c.TckNo = belge.TckNo;
                                c.SahisAdi = belge.SahisAdi;
                                c.SahisSoyadi = belge.SahisSoyadi;

                                c.Turu = Convert.ToInt16(CariTurleri.Cari);
                                c.Aktif = true;
                                c.SirketTuru = 0;
                                c.EklemeZamani = DateTime.Now;
                                // The creator name is the fixed prefix followed directly by the
                                // user's full name, with no space between them.
                                c.EkleyenKullaniciAdiSoyadi = "Apı Kullanıcısı" + user.AdiSoyadi;
                                c.EkleyenKullaniciId = user.ID;

                                if (c.VergiNo != "" && c.VergiNo != null) // hesabın vergi numrası varsa
                                {
                                    // Only the length decides the type. A 10-character VergiNo
                                    // such as "1234567890" gives SirketTuru 1, and an 11-character
                                    // one gives 0.
                                    if (c.VergiNo.Length <= 10) //hesabın vergi numarası 10 haneliyse
                                    {
                                        c.SirketTuru = 1; // TÜZELKİŞİ
                                    }
                                    else
                                    {
                                        c.SirketTuru = 0; // GERÇEKKİŞİ 
                                    }
                                }
                                else if (c.TckNo == "" && c.TckNo == null)
                                {
                                    c.TckNo = "11111111111";
                                    c.SirketTuru = 0; // GERÇEKKİŞİ
                                    c.Efatura = false;
                                }
                                // When both TckNo and VergiNo are empty, TckNo gets the fixed
                                // value "11111111111" and the customer is marked as a person
                                // without e-invoice.
                                if (c.TckNo == null || c.TckNo == "")
                                {
                                    if (c.VergiNo == null || c.VergiNo == "")
                                    {
                                        c.TckNo = "11111111111";
                                        c.SirketTuru = 0; // GERÇEKKİŞİ
                                        c.Efatura = false;
                                    }

                                }

                                // Saving here gives c its CariId, which the log call and the
                                // document header need.
                                erp.Cariler.Add(c);
                                erp.SaveChanges();

                                Sb = Sb + "Cari Hesap Eklendi : " + c.Adi + "\n";
                                // The customer creation is logged with the new CariId. The same
                                // erp context is passed so the log goes through the same
                                // connection settings.
                                Utilities.Erp.LogEkle("Cari Hesap Ekledi.Cari Hesap Adı " + c.Adi + " Cari Hesap Kodu :" + c.Kodu, "Cari Hesap Ekledi.Cari Hesap Adı " + c.Adi + " Cari Hesap Kodu :" + c.Kodu, (int)Utilities.Erp.LogTur.CariGirisi, 0, c.CariId, false, false, true, user, aktifsirket.SirketKodu, erp);
                            }

                            //Tür kontrolü

                            short belgeTur = (short)BelgeTurleri.SatisFaturasi;// Ddefault değer

                            // Only these seven types are accepted. Any other Turu in the request,
                            // including 0, silently becomes SatisFaturasi.
                            if (belge.Turu == (short)BelgeTurleri.SatisFaturasi || belge.Turu == (short)BelgeTurleri.AlişFaturasi || belge.Turu == (short)BelgeTurleri.SatisIrsaliyesi || belge.Turu == (short)BelgeTurleri.AlisIrsaliyesi || belge.Turu == (short)BelgeTurleri.IadeFaturaGelen || belge.Turu == (short)BelgeTurleri.IadeFaturaGiden || belge.Turu == (short)BelgeTurleri.Sevkiyat)
                            {
                                belgeTur = belge.Turu;
                            }

                            // These two flags end up on the header. A document gets at most one of
                            // them set, or neither when plain invoice numbering is used.
                            bool dbEfatura = false;
                            bool dbEarsivfatura = false;
                            string BelgeNo = "";
                            // Only types whose numeric value is above 5 look at the company's
                            // e-invoice settings. Lower types always take a number from the
                            // FaturaIrsaliye series of their own type.
                            if ((int)belgeTur > 5)
                            {
                                // A company using both e-invoice and e-archive sends e-invoice
                                // customers to the outgoing e-invoice series and every other
                                // customer to the e-archive series. c.Efatura is compared with
                                // true, so a flag that is unset or false takes the e-archive
                                // branch.
                                if (aktifsirket.EfaturaKullanicisi == true && aktifsirket.EarsivKullanicisi == true) //1
                                {

                                    if (c.Efatura == true)
                                    {
                                        dbEfatura = true;
                                        // Each number is read and then advanced with the same
                                        // module, type and company. Reading without advancing
                                        // would hand the same number to the next document.
                                        BelgeNo = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.Efatura, (int)Utilities.Erp.Efatura.Giden_E_fatura, aktifsirket.SirketKodu, erp, ErpSistem);
                                        Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.Efatura, (int)Utilities.Erp.Efatura.Giden_E_fatura, aktifsirket.SirketKodu);
                                    }
                                    else
                                    {
                                        dbEarsivfatura = true;
                                        BelgeNo = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.Efatura, (int)Utilities.Erp.Efatura.Giden_E_Arsiv_fatura, aktifsirket.SirketKodu, erp, ErpSistem);
                                        Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.Efatura, (int)Utilities.Erp.Efatura.Giden_E_Arsiv_fatura, aktifsirket.SirketKodu);
                                    }

                                }
                                else if (aktifsirket.EfaturaKullanicisi == true) //2
                                {
                                    if (c.Efatura == true)
                                    {
                                        dbEfatura = true;
                                        BelgeNo = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.Efatura, (int)Utilities.Erp.Efatura.Giden_E_fatura, aktifsirket.SirketKodu, erp, ErpSistem);
                                        Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.Efatura, (int)Utilities.Erp.Efatura.Giden_E_fatura, aktifsirket.SirketKodu);
                                    }
                                    else
                                    {
                                        BelgeNo = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.FaturaIrsaliye, (int)belgeTur, aktifsirket.SirketKodu, erp, ErpSistem);
                                        Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.FaturaIrsaliye, (int)belgeTur, aktifsirket.SirketKodu);
                                    }

                                }
                                else
                                {
                                    BelgeNo = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.FaturaIrsaliye, (int)belgeTur, aktifsirket.SirketKodu, erp, ErpSistem);
                                    Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.FaturaIrsaliye, (int)belgeTur, aktifsirket.SirketKodu);
                                }

                            }
                            else
                            {
                                BelgeNo = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.FaturaIrsaliye, (int)belgeTur, aktifsirket.SirketKodu, erp, ErpSistem);
                                Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.FaturaIrsaliye, (int)belgeTur, aktifsirket.SirketKodu);
                            }

                            // The warehouse is the company's entry with RehberSira 1. If there is
                            // none, ma is null and ma.ID throws, so the outer catch answers with
                            // the Sb trail. The customer and the advanced number stay as they
                            // were.
                            MalzemeAmbarlari ma = erp.MalzemeAmbarlari.Where(a => a.RehberSira == 1 && a.SirketKodu == aktifsirket.SirketKodu).FirstOrDefault();

                            Belgeler b = new Belgeler();
                            b.Aciklama = belge.Aciklama;
                            b.AmbarId = ma.ID;
                            b.Arsivlendi = false;
                            b.Banka = false;
                            b.BankaFisId = 0;
                            b.CariId = c.CariId;
                            b.CariSubeId = 0;
                            b.Turu = belgeTur;
                            b.No = BelgeNo;
                            b.SirketKodu = aktifsirket.SirketKodu;
                            b.BolumKodu = user.AktifBolum;
                            b.Ozelkod = "Api";
                            b.BelgeNo = BelgeNo;
                            // Convert.ToDateTime turns a null into DateTime.MinValue. Text that
                            // does not parse throws FormatException, which ends in the outer
                            // catch.
                            b.Tarih = Convert.ToDateTime(belge.Tarih);
                            b.Yazdirildi = false;
                            b.YazdirlimaSayisi = 0;
                            b.Durumu = 0;
                            b.EklemeZamani = DateTime.Now;
                            b.EkleyenKullaniciAdiSoyadi = "Apı Kullanıcısı" + user.AdiSoyadi;
                            b.EkleyenKullaniciId = user.ID;
                            // The due date starts as the document date and is assigned again after
                            // the customer movement is saved.
                            b.Vade = b.Tarih;
                            // A discount that is zero, negative or missing is stored as 0.
                            if (belge.ToplamIsk > 0)
                                b.Isk = belge.ToplamIsk;
                            else
                                b.Isk = 0;
                            b.GenelIsk1 = 0;
                            b.GenelIsk2 = 0;
                            b.GenelIsk3 = 0;
                            b.GenelIskTutar1 = 0;
                            b.GenelIskTutar2 = 0;
                            b.GenelIskTutar3 = 0;
                            b.Masraf = 0;
                            b.EkKdv = 0;
                            b.EkVergiTutari = 0;
                            b.MiktarBrutKg = 0;
                            b.MiktarHacimDs = 0;
                            b.MiktarNetKg = 0;
                            b.GibeGonderildi = false;
                            b.Earsivfatura = dbEarsivfatura;
                            b.Efatura = dbEfatura;
                            // When neither flag is set, EfaturaSenaryo and its text stay unset.
                            if (b.Earsivfatura == true)
                            {
                                b.EfaturaSenaryo = (int)FaturaIrsaliyeTipi.Earsivfatura;
                                b.EfaturaSenaryoText = "EARSIVFATURA";
                            }
                            else if (b.Efatura == true)
                            {
                                b.EfaturaSenaryo = (int)FaturaIrsaliyeTipi.Temelfatura;
                                b.EfaturaSenaryoText = "TEMELFATURA";
                            }

                            b.BorsaTescilUcretTutari = 0;
                            b.MeraFonuTutari = 0;
                            b.TevfikatTutar = 0;
                            b.SgkPrimKesintisiTutari = 0;

                            try
                            {
                                // DovizGenelToplam is the total divided by the rate; a total of
                                // 3000 at rate 30 gives 100. If the division throws, the empty
                                // catch leaves the rate and currency assigned and only
                                // DovizGenelToplam unset.
                                b.DovizKuru = belge.DovizKuru;
                                b.DovizTuru = belge.DovizTuru;
                                b.DovizGenelToplam = belge.GenelToplam / belge.DovizKuru;

                            }
                            catch
                            {

                            }

                            // An unknown SaticiKodu makes FirstOrDefault return null. Reading
                            // PlasiyerId then throws, the empty catch swallows it, and PlasiyerId
                            // keeps its default.
                            if (belge.SaticiKodu != null)
                            {
                                try
                                {
                                    b.PlasiyerId = erp.Plasiyer.Where(s => s.SirketKodu == aktifsirket.SirketKodu && s.Kodu == belge.SaticiKodu).FirstOrDefault().PlasiyerId;
                                }
                                catch
                                {

                                }
                            }

                            try
                            {
                                b.GenelToplam = belge.GenelToplam; ;
                            }
                            catch
                            {
                            }
                            try
                            {
                                b.Net = belge.ToplamNet;
                            }
                            catch
                            {
                            }
                            try
                            {
                                b.Brut = belge.ToplamBrut;
                            }
                            catch
                            {
                            }
                            // Brut falls back to Net when it is missing or not positive. A
                            // ToplamBrut of 0 with a ToplamNet of 850 stores a Brut of 850.
                            if (b.Brut <= 0 || b.Brut == null)
                            {
                                b.Brut = b.Net;
                            }
                            try
                            {
                                b.Kdv = belge.ToplamKdv;
                            }
                            catch
                            {
                            }

                            // These assignments replace the creator fields set earlier, so the
                            // saved name uses the shorter prefix, again with no space before the
                            // name.
                            b.EklemeZamani = DateTime.Now;
                            b.EkleyenKullaniciAdiSoyadi = "Apı" + user.AdiSoyadi;
                            b.EkleyenKullaniciId = user.ID;

                            erp.Belgeler.Add(b);
                            // This save gives b its BelgeId. The customer movement, the logs, the
                            // cash slip and every detail line refer to it.
                            erp.SaveChanges();

                            // The customer movement copies its totals, currency, salesperson,
                            // warehouse and numbers from the saved header, so it reflects any
                            // fallbacks applied there.
                            CariHareketleri ch = new CariHareketleri();
                            ch.Aciklama = b.Aciklama;
                            ch.DovizTutar = b.DovizGenelToplam;
                            ch.BolumKodu = b.BolumKodu;
                            ch.CariId = b.CariId;
                            ch.HareketBelgeId = b.BelgeId;
                            ch.HareketModul = (short)Moduller.CariHareket;
                            ch.SirketKodu = b.SirketKodu;
                            // The movement type is CariHareketTuru.Satis plus the numeric document
                            // type, so a document of type 6 gets Satis + 6.
                            ch.Turu = Convert.ToInt16((int)Cari.CariHareketTuru.Satis + (int)b.Turu);
                            ch.Tutar = b.GenelToplam;
                            ch.Tarih = b.Tarih;
                            ch.KayitTarihi = DateTime.Now;
                            ch.No = b.No;
                            ch.DovizKuru = b.DovizKuru;
                            ch.DovizTuru = b.DovizTuru;
                            ch.PlasiyerId = b.PlasiyerId;
                            ch.BelgeOzelKodu = b.Ozelkod;
                            ch.BelgeNo = b.No;
                            ch.AmbarId = b.AmbarId;
                            // Types 6, 7, 8 and 9 post the total as Borc with GirisCikisKodu -1,
                            // and every other type posts it as Alacak with +1. A total of 1200 on
                            // type 8 gives Borc 1200 and Alacak 0.
                            if ((int)b.Turu == 8 || (int)b.Turu == 6 || (int)b.Turu == 7 || (int)b.Turu == 9)
                            {
                                ch.GirisCikisKodu = -1;
                                ch.Alacak = 0;
                                ch.Borc = belge.GenelToplam;
                            }
                            else
                            {
                                ch.GirisCikisKodu = 1;
                                ch.Alacak = belge.GenelToplam;
                                ch.Borc = 0;
                            }
                            ch.GizliBelge = b.GizliBelge;
                            // The payment log is written before the movement is saved, using the
                            // payment type from the request and the generated number.
                            Utilities.Erp.LogEkle("Fatura Ödemesi Eklendi. Ödeme Türü " + belge.OdemeTuru + " Fatura No:" + b.No, "", (int)Utilities.Erp.LogTur.Fatuta, 0, b.BelgeId, false, false, true, user, aktifsirket.SirketKodu, erp);
                            // Durumu was set to 0 when the header was built and nothing here
                            // changes it, so this block runs for every document this method
                            // creates.
                            if (b.Durumu == 0)
                            {
                                // The movement is saved first and its Vade is set afterwards. The
                                // header's Vade is then copied from it, so both hold the document
                                // date after the second save.
                                erp.CariHareketleri.Add(ch);
                                erp.SaveChanges();
                                ch.Vade = b.Tarih;
                                b.Vade = ch.Vade;
                                erp.SaveChanges();
                                // Payment type 1 closes the invoice in cash: one cash slip against
                                // the "100" cash box plus a matching customer movement.
                                if (belge.OdemeTuru == 1)
                                {
                                    // The same filter was checked when the request was validated,
                                    // so kasa1 is expected to exist here and its ID becomes the
                                    // header's PesinKasaId.
                                    KasaKarti kasa1 = erp.KasaKartlari.Where(k => k.SirketKodu == aktifsirket.SirketKodu && k.KasaKodu == "100").FirstOrDefault();
                                    b.PesinKasaId = kasa1.ID;
                                    KasaFisi nkasa = new KasaFisi();
                                    // The same set of types that decides the customer movement's
                                    // side decides the slip. Types 6 to 9 get a Tahsilat slip with
                                    // the total on Borc, and the rest get an Odeme slip with the
                                    // total on Alacak.
                                    if ((int)b.Turu == 8 || (int)b.Turu == 6 || (int)b.Turu == 7 || (int)b.Turu == 9)
                                    {
                                        // The cash slip number uses the Kasa module series for the
                                        // chosen slip type and is advanced straight after reading,
                                        // in the same way as the document number.
                                        nkasa.No = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.Kasa, (int)Utilities.Erp.Kasa.Tahsilat, aktifsirket.SirketKodu, erp, ErpSistem);
                                        Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.Kasa, (int)Utilities.Erp.Kasa.Tahsilat, aktifsirket.SirketKodu);
                                        nkasa.Ozelkod = "Fatura " + b.No;
                                        nkasa.Turu = (int)Utilities.Erp.KasaFisTipi.Tahsilat;
                                        nkasa.Aciklama = "Kapalı Fatura Tahsilatı " + b.No + "  ( " + c.Adi + " )";
                                        nkasa.Alacak = 0;
                                        nkasa.Borc = b.GenelToplam;
                                    }
                                    else
                                    {
                                        nkasa.No = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.Kasa, (int)Utilities.Erp.Kasa.Odeme, aktifsirket.SirketKodu, erp, ErpSistem);
                                        Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.Kasa, (int)Utilities.Erp.Kasa.Odeme, aktifsirket.SirketKodu);
                                        nkasa.Ozelkod = "Fatura " + b.No;
                                        nkasa.Turu = (int)Utilities.Erp.KasaFisTipi.Odeme;
                                        nkasa.Aciklama = "Kapalı Fatura Ödeme " + b.No + "  ( " + c.Adi + " )";
                                        nkasa.Alacak = b.GenelToplam;
                                        nkasa.Borc = 0;
                                    }
                                    nkasa.PlasiyerId = b.PlasiyerId;
                                    nkasa.SirketKodu = b.SirketKodu;
                                    nkasa.BolumKodu = b.BolumKodu;
                                    nkasa.BelgeNo = b.BelgeNo;
                                    nkasa.Tarih = b.Tarih;
                                    nkasa.Toplam = b.GenelToplam;
                                    nkasa.CariFisId = 0;
                                    nkasa.CariId = b.CariId;
                                    nkasa.DovizToplami = b.DovizGenelToplam;
                                    nkasa.DovizTuru = b.DovizTuru;
                                    nkasa.Durumu = 0;
                                    nkasa.EkAciklama = b.Aciklama;
                                    // PesinKasaId was just set from kasa1, so the slip is posted
                                    // to the "100" cash box.
                                    nkasa.KasaId = b.PesinKasaId;
                                    erp.KasaFisleri.Add(nkasa);
                                    // The slip must be saved before its ID exists. The second save
                                    // then writes that ID into the header's KasaHareketId.
                                    erp.SaveChanges();

                                    b.KasaHareketId = nkasa.ID;
                                    erp.SaveChanges();

                                    // Only slip types with the numeric values 1 and 2 produce a
                                    // customer movement. Turu is nullable, which is why .Value is
                                    // used for the description.
                                    if (nkasa.Turu == 1 || nkasa.Turu == 2)
                                    {
                                        CariHareketleri chh = new CariHareketleri();
                                        chh.Aciklama = Utilities.Erp.KasaFisi_Turu_SozelGetir(nkasa.Turu.Value);
                                        chh.BolumKodu = nkasa.BolumKodu;
                                        chh.CariId = nkasa.CariId;
                                        chh.HareketBelgeId = nkasa.ID;
                                        chh.HareketModul = (int)Moduller.KasaFisi;
                                        chh.SirketKodu = b.SirketKodu;
                                        chh.No = nkasa.No;
                                        chh.KayitTarihi = DateTime.Now;
                                        chh.Tarih = nkasa.Tarih;
                                        chh.PlasiyerId = nkasa.PlasiyerId;
                                        // For slip type value 2 the movement takes the slip's
                                        // Alacak as its Borc with -1. For value 1 it takes the
                                        // slip's Borc as its Alacak with +1. The amount therefore
                                        // depends on which side of the slip was filled above.
                                        if (nkasa.Turu == 2)
                                        {
                                            chh.Turu = (int)Cari.CariHareketTuru.KasaTahsilat;
                                        }
                                        else if (nkasa.Turu == 1)
                                        {
                                            chh.Turu = (int)Cari.CariHareketTuru.KasaOdeme;
                                        }
                                        if (nkasa.Turu == 2)
                                        {
                                            chh.GirisCikisKodu = -1;
                                            chh.Alacak = 0;
                                            chh.Borc = nkasa.Alacak;
                                            chh.Tutar = nkasa.Alacak;
                                        }
                                        else
                                        {
                                            chh.GirisCikisKodu = 1;
                                            chh.Borc = 0;
                                            chh.Alacak = nkasa.Borc;
                                            chh.Tutar = nkasa.Borc;
                                        }

                                        chh.BelgeOzelKodu = b.Ozelkod;
                                        // This line takes BelgeNo from the request's belge.No,
                                        // while the other rows created here use the generated
                                        // number b.No.
                                        chh.BelgeNo = belge.No;
                                        chh.AmbarId = b.AmbarId;
                                        chh.DovizTuru = (short)nkasa.DovizTuru;
                                        chh.DovizTutar = nkasa.DovizToplami;

                                        // nkasa.Durumu was set to 0 above, so the movement is
                                        // always added before the save.
                                        if (nkasa.Durumu == 0)
                                        {
                                            erp.CariHareketleri.Add(chh);
                                        }
                                        erp.SaveChanges();
                                    }
                                }
                                else if (belge.OdemeTuru == 2) // YARIM ÖDEME
                                {
                                    //kredi kartına borç - fatura tutarı
                                    Cari CariCekK = erp.Cariler.Where(malz => malz.Kodu == "Z10001" && malz.SirketKodu == aktifsirket.SirketKodu).FirstOrDefault();
                                    // The counter account is found by the fixed code "Z10001" in
                                    // the active company. When it does not exist, payment type 2
                                    // writes no transfer and no error is returned.
                                    if (CariCekK != null)
                                    {
                                        #region MAHSUPLAŞMA
                                        // The transfer is one CariHareketFisleri header with two
                                        // CariHareketleri lines. The customer is credited and the
                                        // counter account is debited by the same total, so the two
                                        // lines balance.
                                        CariHareketFisleri chf = new CariHareketFisleri();
                                        CariHareketleri chfHareket = new CariHareketleri();
                                        chf.No = b.No;
                                        chf.Aciklama = b.No + " numaralı Sipariş Virmanı Müşteri :" + c.Adi;
                                        chf.BelgeNo = "Api Özel Müşteri";
                                        chf.BolumKodu = b.BolumKodu;
                                        chf.PlasiyerId = 0;
                                        chf.Tutar = b.GenelToplam;
                                        chf.Durumu = 0;
                                        chf.Ozelkod = "Apı";
                                        chf.SirketKodu = b.SirketKodu;
                                        chf.Tarih = b.Tarih;
                                        // The header type is the transfer (Virmaan) type, and both
                                        // lines copy it.
                                        chf.Turu = (short)Erp.CariHareketTuru.Virmaan;
                                        chf.GizliBelge = false;
                                        chf.EklemeZamani = DateTime.Now;
                                        chf.EkleyenKullaniciAdiSoyadi = user.AdiSoyadi;
                                        chf.EkleyenKullaniciId = user.ID;
                                        erp.CariHareketFisleri.Add(chf);
                                        // The header is saved first so that chf.ID exists for both
                                        // lines' HareketBelgeId.
                                        erp.SaveChanges();

                                        chfHareket.CariId = c.CariId;
                                        chfHareket.HareketBelgeId = chf.ID;
                                        chfHareket.GizliBelge = chf.GizliBelge;
                                        chfHareket.HareketModul = (int)Moduller.CariHareketFisi;
                                        chfHareket.KayitTarihi = DateTime.Now;
                                        chfHareket.PlasiyerId = chf.PlasiyerId;
                                        chfHareket.Tarih = chf.Tarih;
                                        chfHareket.No = chf.No;
                                        chfHareket.Turu = chf.Turu;
                                        chfHareket.SirketKodu = chf.SirketKodu;
                                        chfHareket.BolumKodu = chf.BolumKodu;
                                        chfHareket.Aciklama = chf.Aciklama;
                                        chfHareket.Borc = 0;
                                        // The customer line is credited. With a total of 500 it
                                        // gets Alacak 500 and Borc 0.
                                        chfHareket.Alacak = b.GenelToplam;
                                        chfHareket.DovizTuru = 1;
                                        chfHareket.BelgeOzelKodu = chf.Ozelkod;
                                        chfHareket.BelgeNo = chf.No;
                                        chfHareket.AmbarId = -1;
                                        chfHareket.Tutar = b.GenelToplam;
                                        // DovizTuru was set to 1 just before, so this branch
                                        // always runs and the line's foreign amount equals the
                                        // total at rate idr, which is 1.
                                        if (chfHareket.DovizTuru == 1)
                                        {
                                            chfHareket.DovizTutar = b.GenelToplam;
                                            chfHareket.DovizKuru = idr;
                                        }
                                        chfHareket.Vade = b.Tarih;
                                        // The sign follows the filled side: a positive Borc gives
                                        // -1 and a positive Alacak gives +1. A zero total leaves
                                        // GirisCikisKodu unset.
                                        if (chfHareket.Borc > 0)
                                        {
                                            chfHareket.GirisCikisKodu = -1;
                                        }
                                        else if (chfHareket.Alacak > 0)
                                        {
                                            chfHareket.GirisCikisKodu = 1;
                                        }

                                        erp.CariHareketleri.Add(chfHareket);

                                        // The counter-account line mirrors the customer line. With
                                        // a total of 500 it gets Borc 500 and therefore
                                        // GirisCikisKodu -1.
                                        CariHareketleri chfHareket2 = new CariHareketleri();
                                        chfHareket2.CariId = CariCekK.CariId; //karta alacak - fatura tutarı
                                        chfHareket2.HareketBelgeId = chf.ID;
                                        chfHareket2.GizliBelge = chf.GizliBelge;
                                        chfHareket2.HareketModul = (int)Moduller.CariHareketFisi;
                                        chfHareket2.KayitTarihi = DateTime.Now;
                                        chfHareket2.PlasiyerId = chf.PlasiyerId;
                                        chfHareket2.Tarih = chf.Tarih;
                                        chfHareket2.No = chf.No;
                                        chfHareket2.Turu = chf.Turu;
                                        chfHareket2.SirketKodu = chf.SirketKodu;
                                        chfHareket2.BolumKodu = chf.BolumKodu;
                                        chfHareket2.Aciklama = chf.Aciklama;
                                        chfHareket2.Borc = b.GenelToplam;
                                        chfHareket2.Alacak = 0;
                                        chfHareket2.DovizTuru = 1;
                                        chfHareket2.BelgeOzelKodu = chf.Ozelkod;
                                        chfHareket2.BelgeNo = chf.No;
                                        chfHareket2.AmbarId = -1;
                                        chfHareket2.Tutar = b.GenelToplam;
                                        if (chfHareket2.DovizTuru == 1)
                                        {
                                            chfHareket2.DovizTutar = b.GenelToplam;
                                            chfHareket2.DovizKuru = idr;
                                        }
                                        chfHareket2.Vade = b.Tarih;
                                        if (chfHareket2.Borc > 0)
                                        {
                                            chfHareket2.GirisCikisKodu = -1;
                                        }
                                        else if (chfHareket2.Alacak > 0)
                                        {
                                            chfHareket2.GirisCikisKodu = 1;
                                        }

                                        erp.CariHareketleri.Add(chfHareket2);

                                        // Both lines are added without saving in between, so this
                                        // one save writes them together.
                                        erp.SaveChanges();
                                        #endregion
                                    }
                                }
                            }

                            // The bank and personnel links are cleared after the payment steps and
                            // written by the save that follows.
                            b.BankaHareketId = 0;
                            b.Banka = false;
                            b.Personel = false;
                            b.BankaId = 0;
                            b.PersonelFisId = 0;
                            b.PersonelHareketId = 0;
                            b.PersonelId = 0;

                            erp.SaveChanges();

                            //Belge Kalemlerini Ekle

                            Sb = Sb + "Belge Başlıkları  Eklendi : " + belge.No + "\n";

                            #region LOG EKLE
                            // The log reads b.Tarih.Value. Tarih came from Convert.ToDateTime and
                            // is therefore never null here.
                            string FaturaTuru = Utilities.Erp.Fatura_Turu_SozelGetir((short)b.Turu);
                            Utilities.Erp.LogEkle("Fatura Ekledi." + "Türü:" + FaturaTuru + "  Fatura No : " + b.No, "Fatura Ekledi." + "Türü:" + FaturaTuru + "  Fatura No : " + belge.No + " Tarihi :" + b.Tarih.Value.ToShortDateString(), (int)Utilities.Erp.LogTur.Fatuta, 0, b.BelgeId, false, false, true, user, aktifsirket.SirketKodu, erp);
                            #endregion

                            // BelgeDetaylari was checked for null above. An empty list still
                            // leaves a saved header with no lines.
                            foreach (BelgeDetay detay in belge.BelgeDetaylari)
                            {
                                Sb = Sb + "Belge Kalemi Ekleniyor.. Malzeme : " + detay.MalzemeAd + " Kodu : " + detay.MalzemeKod + "\n";

                                // Materials are looked up by code inside the company. A code
                                // repeated in one request creates the material once, because the
                                // first pass saves it and the next pass finds it.
                                Malzeme m = erp.Malzemeler.Where(x => x.SirketKodu == aktifsirket.SirketKodu && x.Kodu == detay.MalzemeKod).FirstOrDefault();
                                if (m == null)
                                {
                                    // A new material is stock type, uses the line's unit as Brm1
                                    // and the line's VAT rate for sales and purchase. The other
                                    // units are empty with multiplier idr.
                                    m = new Malzeme();
                                    m.SirketKodu = aktifsirket.SirketKodu;
                                    m.Kodu = detay.MalzemeKod;
                                    m.Adi = detay.MalzemeAd;
                                    m.Kdv = detay.KdvOran;
                                    m.AlisKdv = detay.KdvOran;
                                    m.Aktif = true;
                                    m.Turu = (short)Erp.MalzemeTurleri.Stok;
                                    m.Brm1 = detay.Brm;
                                    m.Brm2 = "";
                                    m.Brm1BrutKg = 0;
                                    m.Brm1Hacim = 0;
                                    m.Brm1NetKg = 0;
                                    m.Brm2BrutKg = 0;
                                    m.Brm2Carpan = idr;
                                    m.Brm2Hacim = 0;
                                    m.Brm2NetKg = 0;
                                    m.Brm3 = "";
                                    m.Brm3BrutKg = 0;
                                    m.Brm3Carpan = idr;
                                    m.Brm3Hacim = 0;
                                    m.Brm3NetKg = 0;
                                    m.Brm4 = "";
                                    m.Brm4BrutKg = 0;
                                    m.Brm4Carpan = idr;
                                    m.Brm4Hacim = 0;
                                    m.Brm4NetKg = 0;
                                    m.DevirId = 0;
                                    m.EklemeZamani = DateTime.Now;

                                    m.EkleyenKullaniciAdiSoyadi = "Apı Kullanıcısı " + user.AdiSoyadi;
                                    m.EkleyenKullaniciId = user.ID;
                                    erp.Malzemeler.Add(m);
                                    // The material is saved inside the loop because the detail
                                    // line needs its MalzemeId.
                                    erp.SaveChanges();

                                    Sb = Sb + "Malzeme Eklendi : " + m.Adi + "\n";
                                    // The material log uses the literal log type 1 instead of a
                                    // LogTur member.
                                    Utilities.Erp.LogEkle("Malzeme Ekledi.Malzeme Adı " + m.Adi + " Malzeme Kodu :" + m.Kodu, "Malzeme Ekledi.Malzeme Adı " + m.Adi + " Malzeme Kodu :" + m.Kodu, 1, 0, m.MalzemeId, false, false, true, user, aktifsirket.SirketKodu, erp);

                                }
                                // Each detail line copies its date, header id, section and company
                                // from the saved header, so every line stays tied to that
                                // document.
                                BelgeDetaylari bd = new BelgeDetaylari();
                                bd.MalzemeId = m.MalzemeId;
                                bd.Tarih = b.Tarih;
                                bd.BelgeId = b.BelgeId;
                                bd.BolumKodu = b.BolumKodu;
                                bd.SirketKodu = b.SirketKodu;
                                bd.Brm = detay.Brm;
                                bd.Miktar = detay.Miktar;
                                // With a base quantity, the multiplier is AnaMiktari divided by
                                // Miktar; 24 base units over 2 units gives 12. Without one, the
                                // multiplier is 1 and AnaMiktari equals Miktar.
                                if (detay.AnaMiktari > 0)
                                {
                                    bd.BrmCarpani = detay.AnaMiktari / detay.Miktar;
                                    bd.AnaMiktari =
                                        detay.AnaMiktari;
                                }
                                else
                                {
                                    bd.BrmCarpani = idr;
                                    bd.AnaMiktari = detay.Miktar;
                                }
                                // Every line goes to the same warehouse chosen for the header.
                                bd.AmbarKodu = ma.AmbarKodu;
                                bd.MiktarBrutKg = 0;
                                bd.Isk1 = detay.Isk1;
                                bd.Isk1Tutar = detay.IskTutar;
                                bd.Isk2 = 0;
                                bd.Isk2Tutar = 0;
                                bd.Isk3 = 0;
                                bd.Isk3Tutar = 0;
                                bd.Isk4 = 0;
                                bd.Isk4Tutar = 0;
                                bd.Isk5 = 0;
                                bd.Isk5Tutar = 0;
                                bd.Isk6 = 0;
                                bd.Isk6Tutar = 0;
                                bd.Isk7 = 0;
                                bd.Isk7Tutar = 0;
                                bd.Isk8 = 0;
                                bd.Isk8Tutar = 0;
                                // The line's total discount is only the first discount amount,
                                // since discounts 2 to 8 are zero.
                                bd.IskTutari = bd.Isk1Tutar;
                                bd.KayitTarihi = DateTime.Now;
                                bd.BrmSira = 1;
                                bd.TevfikatPay = 0;
                                bd.TevfikatPayda = 0;
                                bd.TevfikatTutar = 0;
                                bd.IhracKayitliKdv = 0;
                                bd.GizliBelge = false;

                                bd.Net = detay.Net;
                                bd.BrmFiyati = detay.BrmFiyati;
                                // A missing or non-positive line Brut falls back to the line Net,
                                // as on the header.
                                if (detay.Brut > 0)
                                {
                                    bd.Brut = detay.Brut;
                                }
                                else
                                {
                                    bd.Brut = detay.Net;
                                }
                                // A first discount of 100 or more marks the line as VAT-exempt
                                // with code "250". It also sets the header's exemption code and
                                // EFaturaTipi 4 "ISTISNA", which stay on the header even if later
                                // lines are not exempt.
                                if (bd.Isk1 >= ids)
                                {
                                    bd.KdvMuafiyetKodu = "250";
                                    b.KdvMuafiyetKodu = "250";
                                    b.EFaturaTipi = 4;
                                    b.EfaturaTipiText = "ISTISNA";

                                }
                                bd.Kdv = detay.Kdv;
                                bd.KdvOran = detay.KdvOran;
                                bd.GenelTutar = detay.GenelTutar;
                                bd.Masraf = 0;
                                bd.EkKdv = 0;
                                bd.EkVergiOrani = 0;
                                bd.EkVergiTutari = 0;
                                // Each line uses the same sign as the header's customer movement:
                                // -1 for types 6 to 9 and +1 otherwise.
                                if ((int)b.Turu == 8 || (int)b.Turu == 6 || (int)b.Turu == 7 || (int)b.Turu == 9)
                                {
                                    bd.GirisCikisKodu = -1;
                                }
                                else
                                {
                                    bd.GirisCikisKodu = 1;
                                }
                                bd.PlasiyerId = b.PlasiyerId;
                                bd.No = b.No;
                                bd.Turu = b.Turu;
                                // Lines are only added in the loop. The save after it writes all
                                // of them, together with any exemption fields changed on the
                                // tracked header.
                                erp.BelgeDetaylari.Add(bd);
                                Sb = Sb + "Belge Kalemi Eklendi. Malzeme : " + detay.MalzemeAd + " Kodu : " + detay.MalzemeKod + "\n";
                            }

                            erp.SaveChanges();

                            // Data returns the generated document number b.No, not the number sent
                            // in the request.
                            var sonuc = new IslemResult<string>
                            {
                                action = "InvoiceAdd",
                                controller = "Erp",
                                hata = false,
                                mesaj = "Fatura Kaydet Başarılı",
                                Data = b.No
                            };

                            return Ok(sonuc);
                        }

                        // Reached only when BelgeDetaylari is null.
                        return BadRequest("Belge Geçersiz! Veya Boş!");

                    }
                }

            }
            catch (Exception e)
            {
                // The answer carries the Sb trail instead of the exception. The trail shows how
                // far the request got, and everything saved before that point stays in the
                // database.
                return BadRequest("Belge Failed  : Log Detayları : " + Sb);
            }
        }

        /// <summary>
        /// Marks a document as cancelled by setting Durumu to 1. It does not change the customer
        /// movements, cash slips or detail lines that InvoiceAdd created.
        /// </summary>
        public IHttpActionResult InvoiceCancel([FromBody] string No)
        {
            try
            {
                Kullanicilar user;
                Sirketler aktifsirket;
                string TokenKey = "";

                var Request = this.Request;
                // Header'ı al
                var Headers = Request.Headers;
                if (Headers.Contains("Auth"))
                {
                    TokenKey = Headers.GetValues("Auth").First();
                }
                else
                {
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                }

                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    string authError;
                    user = AuthenticationHelper.FindUserByToken(erp, TokenKey, out authError);

                    if (user == null) return BadRequest(authError ?? "Hatalı Kullanıcı Bilgileri.");

                    aktifsirket = erp.Sirketler.Where(s => s.SirketKodu == user.AktifSirket).FirstOrDefault();
                    if (aktifsirket == null) return BadRequest("Hatalı Kullanıcı Yapılandırması.Aktif Şirket Seçiniz !!");

                    // The number is matched only inside the user's active company. If several
                    // documents share it, FirstOrDefault takes one of them.
                    Belgeler belgem = erp.Belgeler.Where(b => b.No == No && b.SirketKodu == aktifsirket.SirketKodu).FirstOrDefault();
                    if (belgem != null)
                    {
                        // Durumu 1 is the value that InvoiceGetDocumentPdf checks to refuse
                        // cancelled invoices.
                        belgem.Durumu = 1;
                        erp.SaveChanges();

                        var result = new IslemResult<string>
                        {
                            action = "InvoiceCancel",
                            controller = "Erp",
                            hata = false,
                            mesaj = "Fatura İptal Başarılı",
                            Data = belgem.No // Dönücek Data.
                        };

                        return Ok(result);
                    }
                    else
                    {
                        return BadRequest(No + " Numaralı Belge Bulunamadı!!");
                    }

                }

            }
            catch (Exception e)
            {
                // Any exception, including from the save, gives this fixed message without
                // details.
                return BadRequest("Belge Cancel Failed");
            }
        }

        /// <summary>
        /// Returns the stored UBL XML bytes of a document's e-invoice row, found by number inside
        /// the active company.
        /// </summary>
        public IHttpActionResult InvoiceGetDocumentXml([FromBody] string No)
        {
            try
            {
                Kullanicilar user;
                Sirketler aktifsirket;
                string TokenKey = "";

                var Request = this.Request;
                // Header'ı al
                var Headers = Request.Headers;
                if (Headers.Contains("Auth"))
                {
                    TokenKey = Headers.GetValues("Auth").First();
                }
                else
                {
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                }

                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    string authError;
                    user = AuthenticationHelper.FindUserByToken(erp, TokenKey, out authError);

                    if (user == null) return BadRequest(authError ?? "Hatalı Kullanıcı Bilgileri.");

                    aktifsirket = erp.Sirketler.Where(s => s.SirketKodu == user.AktifSirket).FirstOrDefault();
                    if (aktifsirket == null) return BadRequest("Hatalı Kullanıcı Yapılandırması.Aktif Şirket Seçiniz !!");

                    // The cancel flag is not checked here, so a cancelled document's XML is still
                    // returned.
                    Belgeler belgem = erp.Belgeler.Where(b => b.No == No && b.SirketKodu == aktifsirket.SirketKodu).FirstOrDefault();
                    if (belgem != null)
                    {
                        // The e-invoice row is matched by FaturaNo. When no row exists, gel is
                        // null and reading XmlUbl throws, so the answer is the fixed failure
                        // message from the catch.
                        Efaturalar gel = erp.Efaturalar.Where(x => x.FaturaNo == belgem.No && x.SirketKodu == aktifsirket.SirketKodu).FirstOrDefault();

                        // Json.NET writes a byte[] as a base64 string, so clients receive the XML
                        // base64-encoded in Data.
                        var result = new IslemResult<byte[]>
                        {
                            action = "InvoiceGetDocumentXml",
                            controller = "Erp",
                            hata = false,
                            mesaj = "Fatura Xml Alma Başarılı",
                            Data = gel.XmlUbl // Dönücek Data.
                        };
                        return Ok(result);
                    }
                    else
                    {
                        return BadRequest(No + " Numaralı Belge Bulunamadı!!");
                    }

                }

            }
            catch (Exception e)
            {
                return BadRequest("InvoiceGet Document Xml Failed");
            }
        }

        /// <summary>
        /// Returns the integrator's PDF for a sent invoice. Cancelled documents are answered with
        /// an error wrapper, and documents without an e-invoice row are answered with a "wait and
        /// retry" BadRequest.
        /// </summary>
        public IHttpActionResult InvoiceGetDocumentPdf([FromBody] string No)
        {
            try
            {
                Kullanicilar user;
                Sirketler aktifsirket;
                string TokenKey = "";

                var Request = this.Request;
                // Header'ı al
                var Headers = Request.Headers;
                if (Headers.Contains("Auth"))
                {
                    TokenKey = Headers.GetValues("Auth").First();
                }
                else
                {
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                }

                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    string authError;
                    user = AuthenticationHelper.FindUserByToken(erp, TokenKey, out authError);

                    if (user == null) return BadRequest(authError ?? "Hatalı Kullanıcı Bilgileri.");

                    aktifsirket = erp.Sirketler.Where(s => s.SirketKodu == user.AktifSirket).FirstOrDefault();
                    if (aktifsirket == null) return BadRequest("Hatalı Kullanıcı Yapılandırması.Aktif Şirket Seçiniz !!");

                    Belgeler belgem = erp.Belgeler.Where(b => b.No == No && b.SirketKodu == aktifsirket.SirketKodu).FirstOrDefault();
                    if (belgem != null)
                    {
                        // A cancelled document returns HTTP 200 with hata true and null Data, so
                        // clients must read hata.
                        if (belgem.Durumu == 1)
                        {
                            var result = new IslemResult<byte[]>
                            {
                                action = "InvoiceGetDocumentPdf",
                                controller = "Erp",
                                hata = true,
                                mesaj = "Fatura İptal edilmiş.",
                                Data = null // Dönücek Data.
                            };
                            return Ok(result);
                        }
                        Efaturalar gel = erp.Efaturalar.Where(x => x.FaturaNo == belgem.No && x.SirketKodu == aktifsirket.SirketKodu).FirstOrDefault();
                        // The e-invoice row only exists once the document has been sent, which is
                        // why its absence is reported as waiting.
                        if (gel != null)
                        {
                            // The integrator's PDF of the sent invoice, asked for by the row's UUID
                            // as InvoiceController.GetGidenEDokuman asks for it.
                            var pdf = new EfaturaSmart().GetInvoiceFile(aktifsirket, belgem.Earsivfatura == true || gel.ProfileID == "EARSIVFATURA" ? 3 : 2, gel.UUID, "PDF");
                            // The type argument passed to GetInvoiceFile was 3 when the header is
                            // flagged as e-archive or the row's ProfileID is "EARSIVFATURA", and 2
                            // otherwise. The returned wrapper's action and controller are
                            // overwritten so the caller sees this endpoint's names.
                            pdf.action = "InvoiceGetDocumentPdf";
                            pdf.controller = "Erp";
                            return Ok(pdf);
                        }
                        else
                        {
                            return BadRequest(No + " Numaralı Belge Gönderilmeyi Bekliyor.. Bir süre Sonra Sorgulayın.");

                        }
                    }
                    else
                    {
                        return BadRequest(No + " Numaralı Belge Bulunamadı!!");
                    }

                }

            }
            catch (Exception e)
            {
                return BadRequest("InvoiceGet Document Pdf Failed");
            }
        }

        /// <summary>
        /// Returns every active customer of the user's active company. The CariKodu parameter does
        /// not filter anything and only appears in the not-found message.
        /// </summary>
        public IHttpActionResult CustomersAccotunGetAll([FromBody] string CariKodu)
        {
            try
            {
                string TokenKey = "";

                var Request = this.Request;
                // Header'ı al
                var Headers = Request.Headers;
                if (Headers.Contains("Auth"))
                {
                    TokenKey = Headers.GetValues("Auth").First();
                }
                else
                {
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                }

                using (Erp_EntitiyEntities erp = new Erp_EntitiyEntities())
                {
                    string authError;
                    Kullanicilar user = AuthenticationHelper.FindUserByToken(erp, TokenKey, out authError);

                    if (user == null) return BadRequest(authError ?? "Hatalı Kullanıcı Bilgileri.");

                    var aktifsirket = erp.Sirketler.Where(s => s.SirketKodu == user.AktifSirket).FirstOrDefault();
                    if (aktifsirket == null)
                        return BadRequest("Hatalı Kullanıcı Yapılandırması.Aktif Şirket Seçiniz !!");
                    // The query is only composed here. Count() and ToList() each send their own
                    // query to the database.
                    IQueryable<Cari> Cari = erp.Cariler.Where(b => b.SirketKodu == aktifsirket.SirketKodu && b.Aktif == true);
                    // A company with no active customers gets BadRequest, not an empty list.
                    if (Cari.Count() > 0)
                    {
                        var result = new IslemResult<List<Cari>>
                        {
                            action = "CustomersAccotunGetAll",
                            controller = "Erp",
                            hata = false,
                            mesaj = " Cari Hesaplar Alma Başarılı",
                            Data = Cari.ToList() // Dönücek Data.
                        };
                        return Ok(result);
                    }
                    else
                    {
                        return BadRequest(CariKodu + " Koclu Cari Hesap Bulunamadı!!");
                    }

                }

            }
            catch (Exception e)
            {
                return BadRequest("CustomersAccotunGetAll Failed");
            }
        }

        // ✅ Tüm TevkifatKodlari kolonlarını getir
        public IHttpActionResult GetAllTevkifatKodlari()
        {
            // Authentication and context setup are delegated to the helper, and a failed result is
            // turned into an error response before any query runs.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // The using blocks dispose both contexts the helper created, including when the query
            // throws.
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // The codes are not filtered by company. The projection limits the answer to Id,
                // Kodu, Adi and Pay, ordered by Id.
                var tevkifatlar = erp.TevkifatKodlari
                    .Select(kodlar => new
                    {
                        Id = kodlar.Id,
                        Kodu = kodlar.Kodu,
                        Adi = kodlar.Adi,
                        Pay = kodlar.Pay
                    })
                    .OrderBy(x => x.Id)
                    .ToList();

                return Ok(tevkifatlar);
            }
        }

        // ✅ Tüm KdvIstisnaKodlari kolonlarını getir
        public IHttpActionResult GetAllKdvIstisnaKodlari()
        {
            // Works like GetAllTevkifatKodlari: the helper authenticates and builds the contexts,
            // and failures return before any query.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Returns all VAT exemption codes with Id, Kodu and Adi only, ordered by Id and
                // without a company filter.
                var kdvistisnalar = erp.KdvIstisnaKodlari
                    .Select(kodlar => new
                    {
                        Id = kodlar.Id,
                        Kodu = kodlar.Kodu,
                        Adi = kodlar.Adi
                    })
                    .OrderBy(x => x.Id)
                    .ToList();

                return Ok(kdvistisnalar);
            }
        }

        /// <summary>
        /// Deletes a slip or document through the ErpSil routine chosen by tur. The simple int
        /// parameters bind from the query string. The first matching branch wins, so an enum member
        /// whose value equals one of the literal numbers further down is handled by the earlier
        /// branch.
        /// </summary>
        [HttpPost]
        public IHttpActionResult FisSil(int fisId, int tur)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Every delete call gets the authenticated company code and user id, so deletion
                // is scoped to that company.
                var vSirketKodu = authResult.Company.SirketKodu;

                if (tur == (int)Cari.CariHareketTuru.KasaOdeme || tur == (int)Cari.CariHareketTuru.KasaTahsilat)
                {
                    // Each ErpSil routine returns a result whose hata and mesaj are checked. A
                    // failure returns its own message as BadRequest.
                    var sonuc = Utilities.ErpSil.KasaFisiSil(fisId, vSirketKodu, erpSistem, erp, authResult.User.ID);
                    if (sonuc.hata) return BadRequest(sonuc.mesaj);
                }
                else if (tur == (int)Erp.BankaFisTipi.BankaGelenHavale ||
                         tur == (int)Erp.BankaFisTipi.BankaGidenHavale ||
                         tur == (int)Erp.BankaFisTipi.BankaGelenSwift ||
                         tur == (int)Erp.BankaFisTipi.BankaGidenSwift)
                {
                    var sonuc = Utilities.ErpSil.BankaFisiSil(fisId, vSirketKodu, erpSistem, erp, authResult.User.ID);
                    if (sonuc.hata) return BadRequest(sonuc.mesaj);
                }
                else if (tur == (int)Erp.DekontTipi.Dekont)
                {
                    var sonuc = Utilities.ErpSil.DekontFisSil(fisId, vSirketKodu, erpSistem, erp, authResult.User.ID);
                    if (sonuc.hata) return BadRequest(sonuc.mesaj);
                }
                else if (tur == (int)Erp.CariHareketTuru.Borç || tur == (int)Erp.CariHareketTuru.Alacak ||
                         tur == (int)Erp.CariHareketTuru.DovizBorç || tur == (int)Erp.CariHareketTuru.DovizAlacak ||
                         tur == (int)Erp.CariHareketTuru.CariHesapFisi || tur == (int)Erp.CariHareketTuru.Virmaan)
                {
                    var sonuc = Utilities.ErpSil.CariFisSil(fisId, vSirketKodu, erpSistem, erp, authResult.User.ID);
                    if (sonuc.hata) return BadRequest(sonuc.mesaj);
                }
                else if (tur == (int)Erp.CariHareketTuru.FirmaKrediKartıTahsilatı)
                {
                    var sonuc = Utilities.ErpSil.FirmaKrediKartiFisSil(fisId, vSirketKodu, erpSistem, erp, authResult.User.ID);
                    if (sonuc.hata) return BadRequest(sonuc.mesaj);
                }
                else if (tur == (int)Erp.CariHareketTuru.AlınanÇek || tur == (int)Erp.CariHareketTuru.AlınanSenet ||
                         tur == (int)Erp.CariHareketTuru.ÇekKarşılığıCariAlacağı || tur == (int)Erp.CariHareketTuru.SenetKarşılığıCariAlacağı)
                {
                    var sonuc = Utilities.ErpSil.CekSenetBordrosuSil(fisId, vSirketKodu, erpSistem, erp, authResult.User.ID);
                    if (sonuc.hata) return BadRequest(sonuc.mesaj);
                }
                else if (tur == 21 || tur == 23 || tur == 24 || tur == 26 ||
                         tur == 27 || tur == 28 || tur == 29)
                {
                    var sonuc = Utilities.ErpSil.FaturaSil(fisId, vSirketKodu, erpSistem, erp, authResult.User.ID);
                    if (sonuc.hata) return BadRequest(sonuc.mesaj);
                }
                else if (tur == 31 || tur == 33 || tur == 36 || tur == 38)
                {
                    var sonuc = Utilities.ErpSil.IrsaliyeSil(fisId, vSirketKodu, erpSistem, erp, authResult.User.ID);
                    if (sonuc.hata) return BadRequest(sonuc.mesaj);
                }
                else
                {
                    // A tur that matches no branch is rejected without touching the database.
                    return BadRequest("Geçersiz tür bilgisi girildi veya ilgili türle eşleşen herhangi bir işlem bulunamamaktadır.");
                }

                // Success returns a plain text message, not an IslemResult.
                return Ok("İşlem Başarıyla Gerçekleşti.");
            }
        }

        /// <summary>
        /// Lists the mobile users whose active company is the caller's. Only id, full name and user
        /// name are projected, so other Kullanicilar columns are not sent.
        /// </summary>
        public IHttpActionResult GetMobilKullanicilar()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // The contexts are disposed through the authResult references because no local
            // variables are declared for them.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var kullanicilar = authResult.Erp.Kullanicilar
                    .Where(kul => kul.AktifSirket == authResult.Company.SirketKodu && kul.MobilKullanici == true)
                    .Select(kul => new
                    {
                        Id = kul.ID,
                        AdiSoyadi = kul.AdiSoyadi,
                        KullaniciAdi = kul.KullaniciAdi
                    })
                    .ToList();

                return Ok(kullanicilar);
            }
        }

        /// <summary>
        /// Returns the active carrier staff of the company, with name, plate and TckNo.
        /// </summary>
        public IHttpActionResult GetTasiyiciPersonel()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var personeller = authResult.Erp.TasiyiciPersoneller
                    .Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.Aktif == true)
                    .Select(kul => new
                    {
                        Id = kul.Id,
                        Adi = kul.Adi,
                        Soyadi = kul.Soyadi,
                        Plaka = kul.Plaka,
                        TckNo = kul.TckNo
                    })
                    .ToList();

                return Ok(personeller);
            }
        }

        /// <summary>
        /// Returns the active carrier companies of the company, with id, name and code only.
        /// </summary>
        public IHttpActionResult GetTasiyiciFirma()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var firmalar = authResult.Erp.TasiyiciFirma
                    .Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.Aktif == true)
                    .Select(kul => new
                    {
                        Id = kul.Id,
                        Adi = kul.Adi,
                        Kodu = kul.Kodu
                    })
                    .ToList();

                return Ok(firmalar);
            }
        }

        /// <summary>
        /// Lists the companies on which the given user id has at least one granted section
        /// permission. It reads from a third context opened here, not from the helper's contexts.
        /// </summary>
        public IHttpActionResult GetAllSirketlerLite(int kullaniciid)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            using (var erpSistem = new Erp_EntitiyEntities())
            {
                // The system catalog routine runs on the new context before any query. Proxy
                // creation and lazy loading are switched off and the command timeout is set to 300
                // seconds.
                Utilities.Erp.SistemKatalogunuUygula(erpSistem);
                erpSistem.Configuration.ProxyCreationEnabled = false;
                erpSistem.Configuration.LazyLoadingEnabled = false;
                erpSistem.Database.CommandTimeout = 300;

                // ToList loads the permission rows into memory so their company numbers can be
                // passed to the next query as a list.
                var kullaniciBolumYetkileri = erpSistem.KullaniciBolumYetki
                    .Where(x => x.KullaniciId == kullaniciid && x.YetkiVar == true)
                    .ToList(); // Veritabanından çek

                var sirketNolari = kullaniciBolumYetkileri
                    .Select(x => x.SirketNo)
                    .ToList();

                // Contains becomes an IN filter. Company numbers listed more than once, such as 1,
                // 1 and 2, still return companies 1 and 2 once each.
                var sirketler = erpSistem.Sirketler
                    .Where(sirket => sirketNolari.Contains(sirket.SirketKodu))
                    .Select(sirket => new
                    {
                        SirketId = sirket.ID,
                        SirketNo = sirket.SirketKodu,
                        SirketAdi = sirket.Adi
                    })
                    .ToList();

                return Ok(sirketler);
            }
        }

        /// <summary>
        /// Does no authentication or database work and only confirms that the API answers.
        /// </summary>
        [HttpGet] // Token gerektirmez, herkes erişebilir.
        public IHttpActionResult Test()
        {
            // Doğrulama işlemi gerekli değil, doğrudan başarı mesajı dönebilirsiniz.
            return Ok("Api Çalışıyor.TEST1");
        }

        /// <summary>
        /// Returns the next record number for the given module and operation type in the caller's
        /// company. It does not call YeniKayitNumaraArtir, so the number is not advanced here.
        /// </summary>
        public IHttpActionResult GetNumaraGetir(Utilities.Erp.Modul Modulu, int Islemtipi)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                var yeniNumara = Utilities.Erp.YeniKayitNumarasiGetir(Modulu, Islemtipi, authResult.Company.SirketKodu, erp, erpSistem);

                // An empty or whitespace result means no usable numbering definition and is
                // reported as BadRequest.
                if (string.IsNullOrWhiteSpace(yeniNumara))
                    return BadRequest("Numaralandırma tanımı bulunamadı veya pasif durumda. Sistem yöneticiniz ile iletişime geçiniz.");

                return Ok(yeniNumara);
            }
        }

        /// <summary>
        /// Returns each currency type with its latest sale and purchase rates for the caller's
        /// company. Both rates come from the row with the latest Tarih, and a currency with no rate
        /// rows gets 1.0 for both.
        /// </summary>
        public IHttpActionResult GetDovizKurlari()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                try
                {
                    // The subqueries run inside the projection, so the whole list is built in one
                    // database query. The ?? only replaces a missing row, and a stored zero rate
                    // is returned as zero.
                    var dovizTurleri = erp.Dovizturleri.Select(doviz => new
                    {
                        // ERP'den gelen değerler
                        DovizTuru = doviz.DovizTuru,
                        Aciklama = doviz.Aciklama,
                        MerkezBankasıKodu = doviz.MerkezBankasıKodu,

                        // Varsayılan değer 1.0 ile hesaplama
                        // Eğer kur yoksa veya 0 ise 1.0 kullanılır
                        SatisKuru = erp.DovizKurlari
                            .Where(kur => kur.DovizTuru == doviz.DovizTuru &&
                                         kur.SirketKodu == authResult.Company.SirketKodu)
                            .OrderByDescending(kur => kur.Tarih)
                            .Select(kur => kur.SatisKuru)
                            .FirstOrDefault() ?? 1.0m,

                        AlisKuru = erp.DovizKurlari
                            .Where(kur => kur.DovizTuru == doviz.DovizTuru &&
                                         kur.SirketKodu == authResult.Company.SirketKodu)
                            .OrderByDescending(kur => kur.Tarih)
                            .Select(kur => kur.AlisKuru)
                            .FirstOrDefault() ?? 1.0m
                    }).ToList();

                    // Kullanıcı arayüzünde gösterilecek şekilde dönüştürme
                    List<DovizKuruViewModel> dovizKurlari = new List<DovizKuruViewModel>();
                    // The anonymous results are copied one by one into DovizKuruViewModel, which
                    // is the shape sent to the client.
                    foreach (var kur in dovizTurleri)
                    {
                        DovizKuruViewModel yeniKur = new DovizKuruViewModel
                        {
                            DovizTuru = kur.DovizTuru,
                            Aciklama = kur.Aciklama,
                            MerkezBankasıKodu = kur.MerkezBankasıKodu,
                            SatisKuru = kur.SatisKuru,
                            AlisKuru = kur.AlisKuru
                        };
                        dovizKurlari.Add(yeniKur);
                    }



                    return Ok(dovizKurlari);
                }
                catch (Exception ex)
                {
                    // Query errors return BadRequest with the exception message. The using blocks
                    // still dispose both contexts.
                    return BadRequest($"Döviz türleri alınırken hata oluştu: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Returns the company's payment types as view models with only ID, code and description.
        /// </summary>
        public IHttpActionResult GetOdemeTipleri()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                try
                {
                    // The projection keeps the query to three columns before they are copied into
                    // the view models.
                    var odemeTipleri = erp.OdemeTipleri
                        .Where(odeme => odeme.SirketKodu == authResult.Company.SirketKodu)
                        .Select(odeme => new
                        {
                            ID = odeme.ID,
                            OdemeKodu = odeme.OdemeKodu,
                            Aciklama = odeme.Aciklama
                        })
                        .ToList();
                    List<OdemeTipiViewModel> odemetipleri = new List<OdemeTipiViewModel>();
                    foreach (var odeme in odemeTipleri)
                    {
                        var yeniodeme = new OdemeTipiViewModel
                        {
                            ID = odeme.ID,
                            OdemeKodu = odeme.OdemeKodu,
                            Aciklama = odeme.Aciklama

                        };
                        odemetipleri.Add(yeniodeme);
                    }

                    return Ok(odemetipleri);
                }
                catch (Exception ex)
                {
                    // Any exception while reading returns BadRequest with its message.
                    return BadRequest($"Ödeme tipleri alınırken hata oluştu: {ex.Message}");
                }
            }

        }

        /// <summary>
        /// Returns the distinct city names in alphabetical order. The list is not filtered by
        /// company.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetIller()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var iller = authResult.Erp.Sehirler
                    .Select(s => s.SehirAdi)
                    .Distinct()
                    .OrderBy(il => il)
                    .ToList();

                return Ok(iller);
            }
        }

        /// <summary>
        /// Returns the district names of one city, found by its exact trimmed name through the
        /// city's plate number.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetIlceler(string il)
        {
            // An empty or whitespace name is rejected before authentication, so this check needs
            // no token.
            if (string.IsNullOrWhiteSpace(il))
                return BadRequest("İl adı boş olamaz.");

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            string ilTrim = il.Trim();

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The name must match a SehirAdi exactly after trimming. An unknown city returns
                // Ok with an empty list, not an error.
                var sehir = authResult.Erp.Sehirler.FirstOrDefault(x => x.SehirAdi == ilTrim);
                var ilceler = new List<string>();

                if (sehir != null)
                {
                    // PlakaNo is turned into text in memory before the query because IlPlakaKodu
                    // is compared as a string.
                    string plaka = sehir.PlakaNo.ToString();
                    ilceler = authResult.Erp.Ilceler
                        .Where(i => i.IlPlakaKodu == plaka)
                        .Select(i => i.IlceAdi)
                        .Distinct()
                        .OrderBy(ilce => ilce)
                        .ToList();
                }

                return Ok(ilceler);
            }
        }
    }
}
