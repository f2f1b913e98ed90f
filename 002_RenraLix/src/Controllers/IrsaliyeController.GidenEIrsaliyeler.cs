/*
 * Lists the authenticated company's e-delivery notes issued within a date range and flagged as
 * GibeGonderildi, shaped as EIrsaliyeViewModel rows. Authentication supplies the user, the company
 * and two database contexts, which are set up and disposed here. Matching notes are projected to
 * the needed columns and read one by one. Each row looks up its source material slip for the
 * currency code and gets a success status from EBelgeDurumHelper. Rows that throw while being
 * mapped are dropped, and the rest are returned.
 */
using Newtonsoft.Json;
using RenraLix.Helpers;
using RenraLix.Models.Irsaliye;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using static RenraLix.Helpers.AuthenticationHelper;

namespace RenraLix.Controllers
{
    public partial class IrsaliyeController : ApiController
    {
        public IHttpActionResult GetGidenEIrsaliyeler(string baslangicTarih, string bitisTarih)
        {
            // A failed result is turned straight into the helper's error response, before any
            // context is used.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            {
                // Proxies and lazy loading are off, so entities come back as plain objects, and
                // the 300-second timeout allows for long range queries.
                authResult.ErpSistem.Configuration.ProxyCreationEnabled = false;
                authResult.ErpSistem.Configuration.LazyLoadingEnabled = false;
                authResult.ErpSistem.Database.CommandTimeout = 300;

                var user = authResult.User;
                if (user == null) return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");

                using (var db = authResult.Erp)
                {
                    db.Configuration.ProxyCreationEnabled = false;
                    db.Configuration.LazyLoadingEnabled = false;
                    db.Database.CommandTimeout = 300;

                    // DateTime.Parse throws on unparseable text; that exception is not caught here
                    // and leaves the action.
                    var baslangic = DateTime.Parse(baslangicTarih).Date;
                    // Moving to the next midnight and subtracting one tick makes the end day
                    // inclusive, so a note issued late on the end date still passes the <=
                    // comparison.
                    var bitis = DateTime.Parse(bitisTarih).Date.AddDays(1).AddTicks(-1);

                    // The projection reads only the listed columns; the ?? false default matters
                    // only for the type, since the filter already requires true.
                    var query = db.EIrsaliyeler.Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.IssueDate >= baslangic && x.IssueDate <= bitis && x.GibeGonderildi == true).Select(ef => new
                    {
                        ef.UUID,
                        ef.TaxInclusiveAmount,
                        ef.TaxExclusiveAmount,
                        ef.IssueDate,
                        ef.AliciVkno,
                        ef.AliciUnvani,
                        ef.TypeCode,
                        ef.IrsaliyeNo,
                        ef.ProfileID,
                        GibeGonderildi = ef.GibeGonderildi ?? false,
                        ef.DurumKodu,
                        ef.DurumYazi
                    });

                    List<EIrsaliyeViewModel> result = new List<EIrsaliyeViewModel>();
                    // The currency table is read into memory once, so each row's currency lookup
                    // below does not need another query.
                    var dovizlistesi = db.Dovizturleri.ToList();

                    foreach (var en in query)
                    {
                        try
                        {
                            EIrsaliyeViewModel ws = new EIrsaliyeViewModel();
                            // Finds the source document by note number; if none matches, the
                            // currency is left empty and the note is still returned.
                            var belge = db.MalzemeFisleri.FirstOrDefault(x => x.No == en.IrsaliyeNo);
                            ws.VergiHaricFiyat = en.TaxExclusiveAmount.GetValueOrDefault();
                            ws.VergiDahilFiyat = en.TaxInclusiveAmount.GetValueOrDefault();
                            ws.Senaryo = en.ProfileID;
                            ws.UUID = en.UUID;
                            ws.TarihSaat = en.IssueDate;
                            ws.Unvan = en.AliciUnvani;
                            ws.Vkno = en.AliciVkno;
                            ws.TypeCode = en.TypeCode;
                            ws.IrsaliyeNo = en.IrsaliyeNo;
                            // The slip's DovizTuru is matched against the cached list and mapped
                            // to its MerkezBankasıKodu, giving null when no entry matches.
                            ws.DovizTuru = belge == null ? null : dovizlistesi.Where(x => x.DovizTuru == belge.DovizTuru).Select(x => x.MerkezBankasıKodu).FirstOrDefault();
                            ws.GibeGonderildi = en.GibeGonderildi;
                            ws.DurumKodu = en.DurumKodu;
                            ws.DurumYazi = en.DurumYazi;
                            ws.BasariDurumu = EBelgeDurumHelper.GetBasariDurumu(en.DurumKodu);
                            result.Add(ws);
                        }
                        catch { }
                    }
                    // An empty list is returned when no notes match.
                    return Ok(result);
                }
            }
        }
    }
}
