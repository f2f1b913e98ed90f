/*
 * Serves an HTTP GET that lists the items of the caller's active company from the ERP data
 * context. It authenticates the request first and returns the helper's error response if that
 * fails. On success it queries Malzemeler with per-row subqueries for stock balance, barcodes,
 * prices and display labels, and materialises the rows with ToList. It then maps each row onto a
 * Malzemeler object inside an IslemResultMalzeme envelope and returns it with Ok, disposing both
 * contexts from the authentication result when the action ends.
 */
using Newtonsoft.Json;
using RenraLix.Helpers;
using RenraLix.Utilities;
using System;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class ItemsController : ApiController
    {
        /// <summary>
        /// Result envelope of the item actions: hata tells failure, mesaj carries the message.
        /// </summary>
        public class IslemResultMalzeme
        {
            /// <summary>
            /// Names the controller that built the envelope; Get sets it to "ItemsController".
            /// </summary>
            public string controller { get; set; }
            /// <summary>
            /// Names the action that produced the envelope; Get sets it to "Get All Items".
            /// </summary>
            public string action { get; set; }
            /// <summary>
            /// In the shown code this envelope is only built on the success path, so Get always
            /// sets this to false; authentication failures return a different response instead.
            /// </summary>
            public bool hata { get; set; }
            /// <summary>
            /// Get fills this with a fixed success text.
            /// </summary>
            public string mesaj { get; set; }
        }
        /// <summary>
        /// Typed form of the envelope, which also carries the items in Malzemeler.
        /// </summary>
        public class IslemResultMalzeme<T> : IslemResultMalzeme
        {
            /// <summary>
            /// Get closes T as an array of Malzemeler, with one element per item row that passed
            /// the filter.
            /// </summary>
            public T Malzemeler { get; set; }
        }

        /// <summary>
        /// Returns the active items of the user's active company as one JSON envelope. It returns
        /// early if authentication fails, so no database work happens for unauthenticated calls.
        /// </summary>
        public IHttpActionResult Get()
        {
            // Authenticates the request and prepares the ERP contexts; the result carries the
            // user, both contexts and the success flag used below.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Stops before touching the database when authentication did not succeed.
            if (!authResult.IsSuccess)
            {
                // Converts the failed result into the helper's own error response, not an
                // IslemResultMalzeme envelope.
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts belong to this action and are disposed when the block exits, so the
            // query must be materialised (ToList) inside the block.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The user's AktifSirket scopes the item filter and every balance subquery below
                // to one company.
                var userLevel = authResult.User;
                // All tables queried below (Malzemeler, BelgeDetaylari, MalzemeBarkodlari,
                // Fiyatlar and the lookup tables) come from this one context.
                var erpLevel = authResult.Erp;

                // All four flags are set to true here, so the stock, sale, purchase and
                // VAT-inclusive price conditionals in the projection each run their query and
                // never take the 0 branch.
                bool stokgoster = true, satisgoster = true, alisgoster = true, kdvlisatisgoster = true;
                // Only items whose Turu is one of these codes are listed; code 4 is not among
                // them, so rows of that type are filtered out before the projection.
                int[] listelenecekturler = { 0, 1, 2, 3, 5, 6, 7, 8, 9, 10 };

                // An item passes only if its Turu is in the list, its SirketKodu equals the user's
                // AktifSirket and Aktif is true. Bakiye sums AnaMiktari × GirisCikisKodu over that
                // company's BelgeDetaylari rows for the item, so rows (10, 1) and (4, -1) give 6.
                // Sale (Turu 0) and purchase (Turu 1) prices come from the first active Fiyatlar
                // row whose three cari codes are "*" and whose date range includes DateTime.Now.
                // KdvliSatisFiyati multiplies the sale price by 1 + Kdv/100, so 100 with Kdv 18
                // gives 118. Null or zero unit multipliers and divisors become 1.
                var malzemeler = erpLevel.Malzemeler.Where(malzeme =>
                    listelenecekturler.Contains(malzeme.Turu) &&
                    malzeme.SirketKodu == userLevel.AktifSirket &&
                    malzeme.Aktif == true)
                    .Select(malzeme => new
                    {
                        malzeme.Aciklama1,
                        malzeme.Aciklama2,
                        malzeme.Adi,
                        malzeme.Adi2,
                        malzeme.Adi3,
                        malzeme.AlisKdv,
                        malzeme.AltKategorikodu,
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
                        Bakiye = (stokgoster) ? erpLevel.BelgeDetaylari.Where(har =>
                            har.SirketKodu == userLevel.AktifSirket &&
                            har.MalzemeId == (int?)malzeme.MalzemeId).Sum(har =>
                            har.AnaMiktari * har.GirisCikisKodu) : 0,
                        Brm1Barkodu = erpLevel.MalzemeBarkodlari.Where(bark =>
                            bark.MalzemeId == (int?)malzeme.MalzemeId &&
                            bark.BirimSira == (int?)1).FirstOrDefault().Barkod,
                        Brm2Barkodu = erpLevel.MalzemeBarkodlari.Where(bark =>
                            bark.MalzemeId == (int?)malzeme.MalzemeId &&
                            bark.BirimSira == (int?)2).FirstOrDefault().Barkod,
                        SatisFiyati = (satisgoster) ? erpLevel.Fiyatlar.Where(fiy =>
                            fiy.MalzemeId == (int?)malzeme.MalzemeId &&
                            fiy.CariGrupKodu == "*" &&
                            fiy.Turu == (int?)0 &&
                            fiy.Aktif == (bool?)true &&
                            fiy.BaslangicTarihi <= DateTime.Now &&
                            fiy.BitisTarihi >= DateTime.Now &&
                            fiy.CariAltGrupKodu == "*" &&
                            fiy.CariKodu == "*").FirstOrDefault().Fiyat : 0,
                        AlisFiyati = (alisgoster) ? erpLevel.Fiyatlar.Where(fiy =>
                            fiy.MalzemeId == (int?)malzeme.MalzemeId &&
                            fiy.CariGrupKodu == "*" &&
                            fiy.Turu == (int?)1 &&
                            fiy.Aktif == (bool?)true &&
                            fiy.BaslangicTarihi <= DateTime.Now &&
                            fiy.BitisTarihi >= DateTime.Now &&
                            fiy.CariAltGrupKodu == "*" &&
                            fiy.CariKodu == "*").FirstOrDefault().Fiyat : 0,
                        KdvliSatisFiyati = (kdvlisatisgoster) ? erpLevel.Fiyatlar.Where(fiy =>
                            fiy.MalzemeId == (int?)malzeme.MalzemeId &&
                            fiy.CariGrupKodu == "*" &&
                            fiy.Turu == (int?)0 &&
                            fiy.Aktif == (bool?)true &&
                            fiy.BaslangicTarihi <= DateTime.Now &&
                            fiy.BitisTarihi >= DateTime.Now &&
                            fiy.CariAltGrupKodu == "*" &&
                            fiy.CariKodu == "*").FirstOrDefault().Fiyat *
                            (1 + (malzeme.Kdv / (decimal?)100)) : 0,
                        TurAdi = (malzeme.Turu == (int?)0) ? "Ticari Malzeme" :
                            (malzeme.Turu == (int?)1) ? "Hammadde" :
                            (malzeme.Turu == (int?)2) ? "Yarı Mamül" :
                            (malzeme.Turu == (int?)3) ? "Mamül" :
                            (malzeme.Turu == (int?)4) ? "Hizmet Kartı" :
                            (malzeme.Turu == (int?)5) ? "Malzeme Sınıfı" :
                            (malzeme.Turu == (int?)6) ? "Malzeme Sınıfı Hizmet" :
                            (malzeme.Turu == (int?)7) ? "Depozitolu Malzeme" :
                            (malzeme.Turu == (int?)8) ? "Hurda Ürün" :
                            (malzeme.Turu == (int?)9) ? "Sarf Malzemesi" :
                            (malzeme.Turu == (int?)10) ? "Taslak Malzeme" : "",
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
                        HizmetTutari = ((malzeme.Turu == (int?)4) || (malzeme.Turu == (int?)9)) ?
                            erpLevel.BelgeDetaylari.Where(har =>
                                har.SirketKodu == userLevel.AktifSirket &&
                                har.MalzemeId == (int?)malzeme.MalzemeId).Sum(har =>
                                har.Net * har.GirisCikisKodu) : 0,
                        HizmetTutariKdvli = ((malzeme.Turu == (int?)4) || (malzeme.Turu == (int?)9)) ?
                            erpLevel.BelgeDetaylari.Where(har =>
                                har.SirketKodu == userLevel.AktifSirket &&
                                har.MalzemeId == (int?)malzeme.MalzemeId).Sum(har =>
                                har.GenelTutar * har.GirisCikisKodu) : 0,
                        HksUrunCinsi = erpLevel.HksUrunCinsleri.Where(bark =>
                            bark.HksId == malzeme.HksUrunCinsId).FirstOrDefault().Adi,
                        ProjeKodu = erpLevel.ProjeKodlari.Where(bark =>
                            bark.Id == (int?)malzeme.ProjeId).FirstOrDefault().Kodu,
                        ProjeAdi = erpLevel.ProjeKodlari.Where(bark =>
                            bark.Id == (int?)malzeme.ProjeId).FirstOrDefault().Adi,
                        malzeme.UreticiKodu,
                        TedarikTuruYazi = (malzeme.TedarikTuru == (int?)0) ? "Termin İle Satın Alma"
                            : (malzeme.TedarikTuru == (int?)1) ? "Üretim İmalat ile "
                            : (malzeme.TedarikTuru == (int?)2) ? "Fason"
                            : (malzeme.TedarikTuru == (int?)3) ? "Diğer" : "",
                        malzeme.FiyatS1,
                        malzeme.FiyatS2,
                        malzeme.FiyatS3,
                        malzeme.FiyatS4,
                        malzeme.FiyatS5,
                        malzeme.FiyatA1,
                        malzeme.FiyatA2,
                        malzeme.FiyatA3,
                        malzeme.FiyatA4,
                        malzeme.FiyatA5,
                        malzeme.FiyatM1,
                        malzeme.YetkiKodu,
                        malzeme.Brm1,
                        malzeme.Brm2,
                        malzeme.Brm3,
                        malzeme.Brm4,
                        Brm2Carpan = (malzeme.Brm2Carpan == null || malzeme.Brm2Carpan == 0) ? 1 : malzeme.Brm2Carpan.Value,
                        Brm2Bolen = (malzeme.Brm2Bolen == null || malzeme.Brm2Bolen == 0) ? 1 : malzeme.Brm2Bolen.Value,
                        Brm3Carpan = (malzeme.Brm3Carpan == null || malzeme.Brm3Carpan == 0) ? 1 : malzeme.Brm3Carpan.Value,
                        Brm3Bolen = (malzeme.Brm3Bolen == null || malzeme.Brm3Bolen == 0) ? 1 : malzeme.Brm3Bolen.Value,
                        Brm4Carpan = (malzeme.Brm4Carpan == null || malzeme.Brm4Carpan == 0) ? 1 : malzeme.Brm4Carpan.Value,
                        Brm4Bolen = (malzeme.Brm4Bolen == null || malzeme.Brm4Bolen == 0) ? 1 : malzeme.Brm4Bolen.Value
                    }).ToList();

                // This mapping runs in memory over the list produced above. Null Bakiye, prices
                // and Kdv become 0 through ??. Aktif.Value cannot be null, because the filter kept
                // only rows with Aktif true. Turu receives the TurAdi label: the text for codes 0
                // to 10, or an empty string for any other code. Brm1Carpan is fixed at 1. Each of
                // Brm2 to Brm4 Carpan is the multiplier divided by the divisor, so 12 and 3 give
                // 4. The divisor is never zero, because null or zero values were replaced with 1
                // earlier.
                IslemResultMalzeme<Malzemeler[]> result = new IslemResultMalzeme<Malzemeler[]>
                {
                    action = "Get All Items",
                    controller = "ItemsController",
                    hata = false,
                    mesaj = "Malzemeler Getir Başarılı",
                    Malzemeler = malzemeler.Select(o => new Malzemeler
                    {
                        Id = o.MalzemeId,
                        Adi = o.Adi,
                        Kodu = o.Kodu,
                        GrupKodu = o.GrupKodu,
                        Kategori = o.Kategorikodu,
                        AltKategori = o.AltKategorikodu,
                        Aktif = o.Aktif.Value,
                        Stok = o.Bakiye ?? 0,
                        Fiyat1 = o.FiyatS1 ?? 0,
                        Fiyat2 = o.FiyatS2 ?? 0,
                        Fiyat3 = o.FiyatS3 ?? 0,
                        Fiyat4 = o.FiyatS4 ?? 0,
                        Fiyat5 = o.FiyatS5 ?? 0,
                        FiyatDinamikSatis = o.SatisFiyati ?? 0,
                        FiyatA1 = o.FiyatA1 ?? 0,
                        FiyatA2 = o.FiyatA2 ?? 0,
                        FiyatA3 = o.FiyatA3 ?? 0,
                        FiyatA4 = o.FiyatA4 ?? 0,
                        FiyatA5 = o.FiyatA5 ?? 0,
                        KdvOran = o.Kdv ?? 0,
                        Turu = o.TurAdi,
                        Brm1 = o.Brm1,
                        Brm2 = o.Brm2,
                        Brm3 = o.Brm3,
                        Brm4 = o.Brm4,
                        Brm1Carpan = 1,
                        Brm2Carpan = o.Brm2Carpan / o.Brm2Bolen,
                        Brm3Carpan = o.Brm3Carpan / o.Brm3Bolen,
                        Brm4Carpan = o.Brm4Carpan / o.Brm4Bolen
                    }).ToArray()
                };

                // Returns HTTP 200 with the envelope, and the item array sits in Malzemeler.
                return Ok(result);
            }
        }
    }
}
