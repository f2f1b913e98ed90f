/*
 * Sums planned outgoing amounts for the Monday-to-Sunday week or the calendar month that contains
 * a given date, for the company held in _sirketKodu. Any period string other than "Haftalık"
 * selects the month. PlanliOdemeGetir adds DigerOdemeVeAlacaklar payments, each scaled by the
 * latest rate for its currency. PlanliFaturaOdemesiGetir adds planned CariHareketleri credits
 * whose planned date falls in the period. Both methods swallow query errors, so a partial or zero
 * total can come back, and both pass their total through ConvertToSelectedCurrency with the shared
 * currentDovizTuruIndex.
 */
using System;
using System.Linq;
using ErpEntityLibrary;
using System.Data.Entity;

namespace RenraLix.Helpers
{
    public partial class NakitAkisHelper
    {
        // Planlı Ödemeler (Haftalık/Aylık)
        public decimal PlanliOdemeGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            // Belirlenen periyoda göre başlangıç ve bitiş tarihlerini ayarla
            DateTime baslangic, bitis;
            
            // The comparison is exact, so any other spelling or a null value takes the monthly
            // branch.
            if (selectedPeriyot == "Haftalık")
            {
                // Haftanın ilk gününü al (Pazartesi)
                int dayOfWeek = ((int)(tarih.DayOfWeek) - 1 + 7) % 7;
                // The offset counts days back to Monday: a Sunday gives (0 - 1 + 7) % 7 = 6 and a
                // Monday gives 0. Date then drops the time, so the week starts at midnight.
                baslangic = tarih.AddDays(-dayOfWeek).Date;
                // The end is Sunday at 23:59:59.999, so the inclusive <= filter covers the whole
                // last day.
                bitis = baslangic.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);
            }
            else
            {
                // Ayın ilk günü
                baslangic = new DateTime(tarih.Year, tarih.Month, 1);
                // Adding a month and stepping back a day gives the month's last day at midnight.
                // The added time then makes it the last millisecond of that day.
                bitis = baslangic.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);
            }
            
            decimal toplamOdeme = 0;
            
            try
            {
                // The query is deferred. For a currency code above 1 it uses the AlisKuru of that
                // currency's newest rate row by Tarih, and for every other code it uses 1.
                var planliOdemeler = erp.DigerOdemeVeAlacaklar
                    .Where(kasa => kasa.SirketKodu == _sirketKodu && 
                                kasa.Tarih >= baslangic && 
                                kasa.Tarih <= bitis)
                    .Select(ck => new
                    {
                        Odeme = ck.Odeme,
                        DovizTuru = ck.DovizTuru,
                        Kur = ck.DovizTuru > 1 ? 
                            erp.DovizKurlari.Where(ku => (int?)ku.DovizTuru == ck.DovizTuru).OrderByDescending(ku => ku.Tarih).FirstOrDefault().AlisKuru : 
                            1
                    });
                
                // The query runs during this loop. If it fails partway, the amounts added before
                // the failure are kept.
                try
                {
                    foreach (var odeme in planliOdemeler)
                    {
                        // A null Odeme counts as 0 and a null Kur counts as 1, so an empty amount
                        // adds nothing and a missing rate leaves the amount unscaled.
                        toplamOdeme += (odeme.Odeme ?? 0) * (odeme.Kur ?? 1);
                    }
                }
                catch { };
            }
            catch (Exception ex)
            {
            }
            
            // If the query failed before any row was read, zero is passed on here.
            return ConvertToSelectedCurrency(toplamOdeme, currentDovizTuruIndex);
        }
        
        // Planlı Fatura Ödemeleri (Haftalık/Aylık)
        public decimal PlanliFaturaOdemesiGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            // Seçili periyoda göre başlangıç ve bitiş tarihlerini ayarla
            DateTime baslangic, bitis;
            
            if (selectedPeriyot == "Haftalık")
            {
                // Haftanın ilk gününü al (Pazartesi)
                int dayOfWeek = ((int)(tarih.DayOfWeek) - 1 + 7) % 7;
                baslangic = tarih.AddDays(-dayOfWeek).Date;
                bitis = baslangic.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);
            }
            else
            {
                // Ayın ilk günü
                baslangic = new DateTime(tarih.Year, tarih.Month, 1);
                bitis = baslangic.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);
            }
            
            decimal toplamOdeme = 0;
            
            try
            {
                // Şirket kodu parametresi oluştur
                var sirketKodu = _sirketKodu;
                
                // Planlanmış ödemeleri getir (OdemePlanlandi = true, Alacak > 0)
                var odenmemisFaturalarQuery = erp.CariHareketleri
                    .Where(l => l.SirketKodu == sirketKodu
                        && l.OdemePlanlandi == true
                        && l.Alacak > 0);
                
                // All planned credit rows for the company are loaded at once. The period filter
                // runs in memory below, because the planned date is checked per row.
                var odenmemisFaturalar = odenmemisFaturalarQuery.ToList();

                foreach (var hareket in odenmemisFaturalar)
                {
                    DateTime vadeTarihi;
                    try
                    {
                        // Planlanan ödeme tarihini al
                        if (!hareket.OdemePlanlananTarih.HasValue) continue;
                        
                        // Only the date part is compared, so a planned time late on the last day
                        // still falls inside bitis.
                        vadeTarihi = hareket.OdemePlanlananTarih.Value.Date;

                        // Tarih aralığı kontrolü - sadece istenen tarih aralığındaki kayıtları al
                        if (vadeTarihi < baslangic || vadeTarihi > bitis) continue;
                    }
                    catch
                    {
                        continue;
                    }
                    
                    // Açık tutarı hesapla (planlanan tutar)
                    decimal acikTutar;
                    // The amount is taken in priority order AcikTutar, then Tutar, then Alacak.
                    // For example, AcikTutar 0 and Tutar 150 give 150. Unlike PlanliOdemeGetir, no
                    // exchange rate is applied here.
                    try
                    {
                        // AcikTutar varsa ve 0'dan büyükse kullan, yoksa Tutar veya Alacak kullan
                        if ((hareket.AcikTutar ?? 0) > 0)
                        {
                            acikTutar = hareket.AcikTutar ?? 0;
                        }
                        else if ((hareket.Tutar ?? 0) > 0)
                        {
                            acikTutar = hareket.Tutar ?? 0;
                        }
                        else
                        {
                            acikTutar = hareket.Alacak ?? 0;
                        }
                    }
                    catch
                    {
                        acikTutar = hareket.Alacak ?? 0;
                    }
                    
                    // Rows whose chosen amount is zero or negative are skipped and never added.
                    if (acikTutar > 0)
                    {
                        try
                        {
                            // Cari bilgisini getir
                            var carim = erp.Cariler.Where(c => c.CariId == hareket.CariId).FirstOrDefault();
                            
                            // Fatura türünü belirle
                            string faturaTuru = Utilities.Erp.Fatura_Turu_SozelGetir((short)(hareket.Turu - 20 ?? 0));
                            
                            // Cari adı
                            string cariAdi = "";
                            try
                            {
                                cariAdi = carim?.Adi ?? "";
                            }
                            catch
                            {
                                // Cari adı alınamazsa boş string kullan
                            }
                            
                            // Cari bakiyesi
                            decimal cariBakiye = 0;
                            try
                            {
                                if (carim != null)
                                {
                                    // Every movement of this account for the company is loaded, so
                                    // this step costs one extra query per matching row.
                                    var tumHareketler = erp.CariHareketleri
                                        .Where(h => h.CariId == carim.CariId && h.SirketKodu == sirketKodu)
                                        .ToList();

                                    // The balance is debits minus credits. A negative result is
                                    // stored as its absolute value, so -40 becomes 40.
                                    cariBakiye = tumHareketler.Sum(har => (har.Borc ?? 0) - (har.Alacak ?? 0));
                                    if (cariBakiye < 0) cariBakiye = Math.Abs(cariBakiye);
                                }
                            }
                            catch
                            {
                                // Bakiye hesaplanamazsa 0 kullan
                            }
                            
                            // This is the only place the total grows. If any lookup in this block
                            // throws before reaching it, the row's amount is left out.
                            if (acikTutar > 0)
                            {
                                toplamOdeme += acikTutar;
                            }
                        }
                        catch
                        {
                            // Hata durumunda devam et
                        }

                    }
                }
            }
            catch (Exception ex)
            {
            }
            
            // The accumulated total is passed through ConvertToSelectedCurrency with the same
            // currentDovizTuruIndex as PlanliOdemeGetir.
            return ConvertToSelectedCurrency(toplamOdeme, currentDovizTuruIndex);
        }
        
    }
}
