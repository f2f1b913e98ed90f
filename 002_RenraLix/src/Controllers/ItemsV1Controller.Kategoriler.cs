/*
 * Serves two read-only endpoints of the items API. Each one first calls
 * AuthenticationHelper.AuthenticateAndSetupDatabase and returns its error response if
 * authentication fails. On success, that result supplies the ERP context and the company, whose
 * SirketKodu filters every query. One action lists the categories that restaurant items actually
 * use, and the other lists all material groups sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Items (Products) API Controller - ürün bilgileri
    /// </summary>
    public partial class ItemsV1Controller : ApiController
    {

        #region KATEGORI METHODS

        /// <summary>
        /// Restoran ürünlerinin kategorilerini getirir
        /// </summary>
        public IHttpActionResult GetKategori()
        {
            // This must run before any query, because its result carries the database contexts and
            // the company code used below.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                // Both contexts from the auth result are disposed when this block ends, including
                // when it ends by returning.
                using (authResult.ErpSistem)
                using (authResult.Erp)
                {
                    // Categories are derived from the items, not from the category table, so a
                    // category with no restaurant item is left out and each distinct item category
                    // code yields one entry. ID and name are looked up separately per code; when
                    // no category row matches, Id gets its default value and the name is null.
                    var data = authResult.Erp.Malzemeler
                        .Where(m => m.SirketKodu == authResult.Company.SirketKodu && m.RestaurantUrunu == true)
                        .GroupBy(m => m.Kategorikodu)
                        .Select(g => new
                        {
                            Kategorikodu = g.Key,
                            KateGoriId = authResult.Erp.MalzemeKategorileri
                                .Where(k => k.SirketKodu == authResult.Company.SirketKodu && k.Kategorikodu == g.Key)
                                .Select(k => k.ID)
                                .FirstOrDefault(),
                            KategoriAdi = authResult.Erp.MalzemeKategorileri
                                .Where(k => k.SirketKodu == authResult.Company.SirketKodu && k.Kategorikodu == g.Key)
                                .Select(k => k.Adi)
                                .FirstOrDefault()
                        })
                        .ToList();

                    var kategoriler = new List<MalzemeKategori>();

                    // Copies each anonymous row into MalzemeKategori, with Kodu taken from the
                    // items' own category code, the group key.
                    foreach (var kategori in data)
                    {
                        var malzemeKategori = new MalzemeKategori
                        {
                            Id = kategori.KateGoriId,
                            Adi = kategori.KategoriAdi,
                            Kodu = kategori.Kategorikodu
                        };

                        kategoriler.Add(malzemeKategori);
                    }

                    return Ok(kategoriler.ToList());
                }
            }
            catch (Exception ex)
            {
                // Any failure in the query or mapping is returned as 500 Internal Server Error, so
                // the caller can tell it apart from having no categories.
                return InternalServerError();
            }
        }

        /// <summary>
        /// Tüm malzeme gruplarını getirir
        /// </summary>
        public IHttpActionResult GetMalzemeGruplari()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erp = authResult.Erp)
            {
                // Null names and codes are treated as empty strings, so they sort first, and equal
                // names are ordered by group code; for names null, "B", "A" the order is null,
                // "A", "B".
                var gruplar = erp.MalzemeGruplari
                    .Where(m => m.SirketKodu == authResult.Company.SirketKodu)
                    .OrderBy(m => m.Adi ?? "")
                    .ThenBy(m => m.GrupKodu ?? "")
                    .ToList();

                // Manuel mapping
                var malzemeGruplari = new List<MalzemeGrubu>(gruplar.Count);
                foreach (var g in gruplar)
                {
                    // A missing name becomes an empty string, so Adi is never null in the
                    // response, while Kodu is passed through as stored.
                    malzemeGruplari.Add(new MalzemeGrubu
                    {
                        Id = g.ID,
                        Kodu = g.GrupKodu,
                        Adi = g.Adi ?? ""
                    });
                }

                return Ok(malzemeGruplari);
            }
        }
        #endregion

    }
}
