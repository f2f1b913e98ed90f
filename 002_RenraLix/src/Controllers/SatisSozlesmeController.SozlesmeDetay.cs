/*
 * Serves a GET request that returns one sales contract by id, built from the contract row, its
 * customer, its payment plan and its material lines. Authentication runs first and supplies both
 * the ERP context and the company whose code filters payment-type names. The contract is
 * left-joined to its customer, and for each resulting row two more queries load the ordered
 * instalments and the material-joined detail lines. The rows are returned as a list of view
 * models, which is empty when no contract has that id.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Teklif;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class SatisSozlesmeController : ApiController
    {
        [HttpGet]
        public IHttpActionResult GetMobilErpById(int id)
        {
            // Each early return below happens before any ERP object is opened, so a failed login
            // touches no database.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both nested usings dispose the ERP objects on every path, including exceptions
            // thrown inside the queries; the inner context is disposed before the outer system
            // object.
            using (authResult.ErpSistem)
            {
                using (var erp = authResult.Erp)
                {
                    // The left join through DefaultIfEmpty keeps a contract that has no matching
                    // customer. Should several customers share the id, the contract would appear
                    // once per match.
                    var rows = from sozlesme in erp.SatisSozlesmeleri
                               where sozlesme.Id == id
                               from cari in erp.Cariler.Where(c => (int?)c.CariId == sozlesme.CariId).DefaultIfEmpty()
                               select new
                               {
                                   // Customer fields come from the customer record when one joined
                                   // and otherwise from the copies stored on the contract. For
                                   // example, a contract without a customer match and a null Tel
                                   // yields an empty string.
                                   Id = sozlesme.Id,
                                   SozlesmeNo = sozlesme.No ?? "",
                                   SozlesmeTarihi = sozlesme.Tarih ?? DateTime.MinValue,
                                   Aciklama = sozlesme.Aciklama ?? "",
                                   CariId = sozlesme.CariId,
                                   CariAdi = cari != null ? cari.Adi : (sozlesme.CariAdi ?? ""),
                                   DurumYazi = sozlesme.DurumYazi ?? "",
                                   Tel = cari != null ? (cari.Tel1 ?? "") : (sozlesme.Tel ?? ""),
                                   Meslek = cari != null ? (cari.SahisMeslek ?? "") : (sozlesme.Meslek ?? ""),
                                   TeklifId = sozlesme.TeklifId ?? 0,
                                   Email = cari != null ? (cari.Email ?? "") : (sozlesme.Email ?? "")
                               };

                    var list = new List<SatisSozlesmeViewModel>();

                    // ToList runs the contract query before the loop, so the per-row queries below
                    // are separate round trips on the same context.
                    foreach (var item in rows.ToList())
                    {
                        // Ödeme planı: SatisSozlesmeleri.Id = SozlesmeOdemePlani.SozlesmeId
                        var odemeSatirlari = erp.SozlesmeOdemePlani
                            .Where(x => x.SozlesmeId == (int?)item.Id)
                            .OrderBy(x => x.TaksitNo)
                            .Select(x => new SozlesmeOdemePlaniDetay
                            {
                                Id = x.Id,
                                TaksitNo = x.TaksitNo ?? 1,
                                Vade = x.Vade.HasValue ? x.Vade.Value : DateTime.MinValue,
                                OdemeKodu = x.OdemeKodu,
                                DovizTutar = x.TaksitTutari ?? 0m,
                                DovizTuru = x.DovizTuru ?? 1,
                                OdemeTipAdi = (x.OdemeKodu == null || x.OdemeKodu == "")
                                    ? ""
                                    : erp.OdemeTipleri.Where(o => o.OdemeKodu == x.OdemeKodu && o.SirketKodu == authResult.Company.SirketKodu).Select(o => o.Aciklama).FirstOrDefault(),
                                Aciklama = x.Aciklama
                            })
                            .ToList();

                        // Ürün detayları: SatisSozlesmeleri.Id = SatisSozlesmeDetaylari.SozlesmeId
                        var detaylar = erp.SatisSozlesmeDetaylari
                            .Where(detay => detay.SozlesmeId == (int?)item.Id)
                            .SelectMany(detay => erp.Malzemeler.Where(m => (int?)m.MalzemeId == detay.MalzemeId).DefaultIfEmpty(),
                                (detay, malzeme) => new SatisSozlesmeDetayViewModel
                                {
                                    Id = detay.Id,
                                    MalzemeId = detay.MalzemeId,
                                    MalzemeKodu = malzeme != null ? malzeme.Kodu : "",
                                    MalzemeAdi = malzeme != null ? malzeme.Adi : "",
                                    Miktar = detay.Miktar ?? 0m,
                                    DovizTuru = detay.DovizTuru ?? 1,
                                    DovizKuru = detay.DovizKuru ?? 1m,
                                    DovizliFiyat = detay.DovizliFiyat ?? 1m,
                                    DovizliTutar = detay.DovizliTutar ?? 1m,
                                    Tutar = detay.Tutar ?? 1m
                                }).ToList();

                        // Only the instalment and detail lists are added here; every other value
                        // was already defaulted in the projection above.
                        list.Add(new SatisSozlesmeViewModel
                        {
                            Id = item.Id,
                            SozlesmeNo = item.SozlesmeNo,
                            SozlesmeTarihi = item.SozlesmeTarihi,
                            Aciklama = item.Aciklama,
                            CariId = item.CariId,
                            CariAdi = item.CariAdi,
                            DurumYazi = item.DurumYazi,
                            Tel = item.Tel,
                            Meslek = item.Meslek,
                            TeklifId = item.TeklifId,
                            Email = item.Email,
                            OdemePlanlari = odemeSatirlari,
                            Detaylar = detaylar
                        });
                    }

                    // With no matching contract this still returns success with an empty array,
                    // not a not-found response.
                    return Ok(list);
                }
            }
        }
    }
}
