/*
 * Builds a per-material stock status report for the authenticated company and returns it sorted by
 * material code. After checking the request and authenticating, it loads the company's materials
 * with a category name and one barcode, narrowed by active state and category. For each material
 * it then runs separate queries to sum movement quantities in the date range, optionally for one
 * warehouse, and, for cost methods 0 and 1, to read purchase prices. Quantities and unit costs are
 * converted to the requested unit, VAT is added, and one view model row is built per material. Any
 * exception inside the main block becomes a 400 response carrying the exception message.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Malzeme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class ItemsV1Controller : ApiController
    {
        // =================================================================
        // 📊 MALZEME STOK DURUMU RAPORU
        // =================================================================
        [HttpGet]
        public IHttpActionResult GetMalzemeStokDurumRaporu([FromUri] MalzemeStokDurumRaporuRequest request)
        {
            // Rejected before authentication, so no database setup happens for a null request.
            if (request == null)
            {
                return BadRequest("Rapor parametreleri boş olamaz.");
            }

            // 🔐 Authenticate ve DB kurulumu
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Authentication failures return before the using blocks, so nothing from authResult
            // is disposed on that path.
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts are disposed when the block exits, whether by return or by exception.
            // Erp, the inner one, is disposed before ErpSistem.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Everything after authentication is inside this try, so a failing query or
                // calculation in any step returns 400 with the exception message.
                try
                {
                    var erp = authResult.Erp;
                    // sirketKodu scopes every query in this method: materials, categories,
                    // barcodes, warehouses and document lines.
                    string sirketKodu = authResult.SirketKodu;

                    // Tarih aralığı
                    DateTime baslangicTarihi = request.BaslangicTarihi.Date;
                    // The end date is pushed to the last tick of its day, so movements at any time
                    // on that day are included. Example: a BitisTarihi of some day at 14:30
                    // becomes that day at 23:59:59.9999999, while BaslangicTarihi keeps only its
                    // date at 00:00.
                    DateTime bitisTarihi = request.BitisTarihi.Date.AddDays(1).AddTicks(-1);

                    // 1. Malzemeleri çek
                    var malzemelerQuery = erp.Malzemeler.Where(mal => mal.SirketKodu == sirketKodu)
                        .Select(mal => new
                        {
                            Id = mal.MalzemeId,
                            Kodu = mal.Kodu,
                            Adi = mal.Adi,
                            Kategorikodu = mal.Kategorikodu,
                            Aktif = mal.Aktif,
                            // Birim çarpanları
                            Brm1 = mal.Brm1,
                            Brm2 = mal.Brm2,
                            Brm2Carpan = mal.Brm2Carpan,
                            Brm2Bolen = mal.Brm2Bolen,
                            Brm3 = mal.Brm3,
                            Brm3Carpan = mal.Brm3Carpan,
                            Brm3Bolen = mal.Brm3Bolen,
                            Brm4 = mal.Brm4,
                            // Fiyatlar
                            FiyatA1 = mal.FiyatA1,
                            FiyatS1 = mal.FiyatS1,
                            Kdv = mal.Kdv,
                            // Diğer
                            Turu = mal.Turu,
                            Ozelkod1 = mal.Ozelkod1,
                            Ozelkod2 = mal.Ozelkod2,
                            Ozelkod3 = mal.Ozelkod3,
                            Ozelkod4 = mal.Ozelkod4,
                            Ozelkod5 = mal.Ozelkod5,
                            KategoriAdi = erp.MalzemeKategorileri.Where(k => k.Kategorikodu == mal.Kategorikodu && k.SirketKodu == sirketKodu).Select(k => k.Adi).FirstOrDefault(),
                            Barkod = erp.MalzemeBarkodlari.Where(b => b.MalzemeId == (int?)mal.MalzemeId && b.SirketKodu == sirketKodu).Select(b => b.Barkod).FirstOrDefault()
                        });

                    // Malzeme durumu filtresi (Parametrik: 0 = Aktif, 1 = Pasif, 2 = Tümü)
                    if (request.MalzemeDurumu == 0) // Aktif
                    {
                        // Any MalzemeDurumu other than 0 or 1 adds no filter, which is how 2
                        // returns all materials.
                        malzemelerQuery = malzemelerQuery.Where(m => m.Aktif == true);
                    }
                    else if (request.MalzemeDurumu == 1) // Pasif
                    {
                        malzemelerQuery = malzemelerQuery.Where(m => m.Aktif != true);
                    }

                    // Kategori filtresi
                    if (request.KategoriId.HasValue)
                    {
                        // KategoriId is a row ID, not the category code. It is first resolved to
                        // Kategorikodu in its own query because materials are matched by code.
                        var kategoriKodu = erp.MalzemeKategorileri
                            .Where(c => c.ID == request.KategoriId.Value && c.SirketKodu == sirketKodu)
                            .Select(c => c.Kategorikodu)
                            .FirstOrDefault();
                        
                        // If the ID matches no category of this company, no filter is added and
                        // materials from all categories are returned.
                        if (!string.IsNullOrEmpty(kategoriKodu))
                        {
                            malzemelerQuery = malzemelerQuery.Where(m => m.Kategorikodu == kategoriKodu);
                        }
                    }

                    // The material query, with its category-name and barcode subqueries, runs once
                    // here; all later work is per material in the loop. When a material has
                    // several barcodes, FirstOrDefault takes one without a defined order; when it
                    // has none, the null later becomes an empty string.
                    var malzemeler = malzemelerQuery.ToList();

                    // Raporu oluştur
                    var rapor = new List<MalzemeStokDurumRaporuViewModel>();

                    // Seçili ambar bilgisini al (seçilen ambardaki stok hesaplanacak)
                    string secilenAmbarKodu = null;
                    string ambarAdi = "Tüm Ambarlar";
                    // An AmbarId that matches no warehouse of this company leaves secilenAmbarKodu
                    // null. Movements from every warehouse are then summed, and the row still
                    // shows "Tüm Ambarlar".
                    if (request.AmbarId.HasValue)
                    {
                        var secilenAmbar = erp.MalzemeAmbarlari
                            .Where(x => x.ID == request.AmbarId.Value && x.SirketKodu == sirketKodu)
                            .FirstOrDefault();
                        if (secilenAmbar != null)
                        {
                            secilenAmbarKodu = secilenAmbar.AmbarKodu;
                            ambarAdi = secilenAmbar.Adi;
                        }
                    }

                    // Each material costs at least one database round trip for its movements, plus
                    // one more when MaliyetYontemi is 0 or 1. Stock is the sum of GirisCikisKodu
                    // times AnaMiktari over the material's lines in the date range. A null product
                    // counts as zero, and a material with no lines gets 0.
                    foreach (var malzeme in malzemeler)
                    {
                        // Belge detaylarından bu malzemeye ait hareketleri çek
                        var belgeDetaylariQuery = erp.BelgeDetaylari.Where(x =>
                            x.MalzemeId == (int?)malzeme.Id &&
                            x.SirketKodu == sirketKodu &&
                            x.Tarih >= baslangicTarihi &&
                            x.Tarih <= bitisTarihi);

                        // Seçili ambar varsa, sadece seçili ambarın girdi ve çıktılarını al
                        if (!string.IsNullOrEmpty(secilenAmbarKodu))
                        {
                            // Applied only when a warehouse was resolved. The cost queries further
                            // down take neither a warehouse nor a date filter.
                            belgeDetaylariQuery = belgeDetaylariQuery.Where(x => x.AmbarKodu == secilenAmbarKodu);
                        }

                        // Rows are materialised, so the sum below runs in memory over the list.
                        var belgeDetaylari = belgeDetaylariQuery.ToList();
                        
                        // Toplam stok miktarını hesapla (Giriş - Çıkış)
                        decimal stokMiktari = belgeDetaylari.Sum(x => (decimal?)(x.GirisCikisKodu * x.AnaMiktari) ?? 0);

                        // Seçilen birime göre miktarı dönüştür
                        string birimAdi;
                        // Birim chooses only the label here; the numeric conversion follows
                        // separately and covers only values 1 and 2. Any value outside 0 to 3
                        // falls back to Brm1.
                        if (request.Birim == 0) // Ana Birim
                        {
                            birimAdi = malzeme.Brm1;
                        }
                        else if (request.Birim == 1) // İkinci Birim
                        {
                            birimAdi = malzeme.Brm2;
                        }
                        else if (request.Birim == 2) // Üçüncü Birim
                        {
                            birimAdi = malzeme.Brm3;
                        }
                        else if (request.Birim == 3) // Dördüncü Birim
                        {
                            // Value 3 names Brm4, but no conversion branch exists for it, so the
                            // quantity stays as summed.
                            birimAdi = malzeme.Brm4;
                        }
                        else
                        {
                            birimAdi = malzeme.Brm1; // Varsayılan: Ana Birim
                        }

                        // Miktarı seçilen birime göre dönüştür
                        decimal donusturulenMiktar = stokMiktari;
                        // Conversion happens only when both factors are present and Brm2Carpan is
                        // nonzero; otherwise donusturulenMiktar keeps the summed value. Example: a
                        // sum of 5 with Brm2Carpan 1 and Brm2Bolen 1000 gives 5 × 1000 = 5000.
                        if (request.Birim == 1 && malzeme.Brm2Carpan != null && malzeme.Brm2Bolen != null) // İkinci Birim
                        {
                            // Formül: miktar * (Brm2Bolen / Brm2Carpan)
                            // Örnek: 1000 gr × (0.001 / 1) = 1 kg
                            if (malzeme.Brm2Carpan.Value != 0)
                            {
                                donusturulenMiktar = stokMiktari * (malzeme.Brm2Bolen.Value / malzeme.Brm2Carpan.Value);
                            }
                        }
                        else if (request.Birim == 2 && malzeme.Brm3Carpan != null && malzeme.Brm3Bolen != null) // Üçüncü Birim
                        {
                            // Formül: miktar * (Brm3Bolen / Brm3Carpan)
                            // Örnek: 1000 gr × (2 / 3) = 666.67 (6x4cm adet)
                            if (malzeme.Brm3Carpan.Value != 0)
                            {
                                // Same rule for the third unit. Example: with Brm3Carpan 3 and
                                // Brm3Bolen 2, a sum of 9 becomes 9 × (2 / 3) = 6.
                                donusturulenMiktar = stokMiktari * (malzeme.Brm3Bolen.Value / malzeme.Brm3Carpan.Value);
                            }
                        }

                        decimal stokBirimMaliyet;
                        
                        // MaliyetYontemi picks the unit cost in the main unit, before any
                        // conversion. There is no case 2, so 2, 4 and any unlisted value all use
                        // FiyatA1, with null treated as 0.
                        switch (request.MaliyetYontemi)
                        {
                            case 0: // Son Alış Fiyatı (Fatura detayından)
                                // Takes the latest Turu 1 line for this material across all dates,
                                // not just the report range. Its BrmFiyati is used, or 0 if that
                                // is null; FiyatA1 applies only when no such line exists.
                                var sonAlisIslemi = erp.BelgeDetaylari.Where(x => 
                                    x.MalzemeId == (int?)malzeme.Id && 
                                    x.SirketKodu == sirketKodu &&
                                    x.Turu == (int?)1).OrderByDescending(x => x.Tarih).FirstOrDefault(); // Fatura
                                stokBirimMaliyet = sonAlisIslemi != null ? (sonAlisIslemi.BrmFiyati ?? 0) : (malzeme.FiyatA1 ?? 0);
                                break;
                            case 1: // Ortalama Alış Fiyatı
                                // Averages BrmFiyati over all Turu 1 lines of the material, across
                                // all dates, with each null price counting as 0 in the average.
                                // Example: prices 10, null and 20 average to (10 + 0 + 20) / 3 =
                                // 10.
                                var alislarQuery = erp.BelgeDetaylari.Where(x => 
                                    x.MalzemeId == (int?)malzeme.Id && 
                                    x.SirketKodu == sirketKodu &&
                                    x.Turu == (int?)1); // Fatura
                                var alislar = alislarQuery.Select(x => x.BrmFiyati ?? 0).ToList();
                                // Any() guards Average(), which throws on an empty list. With no
                                // purchase lines, FiyatA1 is used instead.
                                stokBirimMaliyet = alislar.Any() ? alislar.Average() : (malzeme.FiyatA1 ?? 0);
                                break;
                            case 3: // Satış Fiyatı 1 (FiyatS1'den)
                                // Method 3 uses the sales price, so the cost totals in the row are
                                // then valued at sale price.
                                stokBirimMaliyet = malzeme.FiyatS1 ?? 0;
                                break;
                            case 4: // Karışık (Son Alış + Ortalama)
                                stokBirimMaliyet = malzeme.FiyatA1 ?? 0;
                                break;
                            default:
                                stokBirimMaliyet = malzeme.FiyatA1 ?? 0;
                                break;
                        }
                        
                        // Maliyeti seçilen birime göre dönüştür
                        if (request.Birim == 1 && malzeme.Brm2Carpan != null && malzeme.Brm2Bolen != null) // İkinci Birim
                        {
                            // Birim maliyeti geri dönüştür: ters formül
                            // Eğer 1 kg = 1000 gr ise, 1 gr'ın maliyeti = 1 kg'ın maliyeti / 1000
                            if (malzeme.Brm2Carpan.Value != 0)
                            {
                                // The cost uses the inverse of the quantity ratio, so the net
                                // value does not depend on the unit choice. Continuing the
                                // example: 20 per main unit × (1 / 1000) = 0.02 per second unit,
                                // and 5000 × 0.02 = 100 = 5 × 20.
                                stokBirimMaliyet = stokBirimMaliyet * (malzeme.Brm2Carpan.Value / malzeme.Brm2Bolen.Value);
                            }
                        }
                        else if (request.Birim == 2 && malzeme.Brm3Carpan != null && malzeme.Brm3Bolen != null) // Üçüncü Birim
                        {
                            // Birim maliyeti geri dönüştür: ters formül
                            if (malzeme.Brm3Carpan.Value != 0)
                            {
                                // Same inverse for the third unit. Example: with Brm3Carpan 3 and
                                // Brm3Bolen 2, a cost of 4 becomes 4 × 3 / 2 = 6, and 6 × 6 = 36 =
                                // 9 × 4.
                                stokBirimMaliyet = stokBirimMaliyet * (malzeme.Brm3Carpan.Value / malzeme.Brm3Bolen.Value);
                            }
                        }

                        // The fallback rate is also what the row reports as KdvOrani, so the
                        // reported rate and the computed VAT always agree.
                        decimal malzemeKdv = malzeme.Kdv ?? 18; // Default KDV %18
                        // Net cost and the StokMiktari field below use the converted quantity, in
                        // the unit Birim names. Example: 5 kg at 20 per kg with KDV 18 gives net
                        // 100, KDV 18 and a gross of 118.
                        decimal stokToplamMaliyetNet = donusturulenMiktar * stokBirimMaliyet;
                        decimal stokKdvTutari = stokToplamMaliyetNet * (malzemeKdv / 100);
                        decimal stokKdvDahilTutari = stokToplamMaliyetNet + stokKdvTutari;

                        // "2. Birimli Miktar" ve "3. Birimli Miktar" hesapla
                        // AnaMiktar: Ana birimde miktar (adet)
                        // Brm2Bolen / Brm2Carpan: Ana Birim → 2. Birim oranı
                        // Örnek: Brm2="Gr", Brm2Carpan=1, Brm2Bolen=1000 → 1 Ana = 1000 Gr
                        // AnaMiktar=100 → Gr = 100 * (1000/1) = 100,000 Gr ✓
                        decimal stokMiktari2nciBirim = 0;
                        // Both extra quantities start from the unconverted sum, whatever Birim is,
                        // so they stay in the second and third unit even when StokMiktari was
                        // already converted. They stay 0 when the unit name is empty, a factor is
                        // missing or the Carpan is zero.
                        if (!string.IsNullOrEmpty(malzeme.Brm2) && malzeme.Brm2Carpan != null && malzeme.Brm2Bolen != null)
                        {
                            if (malzeme.Brm2Carpan.Value != 0)
                            {
                                // Formül: AnaMiktar * (Brm2Bolen / Brm2Carpan)
                                // Örnek: 100 Adet * (1000/1) = 100,000 Gr
                                decimal carpan = malzeme.Brm2Bolen.Value / malzeme.Brm2Carpan.Value;
                                stokMiktari2nciBirim = stokMiktari * carpan;
                            }
                        }

                        decimal stokMiktari3uncuBirim = 0;
                        if (!string.IsNullOrEmpty(malzeme.Brm3) && malzeme.Brm3Carpan != null && malzeme.Brm3Bolen != null)
                        {
                            if (malzeme.Brm3Carpan.Value != 0)
                            {
                                // Formül: AnaMiktar * (Brm3Bolen / Brm3Carpan)
                                // Örnek: 100 Adet * (2 / 3) = 66.67 6x4cm
                                decimal carpan = malzeme.Brm3Bolen.Value / malzeme.Brm3Carpan.Value;
                                stokMiktari3uncuBirim = stokMiktari * carpan;
                            }
                        }

                        // Reserved and consigned amounts are fixed at 0. So RezervedenSonraMiktar
                        // and EmanetdenSonraMiktar equal StokMiktari, and EmanetDusulmusStokTutari
                        // equals StokToplamMaliyetNet. Turu maps 0 and 4 to labels and every other
                        // value to "Belirsiz"; a null unit name is shown as "Adet".
                        rapor.Add(new MalzemeStokDurumRaporuViewModel
                        {
                            Id = malzeme.Id,
                            MalzemeKodu = malzeme.Kodu,
                            MalzemeAdi = malzeme.Adi,
                            KategoriKodu = malzeme.Kategorikodu,
                            Kategori = malzeme.KategoriAdi ?? "Kategori Yok",
                            StokMiktari = donusturulenMiktar,
                            Birim = birimAdi ?? "Adet",
                            StokBirimMaliyeti = stokBirimMaliyet,
                            StokToplamMaliyetNet = stokToplamMaliyetNet,
                            RezerveEdilmis = 0m,
                            RezervedenSonraMiktar = donusturulenMiktar,
                            EmanetMiktari = 0m,
                            Barkod = malzeme.Barkod ?? "",
                            Turu = malzeme.Turu == 0 ? "Ticari Ürün" : 
                                   malzeme.Turu == 4 ? "Hizmet Kartı" : 
                                   "Belirsiz",
                            KdvOrani = malzemeKdv,
                            // Çift Birim / Çoklu Birim Alanları
                            StokMiktari2nciBirim = stokMiktari2nciBirim,
                            IkinciBirim = malzeme.Brm2 ?? "",
                            StokMiktari3uncuBirim = stokMiktari3uncuBirim,
                            UcuncuBirim = malzeme.Brm3 ?? "",
                            // Fiyat Alanları
                            TanimliSatisFiyati = malzeme.FiyatS1 ?? 0,
                            TanimliAlisFiyati = malzeme.FiyatA1 ?? 0,
                            // Tutar Alanları
                            StokKdvTutari = stokKdvTutari,
                            StokKdvDahilTutari = stokKdvDahilTutari,
                            // Rezerve ve Emanet
                            EmanetdenSonraMiktar = donusturulenMiktar,
                            EmanetDusulmusStokTutari = donusturulenMiktar * stokBirimMaliyet,
                            // Ağırlık (Kodda yok - 0 olarak gönder)
                            StokNetKg = 0m,
                            StokBrutKg = 0m,
                            // Özel Kodlarlar
                            OzelKod1 = malzeme.Ozelkod1 ?? "",
                            OzelKod2 = malzeme.Ozelkod2 ?? "",
                            OzelKod3 = malzeme.Ozelkod3 ?? "",
                            OzelKod4 = malzeme.Ozelkod4 ?? "",
                            OzelKod5 = malzeme.Ozelkod5 ?? "",
                            Ambar = ambarAdi
                        });
                    }

                    // Sorting happens in memory after all rows are built, using the default string
                    // comparer on MalzemeKodu, under which a null code sorts first.
                    rapor = rapor.OrderBy(x => x.MalzemeKodu).ToList();

                    return Ok(rapor);
                }
                catch (Exception ex)
                {
                    // An exception from any query or calculation in the try ends here as a 400
                    // whose text includes ex.Message. Rows built so far are discarded.
                    return BadRequest($"Rapor oluşturulurken bir hata oluştu: {ex.Message}");
                }
            }
        }
    }
}
