/*
 * Returns one material card for the caller's company by id, enriched with net stock, lookup names,
 * unit factors, active price rows, a resolved sales price and per-warehouse stock. The request is
 * rejected for a non-positive id before any authentication or database work. After that, the
 * material is loaded by id and company code, and most later queries reuse that company code. The
 * sales price goes through a chain of fallbacks. Each step only fills fields that earlier steps
 * left at zero. The database context from authentication is disposed when the using block ends,
 * including on early returns.
 */
using ErpEntityLibrary;
    using RenraLix.Helpers;
    using RenraLix.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Net.Http;
    using System.Web;
    using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class ItemsV2Controller : ApiController
    {
        /// <summary>
        /// Optional fiyatTuru picks which price rows are listed (0 or 1 filters to that type,
        /// anything else returns all), and resimGoster adds a Base64 image only when true.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetMalzemeById(int id, short fiyatTuru = 1, bool resimGoster = false)
        {
            if (id <= 0)
                return BadRequest("MalzemeId seçilmelidir.");
            // Authentication also sets up the database context, so every query below depends on
            // this succeeding first.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);
            using (Erp_EntitiyEntities db = auth.Erp)
            {
                // The user is checked only after the context is obtained, so a missing user still
                // returns inside the using block and the context is disposed.
                if (auth.User == null)
                    return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
                string firmaKodu = auth.Company.SirketKodu;
                var malz = db.Malzemeler
                    .FirstOrDefault(m => m.MalzemeId == id && m.SirketKodu == firmaKodu);
                if (malz == null)
                    return NotFound();
                var belgeDetay = db.BelgeDetaylari.Where(har => har.SirketKodu == firmaKodu && har.MalzemeId == malz.MalzemeId);
                // Net stock sums quantity times entry/exit code, e.g. an entry of 10 with code 1
                // and an exit of 4 with code -1 give 6. The nullable cast makes an empty set sum
                // to null, which becomes 0.
                decimal stok = belgeDetay.Sum(har => (decimal?)(har.AnaMiktari * har.GirisCikisKodu)) ?? 0;
                // This general price row must be type 0, active, valid today and use the "*"
                // wildcard for group, subgroup and account. It feeds FiyatDinamikSatis and the
                // sales currency, which defaults to 1 when no row matches.
                var f = db.Fiyatlar.FirstOrDefault(fiy => fiy.MalzemeId == malz.MalzemeId && fiy.CariGrupKodu == "*" && fiy.Turu == 0 && fiy.Aktif == true && fiy.BaslangicTarihi <= DateTime.Now && fiy.BitisTarihi >= DateTime.Now && fiy.CariAltGrupKodu == "*" && fiy.CariKodu == "*");
                // Type codes 0 to 10 map to labels and any other value yields an empty string,
                // while the raw code is still returned in Tur.
                string turu = malz.Turu == 0 ? "Ticari Malzeme" : malz.Turu == 1 ? "Hammadde" : malz.Turu == 2 ? "Yarı Mamül" : malz.Turu == 3 ? "Mamül" : malz.Turu == 4 ? "Hizmet Kartı" : malz.Turu == 5 ? "Malzeme Sınıfı" : malz.Turu == 6 ? "Malzeme Sınıfı Hizmet" : malz.Turu == 7 ? "Depozitolu Malzeme" : malz.Turu == 8 ? "Hurda Ürün" : malz.Turu == 9 ? "Sarf Malzemesi" : malz.Turu == 10 ? "Taslak Malzeme" : "";
                // Each unit factor is Carpan divided by Bolen, with a null or zero on either side
                // replaced by 1, e.g. Carpan 12 and Bolen null give 12/1, so the division never
                // hits zero.
                var malzeme = new Malzemeler
                {
                    Id = malz.MalzemeId,
                    Adi = malz.Adi,
                    Kodu = malz.Kodu,
                    Turu = turu,
                    Tur = malz.Turu,
                    Kategori = malz.Kategorikodu,
                    KategoriAdi = db.MalzemeKategorileri.Where(x => x.SirketKodu == firmaKodu && x.Kategorikodu == malz.Kategorikodu).Select(x => x.Adi).FirstOrDefault() ?? "",
                    AltKategori = malz.AltKategorikodu,
                    AltKategoriAdi = db.MalzemeAltKategoriler.Where(x => x.SirketKodu == firmaKodu && x.AltKategorikodu == malz.AltKategorikodu).Select(x => x.Adi).FirstOrDefault() ?? "",
                    GrupKodu = malz.GrupKodu,
                    GrupAdi = db.MalzemeGruplari.Where(x => x.SirketKodu == firmaKodu && x.GrupKodu == malz.GrupKodu).Select(x => x.Adi).FirstOrDefault() ?? "",
                    Aktif = malz.Aktif ?? false,
                    Stok = stok,
                    Fiyat1 = malz.FiyatS1 ?? 0,
                    Fiyat2 = malz.FiyatS2 ?? 0,
                    Fiyat3 = malz.FiyatS3 ?? 0,
                    Fiyat4 = malz.FiyatS4 ?? 0,
                    Fiyat5 = malz.FiyatS5 ?? 0,
                    FiyatA1 = malz.FiyatA1 ?? 0,
                    FiyatA2 = malz.FiyatA2 ?? 0,
                    FiyatA3 = malz.FiyatA3 ?? 0,
                    FiyatA4 = malz.FiyatA4 ?? 0,
                    FiyatA5 = malz.FiyatA5 ?? 0,
                    FiyatDinamikSatis = f?.Fiyat ?? 0,
                    KdvOran = malz.Kdv ?? 0,
                    AlisKdvOran = malz.AlisKdv ?? 0,
                    SatisFiyatiDovizTipi = f?.DovizTuru ?? 1,
                    AlisFiyatiDovizTipi = 1,
                    Birim = malz.Brm1,
                    Brm1 = malz.Brm1,
                    Brm2 = malz.Brm2,
                    Brm3 = malz.Brm3,
                    Brm4 = malz.Brm4,
                    Brm1Carpan = 1,
                    Brm2Carpan = ((malz.Brm2Carpan ?? 0) == 0 ? 1 : malz.Brm2Carpan.Value) / ((malz.Brm2Bolen ?? 0) == 0 ? 1 : malz.Brm2Bolen.Value),
                    Brm3Carpan = ((malz.Brm3Carpan ?? 0) == 0 ? 1 : malz.Brm3Carpan.Value) / ((malz.Brm3Bolen ?? 0) == 0 ? 1 : malz.Brm3Bolen.Value),
                    Brm4Carpan = ((malz.Brm4Carpan ?? 0) == 0 ? 1 : malz.Brm4Carpan.Value) / ((malz.Brm4Bolen ?? 0) == 0 ? 1 : malz.Brm4Bolen.Value),
                    OzellikOpsiyonSetId = malz.OzellikOpsiyonSetId,
                    Ozellikler = new List<MalzemeOzellikDto>(),
                    AmbarStoklari = new List<MalzemeAmbarStokDto>()
                };
                // An option set counts only when its id is present and positive, and only then is
                // its title looked up.
                malzeme.OpsiyonSetVarMi = malzeme.OzellikOpsiyonSetId.HasValue && malzeme.OzellikOpsiyonSetId.Value > 0;
                malzeme.OzellikOpsiyonSetAdi = malzeme.OpsiyonSetVarMi ?
                    db.MalzemeOzellikOpsiyonSetleri.Where(s => s.SetGrupId == malz.OzellikOpsiyonSetId).Select(s => s.OzellikBaslik).FirstOrDefault() ?? ""
                    : "";
                // This inclusive price is provisional and is overwritten below when the card
                // price, the utility or the price list supplies a value.
                malzeme.FiyatDinamikSatisDahil = malzeme.FiyatDinamikSatis + malzeme.FiyatDinamikSatis / 100 * malzeme.KdvOran;
                try
                {
                    // When no payment type matches, FirstOrDefault gives the default id, and any
                    // exception also leaves 0.
                    malzeme.OdemeTipId = db.OdemeTipleri.Where(od => od.SirketKodu == firmaKodu && od.OdemeKodu == malz.OdemeKodu).Select(od => od.ID).FirstOrDefault();
                }
                catch { malzeme.OdemeTipId = 0; }
                // Resim Base64 opsiyonel (EK özellik, resimGoster=true ise açılır)
                if (resimGoster)
                {
                    // Only the first stored image is used, and a null or empty one gives an empty
                    // string instead of calling ConvertBase64.
                    var resim = db.MalzemeResimleri.Where(x => x.MalzemeId == malz.MalzemeId).Select(x => x.img1).FirstOrDefault();
                    malzeme.Resim = resim != null && resim.Length > 0 ? ConvertBase64(resim, 100) : "";
                }
                // Fiyatlar
                var fiyatlarQuery = db.Fiyatlar.Where(fiy =>
                    fiy.MalzemeId == malzeme.Id && (fiy.CariGrupKodu == "*" || fiy.CariGrupKodu == null || fiy.CariGrupKodu == "") &&
                    fiy.Aktif == true && fiy.BaslangicTarihi <= DateTime.Now && fiy.BitisTarihi >= DateTime.Now &&
                    (fiy.CariAltGrupKodu == "*" || fiy.CariAltGrupKodu == null || fiy.CariAltGrupKodu == "") &&
                    (fiy.CariKodu == "*" || fiy.CariKodu == null || fiy.CariKodu == ""));
                // Unlike the single row above, this list treats null or empty codes like "*" and
                // does not fix the price type unless fiyatTuru is 0 or 1.
                malzeme.Fiyatlar = (fiyatTuru != 0 && fiyatTuru != 1)
                    ? fiyatlarQuery
                        .Select(x => new FiyatDto
                        {
                            Id = x.ID,
                            Fiyat = x.Fiyat ?? 0,
                            DovizTuru = (int)(x.DovizTuru ?? 1),
                            Turu = (int)(x.Turu ?? 1)
                        })
                        .ToList()
                    : fiyatlarQuery
                        .Where(x => x.Turu == fiyatTuru)
                        .Select(x => new FiyatDto
                        {
                            Id = x.ID,
                            Fiyat = x.Fiyat ?? 0,
                            DovizTuru = (int)(x.DovizTuru ?? 1),
                            Turu = (int)(x.Turu ?? 1)
                        })
                        .ToList();
                // All inclusive prices below use the card's Kdv rate, defaulting to 0 when
                // missing.
                decimal KdvYong = malz.Kdv ?? 0;
                // 1. Önce malzeme kartındaki fiyat (FiyatS1)
                if (malzeme.Fiyat1 > 0)
                {
                    // Step one uses the card price when positive, e.g. 100 with Kdv 20 gives 100 +
                    // 1 × 20 = 120, and makes it the dynamic price too.
                    malzeme.Fiyat1Dahil = malzeme.Fiyat1 + (malzeme.Fiyat1 / 100) * KdvYong;
                    malzeme.FiyatDinamikSatis = malzeme.Fiyat1;
                    malzeme.FiyatDinamikSatisDahil = malzeme.Fiyat1Dahil;
                }
                else
                {
                    // 2. Fallback: SatisFiyatGetir Erp utility fonksiyonu
                    try
                    {
                        // Step two runs only when the card price is not positive. Any exception is
                        // swallowed, so the values set earlier stay in place.
                        decimal fiyat100 = RenraLix.Utilities.Erp.SatisFiyatGetir(malz.MalzemeId, 0, KdvYong, DateTime.Now, auth.User.AktifSirket, db, auth.ErpSistem);
                        if (fiyat100 > 0)
                        {
                            malzeme.Fiyat1 = fiyat100;
                            malzeme.Fiyat1Dahil = fiyat100 + (fiyat100 / 100) * KdvYong;
                            malzeme.FiyatDinamikSatis = fiyat100;
                            malzeme.FiyatDinamikSatisDahil = malzeme.Fiyat1Dahil;
                        }
                    }
                    catch { }
                    // 3. Fallback: Tüm fiyatlar listesi
                    if (malzeme.Fiyat1Dahil <= 0 && malzeme.Fiyatlar.Count > 0)
                    {
                        // Step three runs only if the inclusive price is still not positive. It
                        // prefers a type 0 row and otherwise takes the first row in query order,
                        // since the list is not sorted.
                        var ilkFiyat = malzeme.Fiyatlar.FirstOrDefault(x => x.Turu == 0) ?? malzeme.Fiyatlar.FirstOrDefault();
                        if (ilkFiyat != null && ilkFiyat.Fiyat > 0)
                        {
                            malzeme.Fiyat1 = ilkFiyat.Fiyat;
                            malzeme.Fiyat1Dahil = ilkFiyat.Fiyat + (ilkFiyat.Fiyat / 100) * KdvYong;
                            malzeme.FiyatDinamikSatis = ilkFiyat.Fiyat;
                            malzeme.FiyatDinamikSatisDahil = malzeme.Fiyat1Dahil;
                        }
                    }
                }
                // FINAL: Her zaman en az bir fiyat dahil gelsin
                if (malzeme.Fiyat1Dahil <= 0 && malzeme.FiyatDinamikSatisDahil > 0)
                {
                    // If every step failed but the general price row gave a value, that value is
                    // copied here so Fiyat1Dahil is not left at zero.
                    malzeme.Fiyat1Dahil = malzeme.FiyatDinamikSatisDahil;
                }
                // Same guard for the net price, keeping Fiyat1 consistent with the dynamic price.
                if (malzeme.Fiyat1 <= 0 && malzeme.FiyatDinamikSatis > 0)
                {
                    malzeme.Fiyat1 = malzeme.FiyatDinamikSatis;
                }
                // Per warehouse, Giren sums code 1 quantities, Cikan sums code -1 quantities as
                // positive amounts and Stok is the signed total. For example, 10 in and 4 out give
                // 10, 4 and 6, and codes other than ±1 affect only Stok.
                var stokDetaylari = db.BelgeDetaylari
                    .Where(d => d.MalzemeId == malz.MalzemeId && d.SirketKodu == firmaKodu)
                    .GroupBy(d => d.AmbarKodu)
                    .Select(g => new
                    {
                        AmbarKodu = g.Key,
                        Giren = g.Sum(x => (decimal?)(x.GirisCikisKodu == 1 ? x.AnaMiktari : 0)) ?? 0,
                        Cikan = g.Sum(x => (decimal?)(x.GirisCikisKodu == -1 ? x.AnaMiktari : 0)) ?? 0,
                        Stok = g.Sum(x => (decimal?)(x.GirisCikisKodu * x.AnaMiktari)) ?? 0
                    })
                    .ToList();
                // With no document lines, AmbarStoklari stays the empty list set in the
                // initializer.
                if (stokDetaylari.Count > 0)
                {
                    // Blank codes are left out of the name lookup. Grouping in memory before
                    // ToDictionary keeps duplicate warehouse codes from throwing and keeps the
                    // first name.
                    var ambarKodlari = stokDetaylari.Select(x => x.AmbarKodu).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToList();
                    var ambarlar = db.MalzemeAmbarlari.Where(x => x.SirketKodu == firmaKodu && ambarKodlari.Contains(x.AmbarKodu))
                        .Select(x => new { x.AmbarKodu, x.Adi }).ToList()
                        .GroupBy(x => x.AmbarKodu).ToDictionary(g => g.Key, g => g.First().Adi);
                    // The resulting rows are sorted by warehouse name.
                    malzeme.AmbarStoklari = stokDetaylari
                        .Select(x =>
                        {
                            // Null codes become empty and are labelled as unspecified, and codes
                            // without a warehouse record fall back to showing the code itself.
                            string ambarKodu = x.AmbarKodu ?? "";
                            string ambarAdi;
                            if (string.IsNullOrWhiteSpace(ambarKodu))
                                ambarAdi = "Belirtilmemiş Ambar";
                            else if (ambarlar.TryGetValue(ambarKodu, out string foundAdi))
                                ambarAdi = foundAdi;
                            else
                                ambarAdi = ambarKodu;
                            return new MalzemeAmbarStokDto
                            {
                                AmbarKodu = ambarKodu,
                                AmbarAdi = ambarAdi,
                                Giren = x.Giren,
                                Cikan = x.Cikan,
                                Stok = x.Stok
                            };
                        })
                        .OrderBy(x => x.AmbarAdi)
                        .ToList();
                }
                // The DTO is returned before the using block ends, so all lazy queries have
                // already been run with ToList or FirstOrDefault.
                return Ok(malzeme);
            }
        }
    }
}
