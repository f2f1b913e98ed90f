/*
 * Returns one active material record by id for the authenticated company, as an array of
 * Utilities.Malzemeler that is empty when nothing matches. Authentication supplies the ERP context
 * and the company code, and every query is scoped to that company. Category, subcategory and group
 * tables are loaded first for name lookups. A single projection query then computes stock balance,
 * barcodes, current wildcard-scoped prices and display labels, and a loop maps each row into the
 * output object, optionally adding an encoded image. The ERP context is disposed in the finally
 * block once the response is built or an exception escapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ErpEntityLibrary;
using RenraLix.Utilities;


namespace RenraLix.Controllers
{
    public partial class ItemsV1Controller : ApiController
    {
        /// <summary>
        /// The id is matched against MalzemeId, and resimgoster decides whether the image table is
        /// queried at all.
        /// </summary>
        public IHttpActionResult Get(int id, bool resimgoster = true)
        {
            // Authentication has to run first because it provides both the ERP context and the
            // company code that every filter below depends on; when it fails, the error response
            // returns before any data is read.
            var authResult = RenraLix.Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return RenraLix.Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // The context taken here belongs to this method and is disposed in the finally block
            // below.
            var erp = authResult.Erp;
        {
            try
            {
                // All four flags are fixed to true, so each conditional in the projection takes
                // its computing branch rather than returning 0.
                var stokgoster = true;
                var satisgoster = true;
                var alisgoster = true;
                var kdvlisatisgoster = true;
                // These lookups are loaded into memory once, so the per-row name resolution in the
                // loop below runs in memory instead of issuing further database queries.
                var kategoriler = erp.MalzemeKategorileri.Where(m=> m.SirketKodu == authResult.Company.SirketKodu).ToList();
                var altkategoriler = erp.MalzemeAltKategoriler.Where(m => m.SirketKodu == authResult.Company.SirketKodu).ToList();
                var gruplar = erp.MalzemeGruplari.Where(m => m.SirketKodu == authResult.Company.SirketKodu).ToList();
                // Type codes 0 to 10 are the same codes that the TurAdi labels cover, and rows
                // with any other Turu are excluded.
                int[] listelenecekturler = { 0,1,2, 3, 4, 5, 6, 7, 8, 9, 10 };

                // The filter on company, id, type and Aktif == true means an inactive item, or one
                // belonging to another company, produces an empty list. Bakiye sums AnaMiktari
                // times GirisCikisKodu over the company's document lines, so a line of 10 with
                // code 1 and a line of 3 with code -1 give 7. The decimal? cast makes the sum null
                // when there are no lines. Prices take the first active row whose customer codes
                // are all "*" and whose date range covers now, with Turu 0 for sales and Turu 1
                // for purchase.
                var query = (erp.Malzemeler
                    .Where(malzeme => listelenecekturler.Contains(malzeme.Turu) && malzeme.SirketKodu == authResult.Company.SirketKodu && malzeme.MalzemeId == id && malzeme.Aktif == true))
                 .Select(malzeme => new {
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
                     Bakiye = stokgoster == true ? erp.BelgeDetaylari.Where(x=>x.SirketKodu == authResult.Company.SirketKodu && x.MalzemeId == malzeme.MalzemeId).Sum(har => (decimal?)(har.AnaMiktari * har.GirisCikisKodu)) : (0),
                     Brm1Barkodu = erp.MalzemeBarkodlari.Where(bark => bark.MalzemeId == malzeme.MalzemeId && bark.BirimSira == 1).FirstOrDefault().Barkod,
                     Brm2Barkodu = erp.MalzemeBarkodlari.Where(bark => bark.MalzemeId == malzeme.MalzemeId && bark.BirimSira == 2).FirstOrDefault().Barkod,
                     SatisFiyati = satisgoster == true ? (erp.Fiyatlar.Where(fiy => fiy.MalzemeId == malzeme.MalzemeId && fiy.CariGrupKodu == "*" && fiy.Turu == 0 && fiy.Aktif == true && fiy.BaslangicTarihi <= DateTime.Now && fiy.BitisTarihi >= DateTime.Now && fiy.CariAltGrupKodu == "*" && fiy.CariKodu == "*").FirstOrDefault().Fiyat) : (0),
                     AlisFiyati = alisgoster == true ?  (erp.Fiyatlar.Where(fiy => fiy.MalzemeId == malzeme.MalzemeId && fiy.CariGrupKodu == "*" && fiy.Turu == 1 && fiy.Aktif == true && fiy.BaslangicTarihi <= DateTime.Now && fiy.BitisTarihi >= DateTime.Now && fiy.CariAltGrupKodu == "*" && fiy.CariKodu == "*").FirstOrDefault().Fiyat): (0),
                     KdvliSatisFiyati = kdvlisatisgoster == true ? (erp.Fiyatlar.Where(fiy => fiy.MalzemeId == malzeme.MalzemeId && fiy.CariGrupKodu == "*" && fiy.Turu == 0 && fiy.Aktif == true && fiy.BaslangicTarihi <= DateTime.Now && fiy.BitisTarihi >= DateTime.Now && fiy.CariAltGrupKodu == "*" && fiy.CariKodu == "*").FirstOrDefault().Fiyat * (1 + malzeme.Kdv / 100)): (0),  //Satış Fiyatına KDV EKLENECEK
                     TurAdi = malzeme.Turu == 0 ? "Ticari Malzeme" : malzeme.Turu == 1 ? "Hammadde" : malzeme.Turu == 2 ? "Yarı Mamül" : malzeme.Turu == 3 ? "Mamül" : malzeme.Turu == 4 ? "Hizmet Kartı" : malzeme.Turu == 5 ? "Malzeme Sınıfı" : malzeme.Turu == 6 ? "Malzeme Sınıfı Hizmet" : malzeme.Turu == 7 ? "Depozitolu Malzeme" : malzeme.Turu == 8 ? "Hurda Ürün" : malzeme.Turu == 9 ? "Sarf Malzemesi" : malzeme.Turu == 10 ? "Taslak Malzeme" : "",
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
                     HizmetTutari = (malzeme.Turu == 4 || malzeme.Turu == 9 ? (erp.BelgeDetaylari.Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.MalzemeId == malzeme.MalzemeId).Sum(har => (decimal?)har.Net * har.GirisCikisKodu)) : (0)),
                     HizmetTutariKdvli = (malzeme.Turu == 4 || malzeme.Turu == 9 ? (erp.BelgeDetaylari.Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.MalzemeId == malzeme.MalzemeId).Sum(har => (decimal?)har.GenelTutar * har.GirisCikisKodu)) : (0)),
                     HksUrunCinsi = erp.HksUrunCinsleri.Where(bark => bark.HksId == malzeme.HksUrunCinsId).FirstOrDefault().Adi,
                     ProjeKodu = erp.ProjeKodlari.Where(bark => bark.Id == malzeme.ProjeId).FirstOrDefault().Kodu,
                     ProjeAdi = erp.ProjeKodlari.Where(bark => bark.Id == malzeme.ProjeId).FirstOrDefault().Adi,
                     malzeme.UreticiKodu,
                     TedarikTuruYazi = malzeme.TedarikTuru == 0 ? "Termin İle Satın Alma" : malzeme.TedarikTuru == 1 ? "Üretim İmalat ile " : malzeme.TedarikTuru == 2 ? "Fason" : malzeme.TedarikTuru == 3 ? "Diğer" : "",
                     malzeme.FiyatS1,
                     malzeme.FiyatS2,
                     malzeme.FiyatS3,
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
                    }).ToList();
                
                // Each query row becomes one output object; since id is a single value, this
                // normally holds at most one entry.
                var malzemeler = new List<Utilities.Malzemeler>();
                                    
                foreach (var malz in query)
                {
                    Utilities.Malzemeler m = new Utilities.Malzemeler();
                    m.Id = malz.MalzemeId;
                    m.Adi = malz.Adi;
                    m.Kodu = malz.Kodu;
                    m.Tur = malz.Turu;
                    m.GrupKodu = malz.GrupKodu;
                    m.Kategori = malz.Kategorikodu;
                    m.AltKategori = malz.AltKategorikodu;

                    // When a code has no match in the preloaded lookups, the name falls back to an
                    // empty string instead of null.
                    m.KategoriAdi = kategoriler.Where(x => x.Kategorikodu == malz.Kategorikodu).Select(x => x.Adi).FirstOrDefault() ?? "";
                    m.AltKategoriAdi = altkategoriler.Where(x => x.AltKategorikodu == malz.AltKategorikodu).Select(x => x.Adi).FirstOrDefault() ?? "";
                    m.GrupAdi = gruplar.Where(x => x.GrupKodu == malz.GrupKodu).Select(x => x.Adi).FirstOrDefault() ?? "";

                    if (resimgoster)
                    {
                        // Only the first image row's img1 is read. Null or zero-length bytes give
                        // an empty string, and otherwise the bytes are passed to ConvertBase64
                        // with 200.
                        byte[] resim = erp.MalzemeResimleri.Where(x => x.MalzemeId == malz.MalzemeId).Select(x => x.img1).FirstOrDefault();
                        m.Resim = (resim != null ? (resim.Length > 0 ? ConvertBase64(resim, 200) : "") : "");
                    }
                    
                    // Calling .Value is safe here because the query kept only rows where Aktif ==
                    // true.
                    m.Aktif = malz.Aktif.Value;
                    m.Birim = malz.Brm1;
                    // A null balance, which happens when the item has no document lines, becomes
                    // 0.
                    m.Stok = malz.Bakiye == null ? 0 : malz.Bakiye.Value;
                    m.Fiyat1 = (malz.FiyatS1 == null ? 0 : malz.FiyatS1.Value);
                    // The tax-inclusive price adds the price divided by 100 times the VAT rate, so
                    // FiyatS1 100 with Kdv 18 gives 100 + 1 * 18 = 118. A missing rate counts as
                    // 0, and a missing price gives 0 overall.
                    m.Fiyat1Dahil = malz.FiyatS1 == null ? 0 : malz.FiyatS1.Value + (malz.FiyatS1.Value) / 100 * (malz.Kdv == null ? 0 : malz.Kdv.Value);
                    m.FiyatDinamikSatis = malz.SatisFiyati == null ? 0 : malz.SatisFiyati.Value;
                    // The same VAT formula is applied to the dynamic sales price found in the
                    // Fiyatlar table, not to the stored FiyatS1.
                    m.FiyatDinamikSatisDahil = malz.SatisFiyati == null ? 0 : malz.SatisFiyati.Value + (malz.SatisFiyati.Value) / 100 * (malz.Kdv == null ? 0 : malz.Kdv.Value);
                    m.KdvOran = malz.Kdv == null ? 0 : malz.Kdv.Value;
                    m.Turu = malz.TurAdi;
                    // Each restaurant option is set to an empty string first, so if the copy that
                    // follows throws, the field keeps that empty value and mapping continues with
                    // the next option.
                    try
                    {
                        m.Secenek1 = "";
                        m.Secenek1 = malz.RestaurantSecenek1; ;
                    }
                    catch
                    {

                    }
                    try
                    {
                        m.Secenek2 = "";
                        m.Secenek2 = malz.RestaurantSecenek2; ;
                    }
                    catch
                    {

                    }
                    try
                    {
                        m.Secenek3 = "";
                        m.Secenek3 = malz.RestaurantSecenek3; ;
                    }
                    catch
                    {

                    }
                    try
                    {
                        m.Secenek4 = "";
                        m.Secenek4 = malz.RestaurantSecenek4; ;
                    }
                    catch
                    {

                    }
                    try
                    {
                        m.Secenek5 = "";
                        m.Secenek5 = malz.RestaurantSecenek5; ;
                    }
                    catch
                    {

                    }
                    try
                    {
                        m.Secenek6 = "";
                        m.Secenek6 = malz.RestaurantSecenek6; ;
                    }
                    catch
                    {

                    }
                    malzemeler.Add(m);
                }
                // The response is always an array, even for a single id, and it is empty when no
                // row passed the filter.
                return Ok(malzemeler.ToArray());
            }
            finally
            {
                // The finally block disposes the context whether the method returns normally or
                // throws.
                if (erp != null)
                    erp.Dispose();
            }
        }
        }
    }
}
