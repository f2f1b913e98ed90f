/*
 * Writes the stock documents of a production work order through one Entity Framework context. For
 * an operation's bill-of-materials lines it writes a consumption slip. Scrap is written as a
 * warehouse transfer plus a scrap slip, and the produced item gets a receipt slip with optional
 * lot and serial rows. SonOperasyonIseUretimdenGirisYap links these together: when the given
 * operation has the highest SiraNo in its work order, it receipts the completed quantity that has
 * no receipt yet, stamps the new slip Id on the production records and can merge consumed serial
 * numbers into the produced serial through SeriNoAktarVeBirlestir. Every slip header is saved
 * first so that its generated Id can go into detail and serial rows, and the
 * Erp.YeniKayitNumaraArtir call for that slip type comes after the last save. The Logtxt helpers
 * only change an operation's Logtxt text in memory, so the caller must save it.
 */
using ErpEntityLibrary;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Üretim Görevi sürecinde ortak kullanılan helper fonksiyonlar
    /// </summary>
    public static class UretimGoreviHelper
    {
        #region LOG

        /// <summary>
        /// Appends a production-made line with user name and current time to the operation's
        /// Logtxt; SonOperasyonIseUretimdenGirisYap does not call it, only
        /// OperasyonBaslatEgerGerekli does.
        /// </summary>
        private static void LogtxtUretimYapti(UrunAgacIsemirleriOperasyonlari operasyon, string kullaniciAdiSoyadi)
        {
            // A null operation is ignored, so callers can pass a lookup result without checking it
            // first.
            if (operasyon == null) return;

            // A blank or whitespace-only user name is written as "Sistem", so every entry names
            // some actor.
            var kullanici = string.IsNullOrWhiteSpace(kullaniciAdiSoyadi) ? "Sistem" : kullaniciAdiSoyadi;
            var logEntry = "Üretim Yaptı " + kullanici + " Trhs : " + DateTime.Now.ToString();
            // When Logtxt is still null the entry replaces it instead of being joined, so the text
            // never begins with a blank line.
            if (operasyon.Logtxt == null) operasyon.Logtxt = logEntry;
            else operasyon.Logtxt = operasyon.Logtxt + "\n" + logEntry;
        }

        /// <summary>
        /// Records which receipt slip was created and for how much; adetMetin is passed in already
        /// formatted, for example "3" from a serial count or a decimal remainder from the
        /// non-serial path.
        /// </summary>
        private static void LogtxtUretimdenGirisFisiOlusturuldu(UrunAgacIsemirleriOperasyonlari operasyon, string adetMetin, int fisId, string kullaniciAdiSoyadi)
        {
            // Same null guard as the other log helpers; nothing is saved here.
            if (operasyon == null) return;

            // Pipe-separated format, unlike the "Trhs :" style of the start and complete entries,
            // so log readers must accept both shapes.
            var kullanici = string.IsNullOrWhiteSpace(kullaniciAdiSoyadi) ? "Sistem" : kullaniciAdiSoyadi;
            var logEntry = "Üretimden Giriş Fişi Oluşturuldu (" + adetMetin + " adet, Fiş ID: " + fisId + ") | " + kullanici + " | " + DateTime.Now.ToString();
            if (operasyon.Logtxt == null) operasyon.Logtxt = logEntry;
            else operasyon.Logtxt = operasyon.Logtxt + "\n" + logEntry;
        }

        /// <summary>
        /// Appends the message string returned by SeriNoAktarVeBirlestir, with no user and no
        /// timestamp.
        /// </summary>
        private static void LogtxtSeriAktarim(UrunAgacIsemirleriOperasyonlari operasyon, string aktarimSonuc)
        {
            if (operasyon == null) return;
            // There is no null check on Logtxt here: concatenating a null string gives an empty
            // string, so a first entry written this way begins with a newline.
            operasyon.Logtxt = operasyon.Logtxt + "\nSeri Aktarım: " + aktarimSonuc;
        }

        /// <summary>
        /// Used by SonOperasyonIseUretimdenGirisYap when receipt creation fails; the entry carries
        /// only the exception message and the time, not the user.
        /// </summary>
        private static void LogtxtUretimdenGirisFisiOlusturmaHatasi(UrunAgacIsemirleriOperasyonlari operasyon, string hataMesaji)
        {
            // A null operation is ignored.
            if (operasyon == null) return;
            // As with the serial-transfer entry, a null Logtxt yields text that starts with a
            // newline.
            operasyon.Logtxt = operasyon.Logtxt + "\nÜretimden Giriş Fişi Oluşturma Hatası: " + hataMesaji + " | " + DateTime.Now.ToString();
        }

        /// <summary>
        /// Public entry for callers that start production; it writes only the log line and does not
        /// change any start fields.
        /// </summary>
        public static void LogtxtUretimiBaslatti(UrunAgacIsemirleriOperasyonlari operasyon, string kullaniciAdiSoyadi)
        {
            // Null operation ignored.
            if (operasyon == null) return;

            // Blank user becomes "Sistem", matching the other entries.
            var kullanici = string.IsNullOrWhiteSpace(kullaniciAdiSoyadi) ? "Sistem" : kullaniciAdiSoyadi;
            var logEntry = "Üretimi Başlattı " + kullanici + " Trhs : " + DateTime.Now.ToString();
            // A null Logtxt is replaced, so the text never opens with an empty line.
            if (operasyon.Logtxt == null) operasyon.Logtxt = logEntry;
            else operasyon.Logtxt = operasyon.Logtxt + "\n" + logEntry;
        }

        /// <summary>
        /// Public completion log entry; it only appends text and sets no status field on the
        /// operation.
        /// </summary>
        public static void LogtxtUretimiTamamlandi(UrunAgacIsemirleriOperasyonlari operasyon, string kullaniciAdiSoyadi)
        {
            // Null operation ignored.
            if (operasyon == null) return;

            // Same "Sistem" fallback as the other entries.
            var kullanici = string.IsNullOrWhiteSpace(kullaniciAdiSoyadi) ? "Sistem" : kullaniciAdiSoyadi;
            var logEntry = "Üretimi Tamamlandı " + kullanici + " Trhs : " + DateTime.Now.ToString();
            // Same replace-or-append rule as the other timestamped entries.
            if (operasyon.Logtxt == null) operasyon.Logtxt = logEntry;
            else operasyon.Logtxt = operasyon.Logtxt + "\n" + logEntry;
        }

        #endregion

        #region SERİ SEÇİMİ

        /// <summary>
        /// Strok (Bakiye > 0) üzerinden FIFO ile otomatik seri seçimi
        /// </summary>
        private static List<int> SeriSecAuto(
            Erp_EntitiyEntities erp,
            string sirketKodu,
            int malzemeId,
            string ambarKodu,
            int adet)
        {
            // A zero or negative count returns an empty list without running the query;
            // SarfFisiOlustur treats an empty list as a failure.
            if (adet <= 0) return new List<int>();

            // Filters serial rows to this company and item, and leaves out rows with no serial or
            // no item, so the Value reads below cannot hit null.
            var question = erp.BelgeDetaySeriler
                .Where(s => s.SirketKodu == sirketKodu &&
                            s.MalzemeSeriId != null &&
                            s.MalzemeId != null &&
                            s.MalzemeId.Value == malzemeId);

            // Both a blank code and "0" mean no warehouse filter, so balances are then summed
            // across all of the company's warehouses.
            if (!string.IsNullOrWhiteSpace(ambarKodu) && ambarKodu != "0")
            {
                question = question.Where(s => s.AmbarKodu == ambarKodu);
            }

            // A serial's balance is the sum of GirisCikisKodu over its rows: one +1 receipt row
            // and one -1 issue row sum to 0 and are dropped, while a single +1 row gives 1 and is
            // kept. Serials come in ascending Id order and at most adet are taken.
            var seriBakiyeleri = question
                .GroupBy(s => s.MalzemeSeriId.Value)
                .Select(g => new
                {
                    SeriId = g.Key,
                    Bakiye = (g.Sum(x => (int?)x.GirisCikisKodu) ?? 0)
                })
                .Where(x => x.Bakiye > 0)
                .OrderBy(x => x.SeriId)
                .Take(adet)
                .Select(x => x.SeriId)
                .ToList();

            // The list can be shorter than adet when stock is short. SarfFisiOlustur rejects only
            // an empty result, so a partial selection goes through.
            return seriBakiyeleri;
        }

        #endregion

        #region SARF İŞLEMİ (KAPATMAdan Direkt Yap)

        /// <summary>
        /// Ürün ağacı üzerinden sarf fişi oluşturur
        /// </summary>
        public static int SarfFisiOlustur(
            Erp_EntitiyEntities erp,
            AuthenticationHelper.AuthResult authResult,
            string sirketKodu,
            UrunAgacIsemirleri isEmri,
            UrunAgacIsemirleriOperasyonlari operasyon,
            decimal uretimMiktari,
            List<int> secilenSeriIdleri = null,
            DateTime? fisTarihi = null,
            Dictionary<int, List<int>> secilenSeriIdleriByMalzeme = null)
        {
            // Every failure, including the validation throws below, is rethrown with a "Sarf fişi"
            // prefix and the original kept as InnerException. This method opens no transaction
            // itself, so a header or serial rows saved before the failure are not undone here.
            try
            {
                // A null fisTarihi becomes the current time and is used for both Tarih and Vade of
                // the slip and its lines.
                var islemTarihi = fisTarihi ?? DateTime.Now;

                // Sarf fişi oluştur
                var sarfFisi = new MalzemeFisleri
                {
                    Turu = 25, // Malzeme Sarf Fişi
                    SirketKodu = sirketKodu,
                    BolumKodu = "0",
                    Durumu = 0,
                    Tarih = islemTarihi,
                    No = Erp.YeniKayitNumarasiGetir(Erp.Modul.Malzeme, 25, sirketKodu, erp, authResult.ErpSistem),
                    BelgeNo = isEmri.No,
                    Aciklama = $"İş Emri: {isEmri.No} - Operasyon {operasyon.SiraNo} Sarf Fişi",
                    Ozelkod = "ÜRETİM",
                    UrunAgaciIsEmriId = isEmri.Id,
                    UrunAgaciOperasyonIsEmriId = operasyon.Id,
                    EkleyenKullaniciAdiSoyadi = authResult.User?.AdiSoyadi,
                    EkleyenKullaniciId = authResult.User?.ID ?? 0,
                    EklemeZamani = DateTime.Now,
                    Muhasebelesti = false,
                    GizliBelge = false,
                    Eirsaliye = false,
                    Vade = islemTarihi
                };

                // The header is added and saved before any line exists, because each detail row
                // needs sarfFisi.Id for BelgeId and IrsaliyeId.
                erp.MalzemeFisleri.Add(sarfFisi);
                // After this call the generated Id is available; a failure later leaves this empty
                // header saved.
                erp.SaveChanges();

                // Ürün ağacından malzemleri al
                var agacMalzemeleri = erp.UrunAgacIsemirDetaylari
                    .Where(d => d.UrunAgaciIsEmriId == isEmri.Id)
                    .ToList();

                // Belirli bir operasyona göre filtreleme
                if (operasyon.OperasyonId != null)
                {
                    // The filter runs in memory and keeps lines whose TuketimOperasyonId matches
                    // this operation. When operasyon.OperasyonId is null, every line of the work
                    // order is consumed.
                    agacMalzemeleri = agacMalzemeleri
                        .Where(d => d.TuketimOperasyonId == operasyon.OperasyonId)
                        .ToList();
                }

                // Every detail row below is created with zero Brut, Net and Kdv, so these totals
                // stay at zero.
                decimal toplamBrut = 0, toplamNet = 0, toplamKdv = 0;
                // A non-empty per-item map switches serial handling to strict mode, in which each
                // serial-tracked item must have its own entry.
                bool seriListesiVar = secilenSeriIdleriByMalzeme != null && secilenSeriIdleriByMalzeme.Count > 0;

                // The loop body reads the item and its warehouse with one query each per line.
                foreach (var malzeme in agacMalzemeleri)
                {
                    // The item is looked up within the company; a bill line whose item is missing
                    // there is skipped with no row and no error.
                    var malzemeObj = erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == malzeme.MalzemeId && m.SirketKodu == sirketKodu);
                    // A skipped line does not count in the totals or in any serial check.
                    if (malzemeObj == null) continue;

                    // Miktar ölçeklemesi: Üretim miktarı / İş Emri miktarı
                    decimal carpan = isEmri.Miktar.GetValueOrDefault() > 0
                        ? uretimMiktari / isEmri.Miktar.GetValueOrDefault()
                        : 1;
                    // The bill line quantity is scaled by production over work-order quantity.
                    // With an order of 100, production of 25 and a line of 8, carpan is 0.25 and 2
                    // is consumed. A null or zero order quantity gives carpan 1, which consumes
                    // the full line quantity.
                    decimal sarfMiktari = (malzeme.Miktar ?? 0) * carpan;

                    // Ambar bul
                    var ambar = erp.MalzemeAmbarlari.FirstOrDefault(a => a.AmbarKodu == malzeme.AmbarKodu && a.SirketKodu == sirketKodu);
                    // When the line's own warehouse code has no match, the company's RehberSira 1
                    // warehouse is used. If that is missing too, the row gets code "0" and
                    // SeriSecAuto gets null, which means no warehouse filter.
                    if (ambar == null)
                        ambar = erp.MalzemeAmbarlari.FirstOrDefault(a => a.RehberSira == 1 && a.SirketKodu == sirketKodu);

                    // SERİ TAKİPLİ ise seri bazlı sarf
                    if (malzemeObj.TeknikServisTakipli == true)
                    {
                        // A null unit multiplier counts as 1, so the base quantity equals the line
                        // quantity.
                        decimal brmCarpani = malzeme.BrmCarpani ?? 1;

                        // Serili malzemelerde de ana miktara göre serili sarf yapılmalı
                        decimal anaMiktari = sarfMiktari;
                        // A zero or negative multiplier is ignored here, so the count of serials
                        // is then based on sarfMiktari alone.
                        if (brmCarpani > 0)
                        {
                            // With 2 units of 12 each, anaMiktari is 24, which means 24 serials
                            // are needed.
                            anaMiktari = sarfMiktari * brmCarpani;
                        }

                        // The whole part and the fraction are split so that small decimal noise is
                        // not rounded up.
                        decimal truncated = decimal.Truncate(anaMiktari);
                        // For 3.2 the fraction is 0.2; for 3.0000005 it is 0.0000005.
                        decimal frac = anaMiktari - truncated;
                        // A fraction of at most 0.000001 keeps the whole part (3.0000005 gives 3);
                        // anything larger rounds up (3.2 gives 4). The count is always whole
                        // because each serial is one unit.
                        int adet = frac <= 0.000001m ? Convert.ToInt32(truncated) : Convert.ToInt32(Math.Ceiling(anaMiktari));

                        // A count of zero, for example from a zero line quantity, writes no row at
                        // all for this item.
                        if (adet > 0)
                        {
                            // SERİ TAKİPLİ MALZEMEDE: Seçilen seri ID'lerini KULLAN
                            List<int> secilen = null;
                            // The bill line's item id is read again here so that it can serve as
                            // the dictionary key.
                            int? malzemeIdNullable = malzeme.MalzemeId;
                            // A null id becomes 0, which the next check rejects.
                            int malzemeIdKey = malzemeIdNullable ?? 0;
                            // A missing or non-positive item id stops the whole slip, because no
                            // serial can be matched to it.
                            if (malzemeIdKey <= 0)
                            {
                                // The item name goes into the message so the user can tell which
                                // line failed.
                                throw new Exception($"Seri seçimi için malzeme bulunamadı ({malzemeObj.Adi}).");
                            }

                            // In strict mode every serial-tracked item must have its own non-empty
                            // entry in the map.
                            if (seriListesiVar)
                            {
                                // A missing key, a null list or an empty list all mean the
                                // selection is incomplete.
                                if (!secilenSeriIdleriByMalzeme.TryGetValue(malzemeIdKey, out var list) || list == null || list.Count == 0)
                                {
                                    // The item id is in the message so the caller can match it
                                    // against its map keys.
                                    throw new Exception($"Seri seçimi eksik: {malzemeObj.Adi} (MalzemeId: {malzemeIdKey})");
                                }

                                // Bu reçete kalemi için seçilenleri al
                                secilenSeriIdleri = list.Where(x => x > 0).Distinct().ToList();
                            }

                            // This reads the parameter list, which in strict mode was just
                            // replaced for this item. Without a map, the single list passed in is
                            // checked against every serial-tracked line in turn.
                            if (secilenSeriIdleri != null && secilenSeriIdleri.Count > 0)
                            {
                                // Ids are counted after the positive-and-distinct filter in strict
                                // mode, so [5, 5, 7] counts as 2. A need of 3 then fails.
                                if (secilenSeriIdleri.Count != adet)
                                {
                                    // The count must match exactly; neither more nor fewer serials
                                    // are accepted.
                                    throw new Exception($"Seri adedi uyuşmuyor: gerekli {adet}, seçilen {secilenSeriIdleri.Count} ({malzemeObj.Adi})");
                                }

                                // The checked list is used as given, in its given order.
                                secilen = secilenSeriIdleri;
                            }
                            else
                            {
                                // Seri seçilmemişse stoktaki serilerden otomatik seç
                                secilen = SeriSecAuto(erp, sirketKodu, malzemeIdKey, ambar?.AmbarKodu, adet);
                            }

                            // Reached only when neither a given list nor automatic selection
                            // produced any id.
                            if (secilen == null || secilen.Count == 0)
                            {
                                // The message treats an empty selection as a cancel.
                                throw new Exception($"Seri seçimi iptal edildi: {malzemeObj.Adi}");
                            }

                            // Belge detayı ile seri kayıtlarını eşleştirmek için ortak GUID
                            var bulkSarfTakipGuid = Guid.NewGuid().ToString();

                            // Serili belge detayını oluştur
                            var serilBelgeDetay = new BelgeDetaylari
                            {
                                BelgeId = sarfFisi.Id,
                                IrsaliyeId = sarfFisi.Id,
                                MalzemeId = malzeme.MalzemeId,
                                Tarih = sarfFisi.Tarih,
                                No = sarfFisi.No,
                                Turu = sarfFisi.Turu,
                                SirketKodu = sirketKodu,
                                BolumKodu = "0",
                                AmbarKodu = ambar?.AmbarKodu ?? "0",
                                Miktar = sarfMiktari,
                                AnaMiktari = sarfMiktari * (malzeme.BrmCarpani ?? 1),
                                Brm = malzeme.Brm,
                                BrmCarpani = malzeme.BrmCarpani ?? 1,
                                BrmSira = malzeme.BrmSira ?? 0,
                                BrmFiyati = 0,
                                Brut = 0,
                                Net = 0,
                                Kdv = 0,
                                KdvOran = 0,
                                GirisCikisKodu = -1, // ÇIKIŞ
                                Aciklama = malzeme.Aciklama,
                                GizliBelge = false,
                                DovizTuru = 1,
                                DovizKuru = 1,
                                Isk1 = 0,
                                Isk2 = 0,
                                Isk3 = 0,
                                Isk4 = 0,
                                Isk5 = 0,
                                Isk6 = 0,
                                IskTutari = 0,
                                CariHesapId = 0,
                                UrunAgaciIsEmriId = isEmri.Id,
                                UrunAgaciOperasyonIsEmriId = operasyon.Id,
                                MalzemeSeriGuid = bulkSarfTakipGuid
                            };

                            // The serial line is saved on its own so that its generated ID can be
                            // written into BelgeDetayId of every serial row.
                            erp.BelgeDetaylari.Add(serilBelgeDetay);
                            // The GUID placed in MalzemeSeriGuid is repeated in each serial row's
                            // GuidTemp, which links them outside the foreign key as well.
                            erp.SaveChanges();

                            // KalemSira numbers the serials of this one line from 1 upwards, in
                            // list order.
                            int kalemSira = 1;
                            // Each chosen id becomes one serial row with the same item, warehouse,
                            // direction (-1) and slip type as its line.
                            foreach (var serisiId in secilen)
                            {
                                // Her seri için belge detay seri kaydı
                                var bd = new BelgeDetaySeriler
                                {
                                    SirketKodu = sirketKodu,
                                    BelgeId = serilBelgeDetay.BelgeId,
                                    BelgeDetayId = serilBelgeDetay.ID,
                                    MalzemeSeriId = serisiId,
                                    MalzemeId = serilBelgeDetay.MalzemeId,
                                    AmbarKodu = serilBelgeDetay.AmbarKodu,
                                    KalemSira = kalemSira,
                                    GuidTemp = bulkSarfTakipGuid,
                                    GirisCikisKodu = serilBelgeDetay.GirisCikisKodu,
                                    Turu = serilBelgeDetay.Turu
                                };

                                // Rows are only added here and saved once after the loop.
                                erp.BelgeDetaySeriler.Add(bd);
                                // With three serials, the rows get KalemSira 1, 2 and 3.
                                kalemSira++;
                            }

                            // Saves the serial rows of this item before the next bill line is
                            // handled.
                            erp.SaveChanges();

                            // Toplam sayıları ekle
                            toplamBrut += serilBelgeDetay.Brut ?? 0;
                            // The line was created with Net 0, so this adds nothing; the total is
                            // kept for form only.
                            toplamNet += serilBelgeDetay.Net ?? 0;
                            // Same for Kdv.
                            toplamKdv += serilBelgeDetay.Kdv ?? 0;
                        }
                    }
                    else
                    {
                        // Seri takipli olmayan malzeme - direkt kaydet
                        var belgeDetay = new BelgeDetaylari
                        {
                            BelgeId = sarfFisi.Id,
                            IrsaliyeId = sarfFisi.Id,
                            MalzemeId = malzeme.MalzemeId,
                            Tarih = sarfFisi.Tarih,
                            No = sarfFisi.No,
                            Turu = sarfFisi.Turu,
                            SirketKodu = sirketKodu,
                            BolumKodu = "0",
                            AmbarKodu = ambar?.AmbarKodu ?? "0",
                            Miktar = sarfMiktari,
                            AnaMiktari = sarfMiktari * (malzeme.BrmCarpani ?? 1),
                            Brm = malzeme.Brm,
                            BrmCarpani = malzeme.BrmCarpani ?? 1,
                            BrmSira = malzeme.BrmSira ?? 0,
                            BrmFiyati = 0,
                            Brut = 0,
                            Net = 0,
                            Kdv = 0,
                            KdvOran = 0,
                            GirisCikisKodu = -1, // ÇIKIŞ
                            Aciklama = malzeme.Aciklama,
                            UrunAgaciIsEmriId = isEmri.Id,
                            UrunAgaciOperasyonIsEmriId = operasyon.Id,
                            GizliBelge = false,
                            DovizTuru = 1,
                            DovizKuru = 1,
                            Isk1 = 0,
                            Isk2 = 0,
                            Isk3 = 0,
                            Isk4 = 0,
                            Isk5 = 0,
                            Isk6 = 0,
                            IskTutari = 0,
                            CariHesapId = 0
                        };

                        // Non-serial lines are only added here; they are written by the final
                        // SaveChanges below, together with the header totals.
                        erp.BelgeDetaylari.Add(belgeDetay);

                        // Adds zero, since Brut was set to 0.
                        toplamBrut += belgeDetay.Brut ?? 0;
                        // Adds zero.
                        toplamNet += belgeDetay.Net ?? 0;
                        // Adds zero.
                        toplamKdv += belgeDetay.Kdv ?? 0;
                    }
                }

                // Sarf fişi toplam güncelle
                sarfFisi.AmbarId = erp.MalzemeAmbarlari.FirstOrDefault(a => a.RehberSira == 1 && a.SirketKodu == sirketKodu)?.ID ?? 1;
                // The header warehouse set just above is the company's RehberSira 1 warehouse, or
                // Id 1 when there is none, whatever the lines use. All the totals are zero, and
                // GenelToplam is Net plus Kdv.
                sarfFisi.Brut = toplamBrut;
                sarfFisi.Net = toplamNet;
                sarfFisi.Kdv = toplamKdv;
                sarfFisi.GenelToplam = toplamNet + toplamKdv;

                // Writes the non-serial lines and the header update in one call.
                erp.SaveChanges();

                // Runs only after all rows are saved, so a failure above never reaches this call
                // for type 25.
                Erp.YeniKayitNumaraArtir(Erp.Modul.Malzeme, 25, sirketKodu, erp, authResult.ErpSistem);

                // Returns the consumption slip Id; callers such as the production records keep it
                // in OlusanSarfFisiId, where SeriNoAktarVeBirlestir looks for it.
                return sarfFisi.Id;
            }
            catch (Exception ex)
            {
                // The detail text from UretimLogHelper goes into the message, and the original
                // exception is kept as InnerException.
                throw new Exception($"Sarf fişi oluşturulurken hata: {UretimLogHelper.GetExceptionDetail(ex)}", ex);
            }
        }

        /// <summary>
        /// Writes a type 20 slip with two rows: a -1 row in cikisAmbar and a +1 row in girisAmbar
        /// for the same item and quantity, with the second row pointing at the first through
        /// AmbarFisiUstSatirId. It returns the slip Id, or 0 without writing anything when miktar
        /// is not positive. Here only FireFisiOlustur calls it.
        /// </summary>
        private static int AmbarTransferFisiOlustur(
            Erp_EntitiyEntities erp,
            AuthenticationHelper.AuthResult authResult,
            string sirketKodu,
            UrunAgacIsemirleri isEmri,
            UrunAgacIsemirleriOperasyonlari operasyon,
            MalzemeAmbarlari cikisAmbar,
            MalzemeAmbarlari girisAmbar,
            int malzemeId,
            decimal miktar,
            string brm,
            DateTime kullanilacakTarih,
            string aciklama)
        {
            // A zero or negative quantity produces no slip.
            if (miktar <= 0) return 0;

            // The number is fetched before anything is written.
            var no = Erp.YeniKayitNumarasiGetir(Erp.Modul.Malzeme, 20, sirketKodu, erp, authResult.ErpSistem);
            // A blank number stops the method before any header is saved.
            if (string.IsNullOrWhiteSpace(no)) throw new Exception("Ambar transfer fişi numarası alınamadı.");

            var fis = new MalzemeFisleri
            {
                Turu = 20,
                SirketKodu = sirketKodu,
                BolumKodu = "0",
                Durumu = 0,
                Tarih = kullanilacakTarih,
                No = no,
                BelgeNo = isEmri.No,
                Aciklama = aciklama,
                Ozelkod = "ÜRETİM-FİRE-TRANSFER",
                AmbarId = cikisAmbar.ID,
                HedefAmbarId = girisAmbar.ID,
                UrunAgaciIsEmriId = isEmri.Id,
                UrunAgaciOperasyonIsEmriId = operasyon.Id,
                EkleyenKullaniciAdiSoyadi = authResult.User?.AdiSoyadi,
                EkleyenKullaniciId = authResult.User?.ID ?? 0,
                EklemeZamani = DateTime.Now,
                Muhasebelesti = false,
                GizliBelge = false,
                Eirsaliye = false,
                Vade = kullanilacakTarih
            };
            // The header is saved first so that both rows can carry fis.Id.
            erp.MalzemeFisleri.Add(fis);
            // If anything fails after this point, the header stays saved.
            erp.SaveChanges();

            // The item lookup runs after the header is saved, so a missing item leaves a header
            // with no rows.
            var malzemeObj = erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == malzemeId && m.SirketKodu == sirketKodu);
            // Thrown as is; FireFisiOlustur wraps it in its own message.
            if (malzemeObj == null) throw new Exception("İş emri malzemesi bulunamadı.");

            // The multiplier is fixed at 1, so AnaMiktari always equals miktar whatever the unit.
            decimal brmCarpani = 1;
            // For example, miktar 5 gives anaMiktar 5.
            decimal anaMiktar = miktar * brmCarpani;

            // A blank warehouse code becomes "0", the same placeholder the other slips use.
            var cikisAmbarKodu = string.IsNullOrWhiteSpace(cikisAmbar.AmbarKodu) ? "0" : cikisAmbar.AmbarKodu;
            // Same rule for the target warehouse.
            var girisAmbarKodu = string.IsNullOrWhiteSpace(girisAmbar.AmbarKodu) ? "0" : girisAmbar.AmbarKodu;

            var ustSatir = new BelgeDetaylari
            {
                BelgeId = fis.Id,
                SirketKodu = sirketKodu,
                BolumKodu = "0",
                No = no,
                Turu = 20,
                Tarih = kullanilacakTarih,
                MalzemeId = malzemeId,
                GirisCikisKodu = -1,
                Miktar = miktar,
                Brm = string.IsNullOrWhiteSpace(brm) ? malzemeObj.Brm1 : brm,
                BrmCarpani = brmCarpani,
                BrmSira = 1,
                AnaMiktari = anaMiktar,
                AmbarKodu = cikisAmbarKodu,
                AmbarFisAltSatiri = false,
                Aciklama = aciklama,
                UrunAgaciIsEmriId = isEmri.Id,
                UrunAgaciOperasyonIsEmriId = operasyon.Id
            };

            // The out row is saved on its own so that its ID exists for the in row's
            // AmbarFisiUstSatirId.
            erp.BelgeDetaylari.Add(ustSatir);
            // Without this save, ustSatir.ID would still be unassigned when the in row is built.
            erp.SaveChanges();

            var altSatir = new BelgeDetaylari
            {
                BelgeId = fis.Id,
                SirketKodu = sirketKodu,
                BolumKodu = "0",
                No = no,
                Turu = 20,
                Tarih = kullanilacakTarih,
                MalzemeId = malzemeId,
                GirisCikisKodu = 1,
                Miktar = miktar,
                Brm = ustSatir.Brm,
                BrmCarpani = brmCarpani,
                BrmSira = 1,
                AnaMiktari = anaMiktar,
                AmbarKodu = girisAmbarKodu,
                AmbarFisAltSatiri = true,
                AmbarFisiUstSatirId = ustSatir.ID,
                Aciklama = aciklama,
                UrunAgaciIsEmriId = isEmri.Id,
                UrunAgaciOperasyonIsEmriId = operasyon.Id
            };

            // The in row is marked AmbarFisAltSatiri true and takes its Brm from the out row, so
            // both rows use the same unit.
            erp.BelgeDetaylari.Add(altSatir);
            // Both rows are now saved.
            erp.SaveChanges();

            // The number call for type 20 runs after the last save.
            Erp.YeniKayitNumaraArtir(Erp.Modul.Malzeme, 20, sirketKodu, erp, authResult.ErpSistem);
            // Returns the transfer slip Id.
            return fis.Id;
        }

        /// <summary>
        /// Writes scrap of the finished item in two steps: a transfer of fireMiktari from the
        /// bill's warehouse to the broken-goods warehouse, then a type 27 slip with one -1 row out
        /// of that broken-goods warehouse. The net stock effect is a drop of fireMiktari in the
        /// bill's warehouse, while the broken-goods warehouse takes the quantity in and then issues
        /// it. It returns the scrap slip Id, or 0 for a non-positive quantity.
        /// </summary>
        public static int FireFisiOlustur(
            Erp_EntitiyEntities erp,
            AuthenticationHelper.AuthResult authResult,
            string sirketKodu,
            UrunAgacIsemirleri isEmri,
            UrunAgacIsemirleriOperasyonlari operasyon,
            decimal fireMiktari,
            string fireNedeni,
            DateTime? fisTarihi = null)
        {
            // A zero or negative scrap quantity writes nothing and returns 0.
            if (fireMiktari <= 0) return 0;

            // A null date becomes now; the transfer and the scrap slip share this date.
            var islemTarihi = fisTarihi ?? DateTime.Now;

            // Errors from both steps are wrapped with a "Fire fişi" prefix.
            try
            {
                // The bill of materials is looked up by the work order's UrunAgaciId within the
                // company.
                var agac = erp.UrunAgaclari.FirstOrDefault(a => a.Id == isEmri.UrunAgaciId && a.SirketKodu == sirketKodu);
                // The source warehouse is the bill's AmbarId.
                var ambarIs = erp.MalzemeAmbarlari.FirstOrDefault(a => a.ID == agac.AmbarId && a.SirketKodu == sirketKodu);
                // The target is the first company warehouse flagged BozukUrunAmbari.
                var ambarBozuk = erp.MalzemeAmbarlari.FirstOrDefault(a => a.BozukUrunAmbari == true && a.SirketKodu == sirketKodu);

                // With 5 kg scrapped on order "IE-1", this reads "Fire transfer: İş Emri IE-1 →
                // Bozuk ambar (5 kg)".
                var transferAciklama = $"Fire transfer: İş Emri {isEmri.No} → Bozuk ambar ({fireMiktari} {isEmri.Brm ?? ""})";
                // The transfer is saved and numbered before the scrap slip exists; its returned Id
                // is not used here.
                AmbarTransferFisiOlustur(erp, authResult, sirketKodu, isEmri, operasyon, ambarIs, ambarBozuk,
                    isEmri.MalzemeId.Value, fireMiktari, isEmri.Brm, islemTarihi, transferAciklama);

                // Numbering for type 27 runs only after the transfer is complete.
                var fireSarfNo = Erp.YeniKayitNumarasiGetir(Erp.Modul.Malzeme, 27, sirketKodu, erp, authResult.ErpSistem);
                // A blank number stops the method and leaves the finished transfer saved.
                if (string.IsNullOrWhiteSpace(fireSarfNo))
                    throw new Exception("Fire fişi numarası alınamadı.");

                var fireSarfFisi = new MalzemeFisleri
                {
                    Turu = 27,
                    SirketKodu = sirketKodu,
                    BolumKodu = "0",
                    Durumu = 0,
                    Tarih = islemTarihi,
                    No = fireSarfNo,
                    BelgeNo = isEmri.No,
                    Aciklama = $"İş Emri: {isEmri.No} - Operasyon {operasyon.SiraNo} Fire - {fireNedeni ?? "Belirtilmemiş"}",
                    Ozelkod = "ÜRETİM-FİRE",
                    UrunAgaciIsEmriId = isEmri.Id,
                    UrunAgaciOperasyonIsEmriId = operasyon.Id,
                    AmbarId = ambarBozuk.ID,
                    EkleyenKullaniciAdiSoyadi = authResult.User?.AdiSoyadi,
                    EkleyenKullaniciId = authResult.User?.ID ?? 0,
                    EklemeZamani = DateTime.Now,
                    Muhasebelesti = false,
                    GizliBelge = false,
                    Eirsaliye = false,
                    Vade = islemTarihi
                };

                // The header is saved so that fireSarfFisi.Id can go into the detail row.
                erp.MalzemeFisleri.Add(fireSarfFisi);
                // The slip's AmbarId is the broken-goods warehouse set in the initializer above.
                erp.SaveChanges();

                // The work-order item must exist within the company.
                var malzemeObj = erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == isEmri.MalzemeId && m.SirketKodu == sirketKodu);
                // If it is missing, both the transfer and the scrap header stay saved.
                if (malzemeObj == null) throw new Exception("İş emri malzemesi bulunamadı.");

                // The multiplier is fixed at 1, the same as in the transfer.
                decimal brmCarpani = 1;
                // So AnaMiktari equals fireMiktari.
                decimal anaMiktari = fireMiktari * brmCarpani;

                // A blank code becomes "0".
                var bozukAmbarKodu = string.IsNullOrWhiteSpace(ambarBozuk.AmbarKodu) ? "0" : ambarBozuk.AmbarKodu;

                var fireBelgeDetay = new BelgeDetaylari
                {
                    BelgeId = fireSarfFisi.Id,
                    IrsaliyeId = fireSarfFisi.Id,
                    MalzemeId = isEmri.MalzemeId,
                    Tarih = fireSarfFisi.Tarih,
                    No = fireSarfFisi.No,
                    Turu = fireSarfFisi.Turu,
                    SirketKodu = sirketKodu,
                    BolumKodu = "0",
                    AmbarKodu = bozukAmbarKodu,
                    Miktar = fireMiktari,
                    AnaMiktari = anaMiktari,
                    Brm = isEmri.Brm ?? malzemeObj.Brm1,
                    BrmCarpani = brmCarpani,
                    BrmSira = 1,
                    GirisCikisKodu = -1,
                    Aciklama = $"Fire (Bozuk Ambar) - {fireNedeni ?? "Belirtilmemiş"}",
                    UrunAgaciIsEmriId = isEmri.Id,
                    UrunAgaciOperasyonIsEmriId = operasyon.Id
                };

                // The row is added here and saved together with the header totals below.
                erp.BelgeDetaylari.Add(fireBelgeDetay);

                // Scrap carries no value, so all header amounts are set to zero.
                fireSarfFisi.Brut = 0;
                // Zero net.
                fireSarfFisi.Net = 0;
                // Zero tax.
                fireSarfFisi.Kdv = 0;
                // Zero grand total.
                fireSarfFisi.GenelToplam = 0;

                // Writes the scrap row and the header update.
                erp.SaveChanges();

                // The type 27 number call comes after the final save.
                Erp.YeniKayitNumaraArtir(Erp.Modul.Malzeme, 27, sirketKodu, erp, authResult.ErpSistem);

                // Returns the scrap slip Id, not the transfer Id.
                return fireSarfFisi.Id;
            }
            catch (Exception ex)
            {
                // Wraps the error and keeps the original as InnerException.
                throw new Exception($"Fire fişi oluşturulurken hata: {UretimLogHelper.GetExceptionDetail(ex)}", ex);
            }
        }

        /// <summary>
        /// A different way to record scrap. It writes one type 27 slip whose rows are the
        /// operation's bill-of-materials lines, scaled by fireMiktari over the order quantity, each
        /// one a -1 row from its own warehouse. This is the same pattern as SarfFisiOlustur without
        /// serial handling, and FireFisiOlustur does not call it.
        /// </summary>
        public static int FireFisiOlusturEski(
            Erp_EntitiyEntities erp,
            AuthenticationHelper.AuthResult authResult,
            string sirketKodu,
            UrunAgacIsemirleri isEmri,
            UrunAgacIsemirleriOperasyonlari operasyon,
            decimal fireMiktari,
            string fireNedeni,
            DateTime? fisTarihi = null)
        {
            // Everything, including the quantity guard, is inside the wrapping try.
            try
            {
                // A non-positive quantity returns 0 before any number is fetched.
                if (fireMiktari <= 0) return 0;

                // Null date becomes now.
                var islemTarihi = fisTarihi ?? DateTime.Now;
                // The exchange rate is fixed at 1 for every row.
                int dovizKuru = 1;

                // Fire fişi oluştur
                var sarfFisi = new MalzemeFisleri
                {
                    Turu = 27, // Fire Fişi
                    SirketKodu = sirketKodu,
                    BolumKodu = "0",
                    Durumu = 0,
                    Tarih = islemTarihi,
                    No = Erp.YeniKayitNumarasiGetir(Erp.Modul.Malzeme, 27, sirketKodu, erp, authResult.ErpSistem),
                    BelgeNo = isEmri.No,
                    Aciklama = $"İş Emri: {isEmri.No} - Operasyon {operasyon.SiraNo} Fire Fişi - Fire Nedeni: {fireNedeni ?? "Belirtilmemiş"}",
                    Ozelkod = "ÜRETİM-FİRE",
                    UrunAgaciIsEmriId = isEmri.Id,
                    UrunAgaciOperasyonIsEmriId = operasyon.Id,
                    EkleyenKullaniciAdiSoyadi = authResult.User?.AdiSoyadi,
                    EkleyenKullaniciId = authResult.User?.ID ?? 0,
                    EklemeZamani = DateTime.Now,
                    Muhasebelesti = false,
                    GizliBelge = false,
                    Eirsaliye = false,
                    Vade = islemTarihi
                };

                // The header is saved first so that its Id exists for the rows.
                erp.MalzemeFisleri.Add(sarfFisi);
                // From here on a failure leaves this header saved.
                erp.SaveChanges();

                // Ürün ağacından malzemleri al
                var agacMalzemeleri = erp.UrunAgacIsemirDetaylari
                    .Where(d => d.UrunAgaciIsEmriId == isEmri.Id)
                    .ToList();

                // Belirli bir operasyona göre filtreleme
                if (operasyon.OperasyonId != null)
                {
                    // The same in-memory filter as SarfFisiOlustur: a null OperasyonId keeps every
                    // line of the work order.
                    agacMalzemeleri = agacMalzemeleri
                        .Where(d => d.TuketimOperasyonId == operasyon.OperasyonId)
                        .ToList();
                }

                // The totals stay zero because every row is unpriced.
                decimal toplamBrut = 0, toplamNet = 0, toplamKdv = 0;

                // One row per bill line.
                foreach (var malzeme in agacMalzemeleri)
                {
                    // Lines whose item is missing in the company are skipped.
                    var malzemeObj = erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == malzeme.MalzemeId && m.SirketKodu == sirketKodu);
                    // Skipped lines add nothing.
                    if (malzemeObj == null) continue;

                    // Miktar ölçekleme: Fire Miktarı / İş Emri Miktarı
                    decimal carpan = isEmri.Miktar > 0 ? fireMiktari / isEmri.Miktar.Value : 1;
                    // With fire 5, an order of 50 and a line of 20, carpan is 0.1, so 2 is
                    // written. A null or zero order quantity makes the comparison false and carpan
                    // 1, which writes the full line.
                    decimal sarfMiktari = (malzeme.Miktar ?? 0) * carpan;

                    // Ambar bul
                    var ambar = erp.MalzemeAmbarlari.FirstOrDefault(a => a.AmbarKodu == malzeme.AmbarKodu && a.SirketKodu == sirketKodu);
                    // The fallback is the RehberSira 1 warehouse; with neither found, the code is
                    // "0".
                    if (ambar == null)
                        ambar = erp.MalzemeAmbarlari.FirstOrDefault(a => a.RehberSira == 1 && a.SirketKodu == sirketKodu);

                    // Belge detayı oluştur
                    var belgeDetay = new BelgeDetaylari
                    {
                        BelgeId = sarfFisi.Id,
                        IrsaliyeId = sarfFisi.Id,
                        MalzemeId = malzeme.MalzemeId,
                        Tarih = sarfFisi.Tarih,
                        No = sarfFisi.No,
                        Turu = sarfFisi.Turu,
                        SirketKodu = sirketKodu,
                        BolumKodu = "0",
                        AmbarKodu = ambar?.AmbarKodu ?? "0",
                        Miktar = sarfMiktari,
                        AnaMiktari = sarfMiktari * (malzeme.BrmCarpani ?? 1),
                        Brm = malzeme.Brm,
                        BrmCarpani = malzeme.BrmCarpani ?? 1,
                        BrmSira = malzeme.BrmSira ?? 0,
                        BrmFiyati = 0,
                        Brut = 0,
                        Net = 0,
                        Kdv = 0,
                        KdvOran = 0,
                        GirisCikisKodu = -1, // Çıkış
                        Aciklama = $"Fire - {fireNedeni ?? "Belirtilmemiş"} - {malzeme.Aciklama}",
                        GizliBelge = false,
                        DovizTuru = 1,
                        DovizKuru = dovizKuru,
                        Isk1 = 0,
                        Isk2 = 0,
                        Isk3 = 0,
                        Isk4 = 0,
                        Isk5 = 0,
                        Isk6 = 0,
                        IskTutari = 0,
                        CariHesapId = 0,
                        UrunAgaciIsEmriId = isEmri.Id,
                        UrunAgaciOperasyonIsEmriId = operasyon.Id
                    };

                    // Rows are saved by the SaveChanges after the loop.
                    erp.BelgeDetaylari.Add(belgeDetay);

                    // Toplam sayıları ekle
                    toplamBrut += belgeDetay.Brut ?? 0;
                    // Adds zero.
                    toplamNet += belgeDetay.Net ?? 0;
                    // Adds zero.
                    toplamKdv += belgeDetay.Kdv ?? 0;
                }

                // Fiş toplam güncelle
                sarfFisi.AmbarId = erp.MalzemeAmbarlari.FirstOrDefault(a => a.RehberSira == 1 && a.SirketKodu == sirketKodu)?.ID ?? 1;
                // All header totals end at zero.
                sarfFisi.Brut = toplamBrut;
                sarfFisi.Net = toplamNet;
                sarfFisi.Kdv = toplamKdv;
                sarfFisi.GenelToplam = toplamNet + toplamKdv;

                // Writes all rows and the header update together.
                erp.SaveChanges();

                // This call passes only the module, type and company code, unlike the other number
                // calls here, which also pass erp and authResult.ErpSistem.
                Erp.YeniKayitNumaraArtir(Erp.Modul.Malzeme, 27, sirketKodu);

                // Returns the scrap slip Id.
                return sarfFisi.Id;
            }
            catch (Exception ex)
            {
                // Same wrapping as FireFisiOlustur.
                throw new Exception($"Fire fişi oluşturulurken hata: {UretimLogHelper.GetExceptionDetail(ex)}", ex);
            }
        }
        #endregion

        #region OPERASYON BAŞLAT (Operasyon bazında)

        /// <summary>
        /// Sadece operasyon başlat - ana İş Emri'ni KAPATMAdan
        /// </summary>
        public static void OperasyonBaslatEgerGerekli(
            UrunAgacIsemirleriOperasyonlari operasyon,
            string kullaniciAdiSoyadi)
        {
            // A null operation is ignored.
            if (operasyon == null) return;

            // A blank user name is recorded as "Sistem" in both the start fields and the log line.
            var kullanici = string.IsNullOrWhiteSpace(kullaniciAdiSoyadi) ? "Sistem" : kullaniciAdiSoyadi;
            // One timestamp is used for every field set below, so they agree exactly.
            var now = DateTime.Now;

            // Start fields are written only the first time; a repeat call on a started operation
            // keeps the original starter and time.
            if (operasyon.Baslandi != true)
            {
                // Marks the operation started; a later call sees this flag and skips the whole
                // block.
                operasyon.Baslandi = true;
                operasyon.BaslamaZamani = now;
                operasyon.Baslatan = kullanici;
                // An existing planned start is kept; only a missing one is filled with the actual
                // start.
                if (operasyon.PlanlananBaslamaZamani == null) operasyon.PlanlananBaslamaZamani = now;
                operasyon.DurumYazi = "Üretim Başladı.";
                // Status 1 goes with the "Üretim Başladı." text set above.
                operasyon.Durum = 1;
                operasyon.DurumDegistiren = kullanici;
                operasyon.DurumDegismeZamani = now;
            }

            // The log line is appended on every call, even when the operation had already started.
            // Nothing is saved here.
            LogtxtUretimYapti(operasyon, kullanici);
        }

        #endregion

        #region ÜRETİMDENGİRİŞ (BelgeTuru 26 - Ana Malzeme Girişi)

        /// <summary>
        /// Üretimdengiriş fişi oluşturma (LOT ve SERİ NUMARALARI İLE)
        /// </summary>
        public static int UretimdengirisFisiOlustur(
            Erp_EntitiyEntities erp,
            AuthenticationHelper.AuthResult authResult,
            string sirketKodu,
            UrunAgacIsemirleri isEmri,
            decimal uretimMiktari,
            out int teknikServisMalzemeId,
            string ambarKodu = null,
            string lotNo = null,
            string seriNo = null,
            int? operasyonIsEmriId = null,
            DateTime? fisTarihi = null)
        {
            // Stays 0 unless seriNo is given and a new serial record is created.
            teknikServisMalzemeId = 0;

            // Every failure is rethrown with a "Üretimden giriş" prefix.
            try
            {
                // A null date becomes now; it sets the slip date, Vade, the serial date and the
                // lot dates.
                var islemTarihi = fisTarihi ?? DateTime.Now;

                // 1) İŞ EMRİ MALZEME LİMİTİ KONTROLÜ - Bu iş emri için ZATEN ne kadar üretimdengirisi kesilmiş
                var mevcutUretimdenGirisMiktari = erp.BelgeDetaylari
                    .Where(b => b.UrunAgaciIsEmriId == isEmri.Id && b.Turu == 26 && b.GirisCikisKodu == 1
                           && b.MalzemeId == isEmri.MalzemeId)
                    .Sum(b => (decimal?)b.Miktar) ?? 0;

                // A null order quantity counts as 0, which makes the next check throw.
                var isEmriMiktari = isEmri.Miktar ?? 0;
                // With an order of 100 and 60 already receipted, 40 remains.
                var kalanMiktar = isEmriMiktari - mevcutUretimdenGirisMiktari;

                // Receiving more once the order is covered is refused.
                if (kalanMiktar <= 0)
                {
                    throw new Exception($"Bu iş emri için zaten yeterli miktar üretilmiş! (Üretilen: {mevcutUretimdenGirisMiktari}, İş Emri: {isEmriMiktari})");
                }

                // Too large a request is cut down, not rejected: asking 50 when 40 remain receipts
                // 40.
                if (uretimMiktari > kalanMiktar)
                {
                    // Otomatik olarak kalan miktarı kullan
                    uretimMiktari = kalanMiktar;
                }

                // 2) SON OPERASYON KONTROLÜ - Son operasyona üretim giriş yapılmış mı?
                var sonOperasyon = erp.UrunAgacIsemirleriOperasyonlari
                    .Where(o => o.UrunAgaciIsEmriId == isEmri.Id && o.SirketKodu == sirketKodu)
                    .OrderByDescending(o => o.SiraNo)
                    .FirstOrDefault();

                // When the work order has operations, the highest-SiraNo one limits the receipt to
                // what it has completed but not yet receipted.
                if (sonOperasyon != null)
                {
                    // All production records of that last operation within the company.
                    var sonOperasyonUretimleri = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                        .Where(u => u.UrunAgacIsemirleriOperasyonId == sonOperasyon.Id && u.SirketKodu == sirketKodu)
                        .ToList();

                    // Null completed quantities count as 0.
                    var sonOperasyondaUretilen = sonOperasyonUretimleri.Sum(u => u.TamamlananMiktar ?? 0);
                    // Everything already receipted for the order is treated as drawn from the last
                    // operation.
                    var zatenUretimGiris = mevcutUretimdenGirisMiktari;

                    // Son operasyonda ne kadar üretilmiş, kaç tanesi hala giriş yapılmamış?
                    var sonOperasyonBekleme = sonOperasyondaUretilen - zatenUretimGiris;

                    // With 70 completed there and 60 receipted, 10 are waiting; a request of 40
                    // (after the cut above) throws.
                    if (sonOperasyonBekleme < uretimMiktari)
                    {
                        throw new Exception($"Hata! Son operasyonda sadece {sonOperasyondaUretilen:N2} adet üretilmiş, {zatenUretimGiris:N2} adet zaten giriş yapılmış. Kalan: {sonOperasyonBekleme:N2} adet. İstenen: {uretimMiktari:N2} adet.");
                    }
                }

                // Üretim yapılan malzemeyi ürün ağacından al
                var malzemeObj = erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == isEmri.MalzemeId && m.SirketKodu == sirketKodu);
                // The produced item must exist in the company.
                if (malzemeObj == null) throw new Exception("Üretilecek malzeme bulunamadı!");

                // Hedef ambar: parametre geçilmezse ürün ağacındaki AmbarId kullanılır
                if (string.IsNullOrWhiteSpace(ambarKodu))
                {
                    // Any lookup error is swallowed and ambarKodu stays blank; the RehberSira 1
                    // fallback below then applies.
                    try
                    {
                        // The bill of materials is looked up by the work order's UrunAgaciId.
                        var agac = erp.UrunAgaclari.FirstOrDefault(a => a.Id == isEmri.UrunAgaciId && a.SirketKodu == sirketKodu);
                        // If there is no bill or no AmbarId, ambarKodu is left as it was.
                        if (agac?.AmbarId != null)
                        {
                            // Turns the bill's warehouse Id into its code, because the lookup
                            // below is by code.
                            ambarKodu = erp.MalzemeAmbarlari
                                .Where(a => a.ID == agac.AmbarId && a.SirketKodu == sirketKodu)
                                .Select(a => a.AmbarKodu)
                                .FirstOrDefault();
                        }
                    }
                    catch { }
                }

                // Üretimdengiriş fişi oluştur
                var uretimdeFisi = new MalzemeFisleri
                {
                    Turu = 26, // Üretimden Giriş Fişi
                    SirketKodu = sirketKodu,
                    BolumKodu = "0",
                    Durumu = 0,
                    Tarih = islemTarihi,
                    No = Erp.YeniKayitNumarasiGetir(Erp.Modul.Malzeme, 26, sirketKodu, erp, authResult.ErpSistem),
                    BelgeNo = isEmri.No,
                    Aciklama = $"İş Emri: {isEmri.No} - Üretimden Giriş Fişi",
                    Ozelkod = "ÜRETİM",
                    UrunAgaciIsEmriId = isEmri.Id,
                    UrunAgaciOperasyonIsEmriId = operasyonIsEmriId,
                    EkleyenKullaniciAdiSoyadi = authResult.User?.AdiSoyadi,
                    EkleyenKullaniciId = authResult.User?.ID ?? 0,
                    EklemeZamani = DateTime.Now,
                    Muhasebelesti = false,
                    GizliBelge = false,
                    Eirsaliye = false,
                    Vade = islemTarihi
                };

                // The header is saved first for its Id.
                erp.MalzemeFisleri.Add(uretimdeFisi);
                // Later failures leave this header saved.
                erp.SaveChanges();

                // The code is resolved to a warehouse in the company.
                var ambar = erp.MalzemeAmbarlari.FirstOrDefault(a => a.AmbarKodu == ambarKodu && a.SirketKodu == sirketKodu);
                // Falls back to RehberSira 1; with neither found, the row gets code "0" and the
                // header AmbarId 1.
                if (ambar == null)
                    ambar = erp.MalzemeAmbarlari.FirstOrDefault(a => a.RehberSira == 1 && a.SirketKodu == sirketKodu);

                // One +1 row for the produced item, in the work order's unit; AnaMiktari is the
                // quantity times the order's multiplier (a null multiplier counts as 1).
                var belgeDetay = new BelgeDetaylari
                {
                    BelgeId = uretimdeFisi.Id,
                    IrsaliyeId = uretimdeFisi.Id,
                    MalzemeId = isEmri.MalzemeId,
                    Tarih = uretimdeFisi.Tarih,
                    No = uretimdeFisi.No,
                    Turu = uretimdeFisi.Turu,
                    SirketKodu = sirketKodu,
                    BolumKodu = "0",
                    AmbarKodu = ambar?.AmbarKodu ?? "0",
                    Miktar = uretimMiktari,
                    AnaMiktari = uretimMiktari * (isEmri.BrmCarpani ?? 1),
                    Brm = isEmri.Brm,
                    BrmCarpani = isEmri.BrmCarpani ?? 1,
                    BrmSira = isEmri.BrmSira ?? 0,
                    BrmFiyati = 0,
                    Brut = 0,
                    Net = 0,
                    Kdv = 0,
                    KdvOran = 0,
                    GirisCikisKodu = 1, // GİRİŞ - Üretimden malzeme girişi
                    Aciklama = "Üretilen Ürün: " + malzemeObj.Adi,
                    GizliBelge = false,
                    DovizTuru = 1,
                    DovizKuru = 1,
                    Isk1 = 0,
                    Isk2 = 0,
                    Isk3 = 0,
                    Isk4 = 0,
                    Isk5 = 0,
                    Isk6 = 0,
                    IskTutari = 0,
                    CariHesapId = 0,
                    UrunAgaciIsEmriId = isEmri.Id,
                    UrunAgaciOperasyonIsEmriId = operasyonIsEmriId
                };

                // SERİ/LOT BİLGİLERİ (Fiş detayına burada set edilir)
                if (!string.IsNullOrEmpty(seriNo))
                {
                    // Yeni seri numarası oluştur
                    var teknikServisMalzeme = new TeknikServisMalzemeler
                    {
                        MalzemeId = isEmri.MalzemeId,
                        SeriNo = seriNo,
                        Kodu = seriNo,
                        Adi = malzemeObj.Adi,
                        CariId = 0,
                        Aktif = true,
                        Durumu = 1,
                        Aciklama = $"Üretim İş Emri: {isEmri.No} - Üretimden Giriş",
                        Tarih = islemTarihi,
                        SirketKodu = sirketKodu
                    };

                    // A new serial record is created for each call that passes seriNo; no existing
                    // record is looked up.
                    erp.TeknikServisMalzemeler.Add(teknikServisMalzeme);
                    // Saved at once so that its Id can be put on the row and in the out parameter.
                    erp.SaveChanges();

                    // Links the receipt row to the new serial.
                    belgeDetay.TeknikServisMalzemeId = teknikServisMalzeme.Id;
                    // Handed back to the caller through the out parameter.
                    teknikServisMalzemeId = teknikServisMalzeme.Id;
                }

                // A lot is matched by lot number and item only, with no company filter.
                if (!string.IsNullOrEmpty(lotNo))
                {
                    // LOT'u bul veya oluştur
                    var lot = erp.TBL_DEPO_LOTURUNYERI
                        .FirstOrDefault(l => l.LOTNO == lotNo && l.MalzemeID == isEmri.MalzemeId);

                    // An existing lot is reused as it is; its quantities are not increased by this
                    // receipt.
                    if (lot == null)
                    {
                        // A new lot takes its quantities and multiplier from the receipt row and
                        // the slip number as its batch.
                        lot = new TBL_DEPO_LOTURUNYERI
                        {
                            MalzemeID = isEmri.MalzemeId,
                            LOTNO = lotNo,
                            ANAMIKTAR = belgeDetay.AnaMiktari,
                            BIRIMMIKTARI = belgeDetay.Miktar,
                            CIKANANAMIKTAR = 0,
                            BELGENO = uretimdeFisi.No,
                            TURU = 1,
                            BOLUMID = 0,
                            BLOKID = 0,
                            RAFID = 0,
                            KATID = 0,
                            ACIKLAMA = "Üretilen Ürün: " + malzemeObj.Adi,
                            URUNKODU = malzemeObj.Kodu,
                            GIRENTERMINAL = "WEBAPI",
                            GIRENKULLANICI = authResult.User?.AdiSoyadi,
                            URETIMTARIHI = islemTarihi,
                            URETIMPARTINO = uretimdeFisi.No,
                            URUNADI = malzemeObj.Adi,
                            KAPANDI = false,
                            CARPAN = belgeDetay.BrmCarpani,
                            KALEMSIRANO = 1,
                            BELGETARIHI = islemTarihi,
                            BARKODBASIM = 0,
                            SKTDATE = islemTarihi.AddYears(2) // 2 yıl sonrası
                        };

                        // Saved so that lot.ID is known.
                        erp.TBL_DEPO_LOTURUNYERI.Add(lot);
                        // The lot stays saved even if a later step fails.
                        erp.SaveChanges();
                    }

                    // Links the row to the lot.
                    belgeDetay.LotId = lot.ID;
                }

                // The row is added here and saved by the SaveChanges below.
                erp.BelgeDetaylari.Add(belgeDetay);

                // Fiş toplamlarını güncelle
                uretimdeFisi.AmbarId = ambar?.ID ?? 1;
                // The totals are copied from the single row and are therefore zero.
                uretimdeFisi.Brut = belgeDetay.Brut;
                uretimdeFisi.Net = belgeDetay.Net;
                uretimdeFisi.Kdv = belgeDetay.Kdv;
                uretimdeFisi.GenelToplam = (belgeDetay.Net ?? 0) + (belgeDetay.Kdv ?? 0);

                // Writes the row and the header update.
                erp.SaveChanges();

                // The activity message names the slip number, item, date and description; it is
                // logged only when a user is present.
                string msg1 = uretimdeFisi.No + " Numaralı  MalzemeId: " + isEmri.MalzemeId + " Tarihi :" + uretimdeFisi.Tarih?.ToShortDateString() + " " + uretimdeFisi.Aciklama + "  Ürün Ağacı Üretim Görevinden Üretimden Giriş Fişi ekledi.";
                if (authResult.User != null)
                {
                    // The message is passed twice to Erp.LogEkle, along with the slip Id and the
                    // company.
                    Erp.LogEkle(msg1, msg1, 9, 1, uretimdeFisi.Id, false, false, true, authResult.User, sirketKodu, erp);
                }

                // The type 26 number call comes after all saves.
                Erp.YeniKayitNumaraArtir(Erp.Modul.Malzeme, 26, sirketKodu, erp, authResult.ErpSistem);

                // Returns the receipt slip Id.
                return uretimdeFisi.Id;
            }
            catch (Exception ex)
            {
                // Rewrapped with the detail text; the original is kept as InnerException.
                throw new Exception($"Üretimden giriş fişi oluşturulurken hata: {UretimLogHelper.GetExceptionDetail(ex)}", ex);
            }
        }

        /// <summary>
        /// Üretimdengiriş fişi oluşturma (SERİ NUMARALARI İLE - Çok adet üretişi için)
        /// </summary>
        public static int UretimdengirisFisiOlusturSerili(
            Erp_EntitiyEntities erp,
            AuthenticationHelper.AuthResult authResult,
            string sirketKodu,
            UrunAgacIsemirleri isEmri,
            List<int> seriIdler,
            string ambarKodu = null,
            string lotNo = null,
            int? operasyonIsEmriId = null,
            DateTime? fisTarihi = null)
        {
            // This check is outside the try, so an empty list throws without the "Üretimden giriş"
            // prefix.
            if (seriIdler == null || seriIdler.Count == 0)
                throw new Exception("Seri listesi boş!");

            try
            {
                // Null date becomes now.
                var islemTarihi = fisTarihi ?? DateTime.Now;
                // The quantity is the list length, so a duplicated id counts twice.
                int adet = seriIdler.Count;

                // 1) İŞ EMRİ MALZEME LİMİTİ KONTROLÜ - Bu iş emri için ZATEN ne kadar üretimdengirisi kesilmiş
                var mevcutUretimdenGirisMiktari = erp.BelgeDetaylari
                    .Where(b => b.UrunAgaciIsEmriId == isEmri.Id && b.Turu == 26 && b.GirisCikisKodu == 1
                           && b.MalzemeId == isEmri.MalzemeId)
                    .Sum(b => (decimal?)b.Miktar) ?? 0;

                // A null order quantity is 0 and the next check throws.
                var isEmriMiktari = isEmri.Miktar ?? 0;
                // Remaining amount on the order.
                var kalanMiktar = isEmriMiktari - mevcutUretimdenGirisMiktari;

                // Refused once the order is fully receipted.
                if (kalanMiktar <= 0)
                {
                    throw new Exception($"Bu iş emri için zaten yeterli miktar üretilmiş! (Üretilen: {mevcutUretimdenGirisMiktari}, İş Emri: {isEmriMiktari})");
                }

                // Unlike the non-serial version, an excess is refused rather than cut down: 3
                // remaining with 5 ids throws.
                if (adet > kalanMiktar)
                {
                    throw new Exception($"İstenen üretimden giriş miktarı kalan miktarı aşıyor! (Kalan: {kalanMiktar}, İstenen: {adet})");
                }

                // 2) SON OPERASYON KONTROLÜ - Son operasyona üretim giriş yapılmış mı?
                var sonOperasyon = erp.UrunAgacIsemirleriOperasyonlari
                    .Where(o => o.UrunAgaciIsEmriId == isEmri.Id && o.SirketKodu == sirketKodu)
                    .OrderByDescending(o => o.SiraNo)
                    .FirstOrDefault();

                // Same last-operation limit as the non-serial version, applied to the id count.
                if (sonOperasyon != null)
                {
                    // Production records of the highest-SiraNo operation.
                    var sonOperasyonUretimleri = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                        .Where(u => u.UrunAgacIsemirleriOperasyonId == sonOperasyon.Id && u.SirketKodu == sirketKodu)
                        .ToList();

                    // Null completed quantities count as 0.
                    var sonOperasyondaUretilen = sonOperasyonUretimleri.Sum(u => u.TamamlananMiktar ?? 0);
                    // Everything already receipted is counted against the last operation.
                    var zatenUretimGiris = mevcutUretimdenGirisMiktari;

                    // Son operasyonda ne kadar üretilmiş, kaç tanesi hala giriş yapılmamış?
                    var sonOperasyonBekleme = sonOperasyondaUretilen - zatenUretimGiris;

                    // With 5 completed and 4 receipted, only 1 id is allowed.
                    if (sonOperasyonBekleme < adet)
                    {
                        throw new Exception($"Hata! Son operasyonda sadece {sonOperasyondaUretilen:N2} adet üretilmiş, {zatenUretimGiris:N2} adet zaten giriş yapılmış. Kalan: {sonOperasyonBekleme:N2} adet. İstenen: {adet:N2} adet.");
                    }
                }

                // Üretim yapılan malzemeyi ürün ağacından al
                var malzemeObj = erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == isEmri.MalzemeId && m.SirketKodu == sirketKodu);
                // The produced item must exist in the company.
                if (malzemeObj == null) throw new Exception("Üretilecek malzeme bulunamadı!");

                // Hedef ambar: parametre geçilmezse ürün ağacındaki AmbarId kullanılır
                if (string.IsNullOrWhiteSpace(ambarKodu))
                {
                    // Lookup errors are swallowed; the RehberSira 1 fallback below covers them.
                    try
                    {
                        // The bill of materials for this work order.
                        var agac = erp.UrunAgaclari.FirstOrDefault(a => a.Id == isEmri.UrunAgaciId && a.SirketKodu == sirketKodu);
                        // No bill or no AmbarId leaves ambarKodu blank.
                        if (agac?.AmbarId != null)
                        {
                            // Warehouse Id turned into its code.
                            ambarKodu = erp.MalzemeAmbarlari
                                .Where(a => a.ID == agac.AmbarId && a.SirketKodu == sirketKodu)
                                .Select(a => a.AmbarKodu)
                                .FirstOrDefault();
                        }
                    }
                    catch { }
                }

                // Üretimdengiriş fişi oluştur
                var uretimdeFisi = new MalzemeFisleri
                {
                    Turu = 26, // Üretimden Giriş Fişi
                    SirketKodu = sirketKodu,
                    BolumKodu = "0",
                    Durumu = 0,
                    Tarih = islemTarihi,
                    No = Erp.YeniKayitNumarasiGetir(Erp.Modul.Malzeme, 26, sirketKodu, erp, authResult.ErpSistem),
                    BelgeNo = isEmri.No,
                    Aciklama = $"İş Emri: {isEmri.No} - Üretimden Giriş Fişi",
                    Ozelkod = "ÜRETİM",
                    UrunAgaciIsEmriId = isEmri.Id,
                    UrunAgaciOperasyonIsEmriId = operasyonIsEmriId,
                    EkleyenKullaniciAdiSoyadi = authResult.User?.AdiSoyadi,
                    EkleyenKullaniciId = authResult.User?.ID ?? 0,
                    EklemeZamani = DateTime.Now,
                    Muhasebelesti = false,
                    GizliBelge = false,
                    Eirsaliye = false,
                    Vade = islemTarihi
                };

                // The header is saved first for its Id.
                erp.MalzemeFisleri.Add(uretimdeFisi);
                // Later failures leave it saved.
                erp.SaveChanges();

                // The code is resolved within the company.
                var ambar = erp.MalzemeAmbarlari.FirstOrDefault(a => a.AmbarKodu == ambarKodu && a.SirketKodu == sirketKodu);
                // Falls back to RehberSira 1, or code "0" and header AmbarId 1.
                if (ambar == null)
                    ambar = erp.MalzemeAmbarlari.FirstOrDefault(a => a.RehberSira == 1 && a.SirketKodu == sirketKodu);

                // Belge detayı ile seri kayıtlarını eşleştirmek için ortak GUID
                string maliyetGuid = Guid.NewGuid().ToString();

                // One +1 row for all the serials: Miktar is the id count and TeknikServisMalzemeId
                // holds the first id only. The other ids exist only as serial rows.
                var belgeDetay = new BelgeDetaylari
                {
                    BelgeId = uretimdeFisi.Id,
                    IrsaliyeId = uretimdeFisi.Id,
                    MalzemeId = isEmri.MalzemeId,
                    Tarih = uretimdeFisi.Tarih,
                    No = uretimdeFisi.No,
                    Turu = uretimdeFisi.Turu,
                    SirketKodu = sirketKodu,
                    BolumKodu = "0",
                    AmbarKodu = ambar?.AmbarKodu ?? "0",
                    Miktar = adet,
                    AnaMiktari = adet * (isEmri.BrmCarpani ?? 1),
                    Brm = isEmri.Brm,
                    BrmCarpani = isEmri.BrmCarpani ?? 1,
                    BrmSira = isEmri.BrmSira ?? 0,
                    BrmFiyati = 0,
                    Brut = 0,
                    Net = 0,
                    Kdv = 0,
                    KdvOran = 0,
                    GirisCikisKodu = 1, // GİRİŞ - Üretimden malzeme girişi
                    Aciklama = "Üretilen Ürün: " + malzemeObj.Adi,
                    GizliBelge = false,
                    DovizTuru = 1,
                    DovizKuru = 1,
                    Isk1 = 0,
                    Isk2 = 0,
                    Isk3 = 0,
                    Isk4 = 0,
                    Isk5 = 0,
                    Isk6 = 0,
                    IskTutari = 0,
                    CariHesapId = 0,
                    UrunAgaciIsEmriId = isEmri.Id,
                    UrunAgaciOperasyonIsEmriId = operasyonIsEmriId,
                    TeknikServisMalzemeId = seriIdler.FirstOrDefault(),
                    MalzemeSeriGuid = maliyetGuid
                };

                // Lot handling matches the non-serial version: find by number and item, create if
                // missing, never add quantity to an existing lot.
                if (!string.IsNullOrEmpty(lotNo))
                {
                    // No company filter in this lookup.
                    var lot = erp.TBL_DEPO_LOTURUNYERI
                        .FirstOrDefault(l => l.LOTNO == lotNo && l.MalzemeID == isEmri.MalzemeId);

                    // A new lot takes its quantities from the row.
                    if (lot == null)
                    {
                        // The quantities here are the id count and its base quantity.
                        lot = new TBL_DEPO_LOTURUNYERI
                        {
                            MalzemeID = isEmri.MalzemeId,
                            LOTNO = lotNo,
                            ANAMIKTAR = belgeDetay.AnaMiktari,
                            BIRIMMIKTARI = belgeDetay.Miktar,
                            CIKANANAMIKTAR = 0,
                            BELGENO = uretimdeFisi.No,
                            TURU = 1,
                            BOLUMID = 0,
                            BLOKID = 0,
                            RAFID = 0,
                            KATID = 0,
                            ACIKLAMA = "Üretilen Ürün: " + malzemeObj.Adi,
                            URUNKODU = malzemeObj.Kodu,
                            GIRENTERMINAL = "WEBAPI",
                            GIRENKULLANICI = authResult.User?.AdiSoyadi,
                            URETIMTARIHI = islemTarihi,
                            URETIMPARTINO = uretimdeFisi.No,
                            URUNADI = malzemeObj.Adi,
                            KAPANDI = false,
                            CARPAN = belgeDetay.BrmCarpani,
                            KALEMSIRANO = 1,
                            BELGETARIHI = islemTarihi,
                            BARKODBASIM = 0,
                            SKTDATE = islemTarihi.AddYears(2) // 2 yıl sonrası
                        };

                        // Saved so that lot.ID is known.
                        erp.TBL_DEPO_LOTURUNYERI.Add(lot);
                        // The lot stays saved if a later step fails.
                        erp.SaveChanges();
                    }

                    // Links the row to the lot.
                    belgeDetay.LotId = lot.ID;
                }

                // The row is saved on its own so that its ID exists for BelgeDetayId in the serial
                // rows.
                erp.BelgeDetaylari.Add(belgeDetay);
                // After this the row and the lot link are stored.
                erp.SaveChanges();

                // Her seri için belge detay seri kaydı
                int kalemSira = 1;
                // One +1 serial row per id, in list order, KalemSira 1 to n, all sharing the GUID
                // held in the row's MalzemeSeriGuid.
                foreach (var seriId in seriIdler)
                {
                    var serilDetay = new BelgeDetaySeriler
                    {
                        SirketKodu = sirketKodu,
                        BelgeId = belgeDetay.BelgeId,
                        BelgeDetayId = belgeDetay.ID,
                        MalzemeSeriId = seriId,
                        MalzemeId = belgeDetay.MalzemeId,
                        AmbarKodu = belgeDetay.AmbarKodu,
                        KalemSira = kalemSira,
                        GuidTemp = maliyetGuid,
                        GirisCikisKodu = belgeDetay.GirisCikisKodu,
                        Turu = belgeDetay.Turu
                    };
                    // Added only; saved after the header totals.
                    erp.BelgeDetaySeriler.Add(serilDetay);
                    // With ids [11, 12, 13] the rows get KalemSira 1, 2 and 3.
                    kalemSira++;
                }

                // The header warehouse matches the row, or Id 1 when none was found.
                uretimdeFisi.AmbarId = ambar?.ID ?? 1;
                // Zero, copied from the row.
                uretimdeFisi.Brut = belgeDetay.Brut;
                // Zero.
                uretimdeFisi.Net = belgeDetay.Net;
                // Zero.
                uretimdeFisi.Kdv = belgeDetay.Kdv;
                // Net plus Kdv of the single row, therefore zero.
                uretimdeFisi.GenelToplam = (belgeDetay.Net ?? 0) + (belgeDetay.Kdv ?? 0);

                // Writes the serial rows and the header update.
                erp.SaveChanges();

                // Same activity message as the non-serial version.
                string msg2 = uretimdeFisi.No + " Numaralı  MalzemeId: " + isEmri.MalzemeId + " Tarihi :" + uretimdeFisi.Tarih?.ToShortDateString() + " " + uretimdeFisi.Aciklama + "  Ürün Ağacı Üretim Görevinden Üretimden Giriş Fişi ekledi.";
                if (authResult.User != null)
                {
                    // Logged only when a user is present.
                    Erp.LogEkle(msg2, msg2, 9, 1, uretimdeFisi.Id, false, false, true, authResult.User, sirketKodu, erp);
                }

                // The number call follows the last save.
                Erp.YeniKayitNumaraArtir(Erp.Modul.Malzeme, 26, sirketKodu, erp, authResult.ErpSistem);

                // Returns the receipt slip Id.
                return uretimdeFisi.Id;
            }
            catch (Exception ex)
            {
                // Rewrapped with the detail text; the original is kept as InnerException.
                throw new Exception($"Üretimden giriş fişi oluşturulurken hata: {UretimLogHelper.GetExceptionDetail(ex)}", ex);
            }
        }
        #endregion

        /// <summary>
        /// Seri numarası aktarma ve en üstteki seri numara diğerleriyle birleştirme
        /// </summary>
        public static string SeriNoAktarVeBirlestir(Erp_EntitiyEntities erp, int operasyonUretimId, int hedefTeknikServisMalzemeId)
        {
            // Never throws: every missing record and every failure comes back as a message string,
            // which SonOperasyonIseUretimdenGirisYap writes into Logtxt.
            try
            {
                // Operasyon üretim bilgisini al
                var operasyonUretim = erp.UrunAgacIsemirleriOperasyonlariUretimleri.FirstOrDefault(u => u.Id == operasyonUretimId);
                // The production record must exist.
                if (operasyonUretim == null)
                    return "Operasyon üretim kaydı bulunamadı!";

                // Bu operasyona ait sarf fişini bul
                if (operasyonUretim.OlusanSarfFisiId == null || operasyonUretim.OlusanSarfFisiId <= 0)
                    return "Bu operasyon için sarf fişi bulunamadı!";

                // Serials are read from the consumption slip linked to this production record.
                int sarfFisId = operasyonUretim.OlusanSarfFisiId.Value;
                // The target is the produced item's serial record that receives the numbers.
                var hedefSeriObj = erp.TeknikServisMalzemeler.FirstOrDefault(t => t.Id == hedefTeknikServisMalzemeId);
                // A missing target ends the method before anything changes.
                if (hedefSeriObj == null)
                    return "Hedef seri kaydı bulunamadı!";

                // 1) Aynı sarf fişine bağlı üretim kayıtları
                var ayniGrupUretimleri = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                    .Where(u => u.UrunAgacIsemirleriOperasyonId == operasyonUretim.UrunAgacIsemirleriOperasyonId &&
                                u.UrunAgaciIsEmriId == operasyonUretim.UrunAgaciIsEmriId &&
                                u.TamamlananMiktar > 0 &&
                                u.OlusanSarfFisiId != null &&
                                u.OlusanSarfFisiId.Value == sarfFisId)
                    .OrderBy(u => u.Tarih)
                    .ThenBy(u => u.Id)
                    .ToList();

                // The group is every production record of the same operation and work order with
                // positive completed quantity that points at the same slip, in date then Id order;
                // this sums their quantities.
                decimal toplamUretimMiktari = ayniGrupUretimleri.Sum(u => u.TamamlananMiktar ?? 0);

                // The group's whole units, which is the number of slots the consumed serials are
                // split into; 1.5 + 1.5 gives 3.
                int esitlenecekUretimAdedi = (int)decimal.Truncate(toplamUretimMiktari);
                // A total below 1, such as 0.5, gives 0 slots.
                if (esitlenecekUretimAdedi <= 0)
                {
                    // Then the record count is used, and at least 1.
                    esitlenecekUretimAdedi = Math.Max(ayniGrupUretimleri.Count, 1);
                }

                // This record's slot starts after the whole units of the records before it in the
                // group.
                int currentGroupIndex = 0;
                // Walks the group in the same date and Id order used to build it.
                foreach (var grupOperasyon in ayniGrupUretimleri)
                {
                    // Stops at this record, so only the earlier records add to the index.
                    if (grupOperasyon.Id == operasyonUretimId) break;
                    // With earlier records of 1 and 2 units, this record's index is 3. If this
                    // record is not in the group, the walk reaches the total.
                    currentGroupIndex += (int)decimal.Truncate(grupOperasyon.TamamlananMiktar ?? 0);
                }

                // The sum of truncated non-negative quantities cannot be negative in normal data;
                // this keeps the index at 0 or above.
                if (currentGroupIndex < 0)
                    currentGroupIndex = 0;

                // An index past the last slot is clamped to the last one: index 4 with 4 slots
                // becomes 3.
                if (currentGroupIndex >= esitlenecekUretimAdedi)
                    currentGroupIndex = esitlenecekUretimAdedi - 1;

                // Display strings for the serials picked for this slot.
                var tumSeriIdList = new List<string>();
                // Collects the picked ids; it is filled below and not read again.
                var hedefSeriIdler = new List<int>();

                // Bu sarf fişindeki serileri malzeme bazında topla
                var malzemeSeriler = erp.BelgeDetaySeriler
                    .Where(s => s.BelgeId == sarfFisId &&
                                s.MalzemeSeriId != null &&
                                s.MalzemeId != null)
                    .OrderBy(s => s.BelgeDetayId)
                    .ThenBy(s => s.KalemSira)
                    .ThenBy(s => s.Id)
                    .Select(s => new
                    {
                        MalzemeId = s.MalzemeId.Value,
                        SeriId = s.MalzemeSeriId.Value
                    })
                    .ToList();

                // The ordered list by item, following slip row, line sequence and Id, so the slot
                // split below is stable between calls.
                var malzemeSeriMap = new Dictionary<int, List<int>>();
                // Tracks ids already added per item so that the list keeps first occurrences only.
                var malzemeSeriMapSeen = new Dictionary<int, HashSet<int>>();

                foreach (var s in malzemeSeriler)
                {
                    // The first time an item appears, it gets an empty list and an empty set.
                    if (!malzemeSeriMap.ContainsKey(s.MalzemeId))
                    {
                        // New list for this item.
                        malzemeSeriMap[s.MalzemeId] = new List<int>();
                        // New set for this item.
                        malzemeSeriMapSeen[s.MalzemeId] = new HashSet<int>();
                    }

                    // HashSet.Add returns false for a repeat, which keeps duplicates out of the
                    // ordered list.
                    if (malzemeSeriMapSeen[s.MalzemeId].Add(s.SeriId))
                    {
                        // Stored in first-seen order.
                        malzemeSeriMap[s.MalzemeId].Add(s.SeriId);
                    }
                }

                // Eğer BelgeDetaySeriler'den hiç kayıt dönmediyse BelgeDetaylari'ndan dene
                if (!malzemeSeriMap.Any())
                {
                    // Fallback one: type 25 rows of the same slip that carry a
                    // TeknikServisMalzemeId, in row order.
                    var malzemeBilgileri = erp.BelgeDetaylari
                        .Where(d => d.BelgeId == sarfFisId &&
                                    d.Turu == 25 &&
                                    d.TeknikServisMalzemeId != null &&
                                    d.MalzemeId != null)
                        .OrderBy(d => d.ID)
                        .Select(d => new
                        {
                            MalzemeId = d.MalzemeId.Value,
                            SeriId = d.TeknikServisMalzemeId.Value
                        })
                        .ToList();

                    // Same first-occurrence grouping by item as above.
                    foreach (var s in malzemeBilgileri)
                    {
                        // New item key.
                        if (!malzemeSeriMap.ContainsKey(s.MalzemeId))
                        {
                            // New list.
                            malzemeSeriMap[s.MalzemeId] = new List<int>();
                            // New set.
                            malzemeSeriMapSeen[s.MalzemeId] = new HashSet<int>();
                        }

                        // Skips repeated ids.
                        if (malzemeSeriMapSeen[s.MalzemeId].Add(s.SeriId))
                        {
                            // Kept in row order.
                            malzemeSeriMap[s.MalzemeId].Add(s.SeriId);
                        }
                    }
                }

                // Hâlâ seri yoksa önceki operasyonun TS seri kayıtlarını dene
                if (!malzemeSeriMap.Any())
                {
                    // Fallback two: the serials recorded on the previous operation's production
                    // records.
                    var operasyon = erp.UrunAgacIsemirleriOperasyonlari
                        .FirstOrDefault(o => o.Id == operasyonUretim.UrunAgacIsemirleriOperasyonId);

                    // Applies only when SiraNo is known and above 1.
                    if (operasyon != null && operasyon.SiraNo != null && operasyon.SiraNo.Value > 1)
                    {
                        // The previous operation is the one with SiraNo one lower in the same work
                        // order.
                        var oncekiOperasyon = erp.UrunAgacIsemirleriOperasyonlari
                            .FirstOrDefault(o => o.UrunAgaciIsEmriId == operasyon.UrunAgaciIsEmriId &&
                                                 o.SiraNo == operasyon.SiraNo.Value - 1);

                        // A missing previous operation leaves the map empty.
                        if (oncekiOperasyon != null)
                        {
                            // Their TSSeriNoId values in date then Id order.
                            var tsSeriIdList = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                                .Where(u => u.UrunAgacIsemirleriOperasyonId == oncekiOperasyon.Id &&
                                            u.UrunAgaciIsEmriId == operasyon.UrunAgaciIsEmriId &&
                                            u.TSSeriNoId != null)
                                .OrderBy(u => u.Tarih)
                                .ThenBy(u => u.Id)
                                .Select(u => u.TSSeriNoId.Value)
                                .ToList();

                            // Deduplication that keeps first occurrences.
                            var tsSeriSeen = new HashSet<int>();
                            // The ordered, distinct ids.
                            var tsSeriIdler = new List<int>();
                            // Keeps the first occurrence of each id.
                            foreach (var seriId in tsSeriIdList)
                            {
                                // Repeated ids are skipped.
                                if (tsSeriSeen.Add(seriId))
                                {
                                    // Added in order.
                                    tsSeriIdler.Add(seriId);
                                }
                            }

                            // Stored under key 0, because these rows carry no item id.
                            if (tsSeriIdler.Any())
                            {
                                // Key 0 stands for these serials without an item.
                                malzemeSeriMap[0] = tsSeriIdler;
                                // The set is kept alongside the list.
                                malzemeSeriMapSeen[0] = tsSeriSeen;
                            }
                        }
                    }
                }

                // True when exactly one serial falls to this slot; it turns on the slot-filling
                // step further down.
                bool btsAktarimTekSeriMi = false;
                // The consumed serial record used for that step.
                TeknikServisMalzemeler hedefSeri = null;

                // The split runs only when some serials were found and at least one slot exists.
                if (malzemeSeriMap.Any() && esitlenecekUretimAdedi > 0)
                {
                    // Ids picked for this slot across all items.
                    var baslangicIndeksleri = new List<int>();

                    // Each item's serials are split separately.
                    foreach (var kvp in malzemeSeriMap)
                    {
                        // Ordered distinct ids for one item.
                        var seriListesi = kvp.Value;
                        // Its serial count.
                        var toplamSeriSayisi = seriListesi.Count;

                        // Whole share per slot.
                        var bool_count = toplamSeriSayisi / esitlenecekUretimAdedi;
                        // Leftover serials, given one each to the first slots.
                        var kalan = toplamSeriSayisi % esitlenecekUretimAdedi;
                        // Start of this slot: 7 serials over 3 slots gives shares 2 and leftover
                        // 1, so slot 0 starts at 0, slot 1 at 3 and slot 2 at 5.
                        var malzemeBaslangicIndeksi = (currentGroupIndex * bool_count) + Math.Min(currentGroupIndex, kalan);
                        // Slot 0 takes 3 and slots 1 and 2 take 2 each, which covers all 7 with no
                        // overlap.
                        var malzemeGroupUzunlugu = bool_count + (currentGroupIndex < kalan ? 1 : 0);

                        // With fewer serials than slots, later slots get a length of 0 for that
                        // item: 2 serials over 3 slots leaves slot 2 empty.
                        if (malzemeGroupUzunlugu > 0)
                        {
                            // Takes this slot's range from the ordered list.
                            baslangicIndeksleri.AddRange(seriListesi
                                .Skip(malzemeBaslangicIndeksi)
                                .Take(malzemeGroupUzunlugu));
                        }
                    }

                    // Records the picked ids.
                    hedefSeriIdler.AddRange(baslangicIndeksleri);

                    // Counted over all items together, so one serial from each of two items does
                    // not count as single.
                    btsAktarimTekSeriMi = baslangicIndeksleri.Count == 1;

                    // Each picked id is turned into a display number.
                    foreach (var seriId in baslangicIndeksleri)
                    {
                        // The serial record for the id.
                        var seriObj = erp.TeknikServisMalzemeler.FirstOrDefault(t => t.Id == seriId);
                        // An id with no record is skipped and adds no string.
                        if (seriObj == null)
                            continue;

                        // In the single case, the consumed serial record is kept for the
                        // slot-filling step below.
                        if (btsAktarimTekSeriMi && hedefSeri == null)
                        {
                            // Holds that consumed serial.
                            hedefSeri = seriObj;
                        }

                        // The display number for this serial.
                        string teknikSeriNo = null;

                        // The first non-blank of SeriNo, SaseNo, SeriNo2, SeriNo3 and Kodu is
                        // used, trimmed.
                        if (!string.IsNullOrWhiteSpace(seriObj.SeriNo))
                            teknikSeriNo = seriObj.SeriNo.Trim();
                        else if (!string.IsNullOrWhiteSpace(seriObj.SaseNo))
                            teknikSeriNo = seriObj.SaseNo.Trim();
                        else if (!string.IsNullOrWhiteSpace(seriObj.SeriNo2))
                            teknikSeriNo = seriObj.SeriNo2.Trim();
                        else if (!string.IsNullOrWhiteSpace(seriObj.SeriNo3))
                            teknikSeriNo = seriObj.SeriNo3.Trim();
                        else if (!string.IsNullOrWhiteSpace(seriObj.Kodu))
                            teknikSeriNo = seriObj.Kodu.Trim();

                        // With all of them blank, the id itself is written as "SeriId:n".
                        if (string.IsNullOrWhiteSpace(teknikSeriNo))
                            teknikSeriNo = string.Format("SeriId:{0}", seriId);

                        // Added in slot order.
                        tumSeriIdList.Add(teknikSeriNo);
                    }
                }

                // Bulunan seri numaralarını hedef serinin ilk 3 seri alanına aktar
                if (tumSeriIdList.Any())
                {
                    // The target's existing numbers come first, then new ones, with no duplicates.
                    var yeniSeriListe = new List<string>();

                    // The target's current three slots.
                    var baslangicSeriler = new List<string>
                    {
                        hedefSeriObj.SeriNo,
                        hedefSeriObj.SeriNo2,
                        hedefSeriObj.SeriNo3
                    };

                    // Blank slots are skipped.
                    foreach (var mevcutSeri in baslangicSeriler.Where(s => !string.IsNullOrWhiteSpace(s)))
                    {
                        // Trimmed before comparing.
                        var temizSeri = mevcutSeri.Trim();
                        // Kept only once.
                        if (!yeniSeriListe.Contains(temizSeri))
                            yeniSeriListe.Add(temizSeri);
                    }

                    // New numbers follow, trimmed and deduplicated against what is already listed.
                    foreach (var seriNo in tumSeriIdList.Where(s => !string.IsNullOrWhiteSpace(s)))
                    {
                        // Trimmed.
                        var temizSeri = seriNo.Trim();
                        // Repeats are skipped.
                        if (!yeniSeriListe.Contains(temizSeri))
                            yeniSeriListe.Add(temizSeri);
                    }

                    // Only the first three survive: with target "A" and consumed "B", "C", "D",
                    // the result is A, B, C. A target whose three slots are already full gets no
                    // new numbers.
                    string seriNo1 = yeniSeriListe.ElementAtOrDefault(0);
                    // Second slot.
                    string seriNo2 = yeniSeriListe.ElementAtOrDefault(1);
                    // Third slot.
                    string seriNo3 = yeniSeriListe.ElementAtOrDefault(2);

                    // When one consumed serial fell to this slot, its own SeriNo2 and SeriNo3 fill
                    // target slots that would otherwise be empty.
                    if (btsAktarimTekSeriMi && hedefSeri != null)
                    {
                        // Fills slot 2 only when the merge left it empty.
                        if (string.IsNullOrWhiteSpace(seriNo2) && !string.IsNullOrWhiteSpace(hedefSeri.SeriNo2))
                            seriNo2 = hedefSeri.SeriNo2.Trim();

                        // Same for slot 3.
                        if (string.IsNullOrWhiteSpace(seriNo3) && !string.IsNullOrWhiteSpace(hedefSeri.SeriNo3))
                            seriNo3 = hedefSeri.SeriNo3.Trim();
                    }

                    // Assignment errors are swallowed one by one, so one failed slot does not stop
                    // the others.
                    try { hedefSeriObj.SeriNo = seriNo1; } catch { }
                    // Second slot.
                    try { hedefSeriObj.SeriNo2 = seriNo2; } catch { }
                    // Third slot.
                    try { hedefSeriObj.SeriNo3 = seriNo3; } catch { }

                    // A summary of the final slots ("-" for empty) is appended to Aciklama after a
                    // blank line, or becomes Aciklama if it was empty.
                    var aciklama = $"Üretimde Kullanılan Seriler: SeriNo1={hedefSeriObj.SeriNo ?? "-"}; SeriNo2={hedefSeriObj.SeriNo2 ?? "-"}; SeriNo3={hedefSeriObj.SeriNo3 ?? "-"}";
                    // Empty description is replaced.
                    if (string.IsNullOrEmpty(hedefSeriObj.Aciklama))
                        hedefSeriObj.Aciklama = aciklama;
                    else
                        hedefSeriObj.Aciklama = hedefSeriObj.Aciklama + "\n\n" + aciklama;

                    // Each transfer adds a time and slip-Id line to Ozellik5.
                    if (string.IsNullOrEmpty(hedefSeriObj.Ozellik5))
                        hedefSeriObj.Ozellik5 = $"Aktarım: {DateTime.Now:dd.MM.yyyy HH:mm} | Sarf Fişi: {sarfFisId}";
                    else
                        hedefSeriObj.Ozellik5 += $"\nAktarım: {DateTime.Now:dd.MM.yyyy HH:mm} | Sarf Fişi: {sarfFisId}";

                    // Writes the target serial changes.
                    erp.SaveChanges();

                    // Counts every number collected for this slot, which can be more than the
                    // three written.
                    var seriSayisi = tumSeriIdList.Count;
                    // Success message returned to the caller.
                    return $"Başarılı! {seriSayisi} seri numarası hedef malzemeye aktarıldı (ilk 3 seri aktarılır).";
                }

                // Returned when no source gave a usable serial; nothing is saved.
                return "Sarf edilen malzemelerde seri numarası bulunamadı!";
            }
            catch (Exception ex)
            {
                // Only the message is returned; the stack trace is lost.
                return "Hata: " + ex.Message;
            }
        }

        /// <summary>
        /// Son operasyon ise tamamlanıp henüz girişi yapılmamış miktar için üretimden giriş fişi oluşturur (seri takipli ise serili).
        /// </summary>
        public static void SonOperasyonIseUretimdenGirisYap(
            Erp_EntitiyEntities erp,
            AuthenticationHelper.AuthResult authResult,
            string sirketKodu,
            UrunAgacIsemirleriOperasyonlari urunAgacIsemirleri,
            DateTime fisTarihi)
        {
            // Null input does nothing, not even the final save.
            if (urunAgacIsemirleri == null)
                return;

            // All operations of the same work order, highest SiraNo first.
            var ayniAcikOperasyonlar = erp.UrunAgacIsemirleriOperasyonlari
                .Where(o => o.UrunAgaciIsEmriId == urunAgacIsemirleri.UrunAgaciIsEmriId && o.SirketKodu == sirketKodu)
                .OrderByDescending(o => o.SiraNo)
                .ToList();

            // Continues only when the given operation is the first of that list, that is, the last
            // step of the work order.
            if (!ayniAcikOperasyonlar.Any() || ayniAcikOperasyonlar.First().Id != urunAgacIsemirleri.Id)
                return;

            // The work order, within the company.
            var isEmri = erp.UrunAgacIsemirleri
                .FirstOrDefault(i => i.Id == urunAgacIsemirleri.UrunAgaciIsEmriId && i.SirketKodu == sirketKodu);
            // Missing work order: nothing happens.
            if (isEmri == null)
                return;

            // Total completed on this operation.
            var tamamlanan = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                .Where(uret => uret.UrunAgacIsemirleriOperasyonId == urunAgacIsemirleri.Id && uret.SirketKodu == sirketKodu)
                .Sum(uret => (decimal?)(uret.TamamlananMiktar)) ?? 0;

            // Nothing completed, nothing to receipt.
            if (tamamlanan <= 0)
                return;

            // The produced item.
            var malzemeObj = erp.Malzemeler
                .Where(m => m.MalzemeId == isEmri.MalzemeId && m.SirketKodu == sirketKodu)
                .FirstOrDefault();
            // A missing item ends the method without saving.
            if (malzemeObj == null)
                return;

            // Warehouse code from the bill's AmbarId, or null.
            string ambarKodu = null;
            // Lookup errors are swallowed.
            try
            {
                // Bill of materials for the work order.
                var agac = erp.UrunAgaclari.FirstOrDefault(a => a.Id == isEmri.UrunAgaciId && a.SirketKodu == sirketKodu);
                // Only a bill with an AmbarId gives a code.
                if (agac?.AmbarId != null)
                {
                    // Id turned into code.
                    ambarKodu = erp.MalzemeAmbarlari
                        .Where(a => a.ID == agac.AmbarId && a.SirketKodu == sirketKodu)
                        .Select(a => a.AmbarKodu)
                        .FirstOrDefault();
                }
            }
            catch { }

            // Either flag makes the item serial-tracked.
            bool seriTakipli = malzemeObj.TeknikServisTakipli == true || malzemeObj.SeriNoZorunlu == true;

            // Read from the bill; a missing bill or a value that cannot be converted gives 0.
            int uretimSeriDavranimi = 0;
            // Errors from the read are caught below.
            try
            {
                // Bill lookup again.
                var agac = erp.UrunAgaclari.FirstOrDefault(a => a.Id == isEmri.UrunAgaciId && a.SirketKodu == sirketKodu);
                // The value 1 later skips the serial transfer step.
                uretimSeriDavranimi = Convert.ToInt32(agac.UretimSeriDavranimi);
            }
            catch { uretimSeriDavranimi = 0; }

            // Already receipted for this work order, within the company.
            decimal girisMiktari = erp.BelgeDetaylari
                .Where(b => b.UrunAgaciIsEmriId == isEmri.Id && b.Turu == 26 && b.GirisCikisKodu == 1 && b.MalzemeId == isEmri.MalzemeId && b.SirketKodu == sirketKodu)
                .Sum(b => (decimal?)b.Miktar) ?? 0;

            // With 12 completed and 9 receipted, 3 remain.
            decimal kalanMiktar = tamamlanan - girisMiktari;
            // A fully receipted order ends here with no save.
            if (kalanMiktar <= 0)
                return;

            if (seriTakipli)
            {
                // Already receipted, copied here.
                decimal toplamGiris = girisMiktari;

                // Only records still without a receipt slip, in date then Id order.
                var tumUretimEntr = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                    .Where(uret => uret.UrunAgacIsemirleriOperasyonId == urunAgacIsemirleri.Id && uret.SirketKodu == sirketKodu && uret.TamamlananMiktar > 0
                                   && uret.OlusanUretimdenGirisFisId == null)
                    .OrderBy(uret => uret.Tarih)
                    .ThenBy(uret => uret.Id)
                    .ToList();

                // In the serial case, each production record is taken as one unit. Records
                // already linked to a receipt are left out, and the floored remainder gives how
                // many to take. This stays correct only while each record holds one unit.
                int baslangicIndex = 0;
                // A fractional remainder is floored: 2.7 takes 2 records.
                int kalanAdet = (int)Math.Floor(kalanMiktar);
                // Below one whole unit, nothing is receipted.
                if (kalanAdet <= 0) return;

                // Distinct serial ids, in record order.
                var seriIdler = new List<int>();
                // Deduplication set for the ids.
                var eklenenSeriIdler = new HashSet<int>();
                // Takes the first kalanAdet pending records; a record without a TSSeriNoId adds no
                // id, so there can be fewer ids than records.
                foreach (var uretimEntr in tumUretimEntr.Skip(baslangicIndex).Take(kalanAdet))
                {
                    // Records without a positive serial id are skipped.
                    if (uretimEntr.TSSeriNoId != null && uretimEntr.TSSeriNoId > 0)
                    {
                        // The serial recorded on this production record.
                        int teknikServisMalzemeId = uretimEntr.TSSeriNoId.Value;
                        // Each serial is added only once.
                        if (!eklenenSeriIdler.Contains(teknikServisMalzemeId))
                        {
                            // Marked as seen.
                            eklenenSeriIdler.Add(teknikServisMalzemeId);
                            // Added in record order.
                            seriIdler.Add(teknikServisMalzemeId);
                        }
                    }
                }

                // When no taken record carries a serial, nothing is receipted.
                if (!seriIdler.Any()) return;

                // Failures are logged below, not rethrown.
                try
                {
                    // The Id of the new receipt slip is stamped on each record it covers.
                    int fisId = UretimdengirisFisiOlusturSerili(
                        erp, authResult, sirketKodu, isEmri, seriIdler, ambarKodu,
                        null, urunAgacIsemirleri.Id, fisTarihi);

                    // All records taken above are stamped, including any without a serial id.
                    foreach (var uretimEntr in tumUretimEntr.Skip(baslangicIndex).Take(kalanAdet))
                        uretimEntr.OlusanUretimdenGirisFisId = fisId;

                    // The logged count is the number of distinct ids sent.
                    LogtxtUretimdenGirisFisiOlusturuldu(urunAgacIsemirleri, seriIdler.Count.ToString(), fisId, authResult.User?.AdiSoyadi);

                    // When the bill's setting is 1, consumed serials are not merged into the
                    // produced serial.
                    if (uretimSeriDavranimi != 1)
                    {
                        // Same record range as above.
                        foreach (var uretimEntr in tumUretimEntr.Skip(baslangicIndex).Take(kalanAdet))
                        {
                            // Only records with a produced serial have a target.
                            if (uretimEntr.TSSeriNoId != null && uretimEntr.TSSeriNoId > 0)
                            {
                                // The record's TSSeriNoId is the target that receives the serial
                                // numbers taken from its consumption slip.
                                string aktarimSonuc = SeriNoAktarVeBirlestir(erp, uretimEntr.Id, uretimEntr.TSSeriNoId.Value);
                                // The result text goes into the operation's log.
                                LogtxtSeriAktarim(urunAgacIsemirleri, aktarimSonuc);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is written to Logtxt; the method carries on to the final
                    // save.
                    LogtxtUretimdenGirisFisiOlusturmaHatasi(urunAgacIsemirleri, ex.Message);
                    // The full exception goes to the error log along with the operation and
                    // work-order ids.
                    UretimLogHelper.LogError("SonOperasyonIseUretimdenGirisYap.Serili", $"OperasyonId={urunAgacIsemirleri?.Id}, IsEmriId={isEmri?.Id}", ex);
                }
            }
            else
            {
                // Non-serial path: one receipt for the whole remainder.
                try
                {
                    // Filled by the receipt method, which receives no seriNo and therefore returns
                    // 0.
                    int uretimSeriNoId = 0;
                    // The receipt method can still cut the quantity down to the work order's
                    // remaining amount.
                    int fisId = UretimdengirisFisiOlustur(
                        erp, authResult, sirketKodu, isEmri, kalanMiktar, out uretimSeriNoId,
                        ambarKodu, null, null, urunAgacIsemirleri.Id, fisTarihi);

                    // Pending records are read after the slip exists, in date then Id order.
                    var tumUretimEntr = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                        .Where(uret => uret.UrunAgacIsemirleriOperasyonId == urunAgacIsemirleri.Id && uret.SirketKodu == sirketKodu
                                       && uret.TamamlananMiktar > 0 && uret.OlusanUretimdenGirisFisId == null)
                        .OrderBy(uret => uret.Tarih)
                        .ThenBy(uret => uret.Id)
                        .ToList();

                    // The amount still to be covered by stamping.
                    decimal dagitilacak = kalanMiktar;
                    // Records are stamped in date order until the amount is covered.
                    foreach (var uretimEntr in tumUretimEntr)
                    {
                        // Stops once the remainder is covered.
                        if (dagitilacak <= 0) break;
                        // The record's completed quantity.
                        decimal miktar = uretimEntr.TamamlananMiktar ?? 0;
                        // Non-positive records are passed over.
                        if (miktar <= 0) continue;
                        // The record is stamped in full even when only part of it is needed.
                        uretimEntr.OlusanUretimdenGirisFisId = fisId;
                        // With a remainder of 3 and records of 2 and 2, both are stamped (3, then
                        // 1, then -1).
                        dagitilacak -= miktar;
                    }

                    // The logged quantity is the remainder asked for, not any cut-down amount.
                    LogtxtUretimdenGirisFisiOlusturuldu(urunAgacIsemirleri, kalanMiktar.ToString(), fisId, authResult.User?.AdiSoyadi);
                }
                catch (Exception ex)
                {
                    // The error message goes into Logtxt.
                    LogtxtUretimdenGirisFisiOlusturmaHatasi(urunAgacIsemirleri, ex.Message);
                    // The full exception goes to the error log, with the remainder.
                    UretimLogHelper.LogError("SonOperasyonIseUretimdenGirisYap.Serisiz", $"OperasyonId={urunAgacIsemirleri?.Id}, IsEmriId={isEmri?.Id}, KalanMiktar={kalanMiktar}", ex);
                }
            }

            // Writes the stamps, the Logtxt changes and the serial transfers; it also runs after a
            // caught failure, so error entries are written.
            erp.SaveChanges();
        }
    }
}
