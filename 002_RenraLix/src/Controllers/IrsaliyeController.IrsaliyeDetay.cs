/*
 * Returns the line items of a stock document as a list of BelgeDetay objects for an authenticated
 * caller, locating the document either by its numeric Id or by its document number. After
 * authentication sets up the ERP context, the document header is read to learn its type, and then
 * the detail lines for that document, company and type are queried with salesperson, material,
 * currency and warehouse lookups. Each row is copied into a BelgeDetay, with nullable values
 * unwrapped one at a time so that a missing value leaves only that field unset. The ERP context is
 * disposed on every exit path once authentication has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Security.Cryptography;
using ErpEntityLibrary;
using System.Data;
using RenraLix.Models;
using RenraLix.Helpers;
using System.Net.Http;
using BelgeDetay = RenraLix.Utilities.BelgeDetay;

namespace RenraLix.Controllers
{
    public partial class IrsaliyeController : ApiController
    {
        /// <summary>
        /// GET action; a non-zero Id always wins, and No is only consulted when Id is left at its
        /// default of 0.
        /// </summary>
        [System.Web.Http.HttpGet]
        public System.Web.Http.IHttpActionResult GetMobilErpDetayId(int Id = 0, string No = "")
        {

            // Ortak kimlik doğrulama + DB kurulumu
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Authentication or database setup failures return here, before any ERP object is
            // touched.
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            {
                var erp = authResult.Erp;
                try
                {
                    var user = authResult.User;

                    // Number lookup happens only when no Id was given and No is non-empty; with
                    // both missing, Id stays 0 and goes straight to the header query below.
                    if (Id == 0 && !string.IsNullOrEmpty(No))
                    {
                        try
                        {
                            // Casting to int? makes an empty result come back as null, which ??
                            // turns into 0, so "not found" is detected by the Id == 0 check rather
                            // than by an exception.
                            Id = erp.MalzemeFisleri.Where(x => x.No == No && x.SirketKodu == authResult.SirketKodu).Select(x => (int?)x.Id).FirstOrDefault() ?? 0;
                            if (Id == 0)
                            {
                                return BadRequest("Belge bulunamadı.");
                            }

                        }
                        catch (Exception)
                        {
                            // A failing lookup is swallowed, and Id is reset to 0, which then
                            // flows into the header query below.
                            Id = 0;
                        }
                    }

                    // The header is read mainly for its Turu, because detail lines are matched by
                    // document id and document type together.
                    var fis = erp.MalzemeFisleri.Where(b => b.SirketKodu == authResult.Company.SirketKodu && b.Id == Id).FirstOrDefault();
                    // If no header matched Id for this company, the request ends with a
                    // "Belge bulunamadı." response before fis.Turu is used in the filter.
                    if (fis == null)
                    {
                        return BadRequest("Belge bulunamadı.");
                    }
                    // The Plasiyer source with DefaultIfEmpty acts as a left join, so lines
                    // without a matching salesperson are still returned with pls null. Rows are
                    // ordered by detail ID, and that order is kept in the response.
                    var data = (from bdet in erp.BelgeDetaylari
                                                from pls in erp.Plasiyer.Where(pls=> pls.PlasiyerId == bdet.PlasiyerId).DefaultIfEmpty()
                                                where bdet.SirketKodu == authResult.Company.SirketKodu && bdet.BelgeId == Id && bdet.Turu == fis.Turu
                                                orderby bdet.ID

                                                select new
                                                {
                                                    // Material code and name, currency code, and
                                                    // warehouse name and code are filled by per-row
                                                    // subqueries keyed on the line's MalzemeId,
                                                    // DovizTuru and AmbarKodu.
                                                    ID = bdet.ID,
                                                    Miktar = bdet.Miktar,
                                                    Brm = bdet.Brm,
                                                    BrmFiyati = bdet.BrmFiyati,
                                                    Isk1 = bdet.Isk1,
                                                    Isk2 = bdet.Isk2,
                                                    Isk3 = bdet.Isk3,
                                                    IskTutari = bdet.IskTutari,
                                                    KdvOran = bdet.KdvOran,
                                                    Kdv = bdet.Kdv,
                                                    Net = bdet.Net,
                                                    Brut = bdet.Brut,
                                                    GenelTutar = bdet.GenelTutar,
                                                    MalzemeId = bdet.MalzemeId,
                                                    MalzemeKodu = erp.Malzemeler.Where(m => m.MalzemeId == bdet.MalzemeId).FirstOrDefault().Kodu,
                                                    MalzemeAdi = erp.Malzemeler.Where(m => m.MalzemeId == bdet.MalzemeId).FirstOrDefault().Adi,
                                                    AnaMiktari = bdet.AnaMiktari,
                                                    DovizBirimFiyat = bdet.DovizBirimFiyat,
                                                    DovizTuru = erp.Dovizturleri.Where(d => d.DovizTuru == bdet.DovizTuru).FirstOrDefault().MerkezBankasıKodu,
                                                    Aciklama = bdet.Aciklama,
                                                    DovizKuru = bdet.DovizKuru,
                                                    TevkifatKodu = bdet.TevkifatKodu,
                                                    TevfikatPay = bdet.TevfikatPay,
                                                    TevfikatPayda = bdet.TevfikatPayda,
                                                    KdvMuafiyetKodu = bdet.KdvMuafiyetKodu,
                                                    PlasiyerAdi = pls != null ? pls.Adi : "",
                                                    PlasiyerId = pls != null ? pls.PlasiyerId : 0,
                                                    AmbarAdi = erp.MalzemeAmbarlari.Where(a=>a.AmbarKodu == bdet.AmbarKodu).Select(a=>a.Adi).FirstOrDefault(),
                                                    AmbarKodu = erp.MalzemeAmbarlari.Where(a => a.AmbarKodu == bdet.AmbarKodu).Select(a => a.AmbarKodu).FirstOrDefault(),

                                                });

                    List<BelgeDetay> detaylar = new List<BelgeDetay>();

                    // ToList runs the query once, so all conversions below happen in memory on the
                    // materialized rows.
                    foreach (var x in data.ToList())
                    {
                        BelgeDetay detay = new BelgeDetay();
                        detay.PlasiyerAdi = x.PlasiyerAdi;
                        detay.PlasiyerId = x.PlasiyerId;
                        detay.AmbarAdi = x.AmbarAdi;
                        detay.AmbarKodu = x.AmbarKodu;
                        detay.TevkifatKodu = x.TevkifatKodu;
                        // Missing withholding numerator and denominator become 0 instead of being
                        // left unset.
                        detay.TevfikatPay = x.TevfikatPay ?? 0;
                        detay.TevfikatPayda = x.TevfikatPayda ?? 0;
                        detay.KdvMuafiyetKodu = x.KdvMuafiyetKodu;
                        try
                        {
                            detay.MalzemeAd = x.MalzemeAdi;
                       
                        }
                        catch (Exception)
                        {

                        }

                        try
                        {
                            detay.MalzemeKod = x.MalzemeKodu;

                        }
                        catch (Exception) { }


                        detay.Aciklama = x.Aciklama == null ? "" : x.Aciklama;
                        // A line with no currency code match is reported as "TRY"; null
                        // description and unit become empty strings.
                        detay.DovizTuruYazi = x.DovizTuru == null ? "TRY" : x.DovizTuru;
                        detay.Brm = x.Brm == null ? "" : x.Brm;
                        try
                        {
                            // Each .Value below throws when the source column is null. The
                            // surrounding catch skips only that assignment, leaving the field as
                            // BelgeDetay initialized it while the rest of the line is still
                            // filled.
                            detay.GenelTutar = x.GenelTutar.Value;

                        }
                        catch (Exception) { }

                        try
                        {
                            detay.AnaMiktari = x.AnaMiktari.Value;

                        }
                        catch (Exception) { }
                        try
                        {
                            detay.Miktar = x.Miktar.Value;

                        }
                        catch (Exception) { }
                        try
                        {
                            detay.Brut = x.Brut.Value;

                        }
                        catch (Exception) { }
                        try
                        {
                            detay.Net = x.Net.Value;

                        }
                        catch (Exception) { }

                        try
                        {
                            // Net price per unit is derived here rather than read from a column.
                            // For example, Net 250 and Miktar 10 give NetFiyat 25. If either value
                            // is null, or the division throws, NetFiyat is left unset.
                            detay.NetFiyat = x.Net.Value / x.Miktar.Value;

                        }
                        catch (Exception) { }

                        try
                        {
                            detay.BrmFiyati = x.BrmFiyati.Value;

                        }
                        catch (Exception) { }

                        try
                        {
                            detay.Isk1 = x.Isk1.Value;

                        }
                        catch (Exception) { }

                        try
                        {
                            detay.Isk2 = x.Isk2.Value;

                        }
                        catch (Exception) { }
                        try
                        {
                            detay.Isk3 = x.Isk3.Value;

                        }
                        catch (Exception) { }
                        try
                        {
                            detay.Kdv = x.Kdv.Value;

                        }
                        catch (Exception) { }
                        try
                        {
                            detay.KdvOran = x.KdvOran.Value;

                        }
                        catch (Exception) { }

                        try
                        {
                            // Net amount is converted to the foreign currency by dividing by the
                            // line's rate. For example, Net 3200 at DovizKuru 32 gives NetDovizli
                            // 100. A null rate or a failing division leaves the field unset.
                            detay.NetDovizli = x.Net.Value / x.DovizKuru.Value;

                        }
                        catch (Exception) { }
                        try
                        {
                            detay.DovBrmFiyati = x.DovizBirimFiyat.Value;

                        }
                        catch (Exception) { }
                        try
                        {
                            detay.DovizKuru = x.DovizKuru.Value;

                        }
                        catch (Exception) { }
                        // Every materialized row yields exactly one BelgeDetay, whatever
                        // conversions failed above.
                        detaylar.Add(detay);
                    }

                    // The list keeps the query's ID order, and an empty document yields an empty
                    // list with 200 OK rather than an error.
                    return Ok(detaylar.ToList());
                }
                finally
                {
                    // This runs on every return after authentication, including the "Belge
                    // bulunamadı." responses, so the context is released even when no lines are
                    // read.
                    if (erp != null)
                        erp.Dispose();
                }
            }
        }
    }
}
