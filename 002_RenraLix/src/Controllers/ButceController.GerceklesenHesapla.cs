/*
 * Computes "realized" amounts for budget tracking from ERP data, along three paths. Sales
 * realization sums signed net, gross or quantity values of document-detail rows filtered by
 * salesperson, document type and date range. Expense-budget realization combines document lines
 * and free budget movements into a gross total, with received and given totals and a balance
 * returned through out parameters. Forecast realization sums one calendar day's current-account
 * movements whose type codes match a text label. Each database-backed overload projects entity
 * rows into in-memory DTOs with nulls turned into zero, then delegates to a list-based overload
 * that does the arithmetic.
 */
using ErpEntityLibrary;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using RenraLix.Models;
using RenraLix.Models.Butce;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.UI.WebControls;


namespace RenraLix.Controllers
{
    public partial class ButceController : ApiController
    {
        /// <summary>
        /// Document types that HesaplaGerceklesen counts as sales; rows of any other type are
        /// skipped.
        /// </summary>
        private static readonly int[] SatisBelgeTurleri = new[] { 8, 3, 7 };
        /// <summary>
        /// The two sets share no code, so a budget line falls into at most one of the received and
        /// given totals.
        /// </summary>
        private static readonly int[] AlinanHizmetMalTurleri = new[] { 1, 2, 4, 5, 6 };
        private static readonly int[] VerilenHizmetMalTurleri = new[] { 3, 7, 8, 9, 10 };

        /// <summary>
        /// Returns 0 for null or empty rows or salesperson ids; otherwise returns the signed sum of
        /// one chosen value over the matching rows.
        /// </summary>
        private static decimal HesaplaGerceklesen(
            List<BelgeDetayOzetDto> rows,
            List<int> plasiyerIdler,
            DateTime? tarihBas,
            DateTime? tarihBit,
            string hedefTur)
        {
            if (rows == null || rows.Count == 0 || plasiyerIdler == null || plasiyerIdler.Count == 0)
                return 0m;

            // Non-positive and duplicate ids are dropped, so a list holding only zeros also yields
            // 0.
            var plist = plasiyerIdler.Where(x => x > 0).Distinct().ToList();
            if (plist.Count == 0)
                return 0m;

            var h = NormalizeHedefTur(hedefTur);
            bool isBrut = h.Contains("brut");
            // Quantity is tested before gross at the value pick below, so a label such as "brut
            // miktar" sums AnaMiktari; labels matching neither keyword set sum Net.
            bool isMiktar = h.Contains("miktar") || h.Contains("adet") || h.Contains("koli") || h.Contains("nokta") || h == "kg" || h == "qty" || h == "quantity";

            DateTime? bit = null;
            if (tarihBit.HasValue)
            {
                // Makes the end date inclusive for the whole day: any time on that day becomes its
                // last tick. tarihBas is compared as given, without truncation.
                var x = tarihBit.Value.Date.AddDays(1).AddTicks(-1);
                bit = x;
            }

            decimal p = 0m;

            foreach (var b in rows)
            {
                if (!b.PlasiyerId.HasValue || !plist.Contains(b.PlasiyerId.Value))
                    continue;
                // A missing or zero direction code would give a zero sign, so such rows are
                // skipped.
                if (!b.GirisCikisKodu.HasValue || b.GirisCikisKodu == 0)
                    continue;
                if (b.Turu == null || !SatisBelgeTurleri.Contains(b.Turu.Value))
                    continue;

                if (tarihBas.HasValue)
                {
                    if (!b.Tarih.HasValue || b.Tarih.Value < tarihBas.Value)
                        continue;
                }
                if (bit.HasValue)
                {
                    if (!b.Tarih.HasValue || b.Tarih.Value > bit.Value)
                        continue;
                }

                // The sign is the negated direction code: Net 100 with code -1 adds 100, with code
                // 1 subtracts 100, and a code of 2 would subtract 200.
                int isaret = b.GirisCikisKodu.Value * -1;
                decimal val = isMiktar ? b.AnaMiktari : (isBrut ? b.Brut : b.Net);

                p += val * isaret;
            }

            return p;
        }
        /// <summary>
        /// Null becomes empty; the text is trimmed and lower-cased, and Turkish letters are folded
        /// to ASCII so keyword checks match either spelling.
        /// </summary>
        private static string NormalizeHedefTur(string hedefTur) =>
    (hedefTur ?? "").Trim().ToLowerInvariant()
        .Replace("ı", "i").Replace("İ", "i").Replace("ş", "s")
        .Replace("ğ", "g").Replace("ü", "u").Replace("ö", "o").Replace("ç", "c");
        /// <summary>
        /// Loads this budget's document lines for the company and its free movements, then
        /// delegates the totals to the list overload.
        /// </summary>
        private static decimal HesaplaGiderButceGerceklesen(
            Erp_EntitiyEntities erp,
            string sirketKodu,
            int butceId,
            out decimal alinanHizmetMalTutari,
            out decimal verilenHizmetMalTutari,
            out decimal bakiye)
        {
            var belgeQuery = erp.BelgeDetaylari.Where(d => d.SirketKodu == sirketKodu && d.ButceId == butceId);
            var belgeDetaylar = belgeQuery.Select(d => new GiderButceHareketDto
            {
                ButceId = butceId,
                Tutar = (d.Net ?? 0m),
                Turu = (int?)d.Turu
            }).ToList();

            // Free movements with a null or empty company code are counted for every company.
            var serbestQuery = erp.ButceSerbestHareket.Where(h => h.ButceId == butceId && (h.SirketKodu == sirketKodu || h.SirketKodu == null || h.SirketKodu == ""));
            var serbestHareketler = serbestQuery.Select(h => new GiderButceHareketDto
            {
                ButceId = butceId,
                Tutar = (h.Tutar ?? 0m),
                Turu = h.Turu
            }).ToList();

            return HesaplaGiderButceGerceklesen(belgeDetaylar, serbestHareketler, butceId, out alinanHizmetMalTutari, out verilenHizmetMalTutari, out bakiye);
        }

