/*
 * Exposes mobile restaurant actions that work on a table's open bill, found by table id among
 * bills whose Kapatildi is not true, and on that bill's lines. These actions send pending lines to
 * the kitchen print queue, move open bills or single lines to another table, export end-of-day
 * PDFs, and make a line complimentary, discounted or assigned to a course. Each action first
 * authenticates through AuthenticationHelper, which supplies two database contexts and the active
 * user. It then disposes both contexts with using blocks, saves changes on the ERP context and
 * answers with a plain text message through Ok or BadRequest. Exceptions are logged to Serilog and
 * turned into BadRequest responses.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using RenraLix.Models.Restaurant;
using RenraLix.Helpers;
using RenraLix.Utilities;
using System.Data.Entity;
using ErpEntityLibrary;

namespace RenraLix.Controllers
{
    public partial class RestOrderV1Controller : ApiController
    {
        #region DeletePrintAll

        /// <summary>
        /// Mobil DeletePrintAll: Temp kayitlari adisyon detay'ina tasi, kisi sayisi uygula, yazdirma kaydi olustur.
        /// </summary>
        public IHttpActionResult DeletePrintAll(int id, bool force = false, int kisiSayisi = 0)
        {
            // Authentication has to succeed before any database work, because the result carries
            // the ERP context, the system context and the active user that every later step uses.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                // Both contexts are disposed when this block exits, including through the early
                // returns inside it.
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    var erpDb = authResult.Erp;
                    var aktifKullanici = authResult.User;

                    // Adim 1: Temp tablosundaki kayitlari adisyon detay'a tasi
                    RestaurantMobilOrderHelper.FlushTempToAdisyon(erpDb, id, aktifKullanici, kisiSayisi);

                    // Adim 1.5: Kisi sayisini adisyona uygula
                    if (kisiSayisi > 0)
                    {
                        // The head count is saved in its own SaveChanges, before the forced reset
                        // below. When kisiSayisi is 0 it is still passed to the flush above but is
                        // not applied to the bill here.
                        RestaurantMobilOrderHelper.ApplyKisiSayisiForMasa(erpDb, id, aktifKullanici, kisiSayisi);
                        erpDb.SaveChanges();
                    }

                    // A forced print clears MutfakYazildi on every line of every open bill at the
                    // table, so HasUnprintedKitchenLines below finds lines again and a new print
                    // record is created even if everything was already printed.
                    if (force)
                    {
                        // Zorla yazdirmada masanin acik adisyonlarindaki tum satirlar
                        // yeniden yazdirilmak uzere isaretlenir.
                        var acikAdisyonlarForce = erpDb.RestaurantAdisyonlar.Where(f => f.Kapatildi != true && f.MasaId == id).ToList();
                        foreach (var openAdisyon in acikAdisyonlarForce)
                        {
                            var detaylar = erpDb.RestaurantAdisyonDetay.Where(det => det.AdisyonId == openAdisyon.Id).ToList();
                            foreach (var det in detaylar)
                            {
                                // Tüm satırları sıfırla
                                det.MutfakYazildi = false;
                            }
                        }
                        erpDb.SaveChanges();
                    }

                    // When the table has no open bill, the request ends with "Yazılacak Ürün Yok",
                    // and no print record is looked up or created.
                    var adisyon = erpDb.RestaurantAdisyonlar.Where(f => f.Kapatildi != true && f.MasaId == id).FirstOrDefault();
                    if (adisyon != null)
                    {
                        // The printer name comes from the first parameter row. If there is no row,
                        // the new print record gets an empty printer name.
                        var parametre = erpDb.RestaurantParametreleri.Select(p => p).FirstOrDefault();
                        string restoranAdisyonYazicisi = "";
                        if (parametre != null)
                            restoranAdisyonYazicisi = parametre.AdisyonYazicisi;

                        // This cutoff sets a 20-second reuse window. Without force, a pending
                        // record for this table (type 2, Basarili not true) made 15 seconds ago is
                        // reused. One made 25 seconds ago is ignored, so a new record is added.
                        DateTime tarihbaskont = DateTime.Now.AddSeconds(-20);
                        var yazdirmaKaydi = default(RestaurantYazdirmalari);
                        if (!force)
                            yazdirmaKaydi = erpDb.RestaurantYazdirmalari.Where(f => f.YazdirilacakBelgeId == id && f.YazdirilacakBelgeTuru == 2 && f.Basarili != true && f.YazdirmaZamani > tarihbaskont).FirstOrDefault();

                        // A recent pending record already covers this table, so no second record
                        // is queued. The lines are only marked as printed, and this happens even
                        // when none are waiting.
                        if (yazdirmaKaydi != null && !force)
                        {
                            // Yakin zamanda bekleyen yazdirma kaydi var: yazdirilmamis satirlari yazildi olarak isaretle
                            RestaurantMobilOrderHelper.MarkUnprintedKitchenLinesAsPrinted(erpDb, id, aktifKullanici);
                            return Ok("Başarılı.");
                        }
                        else if (yazdirmaKaydi == null || force)
                        {
                            // Yazdirma kaydi yok veya force=true: yazdirilmamis satir varsa yeni yazdirma olustur
                            if (!RestaurantMobilOrderHelper.HasUnprintedKitchenLines(erpDb, id))
                                return BadRequest("Yazılacak Ürün Yok");

                            // The new record is stored with Basarili false, the table id as
                            // YazdirilacakBelgeId and type 2. This is the same key the 20-second
                            // check looks for, so a repeat call inside the window reuses it. It is
                            // saved before the lines are marked.
                            RestaurantYazdirmalari yazdirmaKaydiEkle = new RestaurantYazdirmalari();
                            yazdirmaKaydiEkle.YaziciAdi = restoranAdisyonYazicisi;
                            yazdirmaKaydiEkle.Yazdiran = aktifKullanici.AdiSoyadi;
                            yazdirmaKaydiEkle.YazdirmaZamani = DateTime.Now;
                            yazdirmaKaydiEkle.Basarili = false;
                            yazdirmaKaydiEkle.YazdirilacakBelgeId = id;
                            yazdirmaKaydiEkle.YazdirilacakBelgeTuru = 2;
                            erpDb.RestaurantYazdirmalari.Add(yazdirmaKaydiEkle);
                            erpDb.SaveChanges();

                            // Lines are marked printed only after the record is saved. If the
                            // insert throws, the lines stay unprinted and the catch below answers
                            // with a generic error.
                            RestaurantMobilOrderHelper.MarkUnprintedKitchenLinesAsPrinted(erpDb, id, aktifKullanici);
                            return Ok("Başarılı.");
                        }
                        else
                            return BadRequest("Zaten! Yazdırılmış");
                    }
                    else
                        return BadRequest("Yazılacak Ürün Yok");
                }
            }
            catch (Exception ex)
            {
                // The log call has its own try, so a logging failure cannot stop the generic error
                // response from being returned.
                try { Serilog.Log.Error(ex, "RestOrderV1Controller DeletePrintAll Hata"); } catch { }
                return BadRequest("Hata Oluştu!");
            }
        }
        #endregion

        #region Masa Değiştirme
        /// <summary>
        /// Moves every open bill of table rmasa.Id to table rmasa.YeniId. The target table is not
        /// checked for existing open bills, and the call answers "Başarılı." even when the source
        /// table has none.
        /// </summary>
        public IHttpActionResult PostReplaceMasa([FromBody] RestaurantReplaceMasa rmasa)
        {
            // Kimlik doğrulama ve ERP bağlamı
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // The body is checked only after authentication, so unauthenticated callers get the
            // authentication error whether or not a body is present.
            if (rmasa == null)
                return BadRequest("Geçersiz istek gövdesi.");

            try
            {
                using (var sqlHelper = authResult.ErpSistem)
                using (var erpDb = authResult.Erp)
                {
                    // Açık adisyonları hedef masa ile değiştir
                    var replaceMasaKontrol = erpDb.RestaurantAdisyonlar.Where(f => f.Kapatildi != true && f.MasaId == rmasa.Id);
                    // Each bill is changed while the query is enumerated, and all of them are
                    // written together by the single SaveChanges below.
                    foreach (var item in replaceMasaKontrol)
                    {
                        item.MasaId = rmasa.YeniId;
                    }
                    erpDb.SaveChanges();
                    return Ok("Başarılı.");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostReplaceMasa Hata"); } catch { }
                return BadRequest("Hata Oluştu!");
            }
        }
        #endregion

        #region GunSonuPdf

        /// <summary>
        /// Validates the date range with TryParseGunSonuTarihAraligi and answers with that helper's
        /// message if parsing fails. It then asks TryExportGunSonuPdf for the PDF bytes with report
        /// value 45. The summary action below differs only in passing 46.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGunSonuDetayPdf(string baslangic, string bitis)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!RestaurantOrderHelper.TryParseGunSonuTarihAraligi(baslangic, bitis, out DateTime bas, out DateTime bit, out string hata))
                return BadRequest(hata);

            try
            {
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    if (RestaurantOrderHelper.TryExportGunSonuPdf(
                        authResult.Erp, authResult.User, authResult.SirketKodu,
                        bas, bit, 45, out byte[] pdf, out string pdfHata))
                        return Ok(pdf);

                    // The helper's own error text is preferred, and a generic message is used only
                    // when it returns none.
                    return BadRequest(string.IsNullOrEmpty(pdfHata) ? "PDF üretilemedi." : pdfHata);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "RestOrderV1Controller GetGunSonuDetayPdf");
                // Unlike the order actions, the exception message is not guarded by a nested try
                // and is appended to the response sent to the client.
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the detail export, but it passes report value 46 to TryExportGunSonuPdf.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGunSonuOzetPdf(string baslangic, string bitis)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (!RestaurantOrderHelper.TryParseGunSonuTarihAraligi(baslangic, bitis, out DateTime bas, out DateTime bit, out string hata))
                return BadRequest(hata);

            try
            {
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    if (RestaurantOrderHelper.TryExportGunSonuPdf(
                        authResult.Erp, authResult.User, authResult.SirketKodu,
                        bas, bit, 46, out byte[] pdf, out string pdfHata))
                        return Ok(pdf);

                    return BadRequest(string.IsNullOrEmpty(pdfHata) ? "PDF üretilemedi." : pdfHata);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "RestOrderV1Controller GetGunSonuOzetPdf");
                return BadRequest("Hata: " + ex.Message);
            }
        }

        #endregion

        #region Satir Ikram (No-Cost)
        /// <summary>
        /// Mobil ikram: %100 indirim hesaplamasıyla RestaurantAdisyonDetay satırını ikram yapar.
        /// </summary>
        [HttpPost]
        [Route("RestOrderV1/PostLineIkram")]
        public IHttpActionResult PostLineIkram(int detayId, string ikramNotu = "")
        {
            // A complimentary line is stored as a 100 percent discount, so IndirimOran gets this
            // value and IndirimTutar takes the whole gross amount.
            const int IKRAM_ORANI = 100;

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    var erpDb = authResult.Erp;
                    var aktifKullanici = authResult.User;
                    var detay = erpDb.RestaurantAdisyonDetay.Where(d => d.Id == detayId).FirstOrDefault();
                    if (detay == null)
                        return BadRequest("Satır bulunamadı. DetayId=" + detayId.ToString());

                    // The checks run in this order: already complimentary, then refunded. A line
                    // that is both gets the complimentary message.
                    if (detay.IkramEdildi == true)
                        return BadRequest("Bu satır zaten ikram edilmiş.");

                    if (detay.IadeEdildi == true)
                        return BadRequest("İade edilmiş satıra ikram uygulanamaz.");

                    // Missing price, quantity or VAT rate count as zero, which gives a gross
                    // amount of 0 for such a line.
                    decimal fiyat = detay.Fiyat ?? 0;
                    decimal miktar = detay.Miktar ?? 0;
                    decimal kdvOran = detay.KdvOran ?? 0;
                    // Worked example: Fiyat 50, Miktar 2 and KdvOran 10 give a net of 100, VAT of
                    // 10 and eskiGenel of 110. IndirimTutar then becomes 110 unrounded, and Genel
                    // and Net become 0.
                    decimal bakiyeLineNetOnce = fiyat * miktar;
                    decimal kdvTutarik = bakiyeLineNetOnce * kdvOran / 100m;
                    decimal eskiGenel = bakiyeLineNetOnce + kdvTutarik;

                    // Indirim alanları (%100 ikram)
                    detay.IkramEdildi           = true;
                    detay.IndirimOran           = IKRAM_ORANI;
                    detay.IndirimTutar          = eskiGenel;
                    detay.Genel                 = 0m;
                    detay.Net                   = 0m;
                    try { detay.KdvTutar = 0m; } catch { }
                    // A blank note is stored as "İkram". The description text below uses the raw
                    // note instead and treats a blank one as absent.
                    detay.IkramNotu             = string.IsNullOrWhiteSpace(ikramNotu) ? "İkram" : ikramNotu;
                    detay.IkramIadeEdenKullaniciAdi = aktifKullanici.AdiSoyadi;
                    try { detay.IkramIadeEdenKullaniciId = aktifKullanici.ID; } catch { }

                    // OzellikAciklama'ya ikram bilgisini ekle
                    string notNot = string.IsNullOrWhiteSpace(ikramNotu) ? "" : ikramNotu;
                    // The complimentary info is appended after any existing description, separated
                    // by " - ". The quantity is formatted with N2 in the current culture. For
                    // example, quantity 2 with no note adds "2.00 Adet İkram" or "2,00 Adet
                    // İkram", depending on culture.
                    string eskiOzellik = detay.OzellikAciklama ?? "";
                    if (string.IsNullOrEmpty(eskiOzellik))
                        detay.OzellikAciklama = string.IsNullOrEmpty(notNot)
                            ? $"{miktar:N2} Adet İkram"
                            : $"İkram ({notNot})";
                    else
                        detay.OzellikAciklama = eskiOzellik + (string.IsNullOrEmpty(notNot)
                            ? $" - {miktar:N2} Adet İkram"
                            : $" - İkram ({notNot})");

                    // The line change is saved before logging, so a failure in LogEkle, which is
                    // swallowed, cannot undo it.
                    erpDb.SaveChanges();
                    // Log tablosuna kaydet
                    try
                    {
                        string logBaslik = $"Mobil Satır İkram. DetayId:{detayId}";
                        string logAciklama = $"Mobil Satır İkram. DetayId:{detayId} EskiGenel:{eskiGenel:N2} İkramNotu:{detay.IkramNotu}";
                        // The detail id is logged as the record reference, with the same fixed
                        // flag values as the other line actions.
                        Erp.LogEkle(logBaslik, logAciklama, 99, 1, detayId, false, false, true, aktifKullanici, aktifKullanici.AktifSirket, erpDb);
                    }
                    catch { /* log hatası ana akışı engellemesin */ }
                    return Ok("İkram uygulandı.");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostLineIkram Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }
        #endregion

        #region Satir İndirim (Mobil)
        /// <summary>
        /// Mobil satır indirimi: indirim tutarı satırın indirimsiz genel toplamı ile sınırlandırılır;
        /// Net ve KDV tutarı yeni genel toplamdan geri hesaplanır.
        /// </summary>
        [HttpPost]
        [Route("RestOrderV1/PostLineDiscount")]
        public IHttpActionResult PostLineDiscount(int detayId, decimal indirimTutar)
        {
            // Lines whose VAT rate is exactly 20 are refused a discount. Any other rate, including
            // 0, is accepted.
            const int KDV_20_ORAN = 20;

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    var erpDb = authResult.Erp;
                    var aktifKullanici = authResult.User;
                    var detay = erpDb.RestaurantAdisyonDetay.Where(d => d.Id == detayId).FirstOrDefault();
                    if (detay == null)
                        return BadRequest("Satır bulunamadı. DetayId=" + detayId.ToString());

                    if (detay.IkramEdildi == true)
                        return BadRequest("İkram edilmiş satıra indirim uygulanamaz.");

                    if (detay.IadeEdildi == true)
                        return BadRequest("İade edilmiş satıra indirim uygulanamaz.");

                    decimal kdvOranOnce = detay.KdvOran ?? 0;
                    if (kdvOranOnce == KDV_20_ORAN)
                        return BadRequest("KDV %20 olan ürünlere indirim uygulanamaz.");

                    decimal fiyat = detay.Fiyat ?? 0;
                    decimal miktar = detay.Miktar ?? 0;
                    decimal kdvOran = detay.KdvOran ?? 0;
                    decimal bakiyeLineNet = fiyat * miktar;
                    // The discount works on the gross amount including VAT. Price 100, quantity 1
                    // and VAT 10 give eskiGenel 110.
                    decimal eskiGenel = bakiyeLineNet * (1m + kdvOran / 100m);

                    // Negatif indirim geçme
                    if (indirimTutar < 0) indirimTutar = 0;
                    // İndirim, indirim-öncesi satır genelini aşamaz
                    if (indirimTutar > eskiGenel) indirimTutar = eskiGenel;

                    // A discount of zero, whether requested or produced by clamping a negative
                    // value, resets the line to its undiscounted Genel, Net and KdvTutar. It acts
                    // as removal and writes no log entry.
                    if (indirimTutar == 0)
                    {
                        detay.IndirimTutar  = 0m;
                        detay.IndirimOran   = 0m;
                        detay.Genel         = Math.Round(eskiGenel, 2);
                        detay.Net           = Math.Round(bakiyeLineNet, 2);
                        try { detay.KdvTutar = Math.Round(bakiyeLineNet * kdvOran / 100m, 2); } catch { }
                        erpDb.SaveChanges();
                        return Ok("İndirim kaldırıldı.");
                    }

                    // Yeni genel toplamdan Net ve KDV tutarını geri hesapla
                    decimal yeniGenel = Math.Max(0m, eskiGenel - indirimTutar);
                    decimal yeniNet = kdvOran > 0m
                        ? yeniGenel / (1m + kdvOran / 100m)
                        : yeniGenel;
                    decimal yeniKdvTutari = yeniGenel - yeniNet;
                    decimal gercekUygulananIndirimTutar = eskiGenel - yeniGenel;
                    // Displayed percentage: based on actual applied TL (capped) — keeps IndirimOran consistent with IndirimTutar.
                    decimal gercekUygulananIndirimOran = eskiGenel > 0
                        ? Math.Round(gercekUygulananIndirimTutar / eskiGenel * 100m, 4)
                        : 0m;

                    // Amounts are rounded to two decimals only when stored, and each is rounded
                    // from its own unrounded value.
                    detay.IndirimTutar          = Math.Round(gercekUygulananIndirimTutar, 2);
                    detay.IndirimOran           = gercekUygulananIndirimOran;
                    detay.Genel                 = Math.Round(yeniGenel, 2);
                    detay.Net                   = Math.Round(yeniNet, 2);
                    try { detay.KdvTutar = Math.Round(yeniKdvTutari, 2); } catch { }
                    erpDb.SaveChanges();
                    // Log
                    try
                    {
                        string logBaslik = $"Mobil Satır İndirim. DetayId:{detayId}";
                        string logAciklama = $"Mobil Satır İndirim. DetayId:{detayId} İndirimTutar:{gercekUygulananIndirimTutar:N2} İndirimOran:%{gercekUygulananIndirimOran:N4} YeniGenel:{yeniGenel:N2}";
                        Erp.LogEkle(logBaslik, logAciklama, 99, 1, detayId, false, false, true, aktifKullanici, aktifKullanici.AktifSirket, erpDb);
                    }
                    catch { }
                    // The response shows the rate with two decimals, even though four are stored.
                    return Ok($"İndirim uygulandı. Oran: %{gercekUygulananIndirimOran:N2}, Tutar: {gercekUygulananIndirimTutar:N2} TL");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostLineDiscount Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }
        #endregion

        #region Satir Kurs
        /// <summary>
        /// Satıra kurs numarası atar (0-9); 0 mevcut kurs bilgisini kaldırır.
        /// </summary>
        [HttpPost]
        [Route("RestOrderV1/PostLineKurs")]
        public IHttpActionResult PostLineKurs(int detayId, int kurs)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // The range is checked before any database access, so an out-of-range course number
            // never touches the line.
            if (kurs < 0 || kurs > 9)
                return BadRequest("Kurs numarası 0-9 arasında olmalı.");

            try
            {
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    var erpDb = authResult.Erp;
                    var detay = erpDb.RestaurantAdisyonDetay.Where(d => d.Id == detayId).FirstOrDefault();
                    if (detay == null)
                        return BadRequest("Satır bulunamadı. DetayId=" + detayId.ToString());

                    // Kurs bilgisini OzellikAciklama2'ye "KURS:x" formatında yaz.
                    // Mevcut OzellikAciklama2 içindeki eski "KURS:x" kaydını temizle ve yeni kursu ekle.
                    string mevcut = detay.OzellikAciklama2 ?? "";
                    // This removes every "KURS:" followed by a single digit that stands as a
                    // separate word, then trims the ends. For example, "Az pişmiş KURS:3" with
                    // kurs 5 becomes "Az pişmiş KURS:5", and with kurs 0 it becomes "Az pişmiş".
                    // Text between two other words can be left with a double space.
                    string temizle = System.Text.RegularExpressions.Regex.Replace(mevcut, @"\bKURS:\d\b", "").Trim();
                    if (kurs > 0)
                        detay.OzellikAciklama2 = (temizle.Length > 0 ? temizle + " " : "") + $"KURS:{kurs}";
                    else
                        detay.OzellikAciklama2 = temizle;

                    erpDb.SaveChanges();
                    // The same wording is returned for kurs 0, even though that call only removes
                    // the course.
                    return Ok($"Kurs {kurs} atandı. DetayId={detayId}");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostLineKurs Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }
        #endregion

        #region Mobil Satır Aktarım (Transfer Lines)
        /// <summary>
        /// Mobil satır aktarımı: Seçili RestaurantAdisyonDetay satırlarını hedef masaya aktarır.
        /// Hedefte açık adisyon yoksa yeni adisyon oluşturulur.
        /// </summary>
        [HttpPost]
        [Route("RestOrderV1/PostTransferLines")]
        public IHttpActionResult PostTransferLines([FromBody] RestaurantTransferLines transfer)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // An empty or missing id list and a target table id of 0 or less are rejected before
            // any database access.
            if (transfer == null || transfer.DetayIdler == null || transfer.DetayIdler.Count == 0)
                return BadRequest("Geçersiz istek: detay Id listesi boş.");
            if (transfer.HedefMasaId <= 0)
                return BadRequest("Geçersiz hedef masa kimliği.");

            try
            {
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    var erpDb = authResult.Erp;
                    var aktifKullanici = authResult.User;

                    // Hedefte açık adisyon var mı?
                    var adisyonHedef = erpDb.RestaurantAdisyonlar
                        .Where(a => a.MasaId == transfer.HedefMasaId && a.Kapatildi != true)
                        .FirstOrDefault();

                    if (adisyonHedef == null)
                    {
                        // A new bill opened for the transfer starts with one guest and the active
                        // user as opener. It is saved right away so its generated Id exists before
                        // the lines are pointed at it.
                        adisyonHedef = new RestaurantAdisyonlar
                        {
                            Kapatildi                   = false,
                            MasaId                      = transfer.HedefMasaId,
                            AdisyonAcanKullaniciAdi     = aktifKullanici.AdiSoyadi,
                            AdisyonAcanKullaniciId      = aktifKullanici.ID,
                            AcilisZaman                 = DateTime.Now,
                            KisiSayisi                  = 1
                        };
                        erpDb.RestaurantAdisyonlar.Add(adisyonHedef);
                        erpDb.SaveChanges();
                    }

                    int aktarilanSayisi = 0;
                    // Ids that match no line are skipped silently. An id listed twice is found
                    // twice and counted twice. The source bills are left open, even if they end up
                    // with no lines.
                    foreach (int detayId in transfer.DetayIdler)
                    {
                        var detay = erpDb.RestaurantAdisyonDetay
                            .Where(d => d.Id == detayId).FirstOrDefault();
                        if (detay != null)
                        {
                            detay.AdisyonId = adisyonHedef.Id;
                            aktarilanSayisi++;
                        }
                    }

                    // All line moves are written in this one SaveChanges, so an exception here
                    // leaves every line on its original bill, though a newly created target bill
                    // stays saved.
                    erpDb.SaveChanges();
                    try
                    {
                        string logBaslik = $"Mobil Satır Aktarımı. HedefMasa:{transfer.HedefMasaId}";
                        // The log lists every requested id, including ones that matched no line,
                        // together with the target bill id.
                        string logAciklama = $"Aktarılan satırlar: {string.Join(",", transfer.DetayIdler)} → AdisyonId:{adisyonHedef.Id}";
                        Erp.LogEkle(logBaslik, logAciklama, 99, 1, adisyonHedef.Id, false, false, true, aktifKullanici, aktifKullanici.AktifSirket, erpDb);
                    }
                    catch { }
                    return Ok($"{aktarilanSayisi} satır Masa {transfer.HedefMasaId}'ye aktarıldı.");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostTransferLines Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }
        #endregion
    }
}
