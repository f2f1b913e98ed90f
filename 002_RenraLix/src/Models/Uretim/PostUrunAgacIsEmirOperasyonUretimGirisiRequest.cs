using System;
using System.Collections.Generic;

namespace RenraLix.Models.Uretim
{
    /// <summary>
    /// Production entry posted against one work-order operation.
    /// </summary>
    public class PostUrunAgacIsEmirOperasyonUretimGirisiRequest
    {
        /// <summary>İş emri operasyonu (is_emirleri_operasyon.ID).</summary>
        public int UrunAgacIsEmriOperasyonId { get; set; }

        /// <summary>
        /// Non-nullable. Omitting it gives DateTime.MinValue, not null.
        /// </summary>
        public DateTime Tarih { get; set; }

        public string Aciklama { get; set; }

        /// <summary>Girilen üretilen miktar.</summary>
        public decimal Miktar { get; set; }

        /// <summary>
        /// The three ids are non-nullable ints. A missing value arrives as 0, not as absent.
        /// </summary>
        public int SorumluPersonelId { get; set; }
        public int IstasyonId { get; set; }
        public int MakineId { get; set; }

        /// <summary>Gerçek çalışma süresi (dakika).</summary>
        public int GercekSure { get; set; }

        /// <summary>Hazırlık süresi (dakika).</summary>
        public int HazirlikSure { get; set; }

        /// <summary>
        /// Scrap quantity and its reason are separate fields. FireNedeni may be null even when
        /// FireMiktari is nonzero.
        /// </summary>
        public decimal FireMiktari { get; set; }
        public string FireNedeni { get; set; }

        /// <summary>
        /// Opsiyonel — bakım TS malzemeleri.
        /// </summary>
        public List<int> BakimTsMalzemeIds { get; set; }

        /// <summary>
        /// Opsiyonel — hammadde malzemelerine atanan seri seçimleri.
        /// </summary>
        public List<SarfSeriSecimItem> SarfSeriSecimleri { get; set; }
    }

    /// <summary>
    /// Serial ids chosen for one raw material. SeriIdler is null when omitted.
    /// </summary>
    public class SarfSeriSecimItem
    {
        public int MalzemeId { get; set; }
        public List<int> SeriIdler { get; set; }
    }
}
