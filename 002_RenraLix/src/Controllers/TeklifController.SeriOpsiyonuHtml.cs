/*
 * Turns a material's serial-number feature option rows into one HTML table of titles and chosen
 * values. Each row is resolved through the set-detail map and then the set-header map to get a
 * category, a title and a detail. Rows with nothing to show are dropped. Categories are ordered by
 * their smallest set id, and each gets a grey header row followed by striped rows with
 * HTML-encoded text.
 */
using Microsoft.IdentityModel.Tokens;
using RenraLix.Helpers;
using RenraLix.Models;
using RenraLix.Models.Malzeme;
using RenraLix.Models.Teklif;
using System;
using RenraLix.Utilities;
using ErpEntityLibrary;
using Microsoft.VisualBasic.ApplicationServices;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Http;
using System.Xml.Serialization;

namespace RenraLix.Controllers
{
    public partial class TeklifController : ApiController
    {
        /// <summary>
        /// Lookups in this set of nine field names ignore case, so "yetkili" matches "Yetkili".
        /// </summary>
        private static readonly HashSet<string> TeklifDatasetOverrideCalculatedFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Yetkili",
            "cariEmail",
            "SatirAciklamasi",
            "AmbarOzelKodu5",
            "TemsilciMail",
            "TemsilciOzelkod1",
            "TemsilciOzelkod2",
            "TemsilciOzelkod3",
            "DinamikResim"
        };

        /// <summary>
        /// Returns an empty string when there are no rows, or when every row ends up with a blank
        /// title and detail.
        /// </summary>
        private static string BuildTeklifMalzemeSeriOpsiyonuHtml(
            IList<MalzemeSeriNumaraOzellikOpsiyon> ozRows,
            IDictionary<int, MalzemeOzellikOpsiyonSetDetayi> setDetayMap,
            IDictionary<int, MalzemeOzellikOpsiyonSetleri> setMap)
        {
            if (ozRows == null || ozRows.Count == 0) return string.Empty;
            // Null maps become empty dictionaries, so the lookups below just miss and rows keep
            // their own question and answer text.
            if (setDetayMap == null) setDetayMap = new Dictionary<int, MalzemeOzellikOpsiyonSetDetayi>();
            if (setMap == null) setMap = new Dictionary<int, MalzemeOzellikOpsiyonSetleri>();

            var displayRows = ozRows
                .Select(r =>
                {
                    string kategori = "ÖZELLİKLER";
                    string baslik = (r.OzellikSoru ?? string.Empty).Trim();
                    string detay = (r.OzellikSecimi ?? string.Empty).Trim();
                    int? setId = null;

                    // The set detail's Ozellik, when not blank, replaces OzellikSecimi. The set
                    // header's title replaces OzellikSoru, and its category replaces the default.
                    if (r.OzellikOpsiyonSetId.HasValue && setDetayMap.TryGetValue(r.OzellikOpsiyonSetId.Value, out var setDet))
                    {
                        setId = setDet.OzellikSetId;
                        if (!string.IsNullOrWhiteSpace(setDet.Ozellik)) detay = setDet.Ozellik.Trim();

                        if (setDet.OzellikSetId.HasValue && setMap.TryGetValue(setDet.OzellikSetId.Value, out var setHdr))
                        {
                            var katDb = GetOzellikKategori(setHdr);
                            if (!string.IsNullOrWhiteSpace(katDb)) kategori = katDb.Trim();
                            if (!string.IsNullOrWhiteSpace(setHdr.OzellikBaslik)) baslik = setHdr.OzellikBaslik.Trim();
                        }
                    }

                    if (string.IsNullOrWhiteSpace(kategori)) kategori = "ÖZELLİKLER";
                    // The row Id is kept as the last sort tie-breaker.
                    return new { RowSort = r.Id, SetId = setId, Kategori = kategori, Baslik = baslik, Detay = detay };
                })
                .Where(x => !string.IsNullOrWhiteSpace(x.Baslik) || !string.IsNullOrWhiteSpace(x.Detay))
                .ToList();

            // A row survives the filter above if either its title or its detail is non-blank.
            if (displayRows.Count == 0) return string.Empty;

            // Baslik secimine gore category degistiyse siralamanin bozulmamasi icin
            // kategoriyi "set" bazinda (min SetId) normalize edip siralarız.
            var kategoriSortMap = displayRows
                .GroupBy(x => x.Kategori)
                .ToDictionary(
                    g => g.Key,
                    g => g.Where(x => x.SetId.HasValue).Select(x => x.SetId.Value).DefaultIfEmpty(int.MaxValue).Min()
                );

            // Example: category A holds rows with SetId 7, SetId 3 and no set, so its key is 3.
            // Category B has no SetIds, so its key is int.MaxValue and it comes last. Within A the
            // order is 3, then 7, then the setless row, each group ordered by Id.
            displayRows = displayRows
                .OrderBy(x => kategoriSortMap.TryGetValue(x.Kategori, out int so) ? so : int.MaxValue)
                .ThenBy(x => x.SetId.GetValueOrDefault(int.MaxValue))
                .ThenBy(x => x.RowSort)
                .ToList();

            var sb = new StringBuilder();
            sb.Append("<table style=\"width:100%;border-collapse:collapse;font-family:Tahoma;font-size:8.5pt;\">");

            // GroupBy keeps first-appearance order and OrderBy is stable, so groups and the rows
            // inside them follow the sort done above.
            foreach (var grp in displayRows
                .GroupBy(x => x.Kategori)
                .OrderBy(g => kategoriSortMap.TryGetValue(g.Key, out var s) ? s : int.MaxValue))
            {
                var colKategori = string.IsNullOrWhiteSpace(grp.Key) ? "ÖZELLİKLER" : grp.Key;
                sb.Append("<tr><td colspan=\"3\" style=\"padding:4px 6px;background-color:#eaeaea;font-weight:bold;border-top:1px solid #cfcfcf;\">")
                  .Append(System.Net.WebUtility.HtmlEncode(colKategori))
                  .Append("</td></tr>");
                // The counter restarts for each category, so striping begins with white after
                // every header.
                int i = 0;
                foreach (var r in grp)
                {
                    string baslik = r.Baslik ?? string.Empty;
                    string detay = r.Detay ?? string.Empty;

                    // Even positions (0, 2, ...) get white and odd positions get light grey.
                    string rowBg = (i % 2 == 0) ? "#ffffff" : "#f7f7f7";

                    sb.Append("<tr>");
                    sb.Append("<td style=\"padding:2px 6px;background-color:").Append(rowBg).Append(";width:48%;vertical-align:top;\">")
                      .Append(System.Net.WebUtility.HtmlEncode(baslik))
                      .Append("</td>");
                    // The narrow middle column always holds a literal "|" separator between title
                    // and detail.
                    sb.Append("<td style=\"padding:2px 4px;background-color:").Append(rowBg).Append(";width:4%;text-align:center;vertical-align:top;\">|</td>");
                    sb.Append("<td style=\"padding:2px 6px;background-color:").Append(rowBg).Append(";width:48%;text-align:left;vertical-align:top;\">")
                      .Append(System.Net.WebUtility.HtmlEncode(detay))
                      .Append("</td>");
                    sb.Append("</tr>");
                    i++;
                }
            }

            // Every table opened above is closed here, even though at least one row was rendered.
            sb.Append("</table>");
            return sb.ToString();
        }
    }
}
