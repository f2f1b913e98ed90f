/*
 * Computes cash-flow figures for NakitAkisHelper: credit-card statement totals and planned
 * collections and payments for the week or month around a date, plus bank and cash balances. Each
 * result goes through ConvertToSelectedCurrency with currentDovizTuruIndex. The period methods
 * share one window rule: the Monday-to-Sunday week holding the date when the period string is
 * exactly "Haftalık", otherwise its calendar month. Data comes from the Extreler list and from erp
 * entity sets filtered by _sirketKodu. The balance and plan getters catch exceptions and yield 0.
 * ReportColors, a palette and font set private to this class, closes the file.
 */
using System;
using System.Linq;
using System.Web;
using ErpEntityLibrary;
using System.Drawing;

namespace RenraLix.Helpers
{
    public partial class NakitAkisHelper
    {
        /// <summary>
        /// Sums ExtreTutar of every Extreler entry dated inside the period that holds tarih. Any
        /// selectedPeriyot other than "Haftalık" takes the monthly branch. Unlike the other
        /// getters, there is no try/catch here.
        /// </summary>
        public decimal KrediKartiOdemesiGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            DateTime start, end;

            if (selectedPeriyot == "Haftalık")
            {
                // Pazartesi = haftanın ilk günü, Pazar = haftanın son günü
                int diff = ((int)tarih.DayOfWeek - 1 + 7) % 7; // Pazartesi 0, Sali 1, ... Pazar 6
                // For a Wednesday, DayOfWeek is 3, so diff is (3-1+7)%7 = 2 and start goes back
                // two days to Monday at midnight. For a Sunday, diff is 6, so Sunday belongs to
                // the week that began six days earlier.
                start = tarih.AddDays(-diff).Date; // Pazartesi
                end = start.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99); // Pazar Gun Sonu
            }
            else
            {
                // For 15 February 2024 the window runs from 1 February 00:00 to 29 February
                // 23:59:59.099. AddMonths(1).AddDays(-1) copes with month length and leap years.
                start = new DateTime(tarih.Year, tarih.Month, 1);
                end = start.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99); // Ayin Son Gunu Gun Sonu
            }

            decimal toplam = 0;
            foreach (var e in Extreler)
            {
                // Only the date part is compared, so an entry on the last day counts whatever its
                // time. An empty Extreler yields 0.
                var itemDate = e.Tarih.Date;
                if (itemDate >= start && itemDate <= end)
                {
                    toplam += e.ExtreTutar;
                }
            }

            return ConvertToSelectedCurrency(toplam, currentDovizTuruIndex);
        }

        public decimal BankaTlBakiyeGetir()
        {
            decimal bakiye = 0;
            try
            {
                // Collects the IDs of this company's accounts with HesapTuru 0 first, so movements
                // can be matched against them. With no such account, nothing matches and the
                // balance is 0.
                var bankaHesaplari = erp.BankaHesaplari
                    .Where(bh => bh.HesapTuru == 0 && bh.SirketKodu == _sirketKodu)
                    .Select(bh => bh.ID)
                    .ToList();

                var hareketler = erp.BankaHareketleri
                    .Where(bh => bh.BankaId.HasValue && bankaHesaplari.Contains(bh.BankaId.Value))
                    .ToList();

                // Borc is added and Alacak subtracted, each null counted as 0. For example, a Borc
                // total of 1500 and an Alacak total of 400 give 1100. Amounts are summed as
                // stored, with no rate applied.
                var toplamGelir = hareketler.Sum(bh => bh.Borc ?? 0);
                var toplamGider = hareketler.Sum(bh => bh.Alacak ?? 0);

                bakiye = toplamGelir - toplamGider;
            }
            catch
            {
                // Hata durumunda 0 döndür
            }

            // On any exception bakiye stays 0, and that 0 still goes through the conversion.
            return ConvertToSelectedCurrency(bakiye, currentDovizTuruIndex);
        }

        public decimal KasaTlBakiyeGetir()
        {
            decimal bakiye = 0;
            try
            {
                // Each slip carries a rate. For DovizTuru above 1, it is the AlisKuru of the
                // newest DovizKurlari row of that currency, or 1 when that rate is null. Otherwise
                // it is 1.
                var fisler = erp.KasaFisleri
                    .Where(kf => kf.SirketKodu == _sirketKodu)
                    .Select(kf => new
                    {
                        kf.Borc,
                        kf.Alacak,
                        kf.DovizTuru,
                        Kur = kf.DovizTuru > 1
                                ? (erp.DovizKurlari
                                    .Where(ku => ku.DovizTuru == kf.DovizTuru)
                                    .OrderByDescending(ku => ku.Tarih)
                                    .FirstOrDefault().AlisKuru ?? 1)
                                : 1
                    });

                // fisler is not materialised, so each of the two Sum calls enumerates the query on
                // its own. A slip with Borc 100, DovizTuru 2 and a latest AlisKuru of 30 adds 3000
                // to toplamGelir.
                var toplamGelir = fisler.Sum(kf => (kf.Borc ?? 0) * kf.Kur);
                var toplamGider = fisler.Sum(kf => (kf.Alacak ?? 0) * kf.Kur);

                bakiye = toplamGelir - toplamGider;
            }
            catch
            {
                // Hata durumunda 0 döndür
            }

            // As in the bank balance, a failure leaves bakiye at 0 before conversion.
            return ConvertToSelectedCurrency(bakiye, currentDovizTuruIndex);
        }

        /// <summary>
        /// Totals Tutar of this company's CariOdemeTahsilatAksiyonlari rows with AksiyonTipi 1
        /// whose PlanTarihi falls in the same week or month window used by KrediKartiOdemesiGetir.
        /// A null Tutar counts as 0.
        /// </summary>
        private decimal FinansalTahsilatPlanlariGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            try
            {
                DateTime baslangic, bitis;

                if (selectedPeriyot == "Haftalık")
                {
                    // Pazartesi = haftanın ilk günü, Pazar = haftanın son günü
                    int diff = ((int)tarih.DayOfWeek - 1 + 7) % 7; // Pazartesi 0, Sali 1, ... Pazar 6
                    baslangic = tarih.AddDays(-diff).Date; // Pazartesi
                    bitis = baslangic.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99); // Pazar Gun Sonu
                }
                else
                {
                    baslangic = new DateTime(tarih.Year, tarih.Month, 1);
                    bitis = baslangic.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99); // Ayin Son Gunu Gun Sonu
                }


                // All matching rows of the company are loaded first. The date window is then
                // applied in memory to the date part of PlanTarihi.
                var tahsilatPlanlari = erp.CariOdemeTahsilatAksiyonlari
                    .Where(x => x.AksiyonTipi == 1 && x.PlanTarihi.HasValue && x.SirketKodu == _sirketKodu)
                    .ToList();

                decimal toplam = 0;
                foreach (var plan in tahsilatPlanlari)
                {
                    var planDate = plan.PlanTarihi.Value.Date;
                    if (planDate >= baslangic && planDate <= bitis)
                    {
                        toplam += plan.Tutar ?? 0;
                    }
                }

                return ConvertToSelectedCurrency(toplam, currentDovizTuruIndex);
            }
            catch (Exception ex)
            {
                // Unlike the balance getters, the failure value 0 is returned directly, without
                // going through ConvertToSelectedCurrency.
                return 0;
            }
        }

        /// <summary>
        /// Same as FinansalTahsilatPlanlariGetir but for AksiyonTipi 2 rows. The two differ only in
        /// that filter, so a change to the window or the summing has to be made in both.
        /// </summary>
        private decimal FinansalOdemePlanlariGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            try
            {
                DateTime baslangic, bitis;

                if (selectedPeriyot == "Haftalık")
                {
                    // Pazartesi = haftanın ilk günü, Pazar = haftanın son günü
                    int diff = ((int)tarih.DayOfWeek - 1 + 7) % 7; // Pazartesi 0, Sali 1, ... Pazar 6
                    baslangic = tarih.AddDays(-diff).Date; // Pazartesi
                    bitis = baslangic.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99); // Pazar Gun Sonu
                }
                else
                {
                    baslangic = new DateTime(tarih.Year, tarih.Month, 1);
                    bitis = baslangic.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99); // Ayin Son Gunu Gun Sonu
                }


                // Rows without a PlanTarihi are dropped here, which lets the loop read
                // PlanTarihi.Value safely.
                var odemePlanlari = erp.CariOdemeTahsilatAksiyonlari
                    .Where(x => x.AksiyonTipi == 2 && x.PlanTarihi.HasValue && x.SirketKodu == _sirketKodu)
                    .ToList();

                decimal toplam = 0;
                foreach (var plan in odemePlanlari)
                {
                    var planDate = plan.PlanTarihi.Value.Date;
                    if (planDate >= baslangic && planDate <= bitis)
                    {
                        toplam += plan.Tutar ?? 0;
                    }
                }

                return ConvertToSelectedCurrency(toplam, currentDovizTuruIndex);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        // Renk sabitleri
        private static class ReportColors
        {
            // Ana Gruplar (Header)
            public static readonly Color GelirBaslik = Color.FromArgb(200, 255, 200);
            /// <summary>
            /// ReportColors is nested and private, so only NakitAkisHelper code can read these
            /// values. Each is a static readonly field set once, when the class is first used.
            /// </summary>
            public static readonly Color GiderBaslik = Color.FromArgb(255, 200, 200);
            public static readonly Color VarlikBaslik = Color.FromArgb(200, 220, 255);
            /// <summary>
            /// Several entries share one RGB value, such as DengeBaslik, ButceDengeBaslik and
            /// YuruyenBakiye at 200,200,200. They are separate fields, so changing one leaves the
            /// others as they are.
            /// </summary>
            public static readonly Color DengeBaslik = Color.FromArgb(200, 200, 200);

            public static readonly Color ButceGelirBaslik = Color.FromArgb(180, 255, 180);
            public static readonly Color ButceGiderBaslik = Color.FromArgb(255, 180, 180);
            public static readonly Color ButceDengeBaslik = Color.FromArgb(200, 200, 200);

            public static readonly Color GelirFarkBaslik = Color.FromArgb(255, 200, 150);
            public static readonly Color GiderFarkBaslik = Color.FromArgb(255, 180, 120);

            // Alt Gruplar (Cell)
            public static readonly Color GelirAltGrup = Color.FromArgb(230, 255, 230);
            public static readonly Color GiderAltGrup = Color.FromArgb(255, 220, 225);
            public static readonly Color VarlikAltGrup = Color.FromArgb(230, 240, 255);
            public static readonly Color DengeAltGrup = Color.FromArgb(240, 240, 240);

            public static readonly Color ButceGelirAltGrup = Color.FromArgb(220, 255, 220);
            public static readonly Color ButceGiderAltGrup = Color.FromArgb(255, 220, 220);
            public static readonly Color FarkAltGrup = Color.FromArgb(255, 240, 220);
            public static readonly Color GiderFarkAltGrup = Color.FromArgb(255, 220, 200);

            // Nakit Akışı Özel
            public static readonly Color YuruyenBakiye = Color.FromArgb(200, 200, 200);
            public static readonly Color YuruyenBakiyeKirmizi = Color.FromArgb(240, 220, 220);

            // Varsayılan
            public static readonly Color VarsayilanAltGrup = Color.FromArgb(252, 252, 252);

            // Toplam Satırları (Footer)
            public static readonly Color AltToplam = Color.FromArgb(180, 180, 180);
            /// <summary>
            /// GenelToplam is darker than AltToplam, which sets grand-total rows apart from
            /// subtotal rows.
            /// </summary>
            public static readonly Color GenelToplam = Color.FromArgb(160, 160, 160);

            // NakitAkisAna Footer
            public static readonly Color ToplamGelirSatir = Color.FromArgb(200, 255, 200);
            public static readonly Color ToplamGiderSatir = Color.FromArgb(255, 200, 200);
            public static readonly Color ToplamVarlikSatir = Color.FromArgb(200, 220, 255);

            // Gerçekleşen ve Bütçe
            public static readonly Color GercekGelir = Color.FromArgb(240, 255, 240);
            public static readonly Color GercekGider = Color.FromArgb(255, 240, 240);
            public static readonly Color Varlik = Color.FromArgb(240, 248, 255);
            public static readonly Color Bakiye = Color.FromArgb(255, 250, 240);

            public static readonly Color ButceGelir = Color.FromArgb(230, 255, 230);
            public static readonly Color ButceGider = Color.FromArgb(255, 230, 230);
            public static readonly Color ButceDenge = Color.FromArgb(230, 240, 255);
            public static readonly Color Fark = Color.FromArgb(255, 255, 240);


            // Genel Toplamlar
            public static readonly Color ToplamGelir = Color.FromArgb(144, 238, 144);
            public static readonly Color ToplamGider = Color.FromArgb(255, 200, 200);
            public static readonly Color GenelToplamRenk = Color.FromArgb(100, 149, 237);
            public static readonly Color VarsayilanGrandTotal = Color.FromArgb(230, 230, 250);

            // Font sabitleri
            public static readonly Font AnaBaslikFont = new Font("Tahoma", 8, FontStyle.Bold);
            /// <summary>
            /// Each Font is created once and shared by every caller through these fields, so
            /// disposing one would affect every later use of it.
            /// </summary>
            public static readonly Font AltGrupFont = new Font("Tahoma", 7, FontStyle.Regular);
            public static readonly Font AltToplamFont = new Font("Tahoma", 7, FontStyle.Bold);
            public static readonly Font GenelToplamFont = new Font("Tahoma", 8, FontStyle.Bold);
            public static readonly Font VeriFont = new Font("Tahoma", 7, FontStyle.Regular);
            public static readonly Font BakiyeFont = new Font("Tahoma", 7, FontStyle.Bold);
            public static readonly Font FarkFont = new Font("Tahoma", 7, FontStyle.Bold);

            /// <summary>
            /// The three-argument FromArgb gives a fully opaque colour, so this is solid black
            /// text.
            /// </summary>
            public static readonly Color SiyahYazi = Color.FromArgb(0, 0, 0);
        }
    }
}
