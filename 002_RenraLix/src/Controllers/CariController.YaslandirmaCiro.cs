/*
 * Sorts the debit amounts of movement rows into age buckets and builds turnover reports from
 * detail rows. The four aging fillers take YaslandirmaHareketSatir rows and a reference day bugun,
 * and count the day or month distance of each row's Tarih or Vade. When fifoKapat is set, they run
 * the bucket totals through a FIFO helper against model.Bakiye. They write the buckets to
 * model.Kolonlar and model.IleriTarihli. The two monthly fillers only work out a ten-month window
 * and then call the shared monthly routine. The turnover helpers filter CiroDetaySatir rows by
 * document type, sign each amount with GirisCikisKodu and direction, and group by category, month
 * or type.
 */
using ErpEntityLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenraLix.Models.Cari;
using RenraLix.Models.Dashboard;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class CariController : ApiController
    {
        /// <summary>
        /// Buckets debits by the age of the transaction date Tarih. It fills model.Kolonlar with
        /// nine day columns and puts the sum of rows dated after bugun in model.IleriTarihli.
        /// </summary>
        private static void YaslandirmaIslemGunlukDoldur(CariYaslandirmaViewModel model, List<YaslandirmaHareketSatir> hareketler, DateTime bugun, bool fifoKapat)
        {
            // num through num9 are the nine day buckets in column order, from 0-15 up to over 150.
            // num10 collects rows dated after bugun.
            decimal num = 0m;
            decimal num2 = 0m;
            decimal num3 = 0m;
            decimal num4 = 0m;
            decimal num5 = 0m;
            decimal num6 = 0m;
            decimal num7 = 0m;
            decimal num8 = 0m;
            decimal num9 = 0m;
            decimal num10 = 0m;
            foreach (YaslandirmaHareketSatir hareket2 in hareketler)
            {
                // Rows with no Tarih or a zero Borc are left out of every bucket.
                if (hareket2.Tarih.HasValue && !(hareket2.Borc == 0m))
                {
                    DateTime dateTime = hareket2.Tarih.Value.Date;
                    // Rows dated after bugun get no day count. They go straight to num10 and later
                    // to IleriTarihli.
                    if (dateTime > bugun)
                    {
                        num10 += hareket2.Borc;
                        continue;
                    }

                    // The ranges do not overlap. For example, a count of 20 lands only in num2
                    // (16-30), and a count of 151 lands in num9. A negative count matches no
                    // branch, so that row adds to nothing.
                    int num11 = YaslandirmaGunFark(dateTime, bugun);
                    if (num11 >= 0 && num11 < 16)
                    {
                        num += hareket2.Borc;
                    }
                    else if (num11 > 15 && num11 < 31)
                    {
                        num2 += hareket2.Borc;
                    }
                    else if (num11 > 30 && num11 < 46)
                    {
                        num3 += hareket2.Borc;
                    }
                    else if (num11 > 45 && num11 < 61)
                    {
                        num4 += hareket2.Borc;
                    }
                    else if (num11 > 60 && num11 < 76)
                    {
                        num5 += hareket2.Borc;
                    }
                    else if (num11 > 75 && num11 < 91)
                    {
                        num6 += hareket2.Borc;
                    }
                    else if (num11 > 90 && num11 < 121)
                    {
                        num7 += hareket2.Borc;
                    }
                    else if (num11 > 120 && num11 < 151)
                    {
                        num8 += hareket2.Borc;
                    }
                    else if (num11 > 150)
                    {
                        num9 += hareket2.Borc;
                    }
                }
            }

            // FIFO pass. Afterward the buckets are meant to sum to the positive balance instead of
            // the raw debit total.
            if (fifoKapat)
            {
                decimal bakiye = model.Bakiye;
                decimal num12 = num + num2 + num3 + num4 + num5 + num6 + num7 + num8 + num9 + num10;
                // With a zero or negative balance, every bucket is cleared, and so is the
                // future-dated sum.
                if (bakiye <= 0m)
                {
                    decimal num13 = (num10 = (num9 = (num8 = (num7 = (num6 = (num5 = (num4 = (num3 = (num2 = (num = 0m))))))))));
                }
                else if (num12 > bakiye)
                {
                    // Ordered from the oldest bucket (over 150) to the youngest, with the
                    // future-dated amount last. The excess is total minus balance: for example,
                    // total 1000 and balance 700 pass 300. The array is read back in the same
                    // order.
                    decimal[] array = new decimal[10] { num9, num8, num7, num6, num5, num4, num3, num2, num, num10 };
                    YaslandirmaFifoFazlaEskidenDus(num12 - bakiye, array);
                    num9 = array[0];
                    num8 = array[1];
                    num7 = array[2];
                    num6 = array[3];
                    num5 = array[4];
                    num4 = array[5];
                    num3 = array[6];
                    num2 = array[7];
                    num = array[8];
                    num10 = array[9];
                }
                else if (num12 < bakiye)
                {
                    // Here the order is the reverse: future-dated first, then 0-15 up to over 150.
                    // This case gets the full balance rather than a difference. When the total
                    // equals the balance, neither branch runs and the buckets stay as summed.
                    decimal[] array2 = new decimal[10] { num10, num, num2, num3, num4, num5, num6, num7, num8, num9 };
                    YaslandirmaFifoGenctenEskiye(bakiye, array2);
                    num10 = array2[0];
                    num = array2[1];
                    num2 = array2[2];
                    num3 = array2[3];
                    num4 = array2[4];
                    num5 = array2[5];
                    num6 = array2[6];
                    num7 = array2[7];
                    num8 = array2[8];
                    num9 = array2[9];
                }
            }

            // Only the nine aged buckets become columns. The future-dated sum is reported
            // separately below.
            model.Kolonlar = new List<CariYaslandirmaKolonViewModel>
            {
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun0_15",
                    Baslik = "0-15 Gün",
                    Tutar = num
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun16_30",
                    Baslik = "16-30 Gün",
                    Tutar = num2
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun31_45",
                    Baslik = "31-45 Gün",
                    Tutar = num3
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun46_60",
                    Baslik = "46-60 Gün",
                    Tutar = num4
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun61_75",
                    Baslik = "61-75 Gün",
                    Tutar = num5
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun76_90",
                    Baslik = "76-90 Gün",
                    Tutar = num6
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun91_120",
                    Baslik = "91-120 Gün",
                    Tutar = num7
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun121_150",
                    Baslik = "121-150 Gün",
                    Tutar = num8
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun150Plus",
                    Baslik = "150 Gün Ve Yukarısı",
                    Tutar = num9
                }
            };
            model.IleriTarihli = num10;
        }

        /// <summary>
        /// Buckets debits by due date Vade. Five columns hold amounts not yet due and seven hold
        /// amounts past due, so IleriTarihli is always zero here.
        /// </summary>
        private static void YaslandirmaVadeGunlukDoldur(CariYaslandirmaViewModel model, List<YaslandirmaHareketSatir> hareketler, DateTime bugun, bool fifoKapat)
        {
            decimal num = 0m;
            decimal num2 = 0m;
            decimal num3 = 0m;
            decimal num4 = 0m;
            decimal num5 = 0m;
            decimal num6 = 0m;
            decimal num7 = 0m;
            decimal num8 = 0m;
            decimal num9 = 0m;
            decimal num10 = 0m;
            decimal num11 = 0m;
            decimal num12 = 0m;
            foreach (YaslandirmaHareketSatir hareket2 in hareketler)
            {
                // Rows without a Vade or with a zero Borc are skipped.
                if (!hareket2.Vade.HasValue || hareket2.Borc == 0m)
                {
                    continue;
                }

                DateTime value = hareket2.Vade.Value.Date;
                // The day count is taken in both directions. num14 measures from bugun to the due
                // date, and num15 from the due date to bugun.
                int num14 = YaslandirmaGunFark(bugun, value);
                int num15 = YaslandirmaGunFark(value, bugun);
                // The not-yet-due checks run first and stop with continue. Only a row whose num14
                // is not positive reaches the past-due checks. There, a num15 of 0 falls into the
                // 0-15 bucket.
                if (num14 > 90)
                {
                    num += hareket2.Borc;
                    continue;
                }
                if (num14 > 60 && num14 < 91)
                {
                    num2 += hareket2.Borc;
                    continue;
                }
                if (num14 > 30 && num14 < 61)
                {
                    num3 += hareket2.Borc;
                    continue;
                }
                if (num14 > 15 && num14 < 31)
                {
                    num4 += hareket2.Borc;
                    continue;
                }
                if (num14 > 0 && num14 < 16)
                {
                    num5 += hareket2.Borc;
                    continue;
                }
                // These past-due ranges differ from the transaction-based filler: here 31-60 and
                // 61-90 are single buckets.
                if (num15 >= 0 && num15 < 16)
                {
                    num6 += hareket2.Borc;
                    continue;
                }
                if (num15 > 15 && num15 < 31)
                {
                    num7 += hareket2.Borc;
                    continue;
                }
                if (num15 > 30 && num15 < 61)
                {
                    num8 += hareket2.Borc;
                    continue;
                }
                if (num15 > 60 && num15 < 91)
                {
                    num9 += hareket2.Borc;
                    continue;
                }
                if (num15 > 90 && num15 < 121)
                {
                    num10 += hareket2.Borc;
                    continue;
                }
                if (num15 > 120 && num15 < 151)
                {
                    num11 += hareket2.Borc;
                    continue;
                }
                if (num15 > 150)
                {
                    num12 += hareket2.Borc;
                }
            }

            // Unlike the transaction-date filler, nothing compares the bucket total with the
            // balance. Any positive balance goes to the FIFO helper.
            if (fifoKapat)
            {
                decimal bakiye = model.Bakiye;
                if (bakiye <= 0m)
                {
                    decimal num16 = (num12 = (num11 = (num10 = (num9 = (num8 = (num7 = (num6 = (num5 = (num4 = (num3 = (num2 = (num = 0m))))))))))));
                }
                else
                {
                    // The order follows the columns: the furthest-not-due bucket first and the
                    // oldest past-due bucket last. The values are read back by the same indexes.
                    decimal[] array = new decimal[12]
                    {
                        num, num2, num3, num4, num5, num6, num7, num8, num9, num10,
                        num11, num12
                    };
                    YaslandirmaFifoGenctenEskiye(bakiye, array);
                    num = array[0];
                    num2 = array[1];
                    num3 = array[2];
                    num4 = array[3];
                    num5 = array[4];
                    num6 = array[5];
                    num7 = array[6];
                    num8 = array[7];
                    num9 = array[8];
                    num10 = array[9];
                    num11 = array[10];
                    num12 = array[11];
                }
            }

            model.Kolonlar = new List<CariYaslandirmaKolonViewModel>
            {
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gelmemis91Plus",
                    Baslik = "91 Ve Yukarısı Günü Gelmemiş",
                    Tutar = num
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gelmemis61_90",
                    Baslik = "61-90 Günü Gelmemiş",
                    Tutar = num2
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gelmemis31_60",
                    Baslik = "31-60 Günü Gelmemiş",
                    Tutar = num3
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gelmemis16_30",
                    Baslik = "16-30 Günü Gelmemiş",
                    Tutar = num4
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gelmemis1_15",
                    Baslik = "1-15 Günü Gelmemiş",
                    Tutar = num5
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun0_15",
                    Baslik = "0-15 Gün",
                    Tutar = num6
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun16_30",
                    Baslik = "16-30 Gün",
                    Tutar = num7
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun31_60",
                    Baslik = "31-60 Gün",
                    Tutar = num8
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun61_90",
                    Baslik = "61-90 Gün",
                    Tutar = num9
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun91_120",
                    Baslik = "91-120 Gün",
                    Tutar = num10
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun121_150",
                    Baslik = "121-150 Gün",
                    Tutar = num11
                },
                new CariYaslandirmaKolonViewModel
                {
                    Key = "gun151Plus",
                    Baslik = "151 Ve Yukarısı",
                    Tutar = num12
                }
            };
            // Future due dates already have their own columns, so nothing is reported separately.
            model.IleriTarihli = 0m;
        }

        /// <summary>
        /// Monthly transaction-date aging over a window of ten calendar months that ends with the
        /// current month.
        /// </summary>
        private static void YaslandirmaIslemAylikDoldur(CariYaslandirmaViewModel model, List<YaslandirmaHareketSatir> hareketler, DateTime bugun, bool fifoKapat)
        {
            DateTime pencereBas, pencereBit;
            DateTime ayBasi = new DateTime(bugun.Year, bugun.Month, 1);
            // Moving to the 16th of the month keeps every AddMonths result on an existing day, so
            // Year and Month can be taken without day clamping.
            DateTime referans = ayBasi.AddDays(15.0);
            // Nine months back from the reference month. For a bugun in March, the window starts
            // on June 1 of the previous year.
            pencereBas = new DateTime(referans.AddMonths(-9).Year, referans.AddMonths(-9).Month, 1);
            // The last day of the current month. With March this is March 31, so June through
            // March gives ten months. Transactions after that day count as dahaGelecek.
            pencereBit = new DateTime(referans.Year, referans.Month, 1).AddMonths(1).AddDays(-1.0);
            YaslandirmaAylikOrtakDoldur(model, hareketler, fifoKapat, pencereBas, pencereBit, false);
        }

        /// <summary>
        /// Monthly due-date aging: five months before the current month, the current month and four
        /// months after, ten months in all.
        /// </summary>
        private static void YaslandirmaVadeAylikDoldur(CariYaslandirmaViewModel model, List<YaslandirmaHareketSatir> hareketler, DateTime bugun, bool fifoKapat)
        {
            DateTime pencereBas, pencereBit;
            DateTime ayBasi = new DateTime(bugun.Year, bugun.Month, 1);
            DateTime referans = ayBasi.AddDays(15.0);
            // For a bugun in March, the window starts on October 1 of the previous year.
            pencereBas = new DateTime(referans.AddMonths(-5).Year, referans.AddMonths(-5).Month, 1);
            // Four months ahead, then moved to that month's last day. With March this is July 31,
            // so October through July gives ten months.
            pencereBit = new DateTime(referans.AddMonths(4).Year, referans.AddMonths(4).Month, 1).AddMonths(1).AddDays(-1.0);
            YaslandirmaAylikOrtakDoldur(model, hareketler, fifoKapat, pencereBas, pencereBit, true);
        }

        /// <summary>
        /// Shared monthly routine. The vadeBazli flag picks Vade or Tarih as the row date. Amounts
        /// before pencereBas go to "Daha Geçmiş" and amounts after pencereBit go to "Daha Gelecek".
        /// The rest fall into ten month slots counted from pencereBas.
        /// </summary>
        private static void YaslandirmaAylikOrtakDoldur(CariYaslandirmaViewModel model, List<YaslandirmaHareketSatir> hareketler, bool fifoKapat, DateTime pencereBas, DateTime pencereBit, bool vadeBazli)
        {
            // aylar[0] is the month of pencereBas and aylar[9] the last month of the window. num
            // is the amount before the window and num2 the amount after it.
            decimal[] aylar = new decimal[10];
            decimal num = 0m;
            decimal num2 = 0m;
            foreach (YaslandirmaHareketSatir hareket2 in hareketler)
            {
                DateTime? dateTime = (vadeBazli ? hareket2.Vade : hareket2.Tarih);
                if (!dateTime.HasValue || hareket2.Borc == 0m)
                {
                    continue;
                }

                DateTime value = dateTime.Value.Date;
                // Only the calendar date counts, so a time of day on the row date does not move it
                // across a window edge.
                if (value < pencereBas)
                {
                    num += hareket2.Borc;
                    continue;
                }

                if (value > pencereBit)
                {
                    num2 += hareket2.Borc;
                    continue;
                }

                // The month offset from the window start. For example, with pencereBas in October,
                // a date in the following February gives (1)*12 + 2 - 10 = 4.
                int num3 = (value.Year - pencereBas.Year) * 12 + value.Month - pencereBas.Month;
                // Because earlier and later dates were already diverted, the offset stays in 0..9
                // here.
                if (num3 >= 0 && num3 < 10)
                {
                    aylar[num3] += hareket2.Borc;
                }
            }

            // The FIFO pass works the same way as in the daily due-date filler, with any positive
            // balance and no comparison to the total.
            if (fifoKapat)
            {
                decimal bakiye = model.Bakiye;
                if (bakiye <= 0m)
                {
                    decimal num4 = (num2 = 0m);
                    num = num4;
                    for (int i = 0; i < 10; i++)
                    {
                        aylar[i] = 0m;
                    }
                }
                else
                {
                    // Laid out from newest to oldest. Slot 0 holds the after-window amount, slots
                    // 1-10 hold the months from aylar[9] down to aylar[0], and slot 11 holds the
                    // before-window amount.
                    decimal[] array = new decimal[12];
                    array[0] = num2;
                    for (int j = 0; j < 10; j++)
                    {
                        array[j + 1] = aylar[9 - j];
                    }

                    array[11] = num;
                    YaslandirmaFifoGenctenEskiye(bakiye, array);
                    num2 = array[0];
                    for (int k = 0; k < 10; k++)
                    {
                        // This undoes the reversal so that aylar is again ordered oldest first for
                        // the columns.
                        aylar[9 - k] = array[k + 1];
                    }

                    num = array[11];
                }
            }

            // Column order is oldest to newest: "Daha Geçmiş", then the ten months, then "Daha
            // Gelecek". That makes twelve columns.
            List<CariYaslandirmaKolonViewModel> list = new List<CariYaslandirmaKolonViewModel>
            {
                new CariYaslandirmaKolonViewModel
                {
                    Key = "dahaGecmis",
                    Baslik = "Daha Geçmiş",
                    Tutar = num
                }
            };
            for (int l = 0; l < 10; l++)
            {
                // Each key is the month as yyyy-MM. The title uses YaslandirmaAyAdlariBuyuk
                // indexed by month number 1-12.
                DateTime dateTime2 = pencereBas.AddMonths(l);
                list.Add(new CariYaslandirmaKolonViewModel
                {
                    Key = dateTime2.ToString("yyyy-MM"),
                    Baslik = dateTime2.Year + "-" + YaslandirmaAyAdlariBuyuk[dateTime2.Month],
                    Tutar = aylar[l]
                });
            }

            list.Add(new CariYaslandirmaKolonViewModel
            {
                Key = "dahaGelecek",
                Baslik = "Daha Gelecek",
                Tutar = num2
            });
            model.Kolonlar = list;
            // Amounts after the window are already in the "Daha Gelecek" column, so nothing is
            // reported separately.
            model.IleriTarihli = 0m;
        }

        /// <summary>
        /// Formats a month number as a two-digit code plus the CiroTurkceAyAdlari entry at that
        /// month. For example, 3 gives "03-" followed by entry 3. Values outside 1-12 come back as
        /// the bare number and are not used as an index.
        /// </summary>
        private static string CiroAyKoduGetir(int ay)
        {
            if (ay < 1 || ay > 12)
            {
                return ay.ToString();
            }

            return ay.ToString("00") + "-" + CiroTurkceAyAdlari[ay];
        }

        /// <summary>
        /// Both values are compared trimmed and without regard to case, and null counts as empty.
        /// Either match replaces the name with "Genel Toplam". Otherwise the name is returned as
        /// given, with null turned into an empty string.
        /// </summary>
        private static string CiroKategoriSatirAdiGetir(string kod, string ad)
        {
            bool genelKod = string.Equals((kod ?? "").Trim(), "GENEL", StringComparison.OrdinalIgnoreCase);
            bool genelAd = string.Equals((ad ?? "").Trim(), "Genel Stok", StringComparison.OrdinalIgnoreCase);
            if (genelKod || genelAd)
            {
                return "Genel Toplam";
            }

            return ad ?? "";
        }

        /// <summary>
        /// Builds the grouping key. Lookups in kategoriSozluk find a category only when its keys
        /// use this same trimmed upper-case form.
        /// </summary>
        private static string CiroKategoriAnahtar(string kod)
        {
            // ToUpper without arguments uses the current culture.
            string anahtar = (kod ?? "").Trim().ToUpper();
            if (!string.IsNullOrWhiteSpace(anahtar))
            {
                return anahtar;
            }

            // Null, empty or whitespace-only codes all share this single key.
            return "DİĞER";
        }

        /// <summary>
        /// Category totals for sales when satis is true, otherwise for purchases. Each row's Net,
        /// Kdv and GenelTutar is multiplied by GirisCikisKodu, and the product is negated for
        /// sales. Rows whose codes differ in sign offset each other within a category.
        /// </summary>
        private static List<DashboardRaporViewModel> CiroKategoriRaporuOlustur(List<CiroDetaySatir> satirlar, Dictionary<string, MalzemeKategorileri> kategoriSozluk, bool satis)
        {
            // The flag picks the set of document types. Rows of other types are dropped.
            int[] hedefTurler = (satis ? CiroSatisTurleri : CiroAlisTurleri);
            // Groups are sorted by the size of the signed net total, ignoring its sign. Only after
            // that are the values made absolute.
            var gruplar = satirlar
                .Where(s => hedefTurler.Contains(s.Turu))
                .GroupBy(s => CiroKategoriAnahtar(s.Kategorikodu))
                .Select(g => new
                {
                    Anahtar = g.Key,
                    Net = satis
                        ? g.Sum(x => x.Net * x.GirisCikisKodu * -1)
                        : g.Sum(x => x.Net * x.GirisCikisKodu),
                    Kdv = satis
                        ? g.Sum(x => x.Kdv * x.GirisCikisKodu * -1)
                        : g.Sum(x => x.Kdv * x.GirisCikisKodu),
                    Genel = satis
                        ? g.Sum(x => x.GenelTutar * x.GirisCikisKodu * -1)
                        : g.Sum(x => x.GenelTutar * x.GirisCikisKodu)
                })
                .OrderByDescending(x => Math.Abs(x.Net))
                .ToList();

            // Returned amounts are absolute, so the report loses the direction of a net total.
            List<DashboardRaporViewModel> sonuc = new List<DashboardRaporViewModel>();
            foreach (var g in gruplar)
            {
                MalzemeKategorileri ktg;
                // A key missing from the dictionary yields a row labeled DİĞER. Several unknown
                // keys therefore give several separate DİĞER rows.
                kategoriSozluk.TryGetValue(g.Anahtar, out ktg);
                string kod = ktg?.Kategorikodu ?? "DİĞER";
                string ad = ktg?.Adi ?? "DİĞER";
                sonuc.Add(new DashboardRaporViewModel
                {
                    Kod = kod,
                    Ad = ad,
                    Net = Math.Abs(g.Net),
                    Kdv = Math.Abs(g.Kdv),
                    Genel = Math.Abs(g.Genel)
                });
            }

            return sonuc;
        }

        /// <summary>
        /// Monthly net sales per category, with one row per category and twelve month cells. Only
        /// sales document types and rows with a Tarih are used.
        /// </summary>
        private static List<CariCiroKategoriAylikViewModel> CiroKategoriAylikRaporuOlustur(List<CiroDetaySatir> satirlar, Dictionary<string, MalzemeKategorileri> kategoriSozluk)
        {
            // Only the calendar month is kept. Rows from the same month of different years add
            // together.
            var ham = satirlar
                .Where(s => CiroSatisTurleri.Contains(s.Turu) && s.Tarih.HasValue)
                .Select(s => new
                {
                    Anahtar = CiroKategoriAnahtar(s.Kategorikodu),
                    Ay = s.Tarih.Value.Month,
                    Net = s.Net * s.GirisCikisKodu * -1
                })
                .ToList();

            var kategoriAnahtarlari = ham.Select(x => x.Anahtar).Distinct().ToList();
            // The NUL separator keeps composite keys distinct. For example, category "A1" in month
            // 2 and category "A" in month 12 would both read "A12" without it.
            var ayToplamlari = ham
                .GroupBy(x => x.Anahtar + "\0" + x.Ay.ToString())
                .ToDictionary(g => g.Key, g => g.Sum(x => x.Net));

            List<CariCiroKategoriAylikViewModel> sonuc = new List<CariCiroKategoriAylikViewModel>();
            foreach (var anahtar in kategoriAnahtarlari)
            {
                MalzemeKategorileri ktg = null;
                kategoriSozluk.TryGetValue(anahtar, out ktg);
                string kod = ktg?.Kategorikodu ?? "DİĞER";
                string ad = ktg?.Adi ?? "DİĞER";

                List<CariCiroAyNetViewModel> aylar = new List<CariCiroAyNetViewModel>();
                decimal netToplam = 0m;
                // Every category gets all twelve months, and a month with no rows shows 0.
                for (int ay = 1; ay <= 12; ay++)
                {
                    decimal net;
                    if (!ayToplamlari.TryGetValue(anahtar + "\0" + ay.ToString(), out net))
                    {
                        net = 0m;
                    }

                    // The total adds the signed monthly values and is made absolute once at the
                    // end. For example, +50 in one month and -20 in another display as 50 and 20,
                    // with a NetToplam of 30.
                    netToplam += net;
                    aylar.Add(new CariCiroAyNetViewModel
                    {
                        Ay = ay,
                        AyKodu = CiroAyKoduGetir(ay),
                        Net = Math.Abs(net)
                    });
                }

                sonuc.Add(new CariCiroKategoriAylikViewModel
                {
                    Satir = new CariCiroKategoriAylikSatirViewModel
                    {
                        Kod = kod,
                        Ad = ad,
                        NetToplam = Math.Abs(netToplam)
                    },
                    Aylar = aylar
                });
            }

            // Sorted by name with Turkish culture rules, ignoring case.
            return sonuc
                .OrderBy(s => s.Satir.Ad, StringComparer.Create(CultureInfo.GetCultureInfo("tr-TR"), true))
                .ToList();
        }

        /// <summary>
        /// Totals per document type. The result has one row for each entry in turler, including
        /// types with no rows and repeated entries. satisYon negates the GirisCikisKodu-signed
        /// amounts in the same way as the category report.
        /// </summary>
        private static List<BelgeTuruToplamViewModel> CiroBelgeTuruToplamlariOlustur(List<CiroDetaySatir> satirlar, int[] turler, bool satisYon)
        {
            // The rows are grouped once here, so each type in turler is looked up directly instead
            // of the whole list being filtered again.
            Dictionary<int, List<CiroDetaySatir>> gruplar = satirlar
                .Where(s => turler.Contains(s.Turu))
                .GroupBy(s => s.Turu)
                .ToDictionary(g => g.Key, g => g.ToList());

            return turler
                .Select(tur =>
                {
                    decimal net = 0m;
                    decimal kdv = 0m;
                    decimal genel = 0m;
                    int belgeSayisi = 0;
                    List<CiroDetaySatir> turSatirlari;
                    // A type with no rows keeps zero amounts and a document count of zero.
                    if (gruplar.TryGetValue(tur, out turSatirlari))
                    {
                        foreach (CiroDetaySatir satir in turSatirlari)
                        {
                            net += satisYon ? satir.Net * satir.GirisCikisKodu * -1 : satir.Net * satir.GirisCikisKodu;
                            kdv += satisYon ? satir.Kdv * satir.GirisCikisKodu * -1 : satir.Kdv * satir.GirisCikisKodu;
                            genel += satisYon ? satir.GenelTutar * satir.GirisCikisKodu * -1 : satir.GenelTutar * satir.GirisCikisKodu;
                        }

                        // The count is of distinct document ids, so several lines of one document
                        // count once. Ids of 0 or less are not counted.
                        belgeSayisi = turSatirlari
                            .Where(x => x.BelgeId > 0)
                            .Select(x => x.BelgeId)
                            .Distinct()
                            .Count();
                    }

                    string turAdi = CiroBelgeTuruAdiGetir(tur);
                    // For example, type 8 gets the text "8-Toptan Satış Faturası".
                    return new BelgeTuruToplamViewModel
                    {
                        BelgeTuru = tur,
                        BelgeTuruAdi = turAdi,
                        BelgeTuruText = tur.ToString() + "-" + turAdi,
                        BelgeSayisi = belgeSayisi,
                        Net = Math.Abs(net),
                        Kdv = Math.Abs(kdv),
                        Genel = Math.Abs(genel)
                    };
                })
                .OrderBy(x => x.BelgeTuru)
                .ToList();
        }

        /// <summary>
        /// Maps a document type number to its display name.
        /// </summary>
        private static string CiroBelgeTuruAdiGetir(int turu)
        {
            switch (turu)
            {
                case 1:
                    return "Alım Faturası";
                case 2:
                    return "Müstahsil Makbuzu";
                case 3:
                    return "Toptan Satış İade Faturası";
                case 4:
                    return "Alınan Hizmet Faturası";
                case 6:
                    return "Alım İade Faturası";
                case 7:
                    return "Perakende Satış Fişi";
                case 8:
                    return "Toptan Satış Faturası";
                case 9:
                    return "Verilen Hizmet Faturası";
                case 10:
                    return "Kesilen Serbest Meslek Makbuzu";
                case 11:
                    return "Alım İrsaliyesi";
                case 13:
                    return "Toptan Satış İade İrsaliyesi";
                case 16:
                    return "Alım İade İrsaliyesi";
                case 18:
                    return "Toptan Satış İrsaliyesi";
                case 87:
                    return "Kur Farkı Faturası Satış";
                // Unlisted numbers, such as 5 or 12, get a generic name that includes the number.
                default:
                    return "Belge Türü " + turu.ToString();
            }
        }
    }
}
