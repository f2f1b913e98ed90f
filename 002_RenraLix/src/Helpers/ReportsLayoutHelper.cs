using System.Linq;
using ErpEntityLibrary;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Belge tipine + türe göre tercih edilen ReportLayout'u seçer.
    ///
    /// Selection kuralı:
    ///   1) EmailStandartDesing=True olanlar arasında en yüksek ID
    ///   2) Yoksa, en yüksek ID
    /// </summary>
    public static class ReportsLayoutHelper
    {
        /// <summary>
        /// Belge tipi + (opsiyonel adı) ile ReportsLayout seç.
        /// Bulunmazsa <c>null</c> döner.
        /// </summary>
        public static ReportsLayout GetPreferred(
            Erp_EntitiyEntities erp,
            int modul,
            int tur,
            string adi = null)
        {
            // Without a context there is nothing to query, so the caller gets the same null as for
            // no match.
            if (erp == null) return null;

            IQueryable<ReportsLayout> q = erp.ReportsLayout
                .Where(r => r.Modul == modul && r.Tur == tur);

            // A null or empty name skips the name filter, so all layouts of the module and type
            // are considered.
            if (!string.IsNullOrEmpty(adi))
                q = q.Where(r => r.Adi == adi);

            return GetPreferred(q);
        }

        /// <summary>
        /// Zaten filtrelenmiş bir sorgudan tercihli ReportsLayout seç.
        /// </summary>
        public static ReportsLayout GetPreferred(IQueryable<ReportsLayout> query)
        {
            // A null query yields null, the same result as an empty one.
            if (query == null) return null;

            // 1) EmailStandartDesing=true olanlar arasında EN YÜKSEK ID
            var standart = query
                .Where(r => r.EmailStandartDesing == true)
                .OrderByDescending(r => r.ID)
                .FirstOrDefault();
            // The standard e-mail design wins even when a newer non-standard layout has a higher
            // ID.
            if (standart != null) return standart;

            // 2) Yoksa — en yüksek ID
            return query
                .OrderByDescending(r => r.ID)
                .FirstOrDefault();
        }
    }
}
