using System;
using System.Linq;
using Newtonsoft.Json;
using RenraLix.Models.Cari;
using RenraLix.Models.Dashboard;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        private sealed partial class re
        {
            internal global::RenraLix.Models.Dashboard.BelgeTuruToplamViewModel gcu(int tur)
            {
                decimal net = default(decimal);
                decimal kdv = default(decimal);
                decimal genel = default(decimal);
                DashboardDovizKirilimViewModel kirilim = new DashboardDovizKirilimViewModel();
                bool satisYonlu = DashboardHelper.SatisYonluBelgeMi(tur);
                // A type with no rows still yields a result with zero totals and an empty
                // breakdown.
                if (hamByTur.ContainsKey(tur))
                {
                    foreach (var item in hamByTur[tur])
                    {
                        // Sales-direction documents have their stored multipliers negated, so net,
                        // tax and gross share one sign convention across document types.
                        decimal netTutar = (satisYonlu ? (item.NetCarpan * decimal.MinusOne) : item.NetCarpan);
                        decimal kdvTutar = (satisYonlu ? (item.KdvCarpan * decimal.MinusOne) : item.KdvCarpan);
                        decimal genelTutar = (satisYonlu ? (item.GenelCarpan * decimal.MinusOne) : item.GenelCarpan);
                        net += netTutar;
                        kdv += kdvTutar;
                        genel += genelTutar;
                        // A zero or negative average rate falls back to 1, so the currency amount
                        // is computed as if no conversion applied.
                        decimal kur = ((item.OrtKur > decimal.Zero) ? item.OrtKur : decimal.One);
                        // The currency breakdown is built from the signed net amount only; tax and
                        // gross are not split by currency.
                        DashboardHelper.BelgeDovizKirilimEkle(kirilim, item.DovizTuru, DashboardHelper.DovizTutarHesapla(netTutar, item.DovizTuru, kur), netTutar);
                    }
                }
                string belgeTuruAdi = DashboardHelper.BelgeTuruAdiGetir(tur);
                return new BelgeTuruToplamViewModel
                {
                    BelgeTuru = tur,
                    BelgeTuruAdi = belgeTuruAdi,
                    BelgeTuruText = tur + "-" + belgeTuruAdi,
                    Net = Math.Abs(net),
                    Kdv = Math.Abs(kdv),
                    Genel = Math.Abs(genel),
                    Tutarlar = kirilim
                };
            }
        }

        private sealed class rf
        {
            public string sirketKodu;

            public int[] turler;

            public DateTime baslangic;

            public DateTime bitis;
        }

        private sealed class rg
        {
            public string sirketKodu;

            public int[] turler;

            public DateTime baslangic;

            public DateTime bitis;

            public bool satis;
        }

        private sealed class rh
        {
            /// <summary>
            /// Group key is compared with a category code that has been upper-cased and trimmed, so
            /// keys must already be in that form to match.
            /// </summary>
            public IGrouping<string, lm<string, decimal, decimal, decimal>> grup;

            internal bool gcv(ErpEntityLibrary.MalzemeKategorileri k)
            {
                if (k.Kategorikodu != null)
                {
                    // A null category code never matches any group.
                    return k.Kategorikodu.ToUpper().Trim() == grup.Key;
                }
                return false;
            }
        }

        private sealed class rm
        {
            public string sirketKodu;
        }

        private sealed class rn
        {
            public string sirketKodu;
        }
    }
}
