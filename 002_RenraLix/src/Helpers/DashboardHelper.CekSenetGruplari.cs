/*
 * Builds dashboard totals of active cheques and promissory notes for one company code, by type and
 * currency. The two query methods filter by company code and by the AktifCekSenetDurumlari status
 * set, group by type and currency, and sum amounts in the database. CekSenetToplamFromGruplar then
 * takes one type's groups and passes each currency total, with the exchange rates, to
 * DovizToplamaEkle.
 */
using ErpEntityLibrary;
using Newtonsoft.Json;
using RenraLix.Models;
using RenraLix.Models.Dashboard;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        private static List<CekSenetGrupOzet> CekGruplariGetir(Erp_EntitiyEntities erp, string sirketKodu)
        {
            // A null status is matched as 0, and a null type is grouped under 0.
            var query = erp.Cekler
                .Where(c => c.SirketKodu == sirketKodu && AktifCekSenetDurumlari.Contains(c.Durumu ?? 0))
                .GroupBy(c => new { Tur = c.Tur ?? 0, DovizTuru = c.DovizTuru });

            var gruplar = query.Select(g => new CekSenetGrupOzet
            {
                Tur = g.Key.Tur,
                DovizTuru = g.Key.DovizTuru,
                ToplamTutar = g.Sum(c => ((c.DovizTuru == 2 || c.DovizTuru == 3) && c.DovizTutari != null && c.DovizTutari != 0) ? c.DovizTutari : c.Tutar) ?? 0
            }).ToList();
            return gruplar;
        }

        private static List<CekSenetGrupOzet> SenetGruplariGetir(Erp_EntitiyEntities erp, string sirketKodu)
        {
            var query = erp.Senetler
                .Where(s => s.SirketKodu == sirketKodu && AktifCekSenetDurumlari.Contains(s.Durumu ?? 0))
                .GroupBy(s => new { Tur = s.Tur ?? 0, DovizTuru = s.DovizTuru });

            var gruplar = query.Select(g => new CekSenetGrupOzet
            {
                Tur = g.Key.Tur,
                DovizTuru = g.Key.DovizTuru,
                ToplamTutar = g.Sum(s => ((s.DovizTuru == 2 || s.DovizTuru == 3) && s.DovizTutari != null && s.DovizTutari != 0) ? s.DovizTutari : s.Tutar) ?? 0
            }).ToList();
            return gruplar;
        }

        // CekSenetGrupOzet listesini belirli bir Tur için DashboardDovizToplamlari'na dönüştürür
        private static DashboardDovizToplamlari CekSenetToplamFromGruplar(List<CekSenetGrupOzet> gruplar, int tur, Dictionary<int, decimal> dovizKurlari)
        {
            var sonuc = new DashboardDovizToplamlari();
            // Groups of other types are skipped. If no group matches, the freshly created, empty
            // total is returned.
            foreach (var g in gruplar.Where(x => x.Tur == tur))
            {
                DovizToplamaEkle(sonuc, g.DovizTuru, g.ToplamTutar, dovizKurlari);
            }
            return sonuc;
        }
    }
}
