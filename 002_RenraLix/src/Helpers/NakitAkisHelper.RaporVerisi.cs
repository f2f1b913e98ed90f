/*
 * Builds the rows of a cash-flow report as a list of anonymous objects and flattens them into a
 * DataTable. LoadRaporData loads approved budget estimates for the company once, then appends
 * sections in a fixed order: real incomes, real payments, current assets, a running balance,
 * budget incomes and expenses by type, a budget balance, and budget-versus-real differences. The
 * real-data row builders call a per-period data function for twelve periods, either calendar
 * months or Monday-based weeks, and turn zero amounts into nulls. ConvertToDataTable copies each
 * row's properties into columns by name, so every row builder must use the same property names as
 * those columns.
 */
using ErpEntityLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace RenraLix.Helpers
{
    public partial class NakitAkisHelper
    {
        /// <summary>
        /// Any selectedPeriyot other than the exact string "Aylık" is handled as weekly. The
        /// returned list keeps the order in which rows are appended, and that order is the layout
        /// of the report.
        /// </summary>
        public List<object> LoadRaporData(string selectedPeriyot, int dovizTuruIndex = 0)
        {
            var raporData = new List<object>();
            // The currency index is stored on the instance before any row is built. Code that
            // reads the field during this call therefore sees this call's value.
            currentDovizTuruIndex = dovizTuruIndex;
            
            // A single try covers the whole build. If the budget query, any data function or any
            // row builder throws, every row built so far is discarded and only the error row below
            // is returned.
            try
            {
                // Monthly mode loads budget rows up to twelve months ahead and weekly mode up to
                // three months ahead. Twelve weeks span 84 days, which fits inside the three-month
                // window.
                DateTime bitisTarihi = selectedPeriyot == "Aylık" ? DateTime.Today.AddMonths(12) : DateTime.Today.AddMonths(3);
                
                // Haftalık için pazartesi başlangıç tarihini hesapla
                var today = DateTime.Today;
                // DayOfWeek counts Sunday as 0, so (day - 1 + 7) % 7 is the number of days back to
                // Monday. For a Wednesday (3) this is (3-1+7)%7 = 2, so the code steps back 2
                // days. For a Sunday (0) it is 6, which reaches the previous Monday. For a Monday
                // it is 0.
                var pazartesiBaslangic = today.AddDays(-(((int)today.DayOfWeek - 1 + 7) % 7));
                // Rebuilds the Monday at midnight. The same start is used in both monthly and
                // weekly mode, so the budget query never reaches back before this week's Monday.
                DateTime baslangicTarihi = new DateTime(pazartesiBaslangic.Year, pazartesiBaslangic.Month, pazartesiBaslangic.Day, 0, 0, 0, 0);

                // The field is copied into a local so the query lambda captures a plain value. The
                // query keeps only approved rows whose date falls inside the inclusive [Monday,
                // end] range. It is run once with ToList, and every budget row builder below
                // filters this same in-memory list.
                var sirketKodu = _sirketKodu;
                // Bütçe tahmini verilerini al
                var butceTahminleri = erp.ButceOdemeTahsilatTahminleri
                    .Where(x => x.SirketKodu == sirketKodu && 
                               x.Tarih.HasValue && 
                               x.Tarih.Value >= baslangicTarihi && 
                               x.Tarih.Value <= bitisTarihi && 
                               x.Onaylandi == true)
                    .ToList();
                
                // FİNANSAL GERÇEKLEŞECEK GELİRLER bölümü
                raporData.Add(CreateRaporSatiri("1. FİNANSAL GERÇEKLEŞECEK GELİRLER", butceTahminleri,"Tahsilat", "Genel", selectedPeriyot, "Header"));
                
                // Çek Tahsilatları - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Çek Tahsilatları", 
                    (tarih) => MCekGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealIncome"));
                
                // Senet Tahsilatları - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Senet Tahsilatları", 
                    (tarih) => MSenGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealIncome"));
                
                // Hesaba Geçecek Visa Poslar - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Hesaba Geçecek Visa Poslar", 
                    (tarih) => VisaPosGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealIncome"));
                
                // Planlanan Diğer Gelirler - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Planlanan Diğer Gelirler", 
                    (tarih) => PlanliTahsilatGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealIncome"));
                
                // Planlı Fatura Tahsilatları - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Planlı Fatura Tahsilatları", 
                    (tarih) => PlanliFaturaTahsilatiGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealIncome"));
                
                // Dbs Tahsilatları - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Dbs Tahsilatları", 
                    (tarih) => DbsTahsilatGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealIncome"));
                
                // Finansal Tahsilat Planları - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Finansal Tahsilat Planları", 
                    (tarih) => FinansalTahsilatPlanlariGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealIncome"));
                
                // TOPLAM GERÇEKLEŞECEK GELİRLER
                raporData.Add(CreateRealDataToplamSatiri("  TOPLAM GERÇEKLEŞECEK GELİRLER",
                    new Func<DateTime, decimal>[] {
                        (tarih) => MCekGetir(tarih, selectedPeriyot),
                        (tarih) => MSenGetir(tarih, selectedPeriyot),
                        (tarih) => VisaPosGetir(tarih, selectedPeriyot),
                        (tarih) => PlanliTahsilatGetir(tarih, selectedPeriyot),
                        (tarih) => PlanliFaturaTahsilatiGetir(tarih, selectedPeriyot),
                        (tarih) => DbsTahsilatGetir(tarih, selectedPeriyot),
                        (tarih) => FinansalTahsilatPlanlariGetir(tarih, selectedPeriyot)
                    }, 
                    selectedPeriyot, "SubTotal"));

                // FİNANSAL GERÇEKLEŞECEK ÖDEMELER bölümü
                raporData.Add(CreateRaporSatiri("2. FİNANSAL GERÇEKLEŞECEK ÖDEMELER", butceTahminleri, "Odeme", "Genel", selectedPeriyot, "Header"));
                
                // Borç Çeki - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Borç Çeki", 
                    (tarih) => BCekGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealExpense"));
                
                // Borç Senedi - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Borç Senedi", 
                    (tarih) => BSenGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealExpense"));
                
                // Kredi Ödemesi - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Kredi Ödemesi", 
                    (tarih) => KrediOdemeGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealExpense"));
                
                // Kredi Kartı Ödemesi - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Kredi Kartı Ödemesi", 
                    (tarih) => KrediKartiOdemesiGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealExpense"));
                
                // Planlanan Diğer Ödemeler - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Planlanan Diğer Ödemeler", 
                    (tarih) => PlanliOdemeGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealExpense"));
                
                // Planlı Fatura Ödemesi - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Planlı Fatura Ödemesi", 
                    (tarih) => PlanliFaturaOdemesiGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealExpense"));
                
                // Dbs Ödemesi - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Dbs Ödemesi", 
                    (tarih) => DbsOdemeGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealExpense"));
                
                // Finansal Ödeme Planları - Gerçek veriler
                raporData.Add(CreateRealDataSatiri("  Finansal Ödeme Planları", 
                    (tarih) => FinansalOdemePlanlariGetir(tarih, selectedPeriyot), 
                    selectedPeriyot, "RealExpense"));
                
                // TOPLAM GERÇEKLEŞECEK ÖDEMELER
                raporData.Add(CreateRealDataToplamSatiri("  TOPLAM GERÇEKLEŞECEK ÖDEMELER",
                    new Func<DateTime, decimal>[] {
                        (tarih) => BCekGetir(tarih, selectedPeriyot),
                        (tarih) => BSenGetir(tarih, selectedPeriyot),
                        (tarih) => KrediOdemeGetir(tarih, selectedPeriyot),
                        (tarih) => KrediKartiOdemesiGetir(tarih, selectedPeriyot),
                        (tarih) => PlanliOdemeGetir(tarih, selectedPeriyot),
                        (tarih) => PlanliFaturaOdemesiGetir(tarih, selectedPeriyot),
                        (tarih) => DbsOdemeGetir(tarih, selectedPeriyot),
                        (tarih) => FinansalOdemePlanlariGetir(tarih, selectedPeriyot)
                    }, 
                    selectedPeriyot, "SubTotal"));

                // MEVCUT VARLIKLAR bölümü
                raporData.Add(CreateRaporSatiri("3. MEVCUT VARLIKLAR", butceTahminleri, "Tahsilat", "Genel", selectedPeriyot, "Header"));
                // Nakit Kasa Varlıkları - Gerçek veri
                decimal kasaTlDegeri = KasaTlBakiyeGetir();
                // The asset rows carry a single value, placed in the opening column. Their period
                // cells and total stay empty.
                raporData.Add(CreateRaporSatiriWithValues("  Nakit Kasa Varlıkları", kasaTlDegeri, selectedPeriyot, "Asset"));
                // Banka Varlıkları - Gerçek veri
                decimal bankaTlDegeri = BankaTlBakiyeGetir();
                // The bank balance goes into the opening column in the same way as the cash
                // balance.
                raporData.Add(CreateRaporSatiriWithValues("  Banka Varlıkları", bankaTlDegeri, selectedPeriyot, "Asset"));
                // TOPLAM MEVCUT VARLIKLAR
                decimal toplamVarlik = kasaTlDegeri + bankaTlDegeri;
                // The sum of both balances is reused below as the starting amount of the running
                // balance, so these two lookups must run before that calculation.
                raporData.Add(CreateRaporSatiriWithValues("  TOPLAM MEVCUT VARLIKLAR", toplamVarlik, selectedPeriyot, "SubTotal"));

                // TOPLAM FİNANSAL DENGE bölümü
                raporData.Add(CreateRaporSatiri("4. TOPLAM FİNANSAL DENGE", butceTahminleri, "Tahsilat", "Genel", selectedPeriyot, "Header"));
                
                // Finansal Yürüyen Bakiye - Gerçek veri hesaplanır
                decimal[] yuruyen = CalculateRealYuruyenBakiye(selectedPeriyot, toplamVarlik);
                // The running balance is computed from the period choice and the asset total
                // computed above. It arrives as an array and is passed to its own row builder.
                raporData.Add(CreateYuruyenBakiyeSatiri(" Finansal Yürüyen Bakiye", yuruyen, selectedPeriyot, "Balance"));

                // TAHMİNLEME TAHSİLAT GELİRLERİ bölümü
                raporData.Add(CreateRaporSatiri("5. (BÜTÇE) TAHMİNLEME TAHSİLAT GELİRLERİ", butceTahminleri, "Tahsilat", "Genel", selectedPeriyot, "Header"));
                // Each type in this list yields one income row and one expense row, in this order.
                // "Dbs" has no case in GetTurAciklamasi, so its label uses the raw text.
                var butceTurleri = new[] { "Genel", "Çek", "Senet", "Nakit", "Kredi kartı", "Banka Havale Eft", "Dbs", "Teminat", "Yatırım", "Kredi" };
                // The loop adds ten income rows, one per budget type.
                foreach (var tur in butceTurleri)
                {
                    // The label is built from the type's description. For example, "Çek" becomes "
                    // Çek İşlemleri Gelirleri", with the leading spaces kept for indentation.
                    raporData.Add(CreateRaporSatiri($"  {GetTurAciklamasi(tur)} Gelirleri", butceTahminleri, "Tahsilat", tur, selectedPeriyot, "BudgetIncome"));
                }
                // The income total is built from the same in-memory budget list that the per-type
                // rows use.
                raporData.Add(CreateButceToplamSatiri("  TOPLAM BÜTÇE GELİRLERİ", butceTahminleri, "Tahsilat", selectedPeriyot, "SubTotal"));

                // TAHMİNLEME ÖDEME GİDERLERİ bölümü
                raporData.Add(CreateRaporSatiri("6. (BÜTÇE) TAHMİNLEME ÖDEME GİDERLERİ", butceTahminleri, "Odeme", "Genel", selectedPeriyot, "Header"));
                // The same type array drives the expense rows, so the expense rows line up
                // one-to-one with the income rows.
                foreach (var tur in butceTurleri)
                {
                    // The same label rule applies here: "Nakit" becomes "  Nakit İşlemler
                    // Giderleri".
                    raporData.Add(CreateRaporSatiri($"  {GetTurAciklamasi(tur)} Giderleri", butceTahminleri, "Odeme", tur, selectedPeriyot, "BudgetExpense"));
                }
                // The expense total is filtered on "Odeme" from the same list that the income
                // total uses.
                raporData.Add(CreateButceToplamSatiri("  TOPLAM BÜTÇE GİDERLERİ", butceTahminleri, "Odeme", selectedPeriyot, "SubTotal"));

                // BÜTÇE FİNANSAL DENGESİ bölümü
                raporData.Add(CreateRaporSatiri("7. BÜTÇE FİNANSAL DENGESİ", butceTahminleri, "Tahsilat", "Genel", selectedPeriyot, "Header"));
                // The budget running balance uses only the budget list. It does not use the
                // real-data amounts or the asset total.
                raporData.Add(CreateButceDengesiSatiri(" Bütçe Yürüyen Bakiye", butceTahminleri, selectedPeriyot, "BudgetBalance"));

                // BÜTÇE VE GERÇEK FARKLARI bölümü
                raporData.Add(CreateRaporSatiri("8. BÜTÇE VE GERÇEK GELİRLER FARKI", butceTahminleri, "Tahsilat", "Genel", selectedPeriyot, "Header"));
                // The income difference row is built from the budget list and the period choice.
                // Its real-side amounts are obtained inside that builder.
                raporData.Add(CreateGelirFarkiSatiri(" Toplam Gelir Farkı", butceTahminleri, selectedPeriyot, "Difference"));
                
                // The header for the expense difference is filtered on "Odeme", while the income
                // header above is filtered on "Tahsilat".
                raporData.Add(CreateRaporSatiri("9. BÜTÇE VE GERÇEK GİDERLER FARKI", butceTahminleri, "Odeme", "Genel", selectedPeriyot, "Header"));
                // The expense difference row takes the same inputs as the income difference row.
                raporData.Add(CreateGiderFarkiSatiri(" Toplam Gider Farkı", butceTahminleri, selectedPeriyot, "Difference"));

                // The rows are returned in the order they were appended.
                return raporData;
            }
            catch (Exception)
            {
                // The exception is swallowed, and the caller gets a one-row list. That row has
                // only Kalem, Toplam, IsRealData and RowType. When it goes through
                // ConvertToDataTable, IsRealData has no matching column and is dropped, and the
                // month columns stay DBNull.
                return new List<object> { 
                    new
                    {
                        Kalem = "Veri yüklenirken hata oluştu",
                        Toplam = 0m,
                        IsRealData = false,
                        RowType = "Error"
                    }
                };
            }
        }

        // Para birimi dönüşüm metodları
        private decimal ConvertToSelectedCurrency(decimal tlValue, int dovizTuruIndex)
        {
            // Index 0 returns the value unchanged. No rate lookup is made.
            if (dovizTuruIndex == 0) return tlValue; // TL

            // Index 1 reads the newest DovizKurlari row with DovizTuru 2, ordered by Tarih. This
            // is a fresh query on every call, and nothing is cached between rows.
            if (dovizTuruIndex == 1) // USD
            {
                var usdKur = erp.DovizKurlari
                    .Where(ku => ku.DovizTuru == (short)2)
                    .OrderByDescending(ku => ku.Tarih)
                    .FirstOrDefault();

                // A null rate fails the lifted comparison with 0, so the ?? 1 fallback is never
                // reached here. With a buying rate of 30, a value of 3,000 becomes 100. If there
                // is no row or the rate is not positive, control falls through to the final
                // return.
                if (usdKur != null && usdKur.AlisKuru > 0)
                    return tlValue / (usdKur.AlisKuru ?? 1);
            }
            else if (dovizTuruIndex == 2) // EUR
            {
                // Index 2 runs the same lookup for DovizTuru 3.
                var eurKur = erp.DovizKurlari
                    .Where(ku => ku.DovizTuru == (short)3)
                    .OrderByDescending(ku => ku.Tarih)
                    .FirstOrDefault();

                // The same guard applies: a missing or non-positive rate falls through to the
                // final return.
                if (eurKur != null && eurKur.AlisKuru > 0)
                    return tlValue / (eurKur.AlisKuru ?? 1);
            }

            // Reached for any other index or when no usable rate exists. The amount is returned
            // unconverted, so it stays in TL.
            return tlValue;
        }

        /// <summary>
        /// This is the inverse of ConvertToSelectedCurrency: it multiplies by the newest buying
        /// rate. With a rate of 30, an amount of 100 becomes 3,000. A round trip gives back the
        /// original value only if the newest rate is the same for both calls.
        /// </summary>
        private decimal ConvertFromSelectedCurrency(decimal convertedValue, int dovizTuruIndex)
        {
            // Index 0 returns the value as it is.
            if (dovizTuruIndex == 0) return convertedValue; // TL

            if (dovizTuruIndex == 1) // USD
            {
                // This is the same newest-rate lookup as in the forward conversion.
                var usdKur = erp.DovizKurlari
                    .Where(ku => ku.DovizTuru == (short)2)
                    .OrderByDescending(ku => ku.Tarih)
                    .FirstOrDefault();

                // With no row or a non-positive rate, the code falls through and returns the value
                // unchanged.
                if (usdKur != null && usdKur.AlisKuru > 0)
                    return convertedValue * (usdKur.AlisKuru ?? 1);
            }
            else if (dovizTuruIndex == 2) // EUR
            {
                // This is the EUR lookup, on DovizTuru 3.
                var eurKur = erp.DovizKurlari
                    .Where(ku => ku.DovizTuru == (short)3)
                    .OrderByDescending(ku => ku.Tarih)
                    .FirstOrDefault();

                // The same guard as the USD branch applies.
                if (eurKur != null && eurKur.AlisKuru > 0)
                    return convertedValue * (eurKur.AlisKuru ?? 1);
            }

            // Any other index, or a missing rate, leaves the value as it is.
            return convertedValue;
        }

        // Bütçe türü açıklamalarını getiren metod
        private string GetTurAciklamasi(string tur)
        {
            // Matching is exact and case-sensitive. Any type not listed, including "Dbs", is
            // returned unchanged as its own label.
            switch (tur)
            {
                case "Genel": return "Genel İşlemler";
                case "Çek": return "Çek İşlemleri";
                case "Senet": return "Senet İşlemleri";
                case "Nakit": return "Nakit İşlemler";
                case "Kredi kartı": return "Kredi Kartı İşlemleri";
                case "Banka Havale Eft": return "Banka Havale/EFT";
                case "Kredi": return "Kredi İşlemleri";
                case "Teminat": return "Teminat İşlemleri";
                case "Yatırım": return "Yatırım İşlemleri";
                default: return tur;
            }
        }

        /// <summary>
        /// The columns are fixed. A row contributes only the properties whose names match a column,
        /// and every other column in that row stays DBNull.
        /// </summary>
        public DataTable ConvertToDataTable(List<object> raporData)
        {
            var dataTable = new DataTable();
            
            // DataTable sütunlarını tanımla
            dataTable.Columns.Add("Kategori", typeof(string));
            // Kategori and AltKategori are filled by the row builders shown here with empty
            // strings.
            dataTable.Columns.Add("AltKategori", typeof(string));
            dataTable.Columns.Add("Kalem", typeof(string));
            dataTable.Columns.Add("Acilis", typeof(decimal));
            // Ay1 to Ay12 hold the twelve periods. In weekly mode they hold weeks, even though the
            // names say months.
            dataTable.Columns.Add("Ay1", typeof(decimal));
            dataTable.Columns.Add("Ay2", typeof(decimal));
            dataTable.Columns.Add("Ay3", typeof(decimal));
            dataTable.Columns.Add("Ay4", typeof(decimal));
            dataTable.Columns.Add("Ay5", typeof(decimal));
            dataTable.Columns.Add("Ay6", typeof(decimal));
            dataTable.Columns.Add("Ay7", typeof(decimal));
            dataTable.Columns.Add("Ay8", typeof(decimal));
            dataTable.Columns.Add("Ay9", typeof(decimal));
            dataTable.Columns.Add("Ay10", typeof(decimal));
            dataTable.Columns.Add("Ay11", typeof(decimal));
            dataTable.Columns.Add("Ay12", typeof(decimal));
            // Toplam is the sum of the twelve periods for the real-data rows. For the asset rows
            // it is left empty.
            dataTable.Columns.Add("Toplam", typeof(decimal));
            // IsToplam is true only for rows built by CreateRealDataToplamSatiri among the
            // builders shown here.
            dataTable.Columns.Add("IsToplam", typeof(bool));
            dataTable.Columns.Add("RowType", typeof(string));
            
            // Pivot verilerini satırlara dönüştür
            foreach (var item in raporData)
            {
                // NewRow only creates a row that matches the schema. The row is not part of the
                // table until Rows.Add is called.
                var row = dataTable.NewRow();
                
                // Anonymous object'ten değerleri al
                var itemType = item.GetType();
                // Reflection reads the public properties of each row's anonymous runtime type, so
                // rows from different builders can be mixed in one list.
                var properties = itemType.GetProperties();
                
                foreach (var prop in properties)
                {
                    // Properties without a matching column, such as IsRealData on the error row,
                    // are skipped.
                    if (dataTable.Columns.Contains(prop.Name))
                    {
                        var value = prop.GetValue(item);
                        // A null decimal? boxes to null, so a zero period that a builder turned
                        // into null is left as DBNull and shows as an empty cell.
                        if (value != null)
                        {
                            row[prop.Name] = value;
                        }
                    }
                }
                
                // The row is added even when no property matched, so an object with no matching
                // names still produces an empty row.
                dataTable.Rows.Add(row);
            }
            
            // The table's row order is the same as the list's order.
            return dataTable;
        }

        /// <summary>
        /// The single amount goes into the opening column. The periods and Toplam are null, and
        /// IsToplam is always false, even when rowType is "SubTotal".
        /// </summary>
        private object CreateRaporSatiriWithValues(string kalem, decimal acilisDegeri, string selectedPeriyot, string rowType = "Asset")
        {
            // Bu satır için sadece açılış değeri göster, diğerlerini boş bırak
            return new
            {
                Kategori = "",
                AltKategori = "",
                Kalem = kalem,
                Acilis = acilisDegeri,
                Ay1 = (decimal?)null,
                Ay2 = (decimal?)null,
                Ay3 = (decimal?)null,
                Ay4 = (decimal?)null,
                Ay5 = (decimal?)null,
                Ay6 = (decimal?)null,
                Ay7 = (decimal?)null,
                Ay8 = (decimal?)null,
                Ay9 = (decimal?)null,
                Ay10 = (decimal?)null,
                Ay11 = (decimal?)null,
                Ay12 = (decimal?)null,
                Toplam = (decimal?)null,
                IsToplam = false,
                RowType = rowType
            };
        }
        
        /// <summary>
        /// Builds a subtotal row by adding several data functions for each of the twelve periods.
        /// Each function is called once per period, so the seven income functions make 84 calls.
        /// Each of these functions is also called by its own item row.
        /// </summary>
        private object CreateRealDataToplamSatiri(string kalem, Func<DateTime, decimal>[] dataMethods, string selectedPeriyot, string rowType = "SubTotal")
        {
            // Today is read once, so all twelve periods are measured from the same day.
            var bugun = DateTime.Today;
            // Index i holds period i. Its value is copied to property Ay(i+1) below.
            decimal[] aylar = new decimal[12];
            decimal toplam = 0;
            
            // There are always twelve periods, whatever the period choice.
            for (int i = 0; i < 12; i++)
            {
                DateTime donemTarihi;
                // In monthly mode, period i is keyed by the 1st of the month i months after the
                // current one. The single-item rows use the 15th instead, so the data functions
                // receive different dates here than in those rows.
                if (selectedPeriyot == "Aylık")
                {
                    // Building the date from day 1 means AddMonths never has to clamp a short
                    // month.
                    donemTarihi = new DateTime(bugun.Year, bugun.Month, 1).AddMonths(i);
                }
                else
                {
                    // This is the same Monday rule as in LoadRaporData. It gives the same value on
                    // every pass of the loop.
                    var pazartesiBaslangic = bugun.AddDays(-(((int)bugun.DayOfWeek - 1 + 7) % 7));
                    // Week i starts 7·i days after Monday, so week 0 is the current week and week
                    // 11 starts 77 days later.
                    donemTarihi = pazartesiBaslangic.Date.AddDays(i * 7);
                }
                
                // The per-period sum starts at zero, so an empty dataMethods array gives twelve
                // zero periods, and all of them become null below.
                decimal donemToplami = 0;
                foreach (var method in dataMethods)
                {
                    // The functions are added together. Their signs are kept as they are returned,
                    // with no filtering or conversion here.
                    donemToplami += method(donemTarihi);
                }
                
                aylar[i] = donemToplami;
                // The grand total is the sum of the twelve period sums.
                toplam += donemToplami;
            }
            
            // Zero cells become null so they show as empty. Negative amounts are kept. IsToplam
            // marks this as a subtotal row.
            return new
            {
                Kategori = "",
                AltKategori = "",
                Kalem = kalem,
                Acilis = (decimal?)null,
                Ay1 = aylar[0] != 0 ? aylar[0] : (decimal?)null,
                Ay2 = aylar[1] != 0 ? aylar[1] : (decimal?)null,
                Ay3 = aylar[2] != 0 ? aylar[2] : (decimal?)null,
                Ay4 = aylar[3] != 0 ? aylar[3] : (decimal?)null,
                Ay5 = aylar[4] != 0 ? aylar[4] : (decimal?)null,
                Ay6 = aylar[5] != 0 ? aylar[5] : (decimal?)null,
                Ay7 = aylar[6] != 0 ? aylar[6] : (decimal?)null,
                Ay8 = aylar[7] != 0 ? aylar[7] : (decimal?)null,
                Ay9 = aylar[8] != 0 ? aylar[8] : (decimal?)null,
                Ay10 = aylar[9] != 0 ? aylar[9] : (decimal?)null,
                Ay11 = aylar[10] != 0 ? aylar[10] : (decimal?)null,
                Ay12 = aylar[11] != 0 ? aylar[11] : (decimal?)null,
                Toplam = toplam != 0 ? toplam : (decimal?)null,
                IsToplam = true,
                RowType = rowType
            };
        }
        
        /// <summary>
        /// Builds one real-data row by calling a single data function for twelve consecutive
        /// periods. Only the exact value "Aylık" selects monthly mode.
        /// </summary>
        private object CreateRealDataSatiri(string kalem, Func<DateTime, decimal> dataMethod, string selectedPeriyot, string rowType = "RealIncome")
        {
            // Today is read once, so every period in this row is anchored to the same day.
            var bugun = DateTime.Today;
            decimal ay1, ay2, ay3, ay4, ay5, ay6, ay7, ay8, ay9, ay10, ay11, ay12;
            
            // All other period values use the weekly branch.
            if (selectedPeriyot == "Aylık")
            {
                // Aylık için gerçek aylık tutarlar - her ayın ortası kullanılır
                var bugunAyOrtasi = new DateTime(bugun.Year, bugun.Month, 15);
                
                // Monthly dates use the 15th, which exists in every month, so AddMonths never
                // shifts the day. For example, a March today gives dates from March 15 through the
                // February 15 of the next year.
                ay1 = dataMethod(bugunAyOrtasi.AddMonths(0));
                ay2 = dataMethod(bugunAyOrtasi.AddMonths(1));
                ay3 = dataMethod(bugunAyOrtasi.AddMonths(2));
                ay4 = dataMethod(bugunAyOrtasi.AddMonths(3));
                ay5 = dataMethod(bugunAyOrtasi.AddMonths(4));
                ay6 = dataMethod(bugunAyOrtasi.AddMonths(5));
                ay7 = dataMethod(bugunAyOrtasi.AddMonths(6));
                ay8 = dataMethod(bugunAyOrtasi.AddMonths(7));
                ay9 = dataMethod(bugunAyOrtasi.AddMonths(8));
                ay10 = dataMethod(bugunAyOrtasi.AddMonths(9));
                ay11 = dataMethod(bugunAyOrtasi.AddMonths(10));
                ay12 = dataMethod(bugunAyOrtasi.AddMonths(11));
            }
            else
            {
                // Haftalık için gerçek haftalık tutarlar - pazartesi başlangıç
                var bugunPazartesi = bugun.AddDays(-(((int)bugun.DayOfWeek - 1 + 7) % 7));
                // The weekly anchor is this week's Monday, using the same day-of-week rule as in
                // LoadRaporData.
                var haftaBaslangic = bugunPazartesi.Date; // 00:00:00 olur
                
                // Each weekly call receives a week's Monday. Offsets run 0, 7, … 77 days, covering
                // 84 days in total.
                ay1 = dataMethod(haftaBaslangic.AddDays(0));
                ay2 = dataMethod(haftaBaslangic.AddDays(7));
                ay3 = dataMethod(haftaBaslangic.AddDays(14));
                ay4 = dataMethod(haftaBaslangic.AddDays(21));
                ay5 = dataMethod(haftaBaslangic.AddDays(28));
                ay6 = dataMethod(haftaBaslangic.AddDays(35));
                ay7 = dataMethod(haftaBaslangic.AddDays(42));
                ay8 = dataMethod(haftaBaslangic.AddDays(49));
                ay9 = dataMethod(haftaBaslangic.AddDays(56));
                ay10 = dataMethod(haftaBaslangic.AddDays(63));
                ay11 = dataMethod(haftaBaslangic.AddDays(70));
                ay12 = dataMethod(haftaBaslangic.AddDays(77));
            }
            
            // Toplam hesaplama - tüm 12 ayın toplamı
            decimal toplam = ay1 + ay2 + ay3 + ay4 + ay5 + ay6 + ay7 + ay8 + ay9 + ay10 + ay11 + ay12;
            
            // Zero periods and a zero total become null so they render as empty cells. Acilis is
            // left empty for real-data rows, and IsToplam is false.
            return new
            {
                Kategori = "",
                AltKategori = "",
                Kalem = kalem,
                Acilis = (decimal?)null,
                Ay1 = ay1 != 0 ? ay1 : (decimal?)null,
                Ay2 = ay2 != 0 ? ay2 : (decimal?)null,
                Ay3 = ay3 != 0 ? ay3 : (decimal?)null,
                Ay4 = ay4 != 0 ? ay4 : (decimal?)null,
                Ay5 = ay5 != 0 ? ay5 : (decimal?)null,
                Ay6 = ay6 != 0 ? ay6 : (decimal?)null,
                Ay7 = ay7 != 0 ? ay7 : (decimal?)null,
                Ay8 = ay8 != 0 ? ay8 : (decimal?)null,
                Ay9 = ay9 != 0 ? ay9 : (decimal?)null,
                Ay10 = ay10 != 0 ? ay10 : (decimal?)null,
                Ay11 = ay11 != 0 ? ay11 : (decimal?)null,
                Ay12 = ay12 != 0 ? ay12 : (decimal?)null,
                Toplam = toplam != 0 ? toplam : (decimal?)null,
                IsToplam = false,
                RowType = rowType
            };
        }
    }
}
