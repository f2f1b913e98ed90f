/*
 * Returns one stock item, looked up by id within the signed-in user's active company, wrapped in a
 * result envelope. Get first authenticates and receives two database contexts. It then runs a
 * single projection over erp.Malzemeler that adds subqueries for stock balance, barcodes, current
 * list prices, service totals and lookup names. Finally it copies a subset of each projected row
 * into a Malzemeler object. The rows are materialised with ToList while both contexts are still
 * open, so nothing is enumerated after they are disposed.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class ItemsController : ApiController
    {
        /// <summary>
        /// The id matches MalzemeId, and the response always holds an array: empty when no row
        /// passes the type, company and id filters, or more than one entry if several rows match.
        /// </summary>
        public IHttpActionResult Get(int id)
        {
            // The returned object supplies the success flag, the two contexts and the user whose
            // AktifSirket scopes every query below.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Returning here means no query runs and no envelope is built when authentication
            // fails.
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed when the method leaves this block, which happens after
            // the result list has been fully read into memory.
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Each flag gates one computed column. When a flag is false, that column becomes
                // the constant 0 instead of its subquery. All four are true, so every subquery is
                // part of the query.
                bool stokgoster = true;
                bool satisgoster = true;
                bool alisgoster = true;
                bool kdvlisatisgoster = true;

                // Only type codes 0 through 10 pass the filter, which is the same range TurAdi
                // labels. Because of this, TurAdi's empty-string fallback is never reached for
                // rows returned here.
                int[] listelenecekturler = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

                // Bakiye sums AnaMiktari times GirisCikisKodu over the company's document lines
                // for this item. For example, a line with AnaMiktari 10 and code −1 contributes
                // −10. Prices take the first active row whose validity window contains
                // DateTime.Now and whose customer group, subgroup and customer are all "*". Turu 0
                // selects the sales price and Turu 1 the purchase price, and no ordering decides
                // between several matches. HizmetTutari and HizmetTutariKdvli are only summed for
                // types 4 and 9 and are 0 otherwise. Supply codes outside 0–3 give an empty
                // TedarikTuruYazi.
                var result = erp.Malzemeler
                    .Where(malzeme => listelenecekturler.Contains(malzeme.Turu))
                    .Where(malzeme => malzeme.SirketKodu == authResult.User.AktifSirket)
                    .Where(malzeme => malzeme.MalzemeId==id)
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

                        // Son Stok
                        Bakiye = (stokgoster ? (erp.BelgeDetaylari
                            .Where(har => har.SirketKodu == authResult.User.AktifSirket)
                            .Where(har => har.MalzemeId == malzeme.MalzemeId)
                            .Sum(har => har.AnaMiktari * har.GirisCikisKodu))
                            : 0),

                        Brm1Barkodu = erp.MalzemeBarkodlari
                            .Where(bark => bark.MalzemeId == malzeme.MalzemeId &&
                                           bark.BirimSira == 1)
                            .FirstOrDefault()
                            .Barkod,

                        Brm2Barkodu = erp.MalzemeBarkodlari
                            .Where(bark => bark.MalzemeId == malzeme.MalzemeId &&
                                           bark.BirimSira == 2)
                            .FirstOrDefault()
                            .Barkod,

                        SatisFiyati = (satisgoster ? (erp.Fiyatlar
                            .Where(fiy => fiy.MalzemeId == malzeme.MalzemeId &&
                                          fiy.CariGrupKodu == "*" &&
                                          fiy.Turu == 0 &&
                                          fiy.Aktif == true &&
                                          fiy.BaslangicTarihi <= DateTime.Now &&
                                          fiy.BitisTarihi >= DateTime.Now &&
                                          fiy.CariAltGrupKodu == "*" &&
                                          fiy.CariKodu == "*")
                            .FirstOrDefault()
                            .Fiyat) : 0),

                        AlisFiyati = (alisgoster ? (erp.Fiyatlar
                            .Where(fiy => fiy.MalzemeId == malzeme.MalzemeId &&
                                          fiy.CariGrupKodu == "*" &&
                                          fiy.Turu == 1 &&
                                          fiy.Aktif == true &&
                                          fiy.BaslangicTarihi <= DateTime.Now &&
                                          fiy.BitisTarihi >= DateTime.Now &&
                                          fiy.CariAltGrupKodu == "*" &&
                                          fiy.CariKodu == "*")
                            .FirstOrDefault()
                            .Fiyat) : 0),

                        KdvliSatisFiyati = (kdvlisatisgoster ? (erp.Fiyatlar
                            .Where(fiy => fiy.MalzemeId == malzeme.MalzemeId &&
                                          fiy.CariGrupKodu == "*" &&
                                          fiy.Turu == 0 &&
                                          fiy.Aktif == true &&
                                          fiy.BaslangicTarihi <= DateTime.Now &&
                                          fiy.BitisTarihi >= DateTime.Now &&
                                          fiy.CariAltGrupKodu == "*" &&
                                          fiy.CariKodu == "*")
                            .FirstOrDefault()
                            .Fiyat * (1 + malzeme.Kdv / 100)) : 0),

                        TurAdi = (malzeme.Turu == 0 ? "Ticari Malzeme" :
                                  malzeme.Turu == 1 ? "Hammadde" :
                                  malzeme.Turu == 2 ? "Yarı Mamül" :
                                  malzeme.Turu == 3 ? "Mamül" :
                                  malzeme.Turu == 4 ? "Hizmet Kartı" :
                                  malzeme.Turu == 5 ? "Malzeme Sınıfı" :
                                  malzeme.Turu == 6 ? "Malzeme Sınıfı Hizmet" :
                                  malzeme.Turu == 7 ? "Depozitolu Malzeme" :
                                  malzeme.Turu == 8 ? "Hurda Ürün" :
                                  malzeme.Turu == 9 ? "Sarf Malzemesi" :
                                  malzeme.Turu == 10 ? "Taslak Malzeme" : ""),

                        // GTİP
                        GtipKodu = malzeme.GtipKodu,

                        // BOYUTLAR
                        En = malzeme.En,
                        Boy = malzeme.Boy,
                        Yukseklik = malzeme.Yukseklik,

                        // ÖLÇÜ BİRİMİ
                        OlcuBrm = malzeme.OlcuBrm,

                        // EK VERGİLER
                        EkVergiKodu = malzeme.EkVergiKodu,
                        EkVergiOrani = malzeme.EkVergiOrani,

                        // ÜRETİM YERİ
                        UretimYeriUlke = malzeme.UretimYeriUlke,

                        // ETİKET
                        EtiketBolen = malzeme.EtiketBolen,
                        EtiketCarpan = malzeme.EtiketCarpan,

                        // TANIMLAR
                        HizmetTutari = (malzeme.Turu == 4 || malzeme.Turu == 9) ?
                                        erp.BelgeDetaylari
                                            .Where(har => har.SirketKodu == authResult.User.AktifSirket)
                                            .Where(har => har.MalzemeId == malzeme.MalzemeId)
                                            .Sum(har => har.Net * har.GirisCikisKodu) : 0,

                        HizmetTutariKdvli = (malzeme.Turu == 4 || malzeme.Turu == 9) ?
                                        erp.BelgeDetaylari
                                            .Where(har => har.SirketKodu == authResult.User.AktifSirket)
                                            .Where(har => har.MalzemeId == malzeme.MalzemeId)
                                            .Sum(har => har.GenelTutar * har.GirisCikisKodu) : 0,

                        // HKS
                        HksUrunCinsi = erp.HksUrunCinsleri
                            .Where(bark => bark.HksId == malzeme.HksUrunCinsId)
                            .FirstOrDefault()
                            .Adi,

                        ProjeKodu = erp.ProjeKodlari
                            .Where(bark => bark.Id == malzeme.ProjeId)
                            .FirstOrDefault()
                            .Kodu,

                        ProjeAdi = erp.ProjeKodlari
                            .Where(bark => bark.Id == malzeme.ProjeId)
                            .FirstOrDefault()
                            .Adi,

                        UreticiKodu = malzeme.UreticiKodu,

                        // SATIN ALMA
                        TedarikTuruYazi = (malzeme.TedarikTuru == 0 ? "Termin İle Satın Alma" :
                                           malzeme.TedarikTuru == 1 ? "Üretim İmalat ile " :
                                           malzeme.TedarikTuru == 2 ? "Fason" :
                                           malzeme.TedarikTuru == 3 ? "Diğer" : ""),

                        // FİYATLAR
                        malzeme.FiyatS1,
                        malzeme.FiyatS2,
                        malzeme.FiyatS3,

                        malzeme.FiyatA1,
                        malzeme.FiyatA2,
                        malzeme.FiyatA3,

                        malzeme.FiyatM1,

                        // YETKİ KODU
                        malzeme.YetkiKodu,
                    }).ToList();

                // Holds the mapped rows. Only the fields assigned below reach the response; the
                // other projected columns stay in the anonymous result.
                List<Malzemeler> listItms = new();
                // Usually one iteration, since the query filters on a single MalzemeId, but the
                // loop maps however many rows came back.
                foreach (var c in result)
                {
                    // Nullable numbers become 0 rather than throwing on the casts. The
                    // VAT-inclusive prices add price/100 × Kdv, so FiyatS1 100 with Kdv 18 gives
                    // 100 + 1 × 18 = 118. A null Kdv counts as 0, which makes each Dahil value
                    // equal to its base price. Aktif uses GetValueOrDefault, so a null flag maps
                    // to false.
                    Malzemeler itms = new()
                    {
                        Id = c.MalzemeId,
                        Adi = c.Adi,
                        Kodu = c.Kodu,
                        GrupKodu = c.GrupKodu,
                        Kategori = c.Kategorikodu,
                        AltKategori = c.AltKategorikodu,
                        Aktif = c.Aktif.GetValueOrDefault(),
                        Stok = (c.Bakiye == null) ? 0 : (decimal)(c.Bakiye),
                        Fiyat1 = (c.FiyatS1 == null) ? 0 : (decimal)(c.FiyatS1),
                        Fiyat1Dahil = (c.FiyatS1 == null) ? 0 : (decimal)((decimal)c.FiyatS1 + ((decimal)c.FiyatS1 / 100 * (decimal)(c.Kdv == null ? 0 : c.Kdv))),
                        FiyatDinamikSatis = (c.SatisFiyati == null) ? 0 : (decimal)(c.SatisFiyati),
                        FiyatDinamikSatisDahil = (c.SatisFiyati == null) ? 0 : (decimal)((decimal)c.SatisFiyati + ((decimal)c.SatisFiyati / 100 * (decimal)(c.Kdv == null ? 0 : c.Kdv))),
                        KdvOran = (c.Kdv == null) ? 0 : (decimal)(c.Kdv),
                        Turu = c.TurAdi
                    };
                    // Order in the array follows the order the query returned the rows.
                    listItms.Add(itms);
                }

                // The envelope reports hata false and the success message even when the array is
                // empty, so callers must check the array length to detect a missing item.
                var resultx = new IslemResultMalzeme<Malzemeler[]>()
                {
                    action = "Get For Id",
                    controller = "ItemsController",
                    hata = false,
                    mesaj = "Malzeme tek Getir Başarılı",
                    Malzemeler = listItms.ToArray()
                };
                // Ok sends HTTP 200 with the envelope as the body. This happens inside the using
                // block, but the data is already in memory, so disposing the contexts afterwards
                // does not affect serialisation.
                return Ok(resultx);
            }
        }

    }
}
