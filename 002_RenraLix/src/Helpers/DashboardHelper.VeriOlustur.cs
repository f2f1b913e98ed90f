/*
 * Builds the data behind the dashboard page in two parts: a snapshot model computed from current
 * records, and a date-based model for a selected period. For the date-based part, the period code
 * is first turned into a start date, an end date and an all-time flag. The model is then filled by
 * an all-time path or a per-period path, and both paths get VAT data and an e-invoice summary
 * afterwards. The per-period path loads its detail rows once and derives every total from that
 * single list.
 */
using ErpEntityLibrary;
using RenraLix.Models.Dashboard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Dashboard sayfası için veri hazırlama Helper sınıfı
    /// </summary>
    public static partial class DashboardHelper
    {
        /// <summary>
        /// Statik veriler - Anlık snapshot verileri
        /// </summary>
        public static StatikDashboardViewModel StatikVeriOlustur(Erp_EntitiyEntities erp, string sirketKodu, Kullanicilar user)
        {
            // The three snapshot parts are computed independently from the same context and
            // company code; only the asset cards also receive the user.
            var model = new StatikDashboardViewModel
            {
                CariDurumOzeti = CariDurumOzetiHesapla(erp, sirketKodu),
                StokDevirHizi = StokDevirHiziHesapla(erp, sirketKodu),
                VarlikKartlari = VarlikKartlariHesapla(erp, sirketKodu, user)
            };

            return model;
        }

        /// <summary>
        /// Tarih bazlı veriler - Belirli dönem aralığına göre veriler
        /// </summary>
        public static TarihBazliDashboardViewModel TarihBazliVeriOlustur(Erp_EntitiyEntities erp, string sirketKodu, int donem)
        {
            DateTime baslangic, bitis;
            bool tumZamanlar;
            // The all-time flag from this call picks the filling path below and is also passed on
            // to the VAT data builder.
            DonemAraligiGetir(donem, out baslangic, out bitis, out tumZamanlar);

            var model = new TarihBazliDashboardViewModel
            {
                Donem = donem,
                DonemAdi = DonemAdiGetir(donem),
                Baslangic = baslangic,
                Bitis = bitis
            };

            // Dashboard verisini hazirla. Tum Zamanlar icin ayri yol.
            if (tumZamanlar)
            {
                TarihBazliTumZamanlarDoldur(erp, sirketKodu, model, baslangic, bitis);
            }
            else
            {
                TarihBazliDonemliDoldur(erp, sirketKodu, model, baslangic, bitis);
            }

            // Runs after either filling path, so both the all-time and per-period models get VAT
            // data.
            model.KdvDurumData = KdvDurumDataOlustur(erp, sirketKodu, baslangic, bitis, tumZamanlar);

            // E-Fatura Ozeti
            model.EFaturaOzeti = EFaturaOzetiOlustur(erp, sirketKodu, baslangic, bitis);
            return model;
        }

        /// <summary>
        /// Donemli belgeler/stoklar + finansal blok.
        /// </summary>
        private static void TarihBazliDonemliDoldur(
            Erp_EntitiyEntities erp,
            string sirketKodu,
            TarihBazliDashboardViewModel model,
            DateTime baslangic,
            DateTime bitis)
        {
            // Every aggregate below reuses this one row list, so the period filter lives only in
            // this call.
            var satirlar = DonemDetaySatirlariGetir(erp, sirketKodu, baslangic, bitis);
            var kategoriSozluk = KategoriSozlukGetir(erp, sirketKodu);

            decimal satisToplam = 0m;
            decimal alisToplam = 0m;
            decimal satisKdv = 0m;
            decimal alisKdv = 0m;
            decimal ciro = 0m;

            foreach (var s in satirlar)
            {
                if (SatisTurleri.Contains(s.Turu))
                {
                    // Sales rows are multiplied by their in/out code and negated; a row with Net
                    // 100 and code -1 gives 100 * -1 * -1 = +100.
                    satisToplam += s.Net * s.GirisCikisKodu * -1;
                    satisKdv += s.Kdv * s.GirisCikisKodu * -1;
                }
                else if (AlisTurleri.Contains(s.Turu))
                {
                    // Purchase rows keep their in/out code's sign, so the total can end up
                    // negative and is made absolute on assignment.
                    alisToplam += s.Net * s.GirisCikisKodu;
                    alisKdv += s.Kdv * s.GirisCikisKodu;
                }

                // Turnover counts only rows with material type 4 and document type 1 or 4, adding
                // Net unsigned; a null material type reads as 0 and is skipped.
                if (s.MalzemeTuru.GetValueOrDefault() == 4 &&
                    (s.Turu == 1 || s.Turu == 4))
                    ciro += s.Net;
            }

            model.SatisToplam = satisToplam;
            model.AlisToplam = Math.Abs(alisToplam);
            model.KdvDurumu = KdvDurumuViewModelOlustur(satisKdv, alisKdv);
            // The financial summary gets the absolute purchase total, matching the value stored in
            // AlisToplam.
            model.FinansalOzet = FinansalOzetViewModelOlustur(satisToplam, Math.Abs(alisToplam), ciro);

            // The same rows and category dictionary feed both reports; only the boolean flag
            // differs between them.
            model.KategoriBazliSatis = KategoriRaporuSatirlardan(satirlar, kategoriSozluk, true);
            model.KategoriBazliAlis = KategoriRaporuSatirlardan(satirlar, kategoriSozluk, false);

            model.MalzemeSatis = NetToplamSatirlardan(satirlar, MalzemeSatisTurleri, true);
            model.HizmetSatis = NetToplamSatirlardan(satirlar, HizmetSatisTurleri, true);
            // Purchase net totals go through Math.Abs, the same as AlisToplam above.
            model.MalzemeAlis = Math.Abs(NetToplamSatirlardan(satirlar, MalzemeAlisTurleri, false));
            model.HizmetAlis = Math.Abs(NetToplamSatirlardan(satirlar, HizmetAlisTurleri, false));

            model.SatisBelgeTuruneGoreToplamlar = BelgeTuruneGoreToplamlarSatirlardan(satirlar, SatisBelgeTuruListeTurleri);
            model.AlisBelgeTuruneGoreToplamlar = BelgeTuruneGoreToplamlarSatirlardan(satirlar, AlisBelgeTuruListeTurleri);

            // The document-type breakdowns per currency use the same type lists as the plain
            // totals on the lines above.
            model.SatisBelgeTuruneGoreToplamlarDovizKirilimlari =
                BelgeTuruneGoreToplamlarDovizKirilimlariSatirlardan(satirlar, SatisBelgeTuruListeTurleri);
            model.AlisBelgeTuruneGoreToplamlarDovizKirilimlari =
                BelgeTuruneGoreToplamlarDovizKirilimlariSatirlardan(satirlar, AlisBelgeTuruListeTurleri);

            // Aylik Satis / Alis trendi
            model.AylikSatisAlis = AylikSatisAlisSatirlardan(satirlar);

            // Gelir / Gider
            model.GelirGider = GelirGiderSatirlardan(satirlar);
        }
    }
}
