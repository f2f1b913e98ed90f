/*
 * Serves the company's active service cards (item type 4) as view models over Web API.
 * Authentication supplies the user and two ERP database contexts. One LINQ query filters the items
 * and adds stock, barcode, price and income/expense figures through correlated subqueries. The
 * results are loaded into memory, mapped to HizmetViewModel with tax-inclusive prices, and
 * returned in an IslemResultMalzeme envelope.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;


namespace RenraLix.Controllers
{
    public partial class ItemsController : ApiController
    {

        public IHttpActionResult GetHizmetKartlari()
        {
            // The result carries the user and both contexts; on failure the method returns the
            // error response at once, before any database work.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);


            using (var ErpSistem = auth.ErpSistem)
            using (var Erp = auth.Erp)
            {
                
                Kullanicilar user = auth.User;
              
                // When a flag is true, the projection computes that column with a subquery; when
                // it is false, the column is 0. All four are true here.
                bool stokgoster = true;
                bool satisgoster = true;
                bool alisgoster = true;
                bool kdvlisatisgoster = true;
                // Only type 4 passes the filter, so TurAdi always resolves to "Hizmet Kartı" for
                // returned rows.
                int[] listelenecekturler = new int[1] { 4 };
                // Document-line type codes counted as income (gelirTurleri) or expense
                // (giderTurleri); a null line type becomes 0, which is in neither list, so that
                // line is excluded.
                short[] gelirTurleri = { 7, 8, 9 };
                short[] giderTurleri = { 1, 4 };

                // Rows must belong to the user's active company and have Aktif == true. Every
                // subquery below is translated into this single SQL statement rather than run per
                // item.
                var _Item = Erp.Malzemeler.Where(malzeme => listelenecekturler.Contains(malzeme.Turu) && malzeme.SirketKodu == user.AktifSirket && (malzeme.Aktif == true))
                .Select(malzeme => new
                {
                    Aciklama1 = malzeme.Aciklama1,
                    Aciklama2 = malzeme.Aciklama2,
                    Adi = malzeme.Adi,
                    Adi2 = malzeme.Adi2,
                    Adi3 = malzeme.Adi3,
                    AlisKdv = malzeme.AlisKdv,
                    AltKategorikodu = malzeme.AltKategorikodu,
                    Brm1 = malzeme.Brm1,
                    Brm2 = malzeme.Brm2,
                    Brm2Carpan = malzeme.Brm2Carpan,
                    Brm3Carpan = malzeme.Brm3Carpan,
                    GrupKodu = malzeme.GrupKodu,
                    Kategorikodu = malzeme.Kategorikodu,
                    Kdv = malzeme.Kdv,
                    Kodu = malzeme.Kodu,
                    MalzemeId = malzeme.MalzemeId,
                    MuhasebeHesapAlis = malzeme.MuhasebeHesapAlis,
                    MuhasebeHesapAlisKdv = malzeme.MuhasebeHesapAlisKdv,
                    MuhasebeHesapDiger = malzeme.MuhasebeHesapDiger,
                    MuhasebeHesapSatis = malzeme.MuhasebeHesapSatis,
                    MuhasebeHesapSatisKdv = malzeme.MuhasebeHesapSatisKdv,
                    OdemeKodu = malzeme.OdemeKodu,
                    Ozelkod1 = malzeme.Ozelkod1,
                    Ozelkod2 = malzeme.Ozelkod2,
                    Ozelkod3 = malzeme.Ozelkod3,
                    Ozelkod4 = malzeme.Ozelkod4,
                    Ozelkod5 = malzeme.Ozelkod5,
                    StokDurmaGunSayisi = malzeme.StokDurmaGunSayisi,
                    Turu = malzeme.Turu,
                    Aktif = malzeme.Aktif,
                    MalzemeSinifId = malzeme.MalzemeSinifId,
                    TurAdi = malzeme.Turu == 0 ? "Ticari Malzeme" : malzeme.Turu == 1 ? "Hammadde" : malzeme.Turu == 2 ? "Yarı Mamül" : malzeme.Turu == 3 ? "Mamül" : malzeme.Turu == 4 ? "Hizmet Kartı" : malzeme.Turu == 5 ? "Malzeme Sınıfı" : malzeme.Turu == 6 ? "Malzeme Sınıfı Hizmet" : malzeme.Turu == 7 ? "Depozitolu Malzeme" : malzeme.Turu == 8 ? "Hurda Ürün" : malzeme.Turu == 9 ? "Sarf Malzemesi" : malzeme.Turu == 10 ? "Taslak Malzeme" : "",

                    Bakiye = stokgoster == true ? Erp.BelgeDetaylari.Where(har => har.SirketKodu == user.AktifSirket && har.MalzemeId == malzeme.MalzemeId).Sum(har => (decimal?)(har.AnaMiktari * (decimal?)har.GirisCikisKodu)) : 0,
                    Brm1Barkodu = Erp.MalzemeBarkodlari.Where(bark => bark.MalzemeId == malzeme.MalzemeId && bark.BirimSira == 1).FirstOrDefault().Barkod,
                    Brm2Barkodu = Erp.MalzemeBarkodlari.Where(bark => bark.MalzemeId == malzeme.MalzemeId && bark.BirimSira == 2).FirstOrDefault().Barkod,

                    SatisFiyati = satisgoster == true ? Erp.Fiyatlar.Where(fiy => fiy.MalzemeId == malzeme.MalzemeId && fiy.CariGrupKodu == "*" && fiy.Turu == 0 && fiy.Aktif == true && fiy.BaslangicTarihi <= DateTime.Now && fiy.BitisTarihi >= DateTime.Now && fiy.CariAltGrupKodu == "*" && fiy.CariKodu == "*").FirstOrDefault().Fiyat : 0,

                    AlisFiyati = alisgoster == true ? Erp.Fiyatlar.Where(fiy => fiy.MalzemeId == malzeme.MalzemeId && fiy.CariGrupKodu == "*" && fiy.Turu == 1 && fiy.Aktif == true && fiy.BaslangicTarihi <= DateTime.Now && fiy.BitisTarihi >= DateTime.Now && fiy.CariAltGrupKodu == "*" && fiy.CariKodu == "*").FirstOrDefault().Fiyat : 0,
                    KdvliSatisFiyati = kdvlisatisgoster == true ? Erp.Fiyatlar.Where(fiy => fiy.MalzemeId == malzeme.MalzemeId && fiy.CariGrupKodu == "*" && fiy.Turu == 0 && fiy.Aktif == true && fiy.BaslangicTarihi <= DateTime.Now && fiy.BitisTarihi >= DateTime.Now && fiy.CariAltGrupKodu == "*" && fiy.CariKodu == "*").FirstOrDefault().Fiyat * (1 + (malzeme.Kdv / 100)) : 0,


                    GiderTutari = Erp.BelgeDetaylari.Where(har => har.SirketKodu == user.AktifSirket && har.MalzemeId == malzeme.MalzemeId && har.GirisCikisKodu != 0 && giderTurleri.Contains(har.Turu ?? 0)).Sum(har => har.Net) ?? 0,
                    GelirTutari = Erp.BelgeDetaylari.Where(har => har.SirketKodu == user.AktifSirket && har.MalzemeId == malzeme.MalzemeId && har.GirisCikisKodu != 0 && gelirTurleri.Contains(har.Turu ?? 0)).Sum(har => har.Net) ?? 0,

                    FiyatS1 = malzeme.FiyatS1,
                    FiyatS2 = malzeme.FiyatS2,
                    FiyatS3 = malzeme.FiyatS3,
                    FiyatA1 = malzeme.FiyatA1,
                    FiyatA2 = malzeme.FiyatA2,
                    FiyatA3 = malzeme.FiyatA3,
                    FiyatM1 = malzeme.FiyatM1,
                    YetkiKodu = malzeme.YetkiKodu,

                });

                
                // The list stays empty when no item matches, giving an empty array in the
                // response.
                var veriListesi = new List<Models.Malzeme.HizmetViewModel>();

                // ToList executes the query once; the mapping below then runs in memory.
                foreach (var m in _Item.ToList())
                {
                    var veri = new Models.Malzeme.HizmetViewModel();
                    veri.Id = m.MalzemeId;
                    veri.Adi = m.Adi;
                    veri.Kodu = m.Kodu;
                    veri.GrupKodu = m.GrupKodu;
                    veri.Kategori = m.Kategorikodu;
                    veri.AltKategori = m.AltKategorikodu;
                    // Aktif cannot be null here because the query kept only rows with Aktif ==
                    // true.
                    veri.Aktif = m.Aktif.Value;
                    // Bakiye sums quantity times GirisCikisKodu as decimal?, so an item with no
                    // document lines yields null, which becomes 0 here.
                    veri.Stok = m.Bakiye == null ? 0 : m.Bakiye.Value;
                    veri.Fiyat1 = m.FiyatS1 == null ? 0 : m.FiyatS1.Value;
                    // Adds VAT as price/100 times rate; a missing rate counts as 0. Example:
                    // FiyatS1 200 and Kdv 18 give 200 + 2 × 18 = 236.
                    veri.Fiyat1Dahil = m.FiyatS1 == null ? 0 : m.FiyatS1.Value + ((m.FiyatS1.Value / 100) * (m.Kdv == null ? 0 : m.Kdv.Value));

                    // SatisFiyati is the first active sales price (Turu 0) whose validity range
                    // covers the current time and whose customer group, subgroup and code are all
                    // "*". It is null when no such price exists.
                    veri.FiyatDinamikSatis = m.SatisFiyati == null ? 0 : m.SatisFiyati.Value;
                    // Same VAT formula as Fiyat1Dahil. Example: 50 with Kdv 8 gives 50 + 0.5 × 8 =
                    // 54.
                    veri.FiyatDinamikSatisDahil = m.SatisFiyati == null ? 0 : m.SatisFiyati.Value + ((m.SatisFiyati.Value / 100) * (m.Kdv == null ? 0 : m.Kdv.Value));
                    veri.KdvOran = m.Kdv == null ? 0 : m.Kdv.Value;

                    veri.Turu = m.TurAdi;
                    // Both totals sum Net over the item's lines with a nonzero GirisCikisKodu and
                    // a matching type list. They fall back to 0 in the query when nothing matches.
                    veri.GiderTutari = m.GiderTutari;
                    veri.GelirTutari = m.GelirTutari;
                    

                    veriListesi.Add(veri);
                }

                IslemResultMalzeme<Models.Malzeme.HizmetViewModel[]> islemsonuc = new IslemResultMalzeme<Models.Malzeme.HizmetViewModel[]>()
                {
                    action = "Get All Items",
                    controller = "ItemsController",
                    hata = false,
                    mesaj = "Malzemeler Getir Başarılı",
                    Malzemeler = veriListesi.ToArray()

                };
                return Ok(islemsonuc);
            }
        }
    }
}
