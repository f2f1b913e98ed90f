/*
 * Computes planned collections for a period, either a Monday-to-Sunday week or a calendar month
 * around a given date, and returns each total converted by ConvertToSelectedCurrency using
 * currentDovizTuruIndex. PlanliTahsilatGetir sums credit amounts from other payments and
 * receivables, weighting foreign-currency rows by their newest buying rate.
 * PlanliFaturaTahsilatiGetir sums amounts of account movements whose scheduled payment date falls
 * in the period. Both methods build the same date range independently.
 */
using ErpEntityLibrary;
using RenraLix.Utilities;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;

namespace RenraLix.Helpers
{
    public partial class NakitAkisHelper
    {

        public decimal PlanliTahsilatGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            DateTime baslangic;
            DateTime bitis;


            if (selectedPeriyot == "Haftalık")
            {
                // Shifts DayOfWeek so Monday is 0 and Sunday is 6; for a Sunday, (0 - 1 + 7) % 7 =
                // 6, so the week goes back six days to its Monday.
                int dayOfWeek = ((int)tarih.DayOfWeek - 1 + 7) % 7;

                DateTime haftaninPazartesi = tarih.AddDays(-dayOfWeek);

                baslangic = haftaninPazartesi.Date;

                // The range ends on Sunday at 23:59:59 plus 99 milliseconds, and the query treats
                // both bounds as inclusive.
                bitis = baslangic.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }
            else
            {
                baslangic = new DateTime(tarih.Year, tarih.Month, 1);
                // Any selectedPeriyot other than the weekly value gives the whole calendar month:
                // the first of the next month minus one day is the last day, such as the 30th in a
                // 30-day month.
                bitis = baslangic.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }

            decimal toplamAlacak = 0;

            // Kur is the AlisKuru of the newest DovizKurlari row for the row's currency when
            // DovizTuru is above 1, otherwise 1.
            var sorgu = erp.DigerOdemeVeAlacaklar.Where(kasa => kasa.SirketKodu == (_sirketKodu ?? _sirketKodu) && kasa.Tarih >= baslangic && kasa.Tarih <= bitis)
                    .Select(ck => new
                    {
                        ck.Alacak,
                        ck.DovizTuru,
                        Kur = (ck.DovizTuru > 1) ? erp.DovizKurlari
                                                    .Where(ku => ku.DovizTuru == ck.DovizTuru)
                                                    .OrderByDescending(ku => ku.Tarih)
                                                    .FirstOrDefault().AlisKuru : 1
                    });

            try
            {
                // A null Alacak counts as 0 and a null rate as 1, so a credit of 100 at rate 30
                // adds 3000; if the query throws, the total stays 0.
                toplamAlacak = sorgu.Sum(k => (k.Alacak ?? 0) * (k.Kur ?? 1));
            }
            catch (Exception)
            {

            }

            return ConvertToSelectedCurrency(toplamAlacak, currentDovizTuruIndex);
        }

        public decimal PlanliFaturaTahsilatiGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            decimal toplamTahsilat = 0;

            DateTime baslangic;
            DateTime bitis;

            if (selectedPeriyot == "Haftalık")
            {
                int dayOfWeek = ((int)tarih.DayOfWeek - 1 + 7) % 7;
                DateTime haftaninPazartesi = tarih.AddDays(-dayOfWeek);
                baslangic = haftaninPazartesi.Date;
                bitis = baslangic.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }
            else
            {
                baslangic = new DateTime(tarih.Year, tarih.Month, 1);
                bitis = baslangic.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }

            var
                CariHareketleriForPlan = erp.CariHareketleri.Where(l => l.SirketKodu == (_sirketKodu ?? _sirketKodu) && l.OdemePlanlandi == true && l.Borc > 0);

            foreach (var hareket in CariHareketleriForPlan)
            {
                // Rows without a scheduled date are skipped, and only the date part of the rest is
                // compared, so any time on the period's last day still counts.
                if (hareket.OdemePlanlananTarih == null) continue;

                // Plan tarihinin tarih kısmını al
                DateTime planTarihi = hareket.OdemePlanlananTarih.Value.Date;

                // Bu tarih seçili aralık içinde mi kontrol et
                if (planTarihi < baslangic || planTarihi > bitis) continue;

                // Planlanan tutarı al
                decimal tutar = 0;
                try
                {
                    // Takes AcikTutar when positive, otherwise Tutar when positive, otherwise Borc
                    // with null as 0; with AcikTutar 0 and Tutar 250 the amount is 250.
                    tutar = hareket.AcikTutar > 0 ? hareket.AcikTutar.Value :
                            hareket.Tutar > 0 ? hareket.Tutar.Value : hareket.Borc ?? 0;
                }
                catch (Exception)
                {
                    tutar = hareket.Borc ?? 0; // Tutar alanı yoksa Borc'u al
                }

                // Movements whose chosen amount is zero or negative add nothing to the total.
                if (tutar <= 0) continue;

                Cari carim = erp.Cariler.Where(c => c.CariId == hareket.CariId).FirstOrDefault();

                string hareketTipi = Erp.Fatura_Turu_SozelGetir((short)(hareket.Turu - 20));
                string cariAdi = "";
                try { cariAdi = carim.Adi; } catch { }

                decimal Bakiye = 0;

                try
                {
                    var tumCariHareketleri = erp.CariHareketleri
                                  .Where(h => h.CariId == carim.CariId && h.SirketKodu == (_sirketKodu ?? _sirketKodu)).ToList();

                    Bakiye = tumCariHareketleri.Sum(har => (har.Borc ?? 0) - (har.Alacak ?? 0));

                }
                catch { }




                if (tutar > 0)
                {
                    toplamTahsilat += tutar;
                }
            }

            // The amounts are added as stored, with no rate per row, before the single conversion.
            return ConvertToSelectedCurrency(toplamTahsilat, currentDovizTuruIndex);
        }
    }
}
