/*
 * Returns one order by id, limited to the caller's company, as a TeklifSiparisModel. The
 * authentication helper supplies two database contexts and the company. One LINQ projection reads
 * the order columns and looks up the warehouse, account and salesperson names. The result is then
 * copied into the model, with null columns replaced by defaults.
 */
using RenraLix.Helpers;
using RenraLix.Models;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    public partial class SiparisController : ApiController
    {
        public IHttpActionResult GetMobilErpById(int id)
        {
            // Authentication has to succeed before any database access. On failure the helper's
            // result is turned into the error response and no context is opened.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts are disposed when this block exits, including on the early NotFound
            // return.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Filtering on company code as well as id means an id that belongs to another
                // company finds no row.
                var tSiparis = authResult.Erp.Siparisler.Where(b => b.SiparisId == id && b.SirketKodu == authResult.Company.SirketKodu);
                // Entity Framework turns the nested lookups into subqueries, and FirstOrDefault
                // gives null when no warehouse, account or salesperson row matches.
                // GerceklesmeDurumuYazi maps codes 0 to 3 to text, and any other value, including
                // null, to an empty string.
                var Siparis = tSiparis.Select(b => new
                {
                    b.Aciklama,
                    b.SiparisId,
                    b.BelgeNo,
                    b.Brut,
                    b.AmbarId,
                    AmbarAdi = authResult.Erp.MalzemeAmbarlari.Where(a => a.ID == b.AmbarId).Select(a => a.Adi).FirstOrDefault(),
                    AmbarKodu = authResult.Erp.MalzemeAmbarlari.Where(a => a.ID == b.AmbarId).Select(a => a.AmbarKodu).FirstOrDefault(),
                    b.CariId,
                    CariKodu = authResult.Erp.Cariler.Where(c => c.CariId == b.CariId).Select(c => c.Kodu).FirstOrDefault(),
                    CariAdi = authResult.Erp.Cariler.Where(c => c.CariId == b.CariId).Select(c => c.Adi).FirstOrDefault(),
                    b.Durumu,
                    b.GenelToplam,
                    b.Isk,
                    b.Kdv,
                    b.Net,
                    b.No,
                    b.Ozelkod,
                    b.Tarih,
                    b.Turu,
                    b.SirketKodu,
                    b.OdemeTipId,
                    b.Onaylandi,
                    b.OnayTarihi,
                    b.Onaylayan,
                    b.GerceklesmeDurumu,
                    b.Vade,
                    b.DovizKuru,
                    b.GizliBelge,
                    b.DovizTuru,
                    b.DovizGenelToplam,
                    GerceklesmeDurumuYazi = (b.GerceklesmeDurumu == 0 ? "Bekliyor" : (b.GerceklesmeDurumu == 1 ? "Tamamı Sevk Edildi" : (b.GerceklesmeDurumu == 2 ? "Kısmen Sevk Edildi." : (b.GerceklesmeDurumu == 3 ? "Onaylanmadı" : "")))),
                    PlasiyerAdi = authResult.Erp.Plasiyer.Where(p => p.PlasiyerId == b.PlasiyerId).Select(p => p.Adi).FirstOrDefault(),
                    PlasiyerId = authResult.Erp.Plasiyer.Where(p => p.PlasiyerId == b.PlasiyerId).Select(p => p.PlasiyerId).FirstOrDefault()
                }).FirstOrDefault();
                // Reached when the id does not exist or is not in the caller's company.
                if (Siparis == null)
                {
                    return NotFound();
                }
                // Nullable columns fall back to 0, false or an empty string. The approval time
                // uses a fixed day.month.year pattern with a 24-hour clock.
                var sw = new TeklifSiparisModel
                {
                    GizliBelge = Siparis.GizliBelge ?? false,
                    Id = Siparis.SiparisId,
                    No = Siparis.No,
                    Durumu = Siparis.Durumu ?? 0,
                    AmbarId = Siparis.AmbarId ?? 0,
                    OdemeTipId = Siparis.OdemeTipId ?? 0,
                    Aciklama = Siparis.Aciklama ?? "",
                    Onaylandi = Siparis.Onaylandi ?? false,
                    OnayZamani = Siparis.OnayTarihi?.ToString("dd.MM.yyyy HH:mm:ss") ?? "",
                    OnaylayanKullaniciAdi = Siparis.Onaylayan ?? "",
                    GerceklesmeDurumu = Siparis.GerceklesmeDurumu ?? 0,
                    GerceklesmeDurumuYazi = Siparis.GerceklesmeDurumuYazi
                };


                // Reading .Value on a null total throws InvalidOperationException, and the empty
                // catch swallows it. That total then keeps the model's default. Each of the five
                // totals is handled on its own, so one null does not skip the rest.
                try
                {
                    sw.GenelToplam = Siparis.GenelToplam.Value;
                }
                catch { }

                try
                {
                    sw.ToplamBrut = Siparis.Brut.Value;
                }
                catch { }
                try
                {
                    sw.ToplamNet = Siparis.Net.Value;
                }
                catch { }
                try
                {
                    sw.ToplamKdv = Siparis.Kdv.Value;
                }
                catch { }
                try
                {
                    sw.ToplamIsk = Siparis.Isk.Value;
                }
                catch { }


                sw.DovizKuru = Siparis.DovizKuru ?? 0;

                sw.DovizTuru = Siparis.DovizTuru ?? 0;
                sw.GenelToplamDovizli = Siparis.DovizGenelToplam ?? 0;

                sw.Turu = Siparis.Turu ?? 0;

                // ToShortDateString follows the server's current culture, unlike the fixed
                // approval-time pattern. A null date stays null.
                sw.Tarih = Siparis.Tarih?.ToShortDateString();

                sw.Vade = Siparis.Vade?.ToShortDateString();


                // CariAdi is null when no account row matches the order's CariId.
                sw.CariAdi = Siparis.CariAdi;
                sw.CariId = Siparis.CariId ?? 0;

                sw.PlasiyerAdi = Siparis.PlasiyerAdi;
                // PlasiyerId comes from the salesperson lookup, not copied from the order column.
                sw.PlasiyerId = Siparis.PlasiyerId;
                sw.AmbarAdi = Siparis.AmbarAdi;
                sw.AmbarKodu = Siparis.AmbarKodu;

                sw.GizliBelge = false;
                return Ok(sw);

            }
        }
    }
}
