/*
 * Returns the line items of one document as a list of BelgeDetay objects for the authenticated
 * company. The method authenticates first and takes its ERP contexts from the result. It then
 * checks that the header exists for that company. Next it builds one deferred LINQ query over the
 * lines, with lookups for salesperson, material, currency and warehouse. Once that query runs,
 * each row is copied into a BelgeDetay with text defaults and derived prices. Feature options are
 * attached when the line carries a serial number id.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class InvoiceController : ApiController
    {
        public IHttpActionResult GetMobilErpDetayId(int Id)
        {
            // Authentication also prepares the database contexts used below. On failure the error
            // response is returned before any query runs.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts come from the authentication result and are disposed when the request
            // ends, so nothing built from them may be used after this block.
            using (var erpSistem = authResult.ErpSistem)
            using (var Erp = authResult.Erp)
            {

                // The header is matched on both id and company code, so an id belonging to another
                // company is treated as not found. That case returns 400 BadRequest, not 404.
                var fatura = Erp.Belgeler.Where(x => x.BelgeId == Id && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                if (fatura == null)
                    return BadRequest("Fatura Bulunamadı.");

                // Lines must also share the header's Turu, so lines of another document type
                // stored under the same BelgeId are excluded. This stays a query and is not
                // executed here.
                var siparisSatirlari = Erp.BelgeDetaylari.Where(belge => belge.SirketKodu == authResult.Company.SirketKodu && belge.BelgeId == Id &&
                                                                belge.Turu == fatura.Turu);
                //Linq Join
                var bdetayListe =
                         from belge in siparisSatirlari
                         from s in Erp.Plasiyer.Where(pls => pls.PlasiyerId == belge.PlasiyerId).DefaultIfEmpty()
                         orderby belge.ID
                         select new
                         {
                             // The DefaultIfEmpty on Plasiyer makes a left join: lines without a
                             // salesperson are kept, with name "" and id 0. Material, currency and
                             // warehouse values are correlated subqueries on each line, and rows
                             // are ordered by ascending line ID.
                             belge.ID,
                             belge.Miktar,
                             belge.Brm,
                             belge.BrmFiyati,
                             belge.Isk1,
                             belge.Isk2,
                             belge.Isk3,
                             belge.IskTutari,
                             belge.KdvOran,
                             belge.Kdv,
                             belge.Net,
                             belge.Brut,
                             belge.GenelTutar,
                             belge.MalzemeId,
                             MalzemeKodu = Erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == belge.MalzemeId).Kodu,
                             MalzemeAdi = Erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == belge.MalzemeId).Adi,
                             belge.AnaMiktari,
                             belge.DovizBirimFiyat,
                             DovizTuru = Erp.Dovizturleri.FirstOrDefault(d => d.DovizTuru == (int?)belge.DovizTuru).MerkezBankasıKodu,
                             belge.Aciklama,
                             belge.DovizKuru,
                             belge.TevkifatKodu,
                             belge.TevfikatPay,
                             belge.TevfikatPayda,
                             belge.KdvMuafiyetKodu,
                             PlasiyerAdi = s != null ? s.Adi : "",
                             PlasiyerId = s != null ? s.PlasiyerId : 0,
                             AmbarAdi = Erp.MalzemeAmbarlari.Where(a => a.AmbarKodu == belge.AmbarKodu).Select(a => a.Adi).FirstOrDefault(),
                             AmbarKodu = Erp.MalzemeAmbarlari.Where(a => a.AmbarKodu == belge.AmbarKodu).Select(a => a.AmbarKodu).FirstOrDefault(),
                             belge.MalzemeSeriNoId
                         };


                var belgeDetayListResult = new List<BelgeDetay>();
                // ToList runs the whole query once; everything in the loop below works on the
                // materialized rows.
                foreach (var siparisSatir in bdetayListe.ToList())
                {

                    var belgem = new BelgeDetay();
                    belgem.PlasiyerAdi = siparisSatir.PlasiyerAdi;
                    belgem.PlasiyerId = siparisSatir.PlasiyerId;
                    belgem.AmbarAdi = siparisSatir.AmbarAdi;
                    belgem.AmbarKodu = siparisSatir.AmbarKodu;
                    belgem.TevkifatKodu = siparisSatir.TevkifatKodu;
                    // Missing withholding numerator and denominator become 0 rather than null.
                    belgem.TevfikatPay = siparisSatir.TevfikatPay.GetValueOrDefault();
                    belgem.TevfikatPayda = siparisSatir.TevfikatPayda.GetValueOrDefault();
                    belgem.KdvMuafiyetKodu = siparisSatir.KdvMuafiyetKodu;
                    // Each copy sits in its own try block, so a failure on one field leaves that
                    // property at its default while the other fields are still filled.
                    try
                    {
                        belgem.MalzemeAd = siparisSatir.MalzemeAdi;
                    }
                    catch { }
                    try
                    {
                        belgem.MalzemeKod = siparisSatir.MalzemeKodu;
                    }
                    catch { }
                    belgem.Aciklama = siparisSatir.Aciklama == null ? "" : siparisSatir.Aciklama;
                    // A line with no currency code is reported as "TRY"; missing description and
                    // unit become empty strings.
                    belgem.DovizTuruYazi = siparisSatir.DovizTuru == null ? "TRY" : siparisSatir.DovizTuru;
                    belgem.Brm = siparisSatir.Brm == null ? "" : siparisSatir.Brm;


                    try
                    {
                        // If the source value is null the decimal cast throws, the exception is
                        // swallowed and GenelTutar keeps its default; the numeric fields below
                        // follow the same pattern.
                        belgem.GenelTutar = (decimal)siparisSatir.GenelTutar;
                    }
                    catch { }
                    try
                    {
                        belgem.AnaMiktari = (decimal)siparisSatir.AnaMiktari;
                    }
                    catch { }
                    try
                    {
                        belgem.Miktar = (decimal)siparisSatir.Miktar;
                    }
                    catch { }
                    try
                    {
                        belgem.Brut = (decimal)siparisSatir.Brut;
                    }
                    catch { }
                    try
                    {
                        belgem.Net = (decimal)siparisSatir.Net;
                    }
                    catch { }
                    try
                    {
                        // Net price per unit: Net 150 and Miktar 3 give 50. A zero or null Miktar
                        // throws, so NetFiyat keeps its default.
                        belgem.NetFiyat = (decimal)siparisSatir.Net / (decimal)siparisSatir.Miktar;
                    }
                    catch { }
                    try
                    {
                        belgem.BrmFiyati = (decimal)siparisSatir.BrmFiyati;
                    }
                    catch { }
                    try
                    {
                        belgem.Isk1 = (decimal)siparisSatir.Isk1;
                    }
                    catch { }
                    try
                    {
                        belgem.Isk2 = (decimal)siparisSatir.Isk2;
                    }
                    catch { }
                    try
                    {
                        belgem.Isk3 = (decimal)siparisSatir.Isk3;
                    }
                    catch { }
                    try
                    {
                        belgem.IskTutar = (decimal)siparisSatir.IskTutari;
                    }
                    catch { }
                    try
                    {
                        belgem.Kdv = (decimal)siparisSatir.Kdv;
                    }
                    catch { }
                    try
                    {
                        belgem.KdvOran = (decimal)siparisSatir.KdvOran;
                    }
                    catch { }
                    try
                    {
                        // Net amount in foreign currency: Net 300 at DovizKuru 30 gives 10. A zero
                        // or null rate leaves NetDovizli at its default.
                        belgem.NetDovizli = (decimal)siparisSatir.Net / (decimal)siparisSatir.DovizKuru;
                    }
                    catch { }
                    try
                    {
                        belgem.DovBrmFiyati = (decimal)siparisSatir.DovizBirimFiyat;
                    }
                    catch { }
                    try
                    {
                        belgem.DovizKuru = (decimal)siparisSatir.DovizKuru;
                    }
                    catch { }
                    try
                    {
                        // KdvOran is a percentage: BrmFiyati 100 with KdvOran 20 gives 100 × 1.20
                        // = 120.
                        belgem.KdvDahilBrmFiyati = ((decimal)siparisSatir.BrmFiyati * (1 + (decimal)siparisSatir.KdvOran / 100m));
                    }
                    catch { }
                    try
                    {
                        // Same VAT-inclusive calculation applied to the foreign-currency unit
                        // price, e.g. 50 at 20% gives 60.
                        belgem.DovKdvDahilBrmFiyati = ((decimal)siparisSatir.DovizBirimFiyat * (1 + (decimal)siparisSatir.KdvOran / 100m));
                    }
                    catch { }

                    belgem.MalzemeId = siparisSatir.MalzemeId.GetValueOrDefault();
                    belgem.MalzemeSeriNoId = siparisSatir.MalzemeSeriNoId.GetValueOrDefault();
                    // Feature options are read only for lines with a positive serial number id;
                    // other lines leave Ozellikler unset. Each such line issues its own query.
                    if (belgem.MalzemeSeriNoId > 0)
                    {
                        var malzSeriNumOzell = Erp.MalzemeSeriNumaraOzellikOpsiyon.Where(oz => oz.MalzemeSeriNoId == belgem.MalzemeSeriNoId);

                        // Null columns get defaults: option set id 0, extra prices 0, and price
                        // currency types 1. OzellikSetId comes from the set detail row matching
                        // the option set id, or 0 when there is none.
                        var olist = malzSeriNumOzell.Select(oz => new Utilities.MalzemeOzellik
                        {
                            Id = oz.OzellikOpsiyonSetId ?? 0,
                            OzellikSetId = Erp.MalzemeOzellikOpsiyonSetDetayi.FirstOrDefault(x => x.Id == (oz.OzellikOpsiyonSetId ?? 0)).OzellikSetId ?? 0,
                            OzellikSoru = oz.OzellikSoru,
                            OzellikSecimi = oz.OzellikSecimi,
                            ExtraFiyat = oz.ExtraFiyat ?? 0m,
                            ExtraFiyatDovizTuru = oz.ExtraFiyatDovizTuru ?? 1,
                            ExtraFiyatAlim = oz.ExtraFiyatAlim ?? 0m,
                            ExtraFiyatAlimDovizTuru = oz.ExtraFiyatAlimDovizTuru ?? 1
                        }).ToList();

                        belgem.Ozellikler = olist;
                    }

                    belgeDetayListResult.Add(belgem);

                }

                // Responds 200 with the list; a document with no matching lines yields an empty
                // list.
                return Ok(belgeDetayListResult.ToList());
            }
        }
    }
}
