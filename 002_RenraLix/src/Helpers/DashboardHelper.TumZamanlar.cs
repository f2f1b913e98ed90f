/*
 * Fills a date-based dashboard view model for one company from ERP document detail rows. A single
 * grouped query yields sales, purchase and VAT totals. Those totals seed the VAT status and
 * financial summary, and further helper queries add category, material/service, document-type,
 * currency and monthly breakdowns.
 */
using ErpEntityLibrary;
using System;
using System.Linq;
using RenraLix.Models.Dashboard;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        private static void TarihBazliTumZamanlarDoldur(
            Erp_EntitiyEntities erp,
            string sirketKodu,
            TarihBazliDashboardViewModel model,
            DateTime baslangic,
            DateTime bitis)
        {
            // --- 1. ADIM: SQL ANALİZ (BelgeDetaylari) ---

            var baseQuery = erp.BelgeDetaylari.Where(d =>
                d.SirketKodu == sirketKodu &&
                d.GirisCikisKodu != 0
            );

            // GroupBy on a constant puts every matching row in one group, so the four sums run as
            // one query. FirstOrDefault returns null when no rows match, which is why the reads
            // below use ?. and ?? 0. The decimal? cast lets Sum over an empty subset give null,
            // which then becomes 0. Example: a sale row with Net 100 and GirisCikisKodu -1 adds
            // 100 to SatisToplam.
            var sqlSonuclari = baseQuery
                .GroupBy(d => 1)
                .Select(g => new
                {
                    SatisToplam = g.Where(d => SatisTurleri.Contains(d.Turu ?? 0)).Sum(d =>
                                  (decimal?)((d.Net ?? 0) * (d.GirisCikisKodu ?? 0) * -1)) ?? 0,

                    AlisToplam = g.Where(d => AlisTurleri.Contains(d.Turu ?? 0)).Sum(d =>
                                 (decimal?)((d.Net ?? 0) * (d.GirisCikisKodu ?? 0))) ?? 0,

                    KesilenKdv = g.Where(d => SatisTurleri.Contains(d.Turu ?? 0)).Sum(d =>
                                 (decimal?)((d.Kdv ?? 0) * (d.GirisCikisKodu ?? 0) * -1)) ?? 0,

                    AlinanKdv = g.Where(d => AlisTurleri.Contains(d.Turu ?? 0)).Sum(d =>
                                (decimal?)((d.Kdv ?? 0) * (d.GirisCikisKodu ?? 0))) ?? 0
                }).FirstOrDefault();

            // Veri Atama
            model.SatisToplam = sqlSonuclari?.SatisToplam ?? 0;
            // Purchases are summed without the -1 flip, so Math.Abs turns a possibly negative
            // total into a positive amount.
            model.AlisToplam = Math.Abs(sqlSonuclari?.AlisToplam ?? 0);
            model.KdvDurumu = KdvDurumuViewModelOlustur(sqlSonuclari?.KesilenKdv ?? 0, sqlSonuclari?.AlinanKdv ?? 0);

            model.KategoriBazliSatis = KategoriRaporuOlustur(erp, sirketKodu, baslangic, bitis, true, true);
            model.KategoriBazliAlis = KategoriRaporuOlustur(erp, sirketKodu, baslangic, bitis, false, true);
            // This reads model.SatisToplam and model.AlisToplam, so it must stay after the lines
            // that assign them.
            model.FinansalOzet = FinansalOzetHesapla(model.SatisToplam, model.AlisToplam, erp, sirketKodu, baslangic, bitis);

            // TİP BAZLI ANALİZLER
            model.MalzemeSatis = NetToplamSql(erp, sirketKodu, MalzemeSatisTurleri, true, baslangic, bitis, true);
            model.HizmetSatis = NetToplamSql(erp, sirketKodu, HizmetSatisTurleri, true, baslangic, bitis, true);
            // Purchase totals are passed with the false flag and made positive here, the same way
            // as AlisToplam.
            model.MalzemeAlis = Math.Abs(NetToplamSql(erp, sirketKodu, MalzemeAlisTurleri, false, baslangic, bitis, true));
            model.HizmetAlis = Math.Abs(NetToplamSql(erp, sirketKodu, HizmetAlisTurleri, false, baslangic, bitis, true));

            model.SatisBelgeTuruneGoreToplamlar = BelgeTuruneGoreToplamlarSql(erp, sirketKodu, SatisBelgeTuruListeTurleri, baslangic, bitis, true);
            model.AlisBelgeTuruneGoreToplamlar = BelgeTuruneGoreToplamlarSql(erp, sirketKodu, AlisBelgeTuruListeTurleri, baslangic, bitis, true);

            model.SatisBelgeTuruneGoreToplamlarDovizKirilimlari = BelgeTuruneGoreToplamlarDovizKirilimlariSql(erp, sirketKodu, SatisBelgeTuruListeTurleri, baslangic, bitis, true);
            model.AlisBelgeTuruneGoreToplamlarDovizKirilimlari = BelgeTuruneGoreToplamlarDovizKirilimlariSql(erp, sirketKodu, AlisBelgeTuruListeTurleri, baslangic, bitis, true);

            // Only the uncomputed company-filtered query is passed on, so the monthly grouping
            // reuses the same row filter as the totals above.
            model.AylikSatisAlis = AylikSatisAlisOlusturSql(baseQuery);

            model.GelirGider = GelirGiderOlustur(erp, sirketKodu, baslangic, bitis);
        }
    }
}
