/*
 * Serves three authenticated GET endpoints that list a company's material groups, categories and
 * sub-categories, and offers a static helper that shrinks image bytes into a JPEG data URI. Each
 * endpoint authenticates first and returns the auth error response if that fails. It then queries
 * the context it received, keeping only rows whose SirketKodu matches the authenticated company.
 * Rows are sorted by name and then by code, with null as empty text, and mapped to Id/Kodu/Adi
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Utilities;
using RenraLix.Models.Malzeme;
using System.Data.Entity;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

namespace RenraLix.Controllers
{
    public partial class ItemsV2Controller : ApiController
    {
        /// <summary>
        /// Base64 thumbnail oluşturur
        /// </summary>
        public static string ConvertBase64(byte[] resim, int size)
        {
            try
            {
                // Empty input yields "", the same value as any decode or drawing failure caught
                // below, so callers cannot tell the two cases apart.
                if (resim == null || resim.Length == 0) return "";
                
                // The source stream stays open around all drawing, because a GDI+ image read from
                // a stream needs that stream for its whole lifetime.
                using (var ms = new MemoryStream(resim))
                using (var full = Image.FromStream(ms, true, true))
                {
                    var originalWidth = full.Width;
                    var originalHeight = full.Height;
                    
                    // Boyutlandırma oranı hesapla
                    float ratio = Math.Min((float)size / originalWidth, (float)size / originalHeight);
                    // The ratio fits the image inside a size×size box and keeps its aspect. An
                    // 800×400 image at size 200 gives ratio min(0.25, 0.5) = 0.25, so 200×100.
                    // Smaller images are enlarged: 100×50 gives ratio 2, so 200×100. Math.Max
                    // stops a side from truncating to 0; 1000×2 at size 100 gives a height of 0.2,
                    // which becomes 1.
                    int finalWidth = Math.Max(1, (int)(originalWidth * ratio));
                    int finalHeight = Math.Max(1, (int)(originalHeight * ratio));
                    
                    using (var thumb = new Bitmap(finalWidth, finalHeight))
                    using (var g = Graphics.FromImage(thumb))
                    using (var outMs = new MemoryStream())
                    {
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        
                        g.DrawImage(full, 0, 0, finalWidth, finalHeight);
                        // The output is JPEG whatever the input format was.
                        thumb.Save(outMs, ImageFormat.Jpeg);
                        
                        var bytes = outMs.ToArray();
                        var base64 = Convert.ToBase64String(bytes);
                        return $"data:image/jpeg;base64,{base64}";
                    }
                }
            }
            catch { return ""; }
        }

        /// <summary>
        /// Malzeme Grupları Listesi
        /// GET /api/ItemsV2/GetMalzemeGruplari
        /// </summary>
        public IHttpActionResult GetMalzemeGruplari()
        {
            // Authentication must succeed before authResult.Erp or authResult.Company is touched,
            // so the failure path returns early.
            var authResult = RenraLix.Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return RenraLix.Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // The context is disposed when the block ends. ToList runs the query inside the block,
            // so the result no longer depends on the open context.
            using (var erp = authResult.Erp)
            {
                // Null names sort as "", which puts unnamed groups first; ties on name are broken
                // by group code.
                var list = erp.MalzemeGruplari
                    .Where(m => m.SirketKodu == authResult.Company.SirketKodu)
                    .OrderBy(m => m.Adi ?? "")
                    .ThenBy(m => m.GrupKodu ?? "")
                    .ToList();
                var result = new List<MalzemeGrubu>(list.Count);
                foreach (var g in list)
                {
                    // A null name becomes "", but Kodu is passed through and may be null.
                    result.Add(new MalzemeGrubu { Id = g.ID, Kodu = g.GrupKodu, Adi = g.Adi ?? "" });
                }
                return Ok(result);
            }
        }

        /// <summary>
        /// Malzeme Kategorileri Listesi
        /// GET /api/ItemsV2/GetMalzemeKategorileri
        /// </summary>
        public IHttpActionResult GetMalzemeKategorileri()
        {
            var authResult = RenraLix.Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return RenraLix.Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (var erp = authResult.Erp)
            {
                // Follows the same filter, sort and projection steps as the group list, but for
                // categories and their Kategorikodu.
                var list = erp.MalzemeKategorileri
                    .Where(m => m.SirketKodu == authResult.Company.SirketKodu)
                    .OrderBy(m => m.Adi ?? "")
                    .ThenBy(m => m.Kategorikodu ?? "")
                    .ToList();
                var result = new List<MalzemeKategori>(list.Count);
                foreach (var k in list)
                {
                    result.Add(new MalzemeKategori { Id = k.ID, Kodu = k.Kategorikodu, Adi = k.Adi ?? "" });
                }
                return Ok(result);
            }
        }

        /// <summary>
        /// Malzeme Alt Kategorileri Listesi
        /// GET /api/ItemsV2/GetMalzemeAltKategorileri
        /// </summary>
        public IHttpActionResult GetMalzemeAltKategorileri()
        {
            var authResult = RenraLix.Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return RenraLix.Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (var erp = authResult.Erp)
            {
                // Follows the same steps again for sub-categories, sorting ties by
                // AltKategorikodu; a null name becomes "" as before.
                var list = erp.MalzemeAltKategoriler
                    .Where(m => m.SirketKodu == authResult.Company.SirketKodu)
                    .OrderBy(m => m.Adi ?? "")
                    .ThenBy(m => m.AltKategorikodu ?? "")
                    .ToList();
                var result = new List<MalzemeAltKategori>(list.Count);
                foreach (var k in list)
                {
                    result.Add(new MalzemeAltKategori { Id = k.ID, Kodu = k.AltKategorikodu, Adi = k.Adi ?? "" });
                }
                return Ok(result);
            }
        }
    }
}
