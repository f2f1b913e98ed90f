/*
 * Answers a Web API request that lists the active company's materials in one category. It first
 * authenticates and opens the ERP database through AuthenticationHelper. It then runs one LINQ
 * query over erp.Malzemeler, filtered by material type, company and category, and each row carries
 * correlated subqueries for stock balance, barcodes, wildcard prices, service totals and lookup
 * names. The rows are copied into Utilities.Malzemeler objects, where nullable values default to
 * zero or false and VAT-inclusive prices are derived. The result is returned wrapped in an
 * IslemResultMalzeme.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{


    public partial class ItemsController : ApiController
    {


        /// <summary>
        /// KategoriKodu is matched by equality against Kategorikodu, so a code with no materials
        /// returns an empty Malzemeler array with the same success message.
        /// </summary>
        public IHttpActionResult GetCategories(string KategoriKodu)
        {


            // Merkezi authentication helper kullanımı
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            // A failed authentication returns its error response here, before any ERP object is
            // touched.
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both the ERP system object and the context are disposed when this block exits, so
            // the query must be materialized (the ToList at its end) inside it.
            using (authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // user.AktifSirket scopes the material filter, the stock balance sums and the
                // service totals to the active company.
                var user = authResult.User;

                #region BAKİYE KISITLARI

                // Each of these flags decides whether its column takes the subquery result or is
                // returned as 0.
                var stokgoster = true;
                var satisgoster = true;
                var alisgoster = true;
                var kdvlisatisgoster = true;



                #endregion


                // Turu is stored as an int, so the enum members are cast for the Contains check,
                // which EF turns into an IN list; a material whose Turu is not listed here is
                // never returned.
                var listelenecekturler = new int[] { (int)MalzemeTuru.TicariMalzeme, (int)MalzemeTuru.Hammadde, (int)MalzemeTuru.YariMamul, (int)MalzemeTuru.Mamul, (int)MalzemeTuru.HizmetKarti, (int)MalzemeTuru.MalzemeSinifi, (int)MalzemeTuru.MalzemeSinifiHizmet, (int)MalzemeTuru.DepozitoluMalzeme, (int)MalzemeTuru.HurdaUrun, (int)MalzemeTuru.SarfMalzemesi, (int)MalzemeTuru.TaslakMalzeme };

                // Bakiye sums AnaMiktari times GirisCikisKodu over the company's document lines;
                // the decimal? cast makes it null when there are no lines. For example, quantities
                // 10 and 4 with codes 1 and -1 give 6. Sale and purchase prices take the first
                // active Fiyatlar row valid at DateTime.Now whose customer group, subgroup and
                // code are all "*", with Turu 0 for sale and 1 for purchase. HizmetTutari values
                // are summed only for Turu 4 or 9. TurAdi maps types 0 to 10 to names, else "".
                var result = erp.Malzemeler
                    .Where(malzeme => listelenecekturler.Contains(malzeme.Turu) && malzeme.SirketKodu == user.AktifSirket)
                    .Where(malzeme => malzeme.Kategorikodu == KategoriKodu)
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
                        Bakiye = stokgoster ? erp.BelgeDetaylari.Where(har => har.SirketKodu == user.AktifSirket && har.MalzemeId == malzeme.MalzemeId).Sum(har => (decimal?)har.AnaMiktari * har.GirisCikisKodu) : 0,
                        Brm1Barkodu = erp.MalzemeBarkodlari.Where(bark => bark.MalzemeId == malzeme.MalzemeId && bark.BirimSira == 1)
                            .Select(bark => bark.Barkod).FirstOrDefault(),
                        Brm2Barkodu = erp.MalzemeBarkodlari.Where(bark => bark.MalzemeId == malzeme.MalzemeId && bark.BirimSira == 2)
                            .Select(bark => bark.Barkod).FirstOrDefault(),
                        SatisFiyati = satisgoster ? erp.Fiyatlar.Where(fiy =>
                                fiy.MalzemeId == malzeme.MalzemeId &&
                                fiy.CariGrupKodu == "*" &&
                                fiy.Turu == 0 &&
                                fiy.Aktif == true &&
                                fiy.BaslangicTarihi <= DateTime.Now &&
                                fiy.BitisTarihi >= DateTime.Now &&
                                fiy.CariAltGrupKodu == "*" &&
                                fiy.CariKodu == "*")
                            .Select(fiy => fiy.Fiyat)
                            .FirstOrDefault()
                        : 0,
                        AlisFiyati = alisgoster ? erp.Fiyatlar.Where(fiy =>
                                fiy.MalzemeId == malzeme.MalzemeId &&
                                fiy.CariGrupKodu == "*" &&
                                fiy.Turu == 1 &&
                                fiy.Aktif == true &&
                                fiy.BaslangicTarihi <= DateTime.Now &&
                                fiy.BitisTarihi >= DateTime.Now &&
                                fiy.CariAltGrupKodu == "*" &&
                                fiy.CariKodu == "*")
                            .Select(fiy => fiy.Fiyat)
                            .FirstOrDefault()
                        : 0,
                        KdvliSatisFiyati = kdvlisatisgoster ? erp.Fiyatlar.Where(fiy =>
                                fiy.MalzemeId == malzeme.MalzemeId &&
                                fiy.CariGrupKodu == "*" &&
                                fiy.Turu == 0 &&
                                fiy.Aktif == true &&
                                fiy.BaslangicTarihi <= DateTime.Now &&
                                fiy.BitisTarihi >= DateTime.Now &&
                                fiy.CariAltGrupKodu == "*" &&
                                fiy.CariKodu == "*")
                            .Select(fiy => fiy.Fiyat)
                            .FirstOrDefault() * (1 + malzeme.Kdv / 100)
                        : 0,
                        TurAdi = malzeme.Turu == 0 ? "Ticari Malzeme" :
                                 malzeme.Turu == 1 ? "Hammadde" :
                                 malzeme.Turu == 2 ? "Yarı Mamül" :
                                 malzeme.Turu == 3 ? "Mamül" :
                                 malzeme.Turu == 4 ? "Hizmet Kartı" :
                                 malzeme.Turu == 5 ? "Malzeme Sınıfı" :
                                 malzeme.Turu == 6 ? "Malzeme Sınıfı Hizmet" :
                                 malzeme.Turu == 7 ? "Depozitolu Malzeme" :
                                 malzeme.Turu == 8 ? "Hurda Ürün" :
                                 malzeme.Turu == 9 ? "Sarf Malzemesi" :
                                 malzeme.Turu == 10 ? "Taslak Malzeme" :
                                 "",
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

                        HizmetTutari = (malzeme.Turu == 4 || malzeme.Turu == 9)
                            ? erp.BelgeDetaylari
                                    .Where(har => har.SirketKodu == user.AktifSirket && har.MalzemeId == malzeme.MalzemeId)
                                    .Sum(har => (decimal?)har.Net * har.GirisCikisKodu)
                            : 0,
                        HizmetTutariKdvli = (malzeme.Turu == 4 || malzeme.Turu == 9)
                            ? erp.BelgeDetaylari
                                    .Where(har => har.SirketKodu == user.AktifSirket && har.MalzemeId == malzeme.MalzemeId)
                                    .Sum(har => (decimal?)har.GenelTutar * har.GirisCikisKodu)
                            : 0,

                        HksUrunCinsi = erp.HksUrunCinsleri
                            .Where(bark => bark.HksId == malzeme.HksUrunCinsId)
                            .Select(bark => bark.Adi)
                            .FirstOrDefault(),

                        ProjeKodu = erp.ProjeKodlari
                            .Where(bark => (int?)bark.Id == malzeme.ProjeId)
                            .Select(bark => bark.Kodu)
                            .FirstOrDefault(),

                        ProjeAdi = erp.ProjeKodlari
                            .Where(bark => (int?)bark.Id == malzeme.ProjeId)
                            .Select(bark => bark.Adi)
                            .FirstOrDefault(),


                        malzeme.UreticiKodu,

                        TedarikTuruYazi = malzeme.TedarikTuru == 0 ? "Termin İle Satın Alma" : ((malzeme.TedarikTuru == 1 ? "Üretim İmalat ile " : (malzeme.TedarikTuru == 2 ? "Fason" : ((malzeme.TedarikTuru != 3) ? "" : "Diğer")))),

                        malzeme.FiyatS1,
                        malzeme.FiyatS2,
                        malzeme.FiyatS3,
                        malzeme.FiyatA1,
                        malzeme.FiyatA2,
                        malzeme.FiyatA3,
                        malzeme.FiyatM1,

                        malzeme.YetkiKodu
                    })
                    .ToList();

                // The response uses the narrower Utilities.Malzemeler shape, so only the projected
                // columns copied in the loop below reach the client.
                var Malzemeler = new List<Utilities.Malzemeler>();

                // Belirli malzemeleri Malzemeler sınıfına ekle
                foreach (var item in result)
                {
                    // Each query row becomes one new object, added in query order.
                    var malzeme1 = new Utilities.Malzemeler();
                    malzeme1.Id = item.MalzemeId;
                    malzeme1.Adi = item.Adi;
                    malzeme1.Kodu = item.Kodu;
                    malzeme1.GrupKodu = item.GrupKodu;
                    malzeme1.Kategori = item.Kategorikodu;
                    malzeme1.AltKategori = item.AltKategorikodu;
                    // Aktif is nullable. An item whose Aktif is null is reported as inactive
                    // rather than failing the whole request.
                    malzeme1.Aktif = item.Aktif ?? false;
                    // Bakiye is null for a material with no document lines, and that is reported
                    // as stock 0.
                    malzeme1.Stok = item.Bakiye is null ? 0 : item.Bakiye.Value;
                    malzeme1.Fiyat1 = item.FiyatS1 is null ? 0 : item.FiyatS1.Value;
                    // The VAT-inclusive list price is FiyatS1 plus FiyatS1/100 times Kdv, and a
                    // missing Kdv counts as 0. For FiyatS1 = 200 and Kdv = 18 the result is 200 +
                    // 2 × 18 = 236. A null FiyatS1 gives 0.
                    malzeme1.Fiyat1Dahil = item.FiyatS1.HasValue ? item.FiyatS1.Value + item.FiyatS1.Value / 100 * (item.Kdv.HasValue ? item.Kdv.Value : 0) : 0;
                    // SatisFiyati is null when no wildcard sale-price row matched, and that gives
                    // 0.
                    malzeme1.FiyatDinamikSatis = item.SatisFiyati is null ? 0 : item.SatisFiyati.Value;
                    // The same formula is applied to the dynamic sale price. SatisFiyati 50 with
                    // Kdv 8 gives 50 + 0.5 × 8 = 54.
                    malzeme1.FiyatDinamikSatisDahil = item.SatisFiyati.HasValue ? item.SatisFiyati.Value + item.SatisFiyati.Value / 100 * (item.Kdv.HasValue ? item.Kdv.Value : 0) : 0;
                    // A null Kdv is reported as a rate of 0, the same default the two price
                    // formulas above use.
                    malzeme1.KdvOran = item.Kdv is null ? 0 : item.Kdv.Value;
                    // Turu receives the display name built in TurAdi, not the numeric type, and an
                    // unmapped type gives an empty string.
                    malzeme1.Turu = item.TurAdi;
                    Malzemeler.Add(malzeme1);
                };

                // hata is set false on this path; the only failure this method handles itself is
                // the authentication early return above.
                var IslemResult = new IslemResultMalzeme<Utilities.Malzemeler[]>
                {
                    action = "Get For Id",
                    controller = "ItemsController",
                    hata = false,
                    mesaj = "Malzeme Kategori Getir Başarılı",
                    Malzemeler = Malzemeler.ToArray()
                };
                // Ok sends the wrapper with HTTP 200 even when the Malzemeler array is empty.
                return Ok(IslemResult);
            }
        }
    }
}
