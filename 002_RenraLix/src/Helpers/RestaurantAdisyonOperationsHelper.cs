/*
 * Applies bill-level discounts, returns (iade), undoing of ikram/iade lines, manual price changes,
 * closing, package-customer assignment and print-queue entries for RestaurantAdisyonlar headers
 * and their RestaurantAdisyonDetay lines. Each public method takes the caller's
 * Erp_EntitiyEntities context and returns an OperationResult rather than throwing for expected
 * rejections. Every public method except ApplyLineFiyat calls SaveChanges itself; ApplyLineFiyat
 * only edits the entity it is given. Line totals follow one model throughout: Net is Fiyat times
 * Miktar, KdvTutar is Net times KdvOran/100, and Genel is their sum. ApplyLineIade sets
 * IndirimOran to 100, which is what keeps returned lines out of later bill discounts.
 */
using ErpEntityLibrary;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace RenraLix.Helpers
{
    /// <summary>Adisyon kalem indirim / ikram-iade / fiyat işlemleri.</summary>
    public static class RestaurantAdisyonOperationsHelper
    {
        /// <summary>
        /// Values written to YazdirilacakBelgeTuru in the print queue. With IptalBelgeTuru,
        /// YazdirilacakBelgeId holds a RestaurantAdisyonKalemSilme id. With RevizeBelgeTuru, it
        /// holds the detail line's own id.
        /// </summary>
        private const int IptalBelgeTuru = 3;
        private const int RevizeBelgeTuru = 4;

        /// <summary>
        /// Message is filled for both outcomes and is meant to be shown as is. Ok allows a null
        /// message, and only ApplyAdisyonIndirim puts an amount in it.
        /// </summary>
        public sealed class OperationResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }

            public static OperationResult Ok(string message = null)
            {
                return new OperationResult { Success = true, Message = message };
            }

            public static OperationResult Fail(string message)
            {
                return new OperationResult { Success = false, Message = message };
            }
        }

        /// <summary>
        /// Returns the lines a bill discount may change. A null filter means every line of the
        /// adisyon, and duplicate ids in the filter collapse in the set. Returned, ikram-marked,
        /// fully discounted (IndirimOran 100) and KdvOran 20 lines are dropped.
        /// </summary>
        private static List<RestaurantAdisyonDetay> GetDiscountableLines(
            Erp_EntitiyEntities erp,
            int adisyonId,
            IEnumerable<int> detayIdFilter = null)
        {
            // All lines of the adisyon are loaded first, so the id filter and the flag tests below
            // run in memory, not in SQL.
            var lines = erp.RestaurantAdisyonDetay.Where(s => s.AdisyonId == adisyonId).ToList();
            if (detayIdFilter != null)
            {
                var filterSet = new HashSet<int>(detayIdFilter);
                lines = lines.Where(s => filterSet.Contains(s.Id)).ToList();
            }

            // These are C# nullable comparisons, so a null IadeEdildi, IkramEdildi, IndirimOran or
            // KdvOran counts as "not excluded" and the line stays in the list.
            return lines.Where(k =>
                k.IadeEdildi != true
                && k.IkramEdildi != true
                && k.IndirimOran != 100
                && k.KdvOran != 20).ToList();
        }

        /// <summary>
        /// Computes the undiscounted VAT-inclusive amount, treating missing values as zero. For
        /// example, Fiyat 100, Miktar 2 and KdvOran 10 give 200 × 1.10 = 220.
        /// </summary>
        private static decimal ComputeOriginalBrut(RestaurantAdisyonDetay kalem)
        {
            decimal miktar = (kalem.Fiyat ?? 0m) * (kalem.Miktar ?? 0m);
            decimal kdv = kalem.KdvOran ?? 0m;
            return miktar * (1m + (kdv / 100m));
        }

        /// <summary>Adisyon toplamı üzerinden indirim.</summary>
        public static OperationResult ApplyAdisyonIndirim(
            Erp_EntitiyEntities erp,
            int adisyonId,
            decimal indirimTutar)
        {
            // A closed or missing adisyon is rejected before any line is touched.
            var adisyon = erp.RestaurantAdisyonlar.FirstOrDefault(a => a.Id == adisyonId && a.Kapatildi != true);
            if (adisyon == null)
                return OperationResult.Fail("Açık adisyon bulunamadı.");

            var kalemler = GetDiscountableLines(erp, adisyonId, null);
            if (kalemler.Count == 0)
                return OperationResult.Fail("İndirim yapılabilecek ürün bulunamadı (iade, ikram, tam indirimli veya KDV %20 olan ürünler hariç).");

            // The total is taken from list price and quantity, not from the stored Genel, so a
            // discount already on a line does not shrink the base.
            decimal toplamBrut = kalemler.Sum(ComputeOriginalBrut);
            if (toplamBrut <= 0m)
                return OperationResult.Fail("İndirim yapılabilecek tutar bulunamadı.");

            // A negative amount becomes 0, which later means "remove the discount". Any amount at
            // or above the total, or at or above 999998, becomes the full total.
            if (indirimTutar < 0m) indirimTutar = 0m;
            if (indirimTutar >= toplamBrut || indirimTutar >= 999998m)
                indirimTutar = toplamBrut;

            if (indirimTutar > toplamBrut)
                indirimTutar = toplamBrut;

            // Clears any discount already on the eligible lines and restores their totals from
            // price × quantity. The new discount therefore replaces the old one instead of
            // stacking on top of it. The header's Indirim field is cleared as well.
            adisyon.Indirim = null;
            foreach (var kalem in kalemler)
            {
                if (kalem.IndirimTutar.HasValue && kalem.IndirimTutar.Value > 0)
                {
                    decimal mevcutNet = (kalem.Fiyat ?? 0m) * (kalem.Miktar ?? 0m);
                    decimal mevcutKdv = mevcutNet * ((kalem.KdvOran ?? 0m) / 100m);
                    decimal mevcutGenel = mevcutNet + mevcutKdv;
                    kalem.Genel = Math.Round(mevcutGenel, 2);
                    kalem.Net = Math.Round(mevcutNet, 2);
                    try { kalem.KdvTutar = Math.Round(mevcutKdv, 2); } catch { }
                    kalem.IndirimTutar = 0m;
                    kalem.IndirimOran = 0m;
                }
            }

            // With a zero amount, the reset above is the whole operation and is saved as a
            // removal.
            if (indirimTutar == 0m)
            {
                erp.SaveChanges();
                return OperationResult.Ok("İndirim kaldırıldı.");
            }

            // The discount is spread as one percentage of the gross total. For example, 33 over
            // 330 gives 10.
            toplamBrut = kalemler.Sum(ComputeOriginalBrut);
            decimal indirimOran = toplamBrut > 0m
                ? (indirimTutar / toplamBrut) * 100m
                : 0m;
            decimal dagitilanToplam = 0m;

            for (int i = 0; i < kalemler.Count; i++)
            {
                var kalem = kalemler[i];
                decimal kdvOran = kalem.KdvOran ?? 0m;
                decimal kalemOrijinalBrut = ComputeOriginalBrut(kalem);
                decimal kalemIndirimTutari;

                // The last line takes the remainder, so rounding on earlier lines never makes the
                // sum drift from indirimTutar. With lines of 220 and 110 and a discount of 33, the
                // first line gets 22.00 and the last gets 33 − 22 = 11.
                if (i == kalemler.Count - 1)
                    kalemIndirimTutari = indirimTutar - dagitilanToplam;
                else
                {
                    kalemIndirimTutari = Math.Round(kalemOrijinalBrut * (indirimOran / 100m), 2);
                    dagitilanToplam += kalemIndirimTutari;
                }

                // A zero or negative share, such as a negative remainder, leaves that line at the
                // undiscounted values set by the reset loop.
                if (kalemIndirimTutari <= 0) continue;

                decimal yeniBrut = Math.Max(0m, kalemOrijinalBrut - kalemIndirimTutari);
                // Net is taken back out of the discounted gross. 198 at 10% VAT gives a net of 180
                // and VAT of 18.
                decimal yeniNet = kdvOran > 0m ? yeniBrut / (1m + (kdvOran / 100m)) : yeniBrut;
                decimal yeniKdv = yeniBrut - yeniNet;

                // The stored discount is original minus new gross, and the rate is kept to 4
                // decimals. The 220 line becomes IndirimTutar 22, IndirimOran 10.0000, Genel 198.
                decimal gerceklesenIndirimTutari = kalemOrijinalBrut - yeniBrut;
                kalem.IndirimTutar = Math.Round(gerceklesenIndirimTutari, 2);
                kalem.IndirimOran = kalemOrijinalBrut > 0m
                    ? Math.Round((gerceklesenIndirimTutari / kalemOrijinalBrut) * 100m, 4)
                    : 0m;
                kalem.Genel = Math.Round(yeniBrut, 2);
                kalem.Net = Math.Round(yeniNet, 2);
                try { kalem.KdvTutar = Math.Round(yeniKdv, 2); } catch { }
            }

            // Reset and distribution are saved together in this single SaveChanges call.
            erp.SaveChanges();
            return OperationResult.Ok($"Adisyon indirimi uygulandı. Tutar: {indirimTutar:N2} TL");
        }

        /// <summary>
        /// Marks the whole line as returned in place; the row is not deleted. A line that is
        /// already returned or is an ikram is refused.
        /// </summary>
        public static OperationResult ApplyLineIade(
            Erp_EntitiyEntities erp,
            RestaurantAdisyonDetay detay,
            string iadeNotu,
            Kullanicilar user)
        {
            const int toplamIndirimOran = 100;

            if (detay.IadeEdildi == true)
                return OperationResult.Fail("Bu satır zaten iade edilmiş.");
            if (detay.IkramEdildi == true)
                return OperationResult.Fail("İkram edilmiş satıra iade uygulanamaz.");

            decimal adet = detay.Miktar ?? 0m;
            decimal fiyat = detay.Fiyat ?? 0m;
            decimal kdvOran = detay.KdvOran ?? 0m;
            decimal netTutar = fiyat * adet;
            decimal kdvTutar = netTutar * kdvOran / 100m;
            decimal genel = netTutar + kdvTutar;

            // The note is tagged ZAYİ when it contains that text under ordinal case-insensitive
            // matching. The tag changes only the display wording, not the amounts.
            bool isZayi = !string.IsNullOrWhiteSpace(iadeNotu)
                && iadeNotu.IndexOf("ZAYİ", StringComparison.OrdinalIgnoreCase) >= 0;
            string cleanNote = string.IsNullOrWhiteSpace(iadeNotu) ? "" : iadeNotu.Trim();

            // Quantity is formatted with two decimals in the current culture, then the label, then
            // the trimmed note.
            string displaySuffix = adet.ToString("N2") + (isZayi ? " Adet ZAYİ " : " Adet İade ") + cleanNote;

            // Miktar becomes 0, but the returned quantity is kept in IadeMiktari for
            // RemoveIkramIadeLine to restore. IndirimTutar keeps the full gross: Fiyat 50, Miktar
            // 2 and KDV 10 give 110. IndirimOran 100 keeps the line out of GetDiscountableLines.
            detay.IadeEdildi = true;
            detay.IadeMiktari = adet;
            detay.IndirimOran = (decimal)toplamIndirimOran;
            detay.IndirimTutar = genel;
            detay.Genel = 0m;
            detay.Net = 0m;
            try { detay.KdvTutar = 0m; } catch { }
            detay.Miktar = 0m;
            detay.IadeNotu = displaySuffix;
            detay.IkramIadeEdenKullaniciAdi = user?.AdiSoyadi;
            try { detay.IkramIadeEdenKullaniciId = user?.ID; } catch { }

            // The return label is appended after any existing OzellikAciklama text with " - ", or
            // becomes the whole text when there is none.
            string mevcutOzellikAciklama = detay.OzellikAciklama ?? "";
            string displayLabel = isZayi ? "ZAYİ" : "İade";
            if (string.IsNullOrEmpty(cleanNote))
            {
                detay.OzellikAciklama = string.IsNullOrEmpty(mevcutOzellikAciklama)
                    ? $"{adet:N2} Adet {displayLabel}"
                    : mevcutOzellikAciklama + $" - {adet:N2} Adet {displayLabel}";
            }
            else
            {
                detay.OzellikAciklama = string.IsNullOrEmpty(mevcutOzellikAciklama)
                    ? $"{displayLabel} ({cleanNote})"
                    : mevcutOzellikAciklama + $" - {displayLabel} ({cleanNote})";
            }

            erp.SaveChanges();
            return OperationResult.Ok("İade uygulandı.");
        }

        /// <summary>
        /// Undoes an ikram or return by moving its quantity back onto a normal line of the same
        /// product and Secenek, or onto a new line, and then deleting the marked row.
        /// </summary>
        public static OperationResult RemoveIkramIadeLine(Erp_EntitiyEntities erp, int detayId)
        {
            var ikramSatir = erp.RestaurantAdisyonDetay.FirstOrDefault(d => d.Id == detayId);
            if (ikramSatir == null)
                return OperationResult.Fail("Satır bulunamadı.");

            bool ikramVarMi = ikramSatir.IkramEdildi == true;
            bool iadeVarMi = ikramSatir.IadeEdildi == true;
            if (!ikramVarMi && !iadeVarMi)
                return OperationResult.Fail("Seçili satır ikram/iade değil.");

            int adisyonId = ikramSatir.AdisyonId ?? 0;
            int malzemeId = ikramSatir.MalzemeId ?? 0;
            if (adisyonId <= 0 || malzemeId <= 0)
                return OperationResult.Fail("Satır bilgileri eksik (Adisyon/Malzeme).");

            // For a return, IadeMiktari is used because ApplyLineIade set Miktar to 0. Miktar is
            // only a fallback. For an ikram, Miktar is used.
            decimal iadeMiktar = iadeVarMi
                ? (ikramSatir.IadeMiktari ?? (ikramSatir.Miktar ?? 0m))
                : (ikramSatir.Miktar ?? 0m);
            if (iadeMiktar <= 0m)
                return OperationResult.Fail("Miktar 0 olduğu için kaldırılamıyor.");

            string secenek = ikramSatir.Secenek;

            var normalAdayiBase = erp.RestaurantAdisyonDetay.Where(d =>
                d.AdisyonId == adisyonId
                && d.MalzemeId == malzemeId
                && (d.IkramEdildi == null || d.IkramEdildi == false)
                && (d.IadeEdildi == null || d.IadeEdildi == false));

            // Picks the newest (highest Id) unmarked, not fully discounted line with the same
            // Secenek. The explicit null-and-null clause lets a null Secenek match a null Secenek.
            var normalAday = normalAdayiBase
                .Where(d => d.IndirimOran != 100
                    && ((d.Secenek == secenek)
                    || (d.Secenek == null && secenek == null)))
                .OrderByDescending(x => x.Id)
                .FirstOrDefault();

            // The price comes from the matching line when it has a positive price, otherwise from
            // the removed row, otherwise 0. KdvOran below is chosen the same way, but any value,
            // including 0, is accepted.
            decimal hedefFiyat = 0m;
            if (normalAday != null && normalAday.Fiyat.HasValue && normalAday.Fiyat.Value > 0m)
                hedefFiyat = normalAday.Fiyat.Value;
            else if (ikramSatir.Fiyat.HasValue && ikramSatir.Fiyat.Value > 0m)
                hedefFiyat = ikramSatir.Fiyat.Value;

            decimal hedefKdv = 0m;
            if (normalAday != null && normalAday.KdvOran.HasValue) hedefKdv = normalAday.KdvOran.Value;
            else if (ikramSatir.KdvOran.HasValue) hedefKdv = ikramSatir.KdvOran.Value;

            // The restored quantity counts as already sent to the kitchen when any line of this
            // product on the adisyon was marked MutfakYazildi.
            bool hedefMutfak = normalAday != null && normalAday.MutfakYazildi == true;
            if (!hedefMutfak)
                hedefMutfak = erp.RestaurantAdisyonDetay.Any(d =>
                    d.AdisyonId == adisyonId && d.MalzemeId == malzemeId && d.MutfakYazildi == true);

            // Merging clears every ikram/iade marker and any discount on the target line.
            if (normalAday != null)
            {
                normalAday.Miktar = (normalAday.Miktar ?? 0m) + iadeMiktar;
                normalAday.IkramEdildi = false;
                normalAday.IadeEdildi = false;
                normalAday.IkramNotu = null;
                normalAday.IadeNotu = null;
                normalAday.IadeMiktari = null;
                normalAday.IndirimOran = 0m;
                normalAday.IndirimTutar = 0m;
                // Totals are recomputed, without rounding, only for a positive price. Miktar 1
                // plus 2 restored at price 40 and 10% VAT gives Net 120, KdvTutar 12, Genel 132.
                // With price 0, Miktar grows but Net and Genel keep their old values.
                if (hedefFiyat > 0m && normalAday.Miktar.HasValue)
                {
                    decimal yeniNet = hedefFiyat * normalAday.Miktar.Value;
                    decimal yeniKdv = yeniNet * (hedefKdv / 100m);
                    normalAday.Net = yeniNet;
                    normalAday.KdvTutar = yeniKdv;
                    normalAday.Genel = yeniNet + yeniKdv;
                    normalAday.KdvOran = hedefKdv;
                    normalAday.Fiyat = hedefFiyat;
                }
            }
            else
            {
                // The new line copies the product, Secenek, print flags and adder from the removed
                // row. MutfakYazdiran is an empty string when the kitchen flag is false.
                var yeniDetay = new RestaurantAdisyonDetay
                {
                    AdisyonId = adisyonId,
                    MalzemeId = malzemeId,
                    Secenek = secenek,
                    Miktar = iadeMiktar,
                    Fiyat = hedefFiyat,
                    KdvOran = hedefKdv,
                    EklemeZamani = DateTime.Now,
                    MutfakYazildi = hedefMutfak,
                    MutfakYazdiran = hedefMutfak ? ikramSatir.MutfakYazdiran : "",
                    AdisyonYazildi = ikramSatir.AdisyonYazildi,
                    AdisyonYazdiran = ikramSatir.AdisyonYazdiran,
                    IkramEdildi = false,
                    IadeEdildi = false,
                    IndirimOran = 0m,
                    IndirimTutar = 0m,
                    EkleyenKullaniciAdi = ikramSatir.EkleyenKullaniciAdi
                };

                // Net, KdvTutar and Genel are set only for a positive price; otherwise they keep
                // their defaults.
                if (hedefFiyat > 0m)
                {
                    decimal yeniNet = hedefFiyat * iadeMiktar;
                    decimal yeniKdv = yeniNet * (hedefKdv / 100m);
                    yeniDetay.Net = yeniNet;
                    yeniDetay.KdvTutar = yeniKdv;
                    yeniDetay.Genel = yeniNet + yeniKdv;
                }

                erp.RestaurantAdisyonDetay.Add(yeniDetay);
            }

            // The marked row is deleted in the same SaveChanges call as the merge or insert.
            erp.RestaurantAdisyonDetay.Remove(ikramSatir);
            erp.SaveChanges();
            return OperationResult.Ok("İkram/iade kaldırıldı.");
        }

        /// <summary>
        /// Sets a line's price from a VAT-inclusive unit price and clears its discount. It never
        /// calls SaveChanges, so the change lasts only if the caller saves the context that tracks
        /// detay.
        /// </summary>
        public static OperationResult ApplyLineFiyat(RestaurantAdisyonDetay detay, decimal yeniFiyatKdvli)
        {
            if (yeniFiyatKdvli <= 0m)
                return OperationResult.Fail("Geçersiz fiyat.");

            decimal kdvOran = detay.KdvOran ?? 0m;
            detay.IndirimOran = 0m;
            detay.IndirimTutar = 0m;
            try
            {
                // The stored Fiyat is net of VAT. For example, 110 at 10% gives 100.
                detay.Fiyat = kdvOran > 0m
                    ? yeniFiyatKdvli / (1m + (kdvOran / 100m))
                    : yeniFiyatKdvli;
            }
            catch
            {
                return OperationResult.Fail("Fiyat hesaplanamadı.");
            }

            try
            {
                // These are nullable products, so Net is null when Miktar is null. With Fiyat 100
                // and Miktar 2: Net 200, KdvTutar 20, Genel 220.
                detay.Net = detay.Fiyat * detay.Miktar;
                detay.KdvTutar = (detay.Net ?? 0m) * kdvOran / 100m;
                detay.Genel = (detay.Net ?? 0m) + (detay.KdvTutar ?? 0m);
            }
            catch { }

            return OperationResult.Ok("Fiyat güncellendi.");
        }

        /// <summary>
        /// Closes an open adisyon only when nothing billable remains. Lines that are neither ikram
        /// nor returned count as active and block the close.
        /// </summary>
        public static OperationResult CloseEmptyAdisyon(Erp_EntitiyEntities erp, int adisyonId, Kullanicilar user)
        {
            var adisyon = erp.RestaurantAdisyonlar.FirstOrDefault(a => a.Id == adisyonId && a.Kapatildi != true);
            if (adisyon == null)
                return OperationResult.Fail("Açık adisyon bulunamadı.");

            var aktifKalemler = erp.RestaurantAdisyonDetay
                .Where(d => d.AdisyonId == adisyonId && d.IkramEdildi != true && d.IadeEdildi != true)
                .ToList();

            if (aktifKalemler.Count > 0)
                return OperationResult.Fail("Masada ürünler var, adisyon kapatılamaz.");

            var ikramIadeVarMi = erp.RestaurantAdisyonDetay
                .Where(d => d.AdisyonId == adisyonId && (d.IkramEdildi == true || d.IadeEdildi == true))
                .ToList();

            // When ikram or returned lines exist, the adisyon is kept and marked closed, so those
            // lines remain on record. The user name defaults to "Mobil" and the id defaults to 0.
            if (ikramIadeVarMi.Count > 0)
            {
                adisyon.Kapatildi = true;
                adisyon.KapanisZaman = DateTime.Now;
                adisyon.AdisyonKapatanKullaniciAdi = user?.AdiSoyadi ?? "Mobil";
                try { adisyon.AdisyonKapatanKullaniciIId = user?.ID ?? 0; } catch { }
            }
            else
            {
                // An adisyon with no lines at all is deleted outright instead of being closed.
                erp.RestaurantAdisyonlar.Remove(adisyon);
            }

            erp.SaveChanges();
            return OperationResult.Ok("Adisyon kapatıldı.");
        }

        /// <summary>
        /// A paketMusteriId of zero or less clears the package customer. A positive id must exist
        /// in RestaurantPaketMusterileri before it is assigned.
        /// </summary>
        public static OperationResult SetPaketMusteri(Erp_EntitiyEntities erp, int adisyonId, int paketMusteriId)
        {
            var adisyon = erp.RestaurantAdisyonlar.FirstOrDefault(a => a.Id == adisyonId && a.Kapatildi != true);
            if (adisyon == null)
                return OperationResult.Fail("Açık adisyon bulunamadı.");

            if (paketMusteriId <= 0)
            {
                adisyon.PaketMusteriId = null;
                adisyon.PaketMusterisi = false;
                erp.SaveChanges();
                return OperationResult.Ok("Paket müşteri kaldırıldı.");
            }

            var paketMusteri = erp.RestaurantPaketMusterileri.FirstOrDefault(p => p.Id == paketMusteriId);
            if (paketMusteri == null)
                return OperationResult.Fail("Paket müşteri bulunamadı.");

            adisyon.PaketMusteriId = paketMusteriId;
            adisyon.PaketMusterisi = true;
            erp.SaveChanges();
            return OperationResult.Ok("Paket müşteri atandı: " + paketMusteri.Adi);
        }

        /// <summary>Sadece mutfağa yazılmış satır için iptal fişi kuyruğa eklenir.</summary>
        public static OperationResult QueuePrintIptal(
            Erp_EntitiyEntities erp,
            int detayId,
            decimal azaltilanMiktar,
            string aciklama,
            Kullanicilar user)
        {
            // Only records the cancellation and queues its print; the detail line's quantity is
            // not changed here.
            if (detayId <= 0 || azaltilanMiktar <= 0m)
                return OperationResult.Fail("Geçersiz iptal isteği.");

            var detay = erp.RestaurantAdisyonDetay.FirstOrDefault(d => d.Id == detayId);
            if (detay == null)
                return OperationResult.Fail("Satır bulunamadı.");
            // A line not yet printed to the kitchen returns success, not failure, so callers can
            // go on with the reduction.
            if (detay.MutfakYazildi != true)
                return OperationResult.Ok("Mutfağa yazılmamış — iptal fişi gerekmedi.");

            // The product name and printer stay empty strings when MalzemeId is null or the
            // product is not found.
            string malzemeAdi = "";
            string yazici = "";
            if (detay.MalzemeId.HasValue)
            {
                var malzeme = erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == detay.MalzemeId.Value);
                if (malzeme != null)
                {
                    malzemeAdi = malzeme.Adi ?? "";
                    yazici = malzeme.RestaurantYazicisi ?? "";
                }
            }

            // The record stores the reduced quantity and the current Fiyat. MutfakYazilmis is
            // always true here because of the check above.
            var silme = new RestaurantAdisyonKalemSilme
            {
                Tarih = DateTime.Now,
                AdisyonId = detay.AdisyonId,
                MalzemeId = detay.MalzemeId,
                SilinenMiktar = azaltilanMiktar,
                SilenKullanici = user?.ID,
                SilenKullaniciAdi = user?.AdiSoyadi ?? "Mobil",
                SilinenFiyat = detay.Fiyat,
                AdisyonYazilmis = detay.AdisyonYazildi ?? false,
                MutfakYazilmis = true,
                IptalBilgisiMutfagaYazildi = false,
                MalzemeAdi = malzemeAdi,
                Secenek = detay.Secenek,
                Aciklama = string.IsNullOrWhiteSpace(aciklama) ? "Mobil iptal fişi" : aciklama.Trim()
            };
            erp.RestaurantAdisyonKalemSilme.Add(silme);
            // This save comes first so that silme.Id holds the stored key before the print-queue
            // row below refers to it.
            erp.SaveChanges();

            // The queue row starts with Basarili false and points at the cancellation record, not
            // at the detail line.
            erp.RestaurantYazdirmalari.Add(new RestaurantYazdirmalari
            {
                YazdirilacakBelgeTuru = IptalBelgeTuru,
                YazdirilacakBelgeId = silme.Id,
                Basarili = false,
                YazdirmaZamani = DateTime.Now,
                Yazdiran = user?.AdiSoyadi ?? "Mobil",
                YaziciAdi = yazici
            });
            erp.SaveChanges();

            return OperationResult.Ok("İptal fişi kuyruğa eklendi.");
        }

        /// <summary>Mutfağa yazılmış satırdaki miktar arttırımı için revize fişi kuyruğa eklenir.</summary>
        public static OperationResult QueuePrintRevize(
            Erp_EntitiyEntities erp,
            int detayId,
            decimal artirilanMiktar,
            Kullanicilar user)
        {
            // A line not yet printed to the kitchen again returns success, with no record written.
            if (detayId <= 0 || artirilanMiktar <= 0m)
                return OperationResult.Fail("Geçersiz revize isteği.");

            var detay = erp.RestaurantAdisyonDetay.FirstOrDefault(d => d.Id == detayId);
            if (detay == null)
                return OperationResult.Fail("Satır bulunamadı.");
            if (detay.MutfakYazildi != true)
                return OperationResult.Ok("Mutfağa yazılmamış — revize fişi gerekmedi.");

            string yazici = "";
            if (detay.MalzemeId.HasValue)
                yazici = erp.Malzemeler.Where(m => m.MalzemeId == detay.MalzemeId.Value)
                    .Select(m => m.RestaurantYazicisi).FirstOrDefault() ?? "";

            // Unlike the cancellation, the queue row points straight at the detail line. The added
            // quantity and the user name are packed into Yazdiran. Invariant culture keeps a dot
            // as the decimal separator, so 1.5 and user A give "Miktar=1.5|Kullanici=A".
            erp.RestaurantYazdirmalari.Add(new RestaurantYazdirmalari
            {
                YazdirilacakBelgeTuru = RevizeBelgeTuru,
                YazdirilacakBelgeId = detay.Id,
                Basarili = false,
                YazdirmaZamani = DateTime.Now,
                Yazdiran = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Miktar={0}|Kullanici={1}", artirilanMiktar, user?.AdiSoyadi ?? "Mobil"),
                YaziciAdi = yazici
            });
            erp.SaveChanges();

            return OperationResult.Ok("Revize fişi kuyruğa eklendi.");
        }
    }
}
