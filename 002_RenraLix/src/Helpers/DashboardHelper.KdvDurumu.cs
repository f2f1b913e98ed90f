/*
 * Builds a VAT summary for one company by running several independent aggregate queries against
 * the ERP context and combining their totals into a single view model. Each source is filtered by
 * `sirketKodu` and, unless `tumZamanlar` is set, by the inclusive `baslangic`–`bitis` range. Every
 * sum falls back to 0 when no rows match. The final figure is the calculated VAT minus the larger
 * of two input-VAT totals plus three account-based amounts.
 */
using System;
using System.Linq;
using ErpEntityLibrary;
using RenraLix.Models.Dashboard;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        public static KdvDurumDataViewModel KdvDurumDataOlustur(Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis, bool tumZamanlar)
        {
            var gelenQuery = erp.EfaturalarGelen.Where(e => e.SirketKodu == sirketKodu && e.IssueDate != null);
            if (!tumZamanlar) gelenQuery = gelenQuery.Where(e => e.IssueDate >= baslangic && e.IssueDate <= bitis);
            // Grouping on a constant folds all matching rows into one group, so both sums come
            // back from a single query; with no rows there is no group and `FirstOrDefault` yields
            // null.
            var agg = gelenQuery.GroupBy(e => 1).Select(g => new { Matrah = (decimal?)g.Sum(e => e.NetTutarYerel ?? 0) ?? 0, Indirilecek = (decimal?)g.Sum(e => e.KdvTutarYerel ?? 0) ?? 0 }).FirstOrDefault();
            // The null from an empty result is turned into 0 here.
            decimal gelenEfaturaMatrah = agg?.Matrah ?? 0, gelenEfaturaIndirilecek = agg?.Indirilecek ?? 0;

            // Only `Belgeler` rows with `Turu` above 5 are counted, and the query at 23 takes
            // `Turu` below 5. Rows with `Turu` exactly 5 fall into neither total.
            var faturaAleQuery = erp.Belgeler.Where(b => b.SirketKodu == sirketKodu && b.Turu != null && b.Turu > 5 && b.Durumu != null && b.Durumu == 0 && b.Tarih != null && b.GizliBelge != true);
            if (!tumZamanlar) faturaAleQuery = faturaAleQuery.Where(b => b.Tarih >= baslangic && b.Tarih <= bitis);
            var faturaAleAgg = faturaAleQuery.GroupBy(b => 1).Select(g => new { Matrah = (decimal?)g.Sum(b => b.Net ?? 0) ?? 0, Kdv = (decimal?)g.Sum(b => b.Kdv ?? 0) ?? 0 }).FirstOrDefault();
            decimal satisFaturaMatrah = faturaAleAgg?.Matrah ?? 0, satisFaturaKdv = faturaAleAgg?.Kdv ?? 0;

            var faturaVerQuery = erp.Belgeler.Where(b => b.SirketKodu == sirketKodu && b.Turu != null && b.Turu < 5 && b.Durumu != null && b.Durumu == 0 && b.Tarih != null && b.GizliBelge != true);
            if (!tumZamanlar) faturaVerQuery = faturaVerQuery.Where(b => b.Tarih >= baslangic && b.Tarih <= bitis);
            var faturaVerAgg = faturaVerQuery.GroupBy(b => 1).Select(g => new { Matrah = (decimal?)g.Sum(b => b.Net ?? 0) ?? 0, Kdv = (decimal?)g.Sum(b => b.Kdv ?? 0) ?? 0 }).FirstOrDefault();
            decimal satisFaturaVerMatrah = faturaVerAgg?.Matrah ?? 0, satisFaturaVerKdv = faturaVerAgg?.Kdv ?? 0;

            // Three separator spellings of the same code prefix are accepted. The ids are
            // materialised so that `Contains` below can be sent to the database as a list of
            // constants.
            var ithaldeHesapIdler = erp.MuhasebeHesapPlani.Where(h => h.Kod != null && (h.Kod.StartsWith("191.03") || h.Kod.StartsWith("191 03") || h.Kod.StartsWith("191-03"))).Select(h => h.Id).ToList();
            var ithaldeQuery = erp.MuhasebeFisDetaylari.Where(d => d.SirketKodu == sirketKodu && d.Tarih != null && d.HesapId != null && ithaldeHesapIdler.Contains(d.HesapId.Value) && d.GizliBelge != true);
            if (!tumZamanlar) ithaldeQuery = ithaldeQuery.Where(d => d.Tarih >= baslangic && d.Tarih <= bitis);
            // When no account matched, the query is skipped and the amount is 0.
            decimal ithaldeIndirilecekKdv = ithaldeHesapIdler.Count == 0 ? 0 : (ithaldeQuery.Sum(d => (decimal?)(d.Borc ?? 0)) ?? 0);

            var devredenHesapIdler = erp.MuhasebeHesapPlani.Where(h => h.Kod != null && h.Kod.StartsWith("190")).Select(h => h.Id).ToList();
            // Unlike the other sources, this query has no date filter. It sums all postings for
            // the company regardless of `tumZamanlar`.
            var devredenQuery = erp.MuhasebeFisDetaylari.Where(d => d.SirketKodu == sirketKodu && d.HesapId != null && devredenHesapIdler.Contains(d.HesapId.Value) && d.GizliBelge != true);
            // Net balance of the accounts: for example, 1,000 debit minus 400 credit gives 600.
            decimal devredenIndirilecekKdv = devredenHesapIdler.Count == 0 ? 0 : (devredenQuery.Sum(d => (decimal?)((d.Borc ?? 0) - (d.Alacak ?? 0))) ?? 0);

            var dekontQuery = erp.DekontHareketleri.Where(d => d.SirketKodu == sirketKodu && d.KalemTuru != null && d.KalemTuru == 3 && d.KalemKodu != null && d.KalemKodu.StartsWith("191") && d.Tarih != null && d.GizliBelge != true);
            if (!tumZamanlar) dekontQuery = dekontQuery.Where(d => d.Tarih >= baslangic && d.Tarih <= bitis);
            decimal dekontIndirilecekKdv = dekontQuery.Sum(d => (decimal?)(d.TryTutar ?? 0)) ?? 0;

            // Only the larger of the two input-VAT figures is used, not their sum. With 1,800 from
            // `EfaturalarGelen` and 1,500 from `Belgeler`, 1,800 is taken.
            decimal indirilecekMax = Math.Max(gelenEfaturaIndirilecek, satisFaturaVerKdv);
            decimal indirilecekToplam = indirilecekMax + ithaldeIndirilecekKdv + devredenIndirilecekKdv + dekontIndirilecekKdv;
            // For example, 5,000 calculated minus a 3,200 deductible total gives 1,800. A negative
            // result means the deductible total is larger.
            decimal kdvDurumu = satisFaturaKdv - indirilecekToplam;

            return new KdvDurumDataViewModel
            {
                GelenEfaturaMatrah = gelenEfaturaMatrah,
                GelenEfaturaIndirilecekKdv = gelenEfaturaIndirilecek,
                SatisFaturaMatrah = satisFaturaMatrah,
                SatisFaturaHesaplananKdv = satisFaturaKdv,
                AlimGiderMatrah = satisFaturaVerMatrah,
                AlimGiderIndirilecekKdv = satisFaturaVerKdv,
                IthaldeIndirilecekKdv = ithaldeIndirilecekKdv,
                DevredenIndirilecekKdv = devredenIndirilecekKdv,
                DekontIndirilecekKdv = dekontIndirilecekKdv,
                IndirilecekMax = indirilecekMax,
                IndirilecekToplam = indirilecekToplam,
                KdvDurumu = kdvDurumu
            };
        }
    }
}
