/*
 * Two Web API actions: one gives the next waybill number and whether it is a paper ("KAGIT") or
 * electronic one, and one lists incoming e-waybills of the caller's company within a date range.
 * Each action authenticates first and returns the auth error response on failure. On success it
 * works through the ERP contexts carried by the auth result, disposing them when done. It also
 * turns off proxy creation and lazy loading and allows a 300-second command timeout.
 */
using ErpEntityLibrary;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using QRCoder;
using RenraLix.Helpers;
using RenraLix.Models;
using RenraLix.Models.Invoice;
using RenraLix.Models.Irsaliye;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing.Printing;
using System.Linq;
using System.Web.Http;
using System.Xml.Serialization;
using static RenraLix.Utilities.Erp;
namespace RenraLix.Controllers
{
    public partial class IrsaliyeController : ApiController
    {
        /// <summary>
        /// irsaliye / efatura  yeni kayıt numarası getir
        /// </summary>
        /// <param name="type"></param> Enum değeri int olarak
        /// <returns></returns>
        public IHttpActionResult GetIrsaliyeNumaraGetir(int type, int cariId = 0, bool gizliBelge = false)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (Erp_EntitiyEntities Erp = authResult.Erp)
            {
                // Proxies and lazy loading are off, so entities come back as plain objects; the
                // Cari lookup below needs no related data.
                Erp.Configuration.ProxyCreationEnabled = false;
                Erp.Configuration.LazyLoadingEnabled = false;
                Erp.Database.CommandTimeout = 300;
                // With the default cariId of 0 or an id with no match, FirstOrDefault yields null
                // and the paper branch below is taken.
                Cari CariCategory = Erp.Cariler.Where(x => x.CariId == cariId).FirstOrDefault();
                FaturaNumaraGetirViewModel model = new FaturaNumaraGetirViewModel();
                string yeniKayitNumarasi = "";
                string irsaliyetipi = "";
                string numara = YeniKayitNumarasiGetir(Modul.Efatura, type, authResult.Company.SirketKodu, Erp, authResult.ErpSistem);
                if (CariCategory == null)
                {
                    // Hidden documents shift the type by 30 before the number is drawn, so type 5
                    // becomes 35.
                    type = gizliBelge ? type + 30 : type;
                    yeniKayitNumarasi = YeniKayitNumarasiGetir(Modul.FaturaIrsaliye, type, authResult.Company.SirketKodu, Erp, authResult.ErpSistem);
                    irsaliyetipi = "KAGIT";
                }
                else
                {
                    var moduk = Modul.FaturaIrsaliye;
                    // Types 16 and 18 draw their number from the Efatura module instead of
                    // FaturaIrsaliye.
                    if (type == 16 || type == 18)
                    {
                        moduk = Modul.Efatura;
                    }
                    // The hidden shift wins over the Efatura remap. Hidden 16 is numbered as 46
                    // under Efatura, while non-hidden 16 or 18 is numbered as type 10.
                    if (gizliBelge)
                    {
                        type = type + 30;
                    }
                    else if (moduk == Modul.Efatura)
                    {
                        type = 10;
                    }
                    // Only this number, not the Efatura one drawn above, is returned.
                    yeniKayitNumarasi = YeniKayitNumarasiGetir(moduk, type, authResult.Company.SirketKodu, Erp, authResult.ErpSistem);
                    irsaliyetipi = "EIRSALİYE";
                }

                return Ok(new { numara = yeniKayitNumarasi, modelSenaryosu = irsaliyetipi });

            }
        }

        /// <summary>
        /// Gelen e-irsaliyeleri getirmek için kullanılır
        /// </summary>
        /// <param name="baslangicTarih">Formatı şu şekilde "28-08-2025"Başlangıç tarihi.</param>
        /// <param name="bitisTarih">Formatı şu şekilde "28-08-2025"Bitiş tarihi.</param>
        /// <returns></returns>
        public IHttpActionResult GetGelenEIrsaliyeler(string baslangicTarih, string bitisTarih)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            {
                authResult.ErpSistem.Configuration.ProxyCreationEnabled = false;
                authResult.ErpSistem.Configuration.LazyLoadingEnabled = false;
                authResult.ErpSistem.Database.CommandTimeout = 300;

                Kullanicilar KullaniciBilgi = authResult.User;

                // A missing user stops the request here, before the ERP context is opened.
                if (KullaniciBilgi == null)
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                using (Erp_EntitiyEntities Erp = authResult.Erp)
                {
                    Erp.Configuration.ProxyCreationEnabled = false;
                    Erp.Configuration.LazyLoadingEnabled = false;
                    Erp.Database.CommandTimeout = 300;

                    // DateTime.Parse uses the server culture and throws FormatException on an
                    // unreadable date; nothing here catches it.
                    DateTime baslangic = DateTime.Parse(baslangicTarih).Date;
                    // Moving to the next midnight and stepping back one tick makes the end day
                    // inclusive, up to 23:59:59.9999999.
                    DateTime bitis = DateTime.Parse(bitisTarih).Date.AddDays(1).AddTicks(-1);

                    // The projection fetches only the listed columns and ToList runs the query
                    // once. Rows are limited to the caller's company code.
                    var eIrsaliyeList = Erp.EIrsaliyelerGelen
                        .Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.IssueDate >= baslangic && x.IssueDate <= bitis)
                        .Select(ef => new
                        {
                            ef.UUID,
                            ef.TaxInclusiveAmount,
                            ef.TaxExclusiveAmount,
                            ef.IssueDate,
                            ef.GonderenVkno,
                            ef.GonderenUnvani,
                            ef.TypeCode,
                            ef.IrsaliyeNo,
                            ef.CurrencyCode,
                            ef.ProfileID,


                        }).ToList();
                    List<EIrsaliyeViewModel> eIrsaliyeListModel = new List<EIrsaliyeViewModel>();
                    foreach (var item in eIrsaliyeList)
                    {
                        // An exception while building one view model skips only that row; the rest
                        // are still returned.
                        try
                        {
                            EIrsaliyeViewModel i = new EIrsaliyeViewModel()
                            {
                                TypeCode = item.TypeCode,
                                UUID = item.UUID,
                                VergiDahilFiyat = item.TaxInclusiveAmount.GetValueOrDefault(),
                                VergiHaricFiyat = item.TaxExclusiveAmount.GetValueOrDefault(),
                                TarihSaat = item.IssueDate,
                                Vkno = item.GonderenVkno,
                                Unvan = item.GonderenUnvani,
                                IrsaliyeNo = item.IrsaliyeNo,
                                DovizTuru = item.CurrencyCode,
                                Senaryo = item.ProfileID,

                            };
                            eIrsaliyeListModel.Add(i);
                        }
                        catch { }
                    }
                    // An empty range gives an empty list with status 200, not an error.
                    return Ok(eIrsaliyeListModel);

                }
            }

        }


    }
}
