/*
 * Serves an HTTP GET that lists the authenticated company's cheques with Tur 1 and Durumu 0 as
 * GirisCekKartiViewModel rows. Authentication runs first and supplies both database contexts and
 * the company code that filters the query. Currency types are left-joined, so a cheque whose
 * currency has no match still appears, with empty currency text. The issuer name and the entry
 * date come from subqueries that run per cheque inside the same database query.
 */
using System.Linq;
using System.Web.Http;
using RenraLix.Helpers;
using RenraLix.Models.CekSenet;
using ErpEntityLibrary;
using System.Data.Entity;

namespace RenraLix.Controllers
{
    public partial class CekController : ApiController
    {
        // --- ÇEKLER RAF KARTI (GİRİŞ ÇEKLERİ) ---
        [Route("api/CekSenet/GetGirisCekKartlari")]
        [HttpGet]
        public IHttpActionResult GetGirisCekKartlari()
        {
            // The contexts and company used below all come from this result, so it has to run
            // before any query.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // On failure the helper's error response is returned and no context is opened.
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed when this block ends; ToList runs the query inside it, so
            // nothing is still deferred at disposal.
            using (var ctx1 = authResult.ErpSistem)
            using (var ctx2 = authResult.Erp)
            {
                // SQL'deki mantığı (SirketKodu, Tur=1, Durumu=0) harfi harfine alıyoruz
                var query = (from cek in ctx2.Cekler
                             join doviz in ctx2.Dovizturleri on (int?)cek.DovizTuru equals doviz.DovizTuru into dvz
                             from d in dvz.DefaultIfEmpty()
                             where cek.SirketKodu == authResult.Company.SirketKodu
                                   && cek.Tur == 1     // Çek Türü
                                   && cek.Durumu == 0  // Açık/Bekliyor
                             select new GirisCekKartiViewModel
                             {
                                 // CariAdi is the issuer's Adi, or null when no Cariler row
                                 // matches. GirisTarihi is the earliest Tarih among this cheque's
                                 // movements with Cek true and SonrakiDurumu 0.
                                 Id = cek.Id,
                                 Tur = cek.Tur,
                                 Durumu = cek.Durumu,
                                 CariId = cek.VerenCariId,
                                 CariAdi = ctx2.Cariler.Where(c => c.CariId == (int?)cek.VerenCariId).Select(c => c.Adi).FirstOrDefault(),
                                 ProjeId = cek.ProjeId,
                                 GirisTarihi = ctx2.CekSenetHareketleri.Where(h => h.CekSenetId == cek.Id && h.Cek == true && h.SonrakiDurumu == 0)
                                                .OrderBy(h => h.Tarih).Select(h => h.Tarih).FirstOrDefault(),
                                 Vade = cek.Vade,
                                 No = cek.No,
                                 SeriNo = cek.SeriNo,
                                 Ozelkod = cek.Ozelkod,
                                 Aciklama = cek.Aciklama,
                                 BorcluAdi = cek.BorcluAdi,
                                 BorcluVkno = cek.BorcluVergiNoTckNo,
                                 Banka = cek.Banka,
                                 BankaId = cek.BankaId,
                                 BankaHesap = cek.BankaHesapNo,
                                 BankaIban = cek.BankaIBAN,
                                 OdemeYeri = cek.OdemeYeri,
                                 Tutar = cek.Tutar,
                                 DovizTutar = cek.DovizTutari,
                                 DovizTuru = cek.DovizTuru,
                                 // Döviz türü ekranda görünsün diye Merkez Bankası kodunu (USD/EUR) çekiyoruz 
                                 DovizTuruYazi = (d == null) ? "" : d.MerkezBankasıKodu,
                                 DovizKuru = cek.DovizKuru,
                                 GizliBelge = cek.GizliBelge
                             }).ToList();

                // No matching cheques give an empty list here, not an error.
                return Ok(query);
            }
        }
    }
}
