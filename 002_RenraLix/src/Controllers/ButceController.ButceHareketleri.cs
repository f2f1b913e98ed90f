/*
 * Builds the movement ledger of one budget definition for the caller's company. Document detail
 * lines are grouped into one row per document, and free-standing budget movements each become a
 * row of their own. After authentication supplies the database contexts and company code, the
 * method loads the budget, builds document rows through left joins to document headers and
 * accounts, and maps the free movements. It then gives each of the two sets its own chronological
 * running balance and merges them newest first. Any exception is logged and answered with a fixed
 * message.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Butce;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Results;
using Serilog;
using Log = Serilog.Log;
using DevExpress.XtraReports.UI;
namespace RenraLix.Controllers
{
    public partial class ButceController : ApiController
    {


        [HttpGet]
        public IHttpActionResult GetButceHareketleri(int id)
        {
            // Zero and negative ids are rejected before any authentication or database work.
            if (id <= 0)
                return BadRequest("Id zorunludur.");


            // The result carries both database contexts and the company code that scopes every
            // query below.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            // Both contexts are disposed however the block exits, including the not-found return
            // and the catch.
            using (auth.ErpSistem)
            using (auth.Erp)
            {
                try
                {
                    Erp_EntitiyEntities erp = auth.Erp;
                    string sirketKodu = auth.SirketKodu;

                    // Filtering on the company code as well as the id means another company's
                    // budget id reads as not found.
                    var butce = erp.ButceTanimlari
                        .FirstOrDefault(x => x.Id == id && x.SirketKodu == sirketKodu);

                    if (butce == null)
                        return BadRequest("Gider bütçe tanımı bulunamadı.");


                    // Each SelectMany with DefaultIfEmpty acts as a left outer join, so a detail
                    // line with no header or account still yields a row. Detail values win and
                    // header values only fill nulls. ToList materialises the rows, so the grouping
                    // below runs in memory. Details with a positive BelgeId share one group keyed
                    // like "B:42". Others stay alone under "D:" plus their detail ID, so they
                    // never merge.
                    var belgeKayitlari =
                        erp.BelgeDetaylari
                            .Where(d => d.SirketKodu == sirketKodu && d.ButceId == id)
                            .SelectMany(d => erp.Belgeler.Where(x =>
                                x.BelgeId == d.BelgeId &&
                                x.SirketKodu == sirketKodu).DefaultIfEmpty(),
                                (d, b) => new { d, b })
                            .SelectMany(x => erp.Cariler.Where(c =>
                                c.CariId == x.b.CariId &&
                                c.SirketKodu == sirketKodu).DefaultIfEmpty(),
                                (x, c) => new
                                {
                                    x.d.BelgeId,
                                    DetayId = x.d.ID,
                                    Tarih = x.d.Tarih ?? x.b.Tarih,
                                    No = x.d.No ?? x.b.No,
                                    Aciklama = x.d.Aciklama ?? x.b.Aciklama,

                                    Net = x.d.Net ?? 0m,

                                    Kdv = x.d.Kdv ?? 0m,

                                    GenelTutar = x.d.GenelTutar ?? 0m,

                                    Turu = x.d.Turu ?? x.b.Turu,
                                    CariKodu = c.Kodu,
                                    CariAdi = c.Adi
                                })
                            .ToList()
                            .GroupBy(x => x.BelgeId.HasValue && x.BelgeId.Value > 0
                                ? "B:" + x.BelgeId.Value.ToString()
                                : "D:" + x.DetayId.ToString())
                            .Select(g =>
                            {
                                // The earliest line, with ties going to the lowest detail ID,
                                // supplies the number, description, account and type for the whole
                                // group.
                                var toplu = g.OrderBy(x => x.Tarih)
                                             .ThenBy(x => x.DetayId)
                                             .First();

                                // Absolute values make the stored sign irrelevant, because
                                // direction comes only from the type. For example, nets of -100
                                // and 50 give 150.
                                decimal tutar = g.Sum(x => Math.Abs(x.Net));

                                // KDV dahil tutar:
                                // Önce detaydaki genel tutar, 0 ise net + KDV hesapla
                                decimal kdvliTutar = g.Sum(x =>
                                {
                                    // Per line, a nonzero general total is used as is. Otherwise
                                    // net plus KDV is used, so GenelTutar 0, Net 100 and Kdv 18
                                    // give 118.
                                    decimal genel = Math.Abs(x.GenelTutar);

                                    if (genel > 0)
                                        return genel;

                                    return Math.Abs(x.Net) + Math.Abs(x.Kdv);
                                });

                                // Only the representative line's type decides the side. A type in
                                // VerilenHizmetMalTurleri sends amounts to Alacak; a null or other
                                // type sends them to Borc.
                                bool alisTarafi = toplu.Turu != null &&
                                                  VerilenHizmetMalTurleri.Contains((int)toplu.Turu.Value);

                                // Id is left unset on document rows. BelgeId and Tur identify them
                                // instead.
                                return new ButceHareketSatirViewModel
                                {
                                    Tur = "belge",
                                    BelgeId = toplu.BelgeId,
                                    Tarih = g.Min(x => x.Tarih),
                                    No = toplu.No,
                                    Aciklama = toplu.Aciklama,
                                    CariKodu = toplu.CariKodu,
                                    CariAdi = toplu.CariAdi,

                                    // Net tutar
                                    Borc = alisTarafi ? 0m : tutar,
                                    Alacak = alisTarafi ? tutar : 0m,

                                    // KDV Dahil tutar
                                    KdvliBorc = alisTarafi ? 0m : kdvliTutar,
                                    KdvliAlacak = alisTarafi ? kdvliTutar : 0m
                                };
                            })
                            .ToList();


                    // Rows with a null or empty company code match as well, so such movements
                    // appear for every company.
                    var serbestKayitlar =
                        erp.ButceSerbestHareket
                            .Where(h =>
                                h.ButceId == id &&
                                (h.SirketKodu == sirketKodu ||
                                 h.SirketKodu == null ||
                                 h.SirketKodu == ""))
                            .ToList();

                    var serbestHareketler = serbestKayitlar
                        .Select(h =>
                        {
                            // A missing Tutar counts as zero.
                            decimal net = Math.Abs(h.Tutar.GetValueOrDefault());

                            // Serbest hareketlerde de net ve KDV dahil aynı olacak.
                            bool borcluSerbest = h.Turu.GetValueOrDefault() == 1;

                            // A Turu of 1 puts the amount in Alacak, and any other or missing Turu
                            // puts it in Borc. The net and KDV-inclusive columns always carry the
                            // same value.
                            return new ButceHareketSatirViewModel
                            {
                                Tur = "serbest",
                                Id = h.Id,
                                Tarih = h.Tarih,
                                No = h.No,
                                Aciklama = h.Aciklama,

                                Borc = borcluSerbest ? 0m : net,
                                Alacak = borcluSerbest ? net : 0m,

                                KdvliBorc = borcluSerbest ? 0m : net,
                                KdvliAlacak = borcluSerbest ? net : 0m
                            };
                        })
                        .ToList();


                    // Ordering oldest first, then by BelgeId, fixes the order in which the running
                    // balance accumulates. Null dates sort first.
                    var belgeKronolojik = belgeKayitlari
                        .OrderBy(x => x.Tarih)
                        .ThenBy(x => x.BelgeId)
                        .ToList();

                    decimal belgeBakiye = 0;
                    decimal belgeKdvliBakiye = 0;

                    // The balance is cumulative Borc minus Alacak, written into the same row
                    // objects that are returned later. For example, Borc 100 and then Alacak 30
                    // give balances of 100 and then 70.
                    foreach (var item in belgeKronolojik)
                    {
                        belgeBakiye += item.Borc - item.Alacak;
                        belgeKdvliBakiye += item.KdvliBorc - item.KdvliAlacak;

                        item.Bakiye = belgeBakiye;
                        item.KdvliBakiye = belgeKdvliBakiye;
                    }

                    // Free movements keep a separate balance that starts again at zero and never
                    // includes document amounts.
                    var serbestKronolojik = serbestHareketler
                        .OrderBy(x => x.Tarih)
                        .ThenBy(x => x.Id)
                        .ToList();

                    decimal serbestBakiye = 0;
                    decimal serbestKdvliBakiye = 0;

                    foreach (var item in serbestKronolojik)
                    {
                        serbestBakiye += item.Borc - item.Alacak;
                        serbestKdvliBakiye += item.KdvliBorc - item.KdvliAlacak;

                        item.Bakiye = serbestBakiye;
                        item.KdvliBakiye = serbestKdvliBakiye;
                    }


                    // Balances are already fixed, so this reordering only changes the display
                    // order. Rows run newest date first, with "belge" before "serbest" on the same
                    // date, then higher BelgeId or Id first.
                    var hareketler = belgeKronolojik
                        .Concat(serbestKronolojik)
                        .OrderByDescending(x => x.Tarih)
                        .ThenBy(x => x.Tur)
                        .ThenByDescending(x => x.BelgeId ?? x.Id)
                        .ToList();

                    // Budget code and name accompany the merged rows.
                    return Ok(new ButceHareketleriViewModel
                    {
                        Kodu = butce.Kodu,
                        Adi = butce.Adi,
                        Hareketler = hareketler
                    });
                }
                catch (Exception ex)
                {
                    // A failure while logging is swallowed so the error response is still
                    // returned.
                    try { Log.Error(ex, "ButceController GetButceHareketleri Hata"); } catch { }
                    // The response text is a fixed message; the exception details are only logged.
                    return BadRequest("Hata Oluştu!");
                }
            }
        }

    }
}