        /// <summary>
        /// Common shape for document lines and free movements so one routine can total both.
        /// </summary>
        private class GiderButceHareketDto
        {
            public int ButceId { get; set; }
            public decimal Tutar { get; set; }
            public int? Turu { get; set; }
        }
        /// <summary>
        /// Projection of a current-account movement with missing amounts set to 0 and a missing
        /// type set to 0.
        /// </summary>
        private class CariHareketOzetDto
        {
            public DateTime? Tarih { get; set; }
            public int Turu { get; set; }
            public decimal Borc { get; set; }
            public decimal Alacak { get; set; }
            public decimal Tutar { get; set; }
        }
        /// <summary>
        /// Summary of a document detail row consumed by HesaplaGerceklesen.
        /// </summary>
        private class BelgeDetayOzetDto
        {
            public int? PlasiyerId { get; set; }
            public int? Turu { get; set; }
            public DateTime? Tarih { get; set; }
            public int? GirisCikisKodu { get; set; }
            public decimal Net { get; set; }
            public decimal Brut { get; set; }
            public decimal AnaMiktari { get; set; }
        }
        private static decimal HesaplaGiderButceGerceklesen(
            List<GiderButceHareketDto> belgeDetaylar,
            List<GiderButceHareketDto> serbestHareketler,
            int butceId,
            out decimal alinanHizmetMalTutari,
            out decimal verilenHizmetMalTutari,
            out decimal bakiye)
        {
            var butceDetaylar = (belgeDetaylar ?? Enumerable.Empty<GiderButceHareketDto>())
                .Where(x => x.ButceId == butceId)
                .ToList();

            alinanHizmetMalTutari = butceDetaylar
                .Where(x => x.Turu.HasValue && AlinanHizmetMalTurleri.Contains(x.Turu.Value))
                .Sum(x => Math.Abs(x.Tutar));

            verilenHizmetMalTutari = butceDetaylar
                .Where(x => x.Turu.HasValue && VerilenHizmetMalTurleri.Contains(x.Turu.Value))
                .Sum(x => Math.Abs(x.Tutar));

            // Every line whose type is not in the given set counts here, including null types and
            // types outside both sets.
            decimal faturaArsivGerceklesen = butceDetaylar
                .Where(x => !x.Turu.HasValue || !VerilenHizmetMalTurleri.Contains(x.Turu.Value))
                .Sum(x => Math.Abs(x.Tutar));

            decimal verilenHizmetMalPlusIade = verilenHizmetMalTutari;

            var butceHareketleri = (serbestHareketler ?? Enumerable.Empty<GiderButceHareketDto>())
                .Where(x => x.ButceId == butceId)
                .ToList();

            // Free movement type 1 is a refund; any other type, including null, counts as expense.
            decimal butceGiderGerceklesen = butceHareketleri
                .Where(x => x.Turu != 1)
                .Sum(x => Math.Abs(x.Tutar));

            decimal butceIadeGerceklesen = butceHareketleri
                .Where(x => x.Turu == 1)
                .Sum(x => Math.Abs(x.Tutar));

            // Refunds and given amounts reduce the balance: (500 + 200) - (100 + 50) = 550.
            bakiye = (faturaArsivGerceklesen + butceGiderGerceklesen) - (verilenHizmetMalPlusIade + butceIadeGerceklesen);
            decimal belgeToplam = butceDetaylar.Sum(x => Math.Abs(x.Tutar));
            decimal serbestToplam = butceHareketleri.Sum(x => Math.Abs(x.Tutar));
            // The returned total ignores that split and adds every absolute amount: 600 + 250 =
            // 850.
            decimal gerceklesen = belgeToplam + serbestToplam;
            return gerceklesen;
        }

