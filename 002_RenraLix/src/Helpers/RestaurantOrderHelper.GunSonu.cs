using System.Data;
using System.Linq;
using System;
using DevExpress.XtraReports.UI;
using ErpEntityLibrary;

namespace RenraLix.Helpers
{
    public static partial class RestaurantOrderHelper
    {
        /// <summary>
        /// The day-end data: the paid bills closed in [baslangic, bitis] without the all-comp ones,
        /// one row per payment (OdemeDetay), and the totals per summary payment type (OdemeOzet).
        /// KapanisOdemeTipiDetay keeps every row's closing type, which the cross tab counts, before
        /// the per-bill values are kept on the bill's first row only.
        /// </summary>
        private static DataSet BuildGunSonuReportDataSet(Erp_EntitiyEntities erp, DateTime baslangic, DateTime bitis)
        {
            var detay = BuildOdemeDetayTable(erp, baslangic, bitis, GetHaricTutulacakAdisyonIdler(erp, baslangic, bitis));
            detay.TableName = "OdemeDetay";
            detay.Columns.Add("KapanisOdemeTipiDetay", typeof(int));
            foreach (DataRow row in detay.Rows)
                row["KapanisOdemeTipiDetay"] = row["KapanisOdemeTipi"];
            TekillestirDetayOdemeAlanlari(detay);
            var ozet = BuildOdemeOzetTable(detay);
            ozet.TableName = "OdemeOzet";
            var ds = new DataSet("GunSonu");
            ds.Tables.Add(detay);
            ds.Tables.Add(ozet);
            return ds;
        }

        /// <summary>Depth-first search of a control tree for the first control of type T with the name.</summary>
        private static T FindControlRecursive<T>(XRControlCollection controls, string controlName) where T : XRControl
        {
            foreach (XRControl control in controls)
            {
                if (control is T match && string.Equals(control.Name, controlName, StringComparison.Ordinal))
                    return match;
                var found = FindControlRecursive<T>(control.Controls, controlName);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
