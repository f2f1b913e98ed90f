using System.Linq;
using ErpEntityLibrary;

namespace RenraLix.Controllers
{
    public partial class InvoiceController
    {
        /// <summary>The company context of the invoice being saved, for the edit helpers below.</summary>
        private Erp_EntitiyEntities erp;

        /// <summary>
        /// On an edit, removes the technical-service item that an old line registered, unless a
        /// service ticket already uses it.
        /// </summary>
        private void EskiTeknikServisHareketiteriniSil(BelgeDetaylari detay)
        {
            if (detay.TeknikServisMalzemeId == null || detay.TeknikServisMalzemeId == 0)
                return;
            var malzeme = erp.TeknikServisMalzemeler.FirstOrDefault(m => m.Id == detay.TeknikServisMalzemeId);
            if (malzeme != null && !erp.TeknikServisFisi.Any(f => f.BakimTsMalzemeId == malzeme.Id))
                erp.TeknikServisMalzemeler.Remove(malzeme);
        }

        /// <summary>On an edit, removes an old account movement of the invoice.</summary>
        private void EskiCariHareketlerisini(CariHareketleri hareket)
        {
            erp.CariHareketleri.Remove(hareket);
        }
    }
}
