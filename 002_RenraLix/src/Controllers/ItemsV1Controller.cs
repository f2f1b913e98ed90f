/*
 * Returns the signed-in company's active restaurant items as an array of item objects. It
 * authenticates the request and gets a database context, then reads the price-list setting. It
 * loads the company's categories, subcategories and groups into memory and queries the matching
 * items. Each item is then mapped to the output type with looked-up names, an optional image and a
 * tax-inclusive price taken from the configured price column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using ErpEntityLibrary;
using Newtonsoft.Json;
using RenraLix.Helpers;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    public partial class ItemsV1Controller : ApiController
    {
        /// <summary>
        /// When resimgoster is true, each returned item costs one extra image query inside the
        /// mapping loop, so false makes large lists cheaper.
        /// </summary>
        public IHttpActionResult Get(bool resimgoster = true)
        {
            // Authentication must succeed before the context is used; on failure the helper's own
            // error response is returned and no database work happens.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // The using block disposes the context on every return path, including the BadRequest
            // below.
            using (var ent = authResult.Erp)
            {
                string fiyatsira = "1";
                try { fiyatsira = Erp.ReadSetting("FiyatSira"); } catch { }

                // A successful authentication can still come back without a user; that case is
                // rejected with a 400 response before any query runs.
                if (authResult.User == null)
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");

                var malzemekategorileri = ent.MalzemeKategorileri
                    .Where(m => m.SirketKodu == authResult.Company.SirketKodu)
                    .ToList();

                var malzemealtkategorileri = ent.MalzemeAltKategoriler
                    .Where(m => m.SirketKodu == authResult.Company.SirketKodu)
                    .ToList();

                var malzemegruplari = ent.MalzemeGruplari
                    .Where(m => m.SirketKodu == authResult.Company.SirketKodu)
                    .ToList();

                // Only items whose type value is one of these eleven codes pass the filter below.
                int[] listelenecekturler = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
                // Items must belong to the company and have both the restaurant flag and the
                // active flag set to true. The projection limits the selected columns, and ToList
                // finishes the query before the loop starts.
                var malzemelerblok = ent.Malzemeler
                    .Where(malzeme => listelenecekturler.Contains((int)malzeme.Turu)
                        && malzeme.SirketKodu == authResult.Company.SirketKodu
                        && malzeme.RestaurantUrunu == true
                        && malzeme.Aktif == true)
                    .Select(malzeme => new
                    {
                        malzeme.Aciklama1,
                        malzeme.Aciklama2,
                        malzeme.Adi,
                        malzeme.Adi2,
                        malzeme.Adi3,
                        malzeme.AlisKdv,
                        malzeme.AltKategorikodu,
                        malzeme.Brm1,
                        malzeme.Brm2,
                        malzeme.Brm2Carpan,
                        malzeme.Brm3Carpan,
                        malzeme.GrupKodu,
                        malzeme.Kategorikodu,
                        malzeme.Kdv,
                        malzeme.Kodu,
                        malzeme.MalzemeId,
                        malzeme.MuhasebeHesapAlis,
                        malzeme.MuhasebeHesapAlisKdv,
                        malzeme.MuhasebeHesapDiger,
                        malzeme.MuhasebeHesapSatis,
                        malzeme.MuhasebeHesapSatisKdv,
                        malzeme.OdemeKodu,
                        malzeme.Ozelkod1,
                        malzeme.Ozelkod2,
                        malzeme.Ozelkod3,
                        malzeme.Ozelkod4,
                        malzeme.Ozelkod5,
                        malzeme.StokDurmaGunSayisi,
                        malzeme.Turu,
                        malzeme.Aktif,
                        malzeme.MalzemeSinifId,
                        malzeme.GtipKodu,
                        malzeme.En,
                        malzeme.Boy,
                        malzeme.Yukseklik,
                        malzeme.OlcuBrm,
                        malzeme.EkVergiKodu,
                        malzeme.EkVergiOrani,
                        malzeme.UretimYeriUlke,
                        malzeme.EtiketBolen,
                        malzeme.EtiketCarpan,
                        malzeme.UreticiKodu,
                        malzeme.FiyatS1,
                        malzeme.FiyatS2,
                        malzeme.FiyatS3,
                        malzeme.FiyatS4,
                        malzeme.FiyatS5,
                        malzeme.FiyatA1,
                        malzeme.FiyatA2,
                        malzeme.FiyatA3,
                        malzeme.FiyatM1,
                        malzeme.YetkiKodu,
                        malzeme.RestaurantSecenek1,
                        malzeme.RestaurantSecenek2,
                        malzeme.RestaurantSecenek3,
                        malzeme.RestaurantSecenek4,
                        malzeme.RestaurantSecenek5,
                        malzeme.RestaurantSecenek6,
                    })
                    .ToList();

                List<Utilities.Malzemeler> malzemeler = new List<Utilities.Malzemeler>();
                foreach (var malz in malzemelerblok)
                {
                    Utilities.Malzemeler atama = new Utilities.Malzemeler();

                    atama.Id = malz.MalzemeId;
                    atama.Adi = malz.Adi;
                    atama.Kodu = malz.Kodu;
                    atama.GrupKodu = malz.GrupKodu;
                    atama.Kategori = malz.Kategorikodu;
                    atama.AltKategori = malz.AltKategorikodu;
                    // The first entry with a matching code supplies the name; a code with no match
                    // gives "" instead of null.
                    atama.KategoriAdi = malzemekategorileri.Where(m => m.Kategorikodu == malz.Kategorikodu).Select(x => x.Adi).FirstOrDefault() ?? "";
                    atama.AltKategoriAdi = malzemealtkategorileri.Where(m => m.AltKategorikodu == malz.AltKategorikodu).Select(x => x.Adi).FirstOrDefault() ?? "";
                    atama.GrupAdi = malzemegruplari.Where(m => m.GrupKodu == malz.GrupKodu).Select(x => x.Adi).FirstOrDefault() ?? "";
                    if (resimgoster == true)
                    {
                        // Only img1 of the first image row is used; a missing row or an empty byte
                        // array gives "".
                        var malzemeresimleri = ent.MalzemeResimleri.Where(x => x.MalzemeId == malz.MalzemeId).Select(x => x.img1).FirstOrDefault();
                        atama.Resim = malzemeresimleri != null && malzemeresimleri.Length > 0 ? ConvertBase64(malzemeresimleri, 200) : "";
                    }
                    // Reading Value is safe here because the query only keeps rows with Aktif ==
                    // true.
                    atama.Aktif = malz.Aktif.Value;
                    atama.Birim = malz.Brm1;
                    atama.Stok = decimal.Zero;
                    // Fiyat1 is always the raw FiyatS1, whatever fiyatsira holds.
                    atama.Fiyat1 = !malz.FiyatS1.HasValue ? decimal.Zero : malz.FiyatS1.Value;
                    // The setting values "2" to "5" pick FiyatS2 to FiyatS5, and any other value
                    // falls back to FiyatS1. The formula is price + price/100 × Kdv; for example,
                    // with fiyatsira "3", FiyatS3 = 50 and Kdv = 18 this gives 50 + 0.5 × 18 = 59.
                    // A null price gives 0, and a null Kdv leaves the price unchanged.
                    atama.Fiyat1Dahil = fiyatsira == "2"
                        ? !malz.FiyatS2.HasValue ? decimal.Zero : malz.FiyatS2.Value + ((malz.FiyatS2.Value / 100) * (malz.Kdv.HasValue ? malz.Kdv.Value : decimal.Zero))
                        : fiyatsira == "3"
                            ? !malz.FiyatS3.HasValue ? decimal.Zero : malz.FiyatS3.Value + ((malz.FiyatS3.Value / 100) * (malz.Kdv.HasValue ? malz.Kdv.Value : decimal.Zero))
                            : fiyatsira == "4"
                                ? !malz.FiyatS4.HasValue ? decimal.Zero : malz.FiyatS4.Value + ((malz.FiyatS4.Value / 100) * (malz.Kdv.HasValue ? malz.Kdv.Value : decimal.Zero))
                                : fiyatsira == "5"
                                    ? !malz.FiyatS5.HasValue ? decimal.Zero : malz.FiyatS5.Value + ((malz.FiyatS5.Value / 100) * (malz.Kdv.HasValue ? malz.Kdv.Value : decimal.Zero))
                                    : !malz.FiyatS1.HasValue ? decimal.Zero : malz.FiyatS1.Value + ((malz.FiyatS1.Value / 100) * (malz.Kdv.HasValue ? malz.Kdv.Value : decimal.Zero));
                    atama.FiyatDinamikSatis = decimal.Zero;
                    atama.FiyatDinamikSatisDahil = decimal.Zero;
                    atama.KdvOran = !malz.Kdv.HasValue ? decimal.Zero : malz.Kdv.Value;
                    // Turu is always the text "Mamul", while Tur carries the item's numeric type.
                    atama.Turu = "Mamul";
                    atama.Tur = malz.Turu;
                    // Each option is set to "" first so that it stays "" if the assignment throws;
                    // a null source value still ends as null.
                    try { atama.Secenek1 = ""; atama.Secenek1 = malz.RestaurantSecenek1; } catch { }
                    try { atama.Secenek2 = ""; atama.Secenek2 = malz.RestaurantSecenek2; } catch { }
                    try { atama.Secenek3 = ""; atama.Secenek3 = malz.RestaurantSecenek3; } catch { }
                    try { atama.Secenek4 = ""; atama.Secenek4 = malz.RestaurantSecenek4; } catch { }
                    try { atama.Secenek5 = ""; atama.Secenek5 = malz.RestaurantSecenek5; } catch { }
                    try { atama.Secenek6 = ""; atama.Secenek6 = malz.RestaurantSecenek6; } catch { }

                    malzemeler.Add(atama);
                }

                // If no items match, the response is an empty array.
                return Ok(malzemeler.ToArray());
            }
        }
    }
}
