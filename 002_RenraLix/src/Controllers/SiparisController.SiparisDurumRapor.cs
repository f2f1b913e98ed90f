/*
 * Handles order changes and reads for the signed-in user's company. A PUT maps a mobile status
 * code onto an order's approval and completion fields. A delete removes an order with its detail
 * rows and then writes a log entry. A report returns an order's totals with its lines and
 * looked-up names. Each action authenticates first, disposes both database contexts when it ends,
 * and finds the order by id and company code, so another company's order reads as not found.
 * Private helpers build an order number with a cleaned warehouse name embedded, cut to 50
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Http;
using ErpEntityLibrary;
using Newtonsoft.Json;
using RenraLix.Helpers;
using RenraLix.Models.Siparis;
using RenraLix.Utilities;
using Serilog;
using Microsoft.VisualBasic;
using System.Windows.Forms;
namespace RenraLix.Controllers
{
    public partial class SiparisController : ApiController
    {
        [HttpPut]
        public IHttpActionResult PutMobilSiparisDurumGuncelle([FromBody] PutMobilSiparisDurumRequest request)/// Mobilden +/-/AL butonlarından siparişi çektik
        {
            // Rejects a missing body or a non-positive id before authentication, so no database
            // work is done for them.
            if (request == null || request.Id <= 0)
            {
                return BadRequest("Sipariş Id'si girilmelidir.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts are disposed when this block exits, including on the early BadRequest
            // returns below.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var siparis =authResult.Erp.Siparisler.FirstOrDefault(x => x.SiparisId == request.Id &&x.SirketKodu == authResult.Company.SirketKodu);
                if (siparis == null)
                {
                    return BadRequest("Sipariş bulunamadı.");
                }
                // Codes: 0 clears all approval, 1 approves and stamps the current user and time, 2
                // approves and sets GerceklesmeDurumu to 1, 3 closes the order with Durumu 1. Any
                // other value returns before the audit fields are set, so nothing is saved.
                switch (request.MobilDurum)
                {
                    case 0: // Gerçekleşmedi (-) → Tüm statüleri sıfırla
                        siparis.Durumu = 0;
                        siparis.Onaylandi = false;
                        siparis.YonetimOnayladi = false;
                        siparis.Onaylayan = null;
                        siparis.OnayTarihi = null;
                        siparis.GerceklesmeDurumu = 0;
                        break;

                    case 1: // Gerçekleşir (+) → Tam onay (admin olmasa da)
                        siparis.Durumu = 0;
                        siparis.Onaylandi = true;
                        siparis.YonetimOnayladi = true;
                        siparis.Onaylayan = authResult.User.AdiSoyadi;
                        siparis.OnayTarihi = DateTime.Now;
                        siparis.GerceklesmeDurumu = 0;
                        break;

                    case 2: // Sipariş Al → Onaylı + Gerçekleştir
                        siparis.Durumu = 0;
                        siparis.Onaylandi = true;
                        siparis.YonetimOnayladi = true;
                        // Unlike case 1, an existing approver and approval time are kept; they are
                        // filled only when the approver is blank.
                        if (string.IsNullOrWhiteSpace(siparis.Onaylayan))
                        {
                            siparis.Onaylayan = authResult.User.AdiSoyadi;
                            siparis.OnayTarihi = DateTime.Now;
                        }
                        siparis.GerceklesmeDurumu = 1;
                        break;

                    // Approver name and approval time are left as they were; only the flags and
                    // status fields change.
                    case 3: // Sipariş Al iptal → Mobil ile: kartı kapat
                        siparis.Durumu = 1; // Kapalı
                        siparis.Onaylandi = false;
                        siparis.YonetimOnayladi = false;
                        siparis.GerceklesmeDurumu = 3; // Tamamlandı - sipariş al iptal
                        break;

                    default:
                        return BadRequest("Geçersiz durum kodu.");
                }

                // The audit fields are set for every accepted code, and one SaveChanges writes
                // them together with the status changes.
                siparis.DuzeltmeZamani = DateTime.Now;
                siparis.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                siparis.DuzeltenKullaniciId = authResult.User.ID;
                authResult.Erp.SaveChanges();
                return Ok();
            }
        }
        public IHttpActionResult RemoveSiparis(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var siparis = authResult.Erp.Siparisler.FirstOrDefault(x => x.SiparisId == id&&x.SirketKodu==authResult.Company.SirketKodu);

                if (siparis == null)
                {
                    return BadRequest("Siparis bulunamadı.");
                }
                // Detail rows are matched by order id alone; the company check was already made on
                // the order header above.
                var siparisDetaylarList = authResult.Erp.SiparisDetaylari.Where(x => x.SiparisId == id).ToList();

                // Listeyi dolaşarak her elemanı sil
                siparisDetaylarList.ForEach(x =>
                {
                    authResult.Erp.SiparisDetaylari.Remove(x); // ← collection.Remove(entity)
                });
                // The number is read before the entity is removed so the log message can still use
                // it after deletion.
                string siparisNo = siparis.No;
                authResult.Erp.Siparisler.Remove(siparis);
                // One SaveChanges deletes the detail rows and the header together.
                authResult.Erp.SaveChanges();

                string mesaj = $"Sipariş Sildi. Sipariş No : {siparisNo}";
                string detayMesaj = $"Sipariş Sildi. Sipariş No : {siparisNo}";

                // Runs after the save and inside the using block, so the passed context is still
                // open; the deleted order's id is passed along with the message.
                Erp.LogEkle(mesaj, detayMesaj, 5, 1, id, true, false, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);

                return Ok("Siparis başarıyla silindi.");
            }
        }
        /// <summary>
        /// Returns BadRequest when the order is missing or belongs to another company.
        /// </summary>
        public IHttpActionResult GetSiparisRapor(int siparisid)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var siparis = authResult.Erp.Siparisler.FirstOrDefault(x => x.SiparisId == siparisid && x.SirketKodu == authResult.Company.SirketKodu);

                if (siparis == null)
                {
                    return BadRequest("Siparis bulunamadı.");
                }

                // Materialised first, so the material-name lookup in the projection below runs as
                // a separate query for each line.
                var siparisDetaylari = authResult.Erp.SiparisDetaylari.Where(x => x.SiparisId == siparisid).ToList();

                // CariAdi and MalzemeAdi come out null when no matching record exists.
                var raporData = new
                {
                    siparis.SiparisId,
                    siparis.BelgeNo,
                    siparis.No,
                    siparis.Tarih,
                    siparis.CariId,
                    CariAdi = authResult.Erp.Cariler.Where(x => x.CariId == siparis.CariId).Select(x => x.Adi).FirstOrDefault(),
                    siparis.Brut,
                    siparis.Isk,
                    siparis.Net,
                    siparis.Kdv,
                    siparis.GenelToplam,
                    Detaylar = siparisDetaylari.Select(x => new
                    {
                        x.ID,
                        x.MalzemeId,
                        MalzemeAdi = authResult.Erp.Malzemeler.Where(m => m.MalzemeId == x.MalzemeId).Select(m => m.Adi).FirstOrDefault(),
                        x.Miktar,
                        x.BrmFiyati,
                        x.Brut,
                        x.IskTutari,
                        x.Net,
                        x.Kdv,
                        x.GenelTutar
                    }).ToList()
                };

                return Ok(raporData);
            }
        }
        #region - YARDIMCI METODLAR
        /// <summary>
        /// Ambar seçildiğinde ambar adını (kısaltılmış) sipariş numarasına gömer.
        /// Örnek: ST-20251115-185816 + "MERKEZ AMBAR" → ST-MERKEZ-AMBAR-20251115-185816
        /// Örnek: POS-08-20251115-185816 + "DEPO" → POS-08-20251115-185816-DEPO
        /// </summary>
        private static string EmbedAmbarIntoSiparisNo(string requestNo, string ambarAdi)
        {
            // Null is treated as empty, and an empty number falls back to "ST-" plus the current
            // time, e.g. ST-20251115-185816.
            string baseNo = (requestNo ?? "").Trim();
            if (string.IsNullOrWhiteSpace(baseNo))
            {
                baseNo = "ST-" + DateTime.Now.ToString("yyyyMMdd-HHmmss");
            }

            string ambarPart = SanitizeSiparisNoPart(ambarAdi);
            // If the warehouse name cleans down to nothing, the base number is returned with only
            // the length cap applied.
            if (string.IsNullOrWhiteSpace(ambarPart))
            {
                return TruncateSiparisNo(baseNo);
            }

            // Zaten ambar bilgisi varsa tekrar ekleme
            if (baseNo.IndexOf(ambarPart, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // The check is a case-insensitive substring match, so "DEPO" anywhere in the base
                // number skips embedding.
                return TruncateSiparisNo(baseNo);
            }

            // Prefix + (-/_) + rest formatı: ör. ST-20251115-185816 veya ST_20251115185816
            var m = Regex.Match(baseNo, @"^(?<prefix>[A-Za-z]+)[-_]?(?<rest>\d{8}[-_]?\d{0,6}.*)$");
            string yeni;

            // The pattern needs letters, an optional - or _, then eight digits, an optional
            // separator, up to six digits and anything after. For ST-20251115-185816 the prefix is
            // ST, giving ST-MERKEZ-AMBAR-20251115-185816. POS-08-... fails because "08-" is not
            // eight digits, so the name is appended at the end.
            if (m.Success)
            {
                yeni = m.Groups["prefix"].Value + "-" + ambarPart + "-" + m.Groups["rest"].Value;
            }
            else
            {
                // Prefix-date formatına uymuyorsa sona ekle
                yeni = baseNo.TrimEnd() + "-" + ambarPart;
            }

            return TruncateSiparisNo(yeni);
        }

        private static string SanitizeSiparisNoPart(string value)
        {
            // Null or blank input gives an empty string, which the caller treats as no warehouse
            // part.
            if (string.IsNullOrWhiteSpace(value))
            {
                return "";
            }

            var sb = new System.Text.StringBuilder();
            var src = value.Trim();
            for (int i = 0; i < src.Length; i++)
            {
                char ch = src[i];
                // char.IsLetterOrDigit accepts Unicode letters, so non-ASCII letters are kept as
                // they are.
                if (char.IsLetterOrDigit(ch))
                {
                    sb.Append(ch);
                }
                else if (ch == ' ' || ch == '-' || ch == '_' || ch == '.')
                {
                    // Space, -, _ and . become one hyphen, never as the first character and never
                    // two in a row. Any other character is dropped, e.g. " A..B " becomes "A-B".
                    if (sb.Length > 0 && sb[sb.Length - 1] != '-')
                    {
                        sb.Append('-');
                    }
                }
            }

            // Drops a trailing hyphen left by a final separator, then caps the result at 28
            // characters without ending on a hyphen.
            string cleaned = sb.ToString().Trim('-');
            if (cleaned.Length > 28)
            {
                cleaned = cleaned.Substring(0, 28).TrimEnd('-');
            }
            return cleaned;
        }

        private static string TruncateSiparisNo(string no)
        {
            // Null or empty input is returned unchanged, and longer numbers keep only their first
            // 50 characters, which can cut off the end of the timestamp.
            if (string.IsNullOrEmpty(no)) return no;
            return no.Length <= 50 ? no : no.Substring(0, 50);
        }

        #endregion
    }
}