        /// <summary>
        /// Loads every current-account movement of the company without a date filter; the list
        /// overload then keeps one day.
        /// </summary>
        private static decimal HesaplaButceTahminGerceklesen(
            Erp_EntitiyEntities erp,
            string sirketKodu,
            DateTime? tarih,
            string tur,
            bool isTahsilat)
        {
            var hareketQuery = erp.CariHareketleri
                .Where(h => h.SirketKodu == sirketKodu);

            var hareketler = hareketQuery.Select(h => new CariHareketOzetDto
            {
                Tarih = h.Tarih,
                Turu = (h.Turu ?? (short)0),
                Borc = (h.Borc ?? 0m),
                Alacak = (h.Alacak ?? 0m),
                Tutar = (h.Tutar ?? 0m)
            }).ToList();

            return HesaplaButceTahminGerceklesen(hareketler, tarih, tur, isTahsilat);
        }

        /// <summary>
        /// Returns 0 when the date is missing, there are no movements, or the label maps to no type
        /// codes.
        /// </summary>
        private static decimal HesaplaButceTahminGerceklesen(
            List<CariHareketOzetDto> hareketler,
            DateTime? tarih,
            string tur,
            bool isTahsilat)
        {
            if (!tarih.HasValue || hareketler == null || hareketler.Count == 0)
            {
                return 0m;
            }

            var turKodlari = GetCariHareketTurKodlari(tur, isTahsilat);
            if (turKodlari.Length == 0)
            {
                return 0m;
            }

            var gun = tarih.Value.Date;
            // The day is the half-open range from midnight up to the next midnight.
            var sonraki = gun.AddDays(1);
            decimal gerceklesen = 0m;

            for (int i = 0; i < hareketler.Count; i++)
            {
                var h = hareketler[i];
                if (h.Tarih == null)
                {
                    continue;
                }

                if (h.Tarih.Value < gun || h.Tarih.Value >= sonraki)
                {
                    continue;
                }

                if (!turKodlari.Contains(h.Turu))
                {
                    continue;
                }

                if (isTahsilat)
                {
                    // A nonzero Alacak is added as stored, even if negative; only when it is 0
                    // does the absolute Tutar count, so Tutar -40 adds 40.
                    gerceklesen += h.Alacak != 0m ? h.Alacak : (h.Tutar != 0m ? Math.Abs(h.Tutar) : 0m);
                }
                else
                {
                    // Payments mirror collections using Borc with the same fallback.
                    gerceklesen += h.Borc != 0m ? h.Borc : (h.Tutar != 0m ? Math.Abs(h.Tutar) : 0m);
                }
            }

            return gerceklesen;
        }

        /// <summary>
        /// Maps a normalized label to movement type codes, with separate code sets for collections
        /// and payments. An empty or "genel" label selects all codes of its side, and an unknown
        /// label yields an empty array that makes the caller return 0.
        /// </summary>
        private static int[] GetCariHareketTurKodlari(string tur, bool isTahsilat)
        {
            string t = (tur ?? "").Trim().ToLowerInvariant()
                .Replace("ı", "i").Replace("İ", "i")
                .Replace("ş", "s").Replace("ğ", "g")
                .Replace("ü", "u").Replace("ö", "o")
                .Replace("ç", "c");

            if (isTahsilat)
            {
                if (t == "genel" || t == "") return new[] { 1, 2, 3, 4, 5, 61, 65, 71, 72, 75 };
                if (t == "nakit") return new[] { 1 };
                if (t.Contains("kredi kart") || t == "kk" || t == "kredi karti") return new[] { 2 };
                // Checks run in order and most use substring matching, so "banka ceki" matches
                // "cek" here before the bank-transfer rule.
                if (t == "cek" || t.Contains("cek")) return new[] { 3, 61 };
                if (t == "senet" || t.Contains("senet")) return new[] { 4, 65 };
                if (t.Contains("havale") || t.Contains("eft") || t.Contains("banka")) return new[] { 71, 72 };
                if (t == "dbs") return new[] { 75 };
                if (t.Contains("yemek")) return new[] { 5 };
                return Array.Empty<int>();
            }

            // Payment side: same label rules as collections, with its own code set.
            if (t == "genel" || t == "") return new[] { 10, 11, 12, 13, 14, 62, 66, 73, 74, 76 };
            if (t == "nakit") return new[] { 10 };
            if (t.Contains("kredi kart") || t == "kk" || t == "kredi karti") return new[] { 11 };
            if (t == "cek" || t.Contains("cek")) return new[] { 12, 62 };
            if (t == "senet" || t.Contains("senet")) return new[] { 13, 66 };
            if (t.Contains("havale") || t.Contains("eft") || t.Contains("banka")) return new[] { 73, 74 };
            if (t == "dbs") return new[] { 76 };
            if (t.Contains("yemek")) return new[] { 14 };
            return Array.Empty<int>();
        }

    }
}
