/*
 * Serves a GET endpoint that lists a company's active service cards, that is, items whose Turu is
 * 4, together with stock balance, price-list prices and income and expense totals. The request is
 * first authenticated, which also supplies the company, the user and two database contexts.
 * Filtering and all per-item lookups run as one Entity Framework query against the Erp context.
 * The rows are materialized with ToList, then mapped in memory to HizmetViewModel objects. The
 * result is wrapped in an IslemResultMalzeme envelope and returned with Ok.
 */
using ErpEntityLibrary;
using Newtonsoft.Json;
using RenraLix.Helpers;
using RenraLix.Models;
using RenraLix.Models.Malzeme;
using System;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using static RenraLix.Controllers.ItemsController;

namespace RenraLix.Controllers
{
    public partial class ItemsV1Controller : ApiController
    {
        /// <summary>
        /// Takes no parameters, so the caller's identity and company come only from what
        /// AuthenticationHelper reads from this controller. An authentication failure returns the
        /// helper's own error response before any database work is done.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetHizmetKartlari()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts from the authentication result are disposed when the action returns.
            // The query is fully materialized by ToList before that happens, so serializing the
            // response never touches a disposed context.
            using (var hls = authResult.ErpSistem)
            {
                using (var erp = authResult.Erp)
                {
                    // The projection reads only scalar columns, so proxies and lazy loading add
                    // nothing here. Turning them off keeps the materialized objects as plain data.
                    erp.Configuration.ProxyCreationEnabled = false;
                    erp.Configuration.LazyLoadingEnabled = false;
                    // The timeout is 300 seconds because every item row runs several correlated
                    // subqueries over document lines, barcodes and prices.
                    erp.Database.CommandTimeout = 300;

                    var kullanici = authResult.User;
                    // Checked after the contexts are opened, so a missing user still disposes both
                    // contexts through the using blocks.
                    if (kullanici == null)
                        return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");

                    // These four flags turn the matching computed columns on. When a flag is
                    // false, its column is the constant 0 and no subquery is run for it. All four
                    // are currently true.
                    bool stokgoster = true;
                    bool satisgoster = true;
                    bool alisgoster = true;
                    bool kdvlisatisgoster = true;
                    // Only type code 4 is listed, so the TurAdi chain below always resolves to
                    // "Hizmet Kartı" for these rows.
                    int[] listelenecekturler = { 4 };
                    // A document line whose Turu is null is compared as 0, which is in neither
                    // list, so such a line counts toward neither total.
                    short[] gelirTurleri = { 7, 8, 9 };
                    short[] giderTurleri = { 1, 4 };

                    // Restricts the items to the authenticated company, active items and the
                    // listed types. The anonymous projection is translated to SQL and run by
                    // ToList. After that, the Select runs in memory, where ordinary C# such as
                    // casts and null checks can be used.
                    var hizmetkartlaridata = (from malzeme in erp.Malzemeler
                                              where listelenecekturler.Contains(malzeme.Turu)
                                              && malzeme.SirketKodu == authResult.Company.SirketKodu
                                              && malzeme.Aktif == true
                                              select new
                                              {
                                                  // Bakiye adds AnaMiktari times GirisCikisKodu over
                                                  // the company's document lines for the item, so the
                                                  // code acts as a signed multiplier. For example,
                                                  // lines of 10 with code 1 and 4 with code -1 give 6.
                                                  // The barcode columns take the first barcode for
                                                  // unit positions 1 and 2. The price columns take the
                                                  // first active price row whose date range includes
                                                  // now and whose group, subgroup and account code are
                                                  // all "*". Turu 0 gives the sale price and Turu 1
                                                  // the purchase price. Gelir and Gider add Net over
                                                  // lines with a nonzero GirisCikisKodu and a matching
                                                  // type. The cast to decimal? lets an empty set yield
                                                  // null instead of failing.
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
                                                  Aktif = malzeme.Aktif,
                                                  MalzemeSinifId = malzeme.MalzemeSinifId,
                                                  TurAdi = (int)malzeme.Turu == 0 ? "Ticari Malzeme" :
                                                             (int)malzeme.Turu == 1 ? "Hammadde" :
                                                             (int)malzeme.Turu == 2 ? "Yarı Mamül" :
                                                             (int)malzeme.Turu == 3 ? "Mamül" :
                                                             (int)malzeme.Turu == 4 ? "Hizmet Kartı" :
                                                             (int)malzeme.Turu == 5 ? "Malzeme Sınıfı" :
                                                             (int)malzeme.Turu == 6 ? "Malzeme Sınıfı Hizmet" :
                                                             (int)malzeme.Turu == 7 ? "Depozitolu Malzeme" :
                                                             (int)malzeme.Turu == 8 ? "Hurda Ürün" :
                                                             (int)malzeme.Turu == 9 ? "Sarf Malzemesi" :
                                                             (int)malzeme.Turu == 10 ? "Taslak Malzeme" : "",
                                                  Bakiye = stokgoster
                                ? erp.BelgeDetaylari
                                    .Where(har => har.SirketKodu == authResult.Company.SirketKodu &&
                                                  har.MalzemeId == malzeme.MalzemeId)
                                    .Sum(har => har.AnaMiktari * har.GirisCikisKodu)
                                : 0,
                                                  Brm1Barkodu = erp.MalzemeBarkodlari
                                     .Where(bark => bark.MalzemeId == malzeme.MalzemeId && bark.BirimSira == 1)
                                     .FirstOrDefault().Barkod,
                                                  Brm2Barkodu = erp.MalzemeBarkodlari
                                     .Where(bark => bark.MalzemeId == malzeme.MalzemeId && bark.BirimSira == 2)
                                     .FirstOrDefault().Barkod,
                                                  SatisFiyati = satisgoster
                                   ? erp.Fiyatlar
                                       .Where(fiy => fiy.MalzemeId == malzeme.MalzemeId &&
                                                     (fiy.CariGrupKodu == "*") &&
                                                     (fiy.Turu == 0) &&
                                                     (fiy.Aktif == true) &&
                                                     (fiy.BaslangicTarihi <= DateTime.Now) &&
                                                     (fiy.BitisTarihi >= DateTime.Now) &&
                                                     (fiy.CariAltGrupKodu == "*") &&
                                                     (fiy.CariKodu == "*"))
                                       .FirstOrDefault().Fiyat
                                   : 0,
                                                  AlisFiyati = alisgoster
                                   ? erp.Fiyatlar
                                       .Where(fiy => fiy.MalzemeId == malzeme.MalzemeId &&
                                                     (fiy.CariGrupKodu == "*") &&
                                                     (fiy.Turu == 1) &&
                                                     (fiy.Aktif == true) &&
                                                     (fiy.BaslangicTarihi <= DateTime.Now) &&
                                                     (fiy.BitisTarihi >= DateTime.Now) &&
                                                     (fiy.CariAltGrupKodu == "*") &&
                                                     (fiy.CariKodu == "*"))
                                       .FirstOrDefault().Fiyat
                                   : 0,
                                                  KdvliSatisFiyati = kdvlisatisgoster
? erp.Fiyatlar
      .Where(fiy => fiy.MalzemeId == malzeme.MalzemeId &&
                    (fiy.CariGrupKodu == "*") &&
                    (fiy.Turu == 0) &&
                    (fiy.Aktif == true) &&
                    (fiy.BaslangicTarihi <= DateTime.Now) &&
                    (fiy.BitisTarihi >= DateTime.Now) &&
                    (fiy.CariAltGrupKodu == "*") &&
                    (fiy.CariKodu == "*"))
      .FirstOrDefault().Fiyat * ((1 + malzeme.Kdv / 100))
: 0,
                                                  GelirTutari = erp.BelgeDetaylari
                                    .Where(har => har.SirketKodu == authResult.Company.SirketKodu &&
                                                  har.MalzemeId == malzeme.MalzemeId &&
                                                  har.GirisCikisKodu != 0 &&
                                                  gelirTurleri.Contains(har.Turu ?? 0))
                                    .Sum(har => (decimal?)har.Net),
                                                  GiderTutari = erp.BelgeDetaylari
                                    .Where(har => har.SirketKodu == authResult.Company.SirketKodu &&
                                                  har.MalzemeId == malzeme.MalzemeId &&
                                                  har.GirisCikisKodu != 0 &&
                                                  giderTurleri.Contains(har.Turu ?? 0))
                                    .Sum(har => (decimal?)har.Net),
                                                  malzeme.FiyatS1,
                                                  malzeme.FiyatS2,
                                                  malzeme.FiyatS3,
                                                  malzeme.FiyatA1,
                                                  malzeme.FiyatA2,
                                                  malzeme.FiyatA3,
                                                  malzeme.FiyatM1,
                                                  malzeme.YetkiKodu,
                                              }).ToList().Select(o =>
                                              {
                                                  // Each materialized row becomes one view model. Only
                                                  // a subset of the projected columns is copied
                                                  // across.
                                                  var hizmetModel = new HizmetViewModel();
                                                  hizmetModel.Id = o.MalzemeId;
                                                  hizmetModel.Adi = o.Adi;
                                                  hizmetModel.Kodu = o.Kodu;
                                                  hizmetModel.GrupKodu = o.GrupKodu;
                                                  hizmetModel.Kategori = o.Kategorikodu;
                                                  hizmetModel.AltKategori = o.AltKategorikodu;
                                                  // The cast cannot meet null, because the query kept
                                                  // only rows where Aktif is true.
                                                  hizmetModel.Aktif = (bool)o.Aktif;
                                                  // An item with no document lines produces a null
                                                  // sum, which is stored as zero stock.
                                                  hizmetModel.Stok = o.Bakiye == null ? 0 : (decimal)o.Bakiye;
                                                  hizmetModel.Fiyat1 = o.FiyatS1 == null ? 0 : o.FiyatS1.Value;
                                                  // The VAT-inclusive price is the base price plus
                                                  // base/100 times the rate. For example, 200 at rate
                                                  // 20 gives 200 + 2 × 20 = 240. A missing rate counts
                                                  // as 0, so the price is returned unchanged.
                                                  hizmetModel.Fiyat1Dahil = o.FiyatS1 == null ? 0 : o.FiyatS1.Value + (o.FiyatS1.Value / 100 * (o.Kdv == null ? 0 : (decimal)o.Kdv));
                                                  hizmetModel.FiyatDinamikSatis = o.SatisFiyati == null ? 0 : o.SatisFiyati.Value;
                                                  // Uses the same formula on the price-list sale
                                                  // price. When no price row matched, both the price
                                                  // and the inclusive price are 0.
                                                  hizmetModel.FiyatDinamikSatisDahil = o.SatisFiyati == null ? 0 : o.SatisFiyati.Value + (o.SatisFiyati.Value / 100 * (o.Kdv == null ? 0 : (decimal)o.Kdv));


                                                  // A null rate is reported as 0 so that the model
                                                  // always carries a number.
                                                  hizmetModel.KdvOran = o.Kdv == null ? 0 : (decimal)o.Kdv;
                                                  hizmetModel.Turu = o.TurAdi;
                                                  // Null totals, which come from items with no
                                                  // matching income or expense lines, become 0.
                                                  hizmetModel.GiderTutari = o.GiderTutari ?? 0;
                                                  hizmetModel.GelirTutari = o.GelirTutari ?? 0;
                                                  return hizmetModel;
                                              }).ToList();

                    // The envelope always reports success with hata set to false. Errors leave the
                    // action earlier through the authentication response or BadRequest.
                    var result = new IslemResultMalzeme<HizmetViewModel[]>
                    {
                        action = "Get All Items",
                        controller = "ItemsController",
                        hata = false,
                        mesaj = "Malzemeler Getir Başarılı",
                        Malzemeler = hizmetkartlaridata.ToArray()
                    };

                    // Ok sends the envelope with a 200 status. The list may be empty when the
                    // company has no active service cards.
                    return Ok(result);
                }
            }
        }

    }
}
