/*
 * Returns the company's active restaurant products in one category as a flat list, each with its
 * group and category names, a VAT-inclusive price and optionally an image. The request is
 * authenticated first, and only then is the ERP context it yields used; that context is disposed
 * when the using block ends. A deferred product query is built, narrowed by the category filter
 * that the "KategoriTuru" setting selects, and run once. Each row is then mapped into
 * Utilities.Malzemeler, with the "FiyatSira" setting choosing which sales price gets VAT added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using RenraLix.Helpers;
using ErpEntityLibrary;
using System.Data.Entity;

namespace RenraLix.Controllers
{
    public partial class ItemsV1Controller : ApiController
    {
        /// <summary>
        /// KategoriKodu is compared against a category code, category name, subcategory code or
        /// subcategory name depending on the KategoriTuru setting. When resimgoster is true, one
        /// extra image query runs per returned product.
        /// </summary>
        public IHttpActionResult GetCategories(string KategoriKodu, bool resimgoster = true)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // On failed authentication the helper's error response is returned and no database
            // work happens.
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }
            using (var erp = authResult.Erp)
            {
                // Stays "1" if reading the setting throws. Values other than "2" to "5" all fall
                // through to the S1 price below.
                string FiyatSira = "1";
                try
                {
                    FiyatSira = Utilities.Erp.ReadSetting("FiyatSira");
                }
                catch { }

                // Groups are loaded into memory once so each product's group name can be looked up
                // without another query.
                var malzemeler = erp.MalzemeGruplari
                               .Where(m => m.SirketKodu == authResult.Company.SirketKodu).ToList();
                // Only products whose Turu is 0 through 10 are listed.
                var listelenecekturler = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
                // This query stays deferred until ToList in the loop, so the category filter added
                // below becomes part of the same database query. Both name lookups are correlated
                // subqueries; FirstOrDefault gives null when no matching category or subcategory
                // exists.
                var liste = erp.Malzemeler
                    .Where(malzeme => listelenecekturler.Contains(malzeme.Turu) && malzeme.SirketKodu== authResult.Company.SirketKodu && malzeme.RestaurantUrunu == true && malzeme.Aktif==true)
                    .Select(malzeme => new
                    {
                        malzeme.Aciklama1,
                        malzeme.Aciklama2,
                        malzeme.Adi,
                        malzeme.Adi2,
                        malzeme.Adi3,
                        malzeme.AlisKdv,
                        malzeme.AltKategorikodu,
                        AltKategoriAdi = erp.MalzemeAltKategoriler
                            .Where(a => a.SirketKodu == authResult.Company.SirketKodu && a.AltKategorikodu == malzeme.AltKategorikodu)
                            .Select(a => a.Adi).FirstOrDefault(),
                        malzeme.Brm1,
                        malzeme.Brm2,
                        malzeme.Brm2Carpan,
                        malzeme.Brm3Carpan,
                        malzeme.GrupKodu,
                        malzeme.Kategorikodu,
                        KategoriAdi = erp.MalzemeKategorileri
                            .Where(a => a.SirketKodu == authResult.Company.SirketKodu && a.Kategorikodu == malzeme.Kategorikodu)
                            .Select(a => a.Adi).FirstOrDefault(),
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
                        TedarikTuruYazi = malzeme.TedarikTuru == 0 ? "Termin İle Satın Alma" : (
                            malzeme.TedarikTuru == 1 ? "Üretim İmalat ile " : (
                                malzeme.TedarikTuru == 2 ? "Fason" : (
                                    malzeme.TedarikTuru == 3 ? "Diğer" : ""))),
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
                        malzeme.RestaurantSecenek6

                    });

                // Defaults to "2", matching by category code, if the setting cannot be read. A
                // value outside "1" to "4" adds no category filter, so all listed products are
                // returned.
                string KategoriTuru = "2";

                try
                {
                    KategoriTuru = Utilities.Erp.ReadSetting("KategoriTuru");
                }
                catch
                {

                }
                if (KategoriTuru == "2")
                {
                    liste = liste.Where(son => son.Kategorikodu == KategoriKodu);
                }
                else if (KategoriTuru == "1")
                {
                    // Products whose category name lookup is null never match here.
                    liste = liste.Where(son => son.KategoriAdi == KategoriKodu);
                }
                else if (KategoriTuru == "3")
                {
                    liste=liste.Where(son => son.AltKategorikodu == KategoriKodu);
                }
                else if (KategoriTuru == "4")
                {
                    liste = liste.Where(son => son.AltKategoriAdi == KategoriKodu);
                }
  
                    List<Utilities.Malzemeler> malzemelerim = new List<Utilities.Malzemeler>();
                // ToList runs the composed query once; everything after this works on in-memory
                // rows.
                foreach (var malz in liste.ToList())
                {
                    // Missing category or subcategory names become empty strings. GrupAdi searches
                    // the preloaded group list and is "" when no group has this code.
                    var urun = new Utilities.Malzemeler
                    {
                        Id = malz.MalzemeId,
                        Adi = malz.Adi,
                        Birim = malz.Brm1,
                        Kodu = malz.Kodu,
                        GrupKodu = malz.GrupKodu,
                        Kategori = malz.Kategorikodu,
                        AltKategori = malz.AltKategorikodu,
                        KategoriAdi = (malz.KategoriAdi == null ? "" : malz.KategoriAdi),
                        AltKategoriAdi = (malz.AltKategoriAdi == null ? "" : malz.AltKategoriAdi),
                        GrupAdi = (malzemeler.Where(x=>x.GrupKodu==malz.GrupKodu).Select(x=>x.Adi).FirstOrDefault() ?? "")
                    };

                    if (resimgoster)
                    {
                        // Takes img1 of the first image row for the product; a null or zero-length
                        // image yields "" instead of a conversion.
                        var resim = erp.MalzemeResimleri.Where(x => x.MalzemeId == malz.MalzemeId).Select(x => x.img1).FirstOrDefault();
                        urun.Resim = (resim == null || resim.Length == 0) ? "" : ConvertBase64(resim, 200);
                    }

                    // A null Aktif becomes false.
                    urun.Aktif = malz.Aktif == true ? true : false;
                    // Stock is always reported as 0.
                    urun.Stok = 0;
                    // Fiyat1 is always the net S1 price, whatever FiyatSira says.
                    urun.Fiyat1 = (malz.FiyatS1==null ? 0 : (decimal)malz.FiyatS1);
                    // Adds VAT to the sales price chosen by FiyatSira: price + price / 100 * Kdv.
                    // For example, FiyatSira "3", FiyatS3 = 50 and Kdv = 18 give 50 + 0.5 * 18 =
                    // 59. A null price gives 0, and a null Kdv returns the net price unchanged.
                    urun.Fiyat1Dahil = Convert.ToString(FiyatSira) == "2"
                                     ? (malz.FiyatS2 == null ? 0 : (decimal)malz.FiyatS2 + (decimal)malz.FiyatS2 / 100 * (malz.Kdv == null ? 0 : (decimal)malz.Kdv))
                                     : Convert.ToString(FiyatSira) == "3"
                                         ? (malz.FiyatS3 == null ? 0 : (decimal)malz.FiyatS3 + (decimal)malz.FiyatS3 / 100 * (malz.Kdv == null ? 0 : (decimal)malz.Kdv))
                                         : Convert.ToString(FiyatSira) == "4"
                                             ? (malz.FiyatS4 == null ? 0 : (decimal)malz.FiyatS4 + (decimal)malz.FiyatS4 / 100 * (malz.Kdv == null ? 0 : (decimal)malz.Kdv))
                                             : Convert.ToString(FiyatSira) == "5"
                                                 ? (malz.FiyatS5 == null ? 0 : (decimal)malz.FiyatS5 + (decimal)malz.FiyatS5 / 100 * (malz.Kdv == null ? 0 : (decimal)malz.Kdv))
                                                 : (malz.FiyatS1 == null ? 0 : (decimal)malz.FiyatS1 + (decimal)malz.FiyatS1 / 100 * (malz.Kdv == null ? 0 : (decimal)malz.Kdv));
                    // Dynamic sale prices are not calculated here and are always zero.
                    urun.FiyatDinamikSatis = 0;
                    urun.FiyatDinamikSatisDahil = 0;
                    // A null VAT rate is reported as 0.
                    urun.KdvOran = (malz.Kdv == null ? 0 : (decimal)malz.Kdv);
                    // Every item is labelled "Mamul", whatever its Turu value.
                    urun.Turu = "Mamul";

                    // Each option is first set to "" and then overwritten with the product's
                    // value, which may be null. The "" remains only if the second assignment
                    // throws, and the empty catch lets the remaining options still be set.
                    try
                    {
                        urun.Secenek1 = "";
                        urun.Secenek1 = malz.RestaurantSecenek1;
                    }
                    catch
                    {

                    }

                    try
                    {
                        urun.Secenek2 = "";
                        urun.Secenek2 = malz.RestaurantSecenek2;
                    }
                    catch
                    {

                    }

                    try
                    {
                        urun.Secenek3 = "";
                        urun.Secenek3 = malz.RestaurantSecenek3;
                    }
                    catch
                    {

                    }

                    try
                    {
                        urun.Secenek4 = "";
                        urun.Secenek4 = malz.RestaurantSecenek4;
                    }
                    catch
                    {

                    }

                    try
                    {
                        urun.Secenek5 = "";
                        urun.Secenek5 = malz.RestaurantSecenek5;
                    }
                    catch
                    {

                    }

                    try
                    {
                        urun.Secenek6 = "";
                        urun.Secenek6 = malz.RestaurantSecenek6;
                    }
                    catch
                    {

                    }


                    // Items are added in the order the query returned them, which this code does
                    // not set.
                    malzemelerim.Add(urun);
                }

                // An empty array is returned when no product matches.
                return Ok(malzemelerim.ToArray());
            }
        }
    }
}
