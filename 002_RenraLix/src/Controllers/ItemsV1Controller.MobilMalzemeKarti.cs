/*
 * Serves one material card, looked up by id, to a mobile client as a list of Malzemeler objects.
 * Authentication runs first and supplies the database context, the user and the company. A single
 * LINQ query then filters the material by company, type and id and computes the stock balance, the
 * dated prices and the project lookups inside its projection. Each projected row is copied into a
 * Malzemeler with null numbers turned into zero, and the context is disposed in the finally block
 * once the list is built.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class ItemsV1Controller : ApiController
    {       
        /// <summary>
        /// Returns 200 with a list of the matching rows. The list is empty when the id does not
        /// exist, belongs to another company, or has type 4, 5 or 6.
        /// </summary>
        public IHttpActionResult GetMobilErp(int id)
        {
            // The result carries Erp, User and Company. The failure path returns before the try
            // block, so the finally block does not run for it.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            var erp = authResult.Erp;
            try
            {
                // Authentication can succeed without a user. In that case the call answers 400,
                // and the finally block still disposes the context.
                if (authResult.User == null)
                {
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                }
                // All four flags are true, so each conditional in the projection takes its query
                // branch. Setting one to false makes that field a constant 0 instead.
                var stokgoster = true;
                var satisgoster = true;
                var alisgoster = true;
                var kdvlisatisgoster = true;

                // Type codes 4, 5 and 6 are left out. TurAdi below still names them, but rows of
                // those types never reach it through this filter.
                var listelenecekturler = new int[] { 0, 1, 2, 3, 7, 8, 9, 10 };

                // Bakiye sums AnaMiktari times GirisCikisKodu over the company's document lines
                // for this material. For example, rows of 10 × 1 and 4 × -1 give 6. The cast to
                // decimal? lets the sum be null when there are no lines, and the loop handles that
                // null. SatisFiyati and AlisFiyati take the first active price row of Turu 0 and
                // Turu 1 respectively. That row must have "*" for the customer code, group and
                // subgroup, and a date range that covers the current time. KdvliSatisFiyati
                // multiplies the sale price by (1 + Kdv / 100), so a price of 100 with Kdv 20
                // gives 120.
                var q = from malzeme in erp.Malzemeler
                        where listelenecekturler.Contains(malzeme.Turu)
                        && malzeme.SirketKodu == authResult.Company.SirketKodu
                        && malzeme.MalzemeId == id
                        select new
                        {
                            // The members from here up to Bakiye are copied straight from the
                            // material row. The computed and lookup members follow them.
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
                            Bakiye = stokgoster ? erp.BelgeDetaylari.Where(har => har.SirketKodu == authResult.Company.SirketKodu
                                              && har.MalzemeId == malzeme.MalzemeId).Sum(har => (decimal?)har.AnaMiktari * har.GirisCikisKodu) : 0,
                            Brm1Barkodu = erp.MalzemeBarkodlari.Where(bark => bark.MalzemeId == malzeme.MalzemeId && bark.BirimSira == 1).FirstOrDefault().Barkod,
                            SatisFiyati = satisgoster ? erp.Fiyatlar.Where(fiy => fiy.MalzemeId == malzeme.MalzemeId
                                  && fiy.CariGrupKodu == "*"
                                  && fiy.Turu == 0
                                  && fiy.Aktif == true
                                  && fiy.BaslangicTarihi <= DateTime.Now
                                  && fiy.BitisTarihi >= DateTime.Now
                                  && fiy.CariAltGrupKodu == "*"
                                  && fiy.CariKodu == "*").FirstOrDefault().Fiyat : 0,

                            AlisFiyati = alisgoster ? erp.Fiyatlar.Where(fiy => fiy.MalzemeId == malzeme.MalzemeId
                                  && fiy.CariGrupKodu == "*"
                                  && fiy.Turu == 1
                                  && fiy.Aktif == true
                                  && fiy.BaslangicTarihi <= DateTime.Now
                                  && fiy.BitisTarihi >= DateTime.Now
                                  && fiy.CariAltGrupKodu == "*"
                                  && fiy.CariKodu == "*").FirstOrDefault().Fiyat : 0,

                            KdvliSatisFiyati = kdvlisatisgoster ? erp.Fiyatlar.Where(fiy => fiy.MalzemeId == malzeme.MalzemeId
                                  && fiy.CariGrupKodu == "*"
                                  && fiy.Turu == 0
                                  && fiy.Aktif == true
                                  && fiy.BaslangicTarihi <= DateTime.Now
                                  && fiy.BitisTarihi >= DateTime.Now
                                  && fiy.CariAltGrupKodu == "*"
                                  && fiy.CariKodu == "*").FirstOrDefault().Fiyat * (1 + malzeme.Kdv / 100) : 0,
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
                                     malzeme.Turu == 10 ? "Taslak Malzeme" : "",
                            GtipKodu = malzeme.GtipKodu,
                            En = malzeme.En,
                            Boy = malzeme.Boy,
                            Yukseklik = malzeme.Yukseklik,
                            OlcuBrm = malzeme.OlcuBrm,
                            EkVergiKodu = malzeme.EkVergiKodu,
                            EkVergiOrani = malzeme.EkVergiOrani,
                            UretimYeriUlke = malzeme.UretimYeriUlke,
                            EtiketBolen = malzeme.EtiketBolen,
                            EtiketCarpan = malzeme.EtiketCarpan,
                            ProjeKodu = erp.ProjeKodlari.Where(bark => bark.Id == malzeme.ProjeId).FirstOrDefault().Kodu,
                            ProjeAdi = erp.ProjeKodlari.Where(bark => bark.Id == malzeme.ProjeId).FirstOrDefault().Adi,
                            UreticiKodu = malzeme.UreticiKodu,
                            TedarikTuruYazi = malzeme.TedarikTuru == 0 ? "Termin İle Satın Alma" :
                                              malzeme.TedarikTuru == 1 ? "Üretim İmalat ile " :
                                              malzeme.TedarikTuru == 2 ? "Fason" :
                                              malzeme.TedarikTuru == 3 ? "Diğer" : "",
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
                            malzeme.YetkiKodu
                        };
                // Only a subset of the projected members is carried into the response object.
                // Barcode, project, dimension and account fields are read by the query but not
                // copied here.
                var liste = new List<Malzemeler>();
                foreach (var i in q.ToList())
                {

                    Malzemeler eklenecek = new Malzemeler();
                    eklenecek.Id = i.MalzemeId;
                    eklenecek.Adi = i.Adi;
                    eklenecek.Kodu = i.Kodu;
                    eklenecek.GrupKodu = i.GrupKodu;
                    eklenecek.Kategori = i.Kategorikodu;
                    eklenecek.AltKategori = i.AltKategorikodu;
                    eklenecek.Aktif = (bool)i.Aktif;
                    // A null Bakiye, meaning no document lines, becomes a stock of 0 rather than
                    // failing the cast.
                    eklenecek.Stok = i.Bakiye == null ? 0 : (decimal)i.Bakiye;
                    // The fixed price columns FiyatS1 to FiyatS5 and FiyatA1 to FiyatA5 come from
                    // the material row itself. A null value is stored as 0.
                    eklenecek.Fiyat1 = i.FiyatS1 == null ? 0 : (decimal)i.FiyatS1;
                    eklenecek.Fiyat2 = i.FiyatS2 == null ? 0 : (decimal)i.FiyatS2;
                    eklenecek.Fiyat3 = i.FiyatS3 == null ? 0 : (decimal)i.FiyatS3;
                    eklenecek.Fiyat4 = i.FiyatS4 == null ? 0 : (decimal)i.FiyatS4;
                    eklenecek.Fiyat5 = i.FiyatS5 == null ? 0 : (decimal)i.FiyatS5;
                    // This is the dated sale price from the price table, unlike the fixed FiyatS
                    // columns. It is 0 when no price row matches today.
                    eklenecek.FiyatDinamikSatis = i.SatisFiyati == null ? 0 : (decimal)i.SatisFiyati;
                    eklenecek.FiyatA1 = i.FiyatA1 == null ? 0 : (decimal)i.FiyatA1;
                    eklenecek.FiyatA2 = i.FiyatA2 == null ? 0 : (decimal)i.FiyatA2;
                    eklenecek.FiyatA3 = i.FiyatA3 == null ? 0 : (decimal)i.FiyatA3;
                    eklenecek.FiyatA4 = i.FiyatA4 == null ? 0 : (decimal)i.FiyatA4;
                    eklenecek.FiyatA5 = i.FiyatA5 == null ? 0 : (decimal)i.FiyatA5;
                    // Kdv and AlisKdv are the sale and purchase tax rates as stored. A null rate
                    // is sent as 0.
                    eklenecek.KdvOran = i.Kdv == null ? 0 : (decimal)i.Kdv;
                    eklenecek.AlisKdvOran = i.AlisKdv == null ? 0 : (decimal)i.AlisKdv;
                    // Turu receives the text name from TurAdi, while Tur below receives the
                    // numeric code. The naming is the reverse of the projection's members.
                    eklenecek.Turu = i.TurAdi;
                    eklenecek.Tur = i.Turu;
                    liste.Add(eklenecek);
                };
                // The list has already been materialized, so the response does not depend on the
                // context that the finally block disposes.
                return Ok(liste.ToList());
            }
            finally
            {
                // The context is disposed on every path that entered the try block. This includes
                // the 400 response and any exception thrown by the query.
                if (erp != null) erp.Dispose();
            }
        }
    }
}
