/*
 * Handles item (Malzeme) records for the authenticated company: creating or updating one from a
 * request body, deleting one, and turning stored image bytes into a resized JPEG data URI. Both
 * endpoints first call AuthenticationHelper.AuthenticateAndSetupDatabase and return its error
 * response when it fails. Otherwise they work inside a using block on the returned Erp context, so
 * the context is disposed on every exit path. Every item lookup is filtered by the caller's
 * SirketKodu, so an id belonging to another company behaves like a missing one. Each request
 * commits with a single SaveChanges, and the save path writes an audit entry through
 * Utilities.Erp.LogEkle after committing.
 */
using ErpEntityLibrary;

using RenraLix.Helpers;
using RenraLix.Models;
using RenraLix.Models.Cari;
using RenraLix.Models.Malzeme;
using RenraLix.Utilities;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class ItemsV1Controller : ApiController
    {
        /// <summary>
        /// Returns an empty string for null input. Otherwise it decodes the bytes as an image,
        /// scales both axes by one factor so the aspect ratio is kept, and redraws it with bicubic
        /// interpolation. It then re-encodes the result as JPEG and wraps the Base64 text in a
        /// data:image/jpeg URI that can be used directly as an img src.
        /// </summary>
        public static string ConvertBase64(byte[] resim, int size)
        {
            if (resim != null)
            {
                using (var ms = new MemoryStream(resim))
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    // Image.FromStream throws if the bytes are not a format GDI+ can read; nothing
                    // here catches that, so the exception reaches the caller.
                    Image img = Image.FromStream(ms);

                    int newWidth = 0;
                    int newHeight = 0;

                    if (img.Width > img.Height)
                    {
                        newHeight = size;
                        newWidth = img.Width * (size / newHeight);
                    }
                    else
                    {
                        newWidth = size;
                        newHeight = img.Height * (size / newWidth);
                    }

                    Size newSize = new Size(newHeight, newWidth);

                    int originalWidth = img.Width;
                    int originalHeight = img.Height;

                    float percent = 0;
                    float percentWidth = 0;
                    float percentHeight = 0;

                    // These are the ratios of the target box to the original size on each axis.
                    percentWidth = ((float)newSize.Width / (float)originalWidth);
                    percentHeight = ((float)newSize.Height / (float)originalHeight);

                    // Taking the smaller ratio makes the result fit inside newSize on both axes;
                    // for an 800x600 image with size 200 the code ends with a 200x150 bitmap.
                    if (percentHeight < percentWidth) { percent = percentHeight; }
                    else { percent = percentWidth; }

                    // The cast truncates, so fractional pixels are dropped rather than rounded.
                    int newWidth1 = (int)(originalWidth * percent);
                    int newHeight1 = (int)(originalHeight * percent);

                    Bitmap newImage = new Bitmap(newWidth1, newHeight1);
                    Graphics thumbGraph = Graphics.FromImage(newImage);

                    thumbGraph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    thumbGraph.DrawImage(img, 0, 0, newWidth1, newHeight1);

                    var ms2 = new MemoryStream();
                    newImage.Save(ms2, System.Drawing.Imaging.ImageFormat.Jpeg);
                    byte[] imageBytes2 = ms2.ToArray();
                    string base64String = Convert.ToBase64String(imageBytes2);

                    String imgSrc = String.Format("data:image/jpeg;base64,{0}", base64String);

                    return imgSrc;
                }
            }
            else
            {
                return "";
            }

        }
        /// <summary>
        /// Creates an item when request.Id is 0 and otherwise updates the company's item with that
        /// id. Both branches end in the same field copy, one SaveChanges and one log entry.
        /// </summary>
        public IHttpActionResult PostCreateOrUpdateMalzemeler([FromBody] Models.Malzeme.PostCreateOrUpdateMalzemelerRequest request)
        {// Kimlik doğrulama ve yetkilendirme
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)//Authorize etmiyorsa
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }
            using (authResult.Erp)
            {
                Malzeme en;
                if (request.Id == 0)
                {
                    en = new Malzeme();
                    // Duplicate codes are rejected only on create and only when a code was
                    // supplied. An empty code is generated further down, and updates skip this
                    // check.
                    if (!string.IsNullOrWhiteSpace(request.Kodu) && authResult.Erp.Malzemeler.Where(x => x.Kodu == request.Kodu && x.SirketKodu == authResult.Company.SirketKodu).Any())
                    {
                        return BadRequest($"Bu kod ile ürün bulunmaktadır.");
                    }
                    en.Ozelkod1 = "MobilApp";
                    en.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                    en.EkleyenKullaniciId = authResult.User.ID;
                    en.EklemeZamani = DateTime.Now;

                    en.AltKategorikodu = request.AltKategoriKodu ?? string.Empty;
                    en.Ozelkod1 = request.Marka ?? string.Empty;
                    // Fields the request does not carry are filled with empty strings, false or
                    // zero, so the new row has a value for each of them.
                    en.Ozelkod2 = "";
                    en.Ozelkod3 = "";
                    en.Ozelkod4 = "";
                    en.Ozelkod5 = "";
                    en.EkAlan1 = "";
                    en.EkAlan2 = "";
                    en.EkAlan3 = "";
                    en.EkAlan4 = "";
                    en.EkAlan5 = "";
                    en.B2bYayinla = false;
                    en.Tipi1 = "";
                    en.Tipi2 = "";
                    en.Tipi3 = "";
                    en.Tipi4 = "";
                    en.Tipi5 = "";

                    en.MalFazlasi = default(decimal);
                    en.MalFazlasi2 = default(decimal);
                    en.MalFazlasi3 = default(decimal);
                    en.MalFazlasiHediyesi = default(decimal);
                    en.MalFazlasiHediyesi2 = default(decimal);
                    en.MalFazlasiHediyesi3 = default(decimal);

                    en.HksAnalizeGonderilir = false;
                    en.HksUrunCinsId = 0;
                    en.HksUrunMiktarBrm1Id = 0;
                    en.MuhasebeHesapAlis = "";
                    en.MuhasebeHesapAlisKdv = "";
                    en.MuhasebeHesapAlimIade = "";
                    en.MuhasebeHesapAlimIadeKdv = "";
                    en.MuhasebeHesapSatis = "";
                    en.MuhasebeHesapSatisKdv = "";
                    en.MuhasebeHesapSatisIade = "";
                    en.MuhasebeHesapSatisIadeKdv = "";
                    en.MuhasebeHesapFire = "";
                    en.MuhasebeHesapUretimdenGiris = "";
                    en.MuhasebeHesapSatisIhracKayitli = "";
                    en.MuhasebeHesapSatisYurtDisi = "";
                    en.StokDurmaGunSayisi = 0;
                    en.OdemeKodu = "";
                    en.Aciklama1 = "";
                    en.Aciklama2 = "";
                    en.GtipKodu = "";
                    en.RestaurantKategorisi = "";
                    en.RestaurantSecenek1 = "";
                    en.RestaurantSecenek2 = "";
                    en.RestaurantSecenek3 = "";
                    en.RestaurantSecenek4 = "";
                    en.RestaurantSecenek5 = "";
                    en.RestaurantSecenek6 = "";
                    en.RestaurantOtomatikUretilecek = false;
                    en.RestaurantYazicisi = "";
                    en.ReelSonAlimdanSonraGecenGun = 0;
                    // The entity joins the context before the shared assignments below; those
                    // still reach the database because they are made before SaveChanges.
                    authResult.Erp.Malzemeler.Add(en);

                }
                else
                {
                    // Filtering on SirketKodu as well as the id means another company's item gets
                    // the same not-found answer.
                    en = authResult.Erp.Malzemeler.Where(malz => malz.MalzemeId == request.Id && malz.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    if (en == null)
                    {
                        return BadRequest($"Ürün Bulunamadı.");

                    }
                    // On update a blank code keeps the stored one, so the generation step below
                    // only runs for new items.
                    if (string.IsNullOrWhiteSpace(request.Kodu))
                    {
                        request.Kodu = en.Kodu;
                    }
                    en.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                    en.DuzeltenKullaniciId = authResult.User.ID;
                    en.DuzeltmeZamani = DateTime.Now;
                }

                if (string.IsNullOrWhiteSpace(request.Kodu))
                {
                    // Reading the next record number and then advancing the counter are two
                    // separate calls, made in this order, so the number read is the one given to
                    // this item.
                    request.Kodu = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.Malzeme, 110, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                    Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.Malzeme, 110, authResult.Company.SirketKodu);
                }

                en.SirketKodu = authResult.Company.SirketKodu;
                // Takes the lowest of the caller's Bolumler in sort order; FirstOrDefault yields
                // the element type's default when the list is empty.
                en.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                en.Kodu = request.Kodu;
                en.Adi = request.Adi;
                en.Aktif = request.Aktif;

                var satisKdvOran = request.SatisKdvOran == 0 ? 0 : request.SatisKdvOran;
                var alisKdvOran = request.AlisKdvOran == 0 ? 0 : request.AlisKdvOran;

                en.Brm1 = request.Brm1;
                en.Brm2 = request.Brm2;
                en.Brm3 = request.Brm3;
                en.Kdv = satisKdvOran;
                en.AlisKdv = alisKdvOran;
                en.Turu = (short)request.Turu;
                en.Brm2Carpan = request.Brm2Carpan;
                en.Brm2Bolen = request.Brm2Bolen;
                en.Brm3Carpan = request.Brm3Carpan;
                en.Brm3Bolen = request.Brm3Bolen;
                en.Kategorikodu = request.KategoriKodu ?? string.Empty;
                en.AltKategorikodu = request.AltKategoriKodu ?? string.Empty;
                en.GrupKodu = request.GrupKodu ?? string.Empty;
                // A null Marka leaves Ozelkod1 as it was, so an update without a brand keeps the
                // stored one, while an empty string clears it.
                if (request.Marka != null)
                {
                    en.Ozelkod1 = request.Marka;
                }

                // Sales prices 1 to 5 and purchase prices 1 to 5 are copied as sent, with no range
                // check.
                en.FiyatS1 = request.Fiyat1;
                en.FiyatS2 = request.Fiyat2;
                en.FiyatS3 = request.Fiyat3;
                en.FiyatS4 = request.Fiyat4;
                en.FiyatS5 = request.Fiyat5;

                en.FiyatA1 = request.FiyatA1;
                en.FiyatA2 = request.FiyatA2;
                en.FiyatA3 = request.FiyatA3;
                en.FiyatA4 = request.FiyatA4;
                en.FiyatA5 = request.FiyatA5;

                en.OzellikOpsiyonSetId = request.OzellikOpsiyonSetId;
                en.Aktif = request.Aktif;
                // Saving before logging lets the log entry carry en.MalzemeId as it stands after
                // the save.
                authResult.Erp.SaveChanges();
                // The create and update log calls differ only in their text and in the three
                // boolean flags passed before the user.
                if (request.Id == 0)
                {
                    string Islem = "Malzeme Ekledi. Malzeme Kodu : " + en.Kodu + " Adı : " + en.Adi;

                    string LogKaydi1 = "Malzeme Ekledi. Malzeme Kodu : " + en.Kodu + " Adı : " + en.Adi;
                    Utilities.Erp.LogEkle(Islem, LogKaydi1, 1, 1, en.MalzemeId, false, false, true, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                }
                else
                {
                    string Islem = "Malzeme Değiştirdi. Malzeme Kodu : " + en.Kodu + " Adı : " + en.Adi;

                    string LogKaydi1 = "Malzeme Değiştirdi. Malzeme Kodu : " + en.Kodu + " Adı : " + en.Adi;
                    Utilities.Erp.LogEkle(Islem, LogKaydi1, 1, 1, en.MalzemeId, false, true, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                }

                return Ok();
            }
        }
        /// <summary>
        /// Deletes the company's item with the given id. It returns BadRequest when the item does
        /// not exist, or when any document line in BelgeDetaylari references it, so items already
        /// used in transactions stay in place.
        /// </summary>
        public IHttpActionResult DeleteMalzemeler(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)//Authorize etmiyorsa
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }
            using (authResult.Erp)
            {
                var Malzeme = authResult.Erp.Malzemeler.FirstOrDefault(x => x.MalzemeId == id && x.SirketKodu == authResult.Company.SirketKodu);
                if (Malzeme == null)
                {
                    return BadRequest($"Belirtilen kriterlere uygun bir malzeme bulunamadı.");
                }
                // This check matches on MalzemeId alone, with no company filter.
                if (authResult.Erp.BelgeDetaylari.Any(x => x.MalzemeId == Malzeme.MalzemeId))
                {
                    return BadRequest($"İlgili malzeme sistemde işlem gördüğü için silinemez.");
                }

                // Remove only marks the entity; the row is deleted when SaveChanges runs.
                authResult.Erp.Malzemeler.Remove(Malzeme);
                authResult.Erp.SaveChanges();
                return Ok();
            }
        }


    }
}
