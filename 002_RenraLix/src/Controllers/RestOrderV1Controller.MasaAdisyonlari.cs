/*
 * Returns the order lines of the not-yet-closed bills for one table. The caller is authenticated
 * and a database context is prepared first, and any failure comes back as an error response before
 * anything is queried. The table's bills are joined with their detail rows in one query. Each row
 * is then mapped to a RestaurantSiparis, with nulls replaced by zero, false or empty strings.
 * Product images are fetched line by line only when resimgoster is true, and the lines are
 * returned as an array.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class RestOrderV1Controller : ApiController
    {
        /// <summary>
        /// id is the table id matched against MasaId; resimgoster defaults to true, so leaving it
        /// out loads images.
        /// </summary>
        public IHttpActionResult Get(int id, bool resimgoster = true)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            // Nothing is queried when authentication or database setup fails.
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed when this block exits, including after the return inside
            // it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var erp = authResult.Erp;

                // The cross join filtered on detay.AdisyonId acts as an inner join, and Kapatildi
                // != true keeps bills whose flag is not true; each detail row yields one element,
                // so a bill without detail rows contributes nothing and a table without open bills
                // gives an empty array.
                var list = (from adisyon in erp.RestaurantAdisyonlar
                            from detay in erp.RestaurantAdisyonDetay
                            where adisyon.MasaId == id
                                && adisyon.Kapatildi != true
                                && detay.AdisyonId == adisyon.Id
                            select new
                            {
                                MalzemeId = detay.MalzemeId,
                                AdisyonId = detay.AdisyonId,
                                Id = detay.Id,
                                Adi = erp.Malzemeler.Where(m => m.MalzemeId == detay.MalzemeId).FirstOrDefault().Adi,
                                Fiyat = detay.Miktar == 0 ? null : detay.Genel / detay.Miktar,
                                Miktar = detay.Miktar,
                                Genel = detay.Genel,
                                IndirimOran = detay.IndirimOran,
                                IndirimTutar = detay.IndirimTutar,
                                OzellikAciklama = detay.OzellikAciklama,
                                OzellikAciklama2 = detay.OzellikAciklama2,
                                OzellikAciklama3 = detay.OzellikAciklama3,
                                Secenek = detay.Secenek,
                                AdisyonYazildi = adisyon.AdisyonYazildi,
                                AdisyonYazmaZamani = adisyon.AdisyonYazmaZamani,
                                EklemeZamani = detay.EklemeZamani,
                                MutfakYazildi = detay.MutfakYazildi ?? false,
                                KisiSayisi = adisyon.KisiSayisi ?? 0,
                                IkramEdildi = detay.IkramEdildi ?? false,
                                IadeEdildi = detay.IadeEdildi ?? false,
                                KdvOran = detay.KdvOran ?? 0M
                            }).ToList();

                List<RestaurantSiparis> siparisler = new List<RestaurantSiparis>();
                foreach (var malz in list)
                {
                    var siparis = new RestaurantSiparis();

                    siparis.Id = malz.Id;
                    siparis.KisiSayisi = malz.KisiSayisi;
                    siparis.AdisyonId = malz.AdisyonId;
                    siparis.MalzemeId = malz.MalzemeId.GetValueOrDefault();
                    // Option text, when present, is appended after a space, so Adi "Pizza" with
                    // Secenek "Large" becomes "Pizza Large".
                    siparis.Adi = malz.Adi + (malz.Secenek == null ? "" : " " + malz.Secenek);

                    if (resimgoster)
                    {
                        // This runs one extra query per line, uses only the first matching row's
                        // img1, and leaves an empty string when the image is missing or empty.
                        var resim = erp.MalzemeResimleri
                            .Where(x => x.MalzemeId == malz.MalzemeId)
                            .Select(x => x.img1)
                            .FirstOrDefault();

                        siparis.Resim = resim != null && resim.Length > 0
                            ? ItemsV1Controller.ConvertBase64(resim, 100)
                            : "";
                    }
                    else
                    {
                        siparis.Resim = "";
                    }

                    siparis.Fiyat = malz.Fiyat ?? 0;
                    siparis.Miktar = malz.Miktar ?? 0;
                    siparis.Genel = malz.Genel ?? 0;

                    // A non-positive total is rebuilt from price times quantity, so Fiyat 15 and
                    // Miktar 2 set Genel to 30.
                    if (siparis.Genel <= 0 && siparis.Fiyat > 0 && siparis.Miktar > 0)
                        siparis.Genel = siparis.Fiyat * siparis.Miktar;

                    siparis.IndirimOran = malz.IndirimOran ?? 0;
                    siparis.IndirimTutar = malz.IndirimTutar ?? 0;
                    siparis.Ozellik1 = malz.OzellikAciklama ?? "";
                    siparis.Ozellik2 = malz.OzellikAciklama2 ?? "";
                    siparis.Ozellik3 = malz.OzellikAciklama3 ?? "";
                    // The same three feature texts are exposed under both the Ozellik and
                    // OzellikAciklama names.
                    siparis.OzellikAciklama = siparis.Ozellik1;
                    siparis.OzellikAciklama2 = siparis.Ozellik2;
                    siparis.OzellikAciklama3 = siparis.Ozellik3;
                    // The printed state is worked out per line from the bill's print flag, the
                    // bill's print time and the line's add time, rather than copied from the bill.
                    siparis.AdisyonYazildi = ComputeLineAdisyonYazildi(
                        malz.AdisyonYazildi, malz.AdisyonYazmaZamani, malz.EklemeZamani);
                    siparis.MutfakYazildi = malz.MutfakYazildi;
                    // Unlike Adi, Secenek keeps its leading space when present, so callers get "
                    // Large" rather than "Large".
                    siparis.Secenek = malz.Secenek == null ? "" : " " + malz.Secenek;
                    siparis.IkramEdildi = malz.IkramEdildi;
                    siparis.IadeEdildi = malz.IadeEdildi;
                    siparis.KdvOran = malz.KdvOran;

                    siparisler.Add(siparis);
                }

                return Ok(siparisler.ToArray());
            }
        }
    }
}
