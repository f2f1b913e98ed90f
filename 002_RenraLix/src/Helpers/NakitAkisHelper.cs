/*
 * Sets up and colours a DevExpress grid that shows a cash-flow report. SetupGridColumns clears the
 * grid, sets its view options and builds fifteen columns: Kalem, Acilis, Ay1 to Ay12 captioned by
 * month or by week from today, and Toplam. gridView1_RowCellStyle runs per cell while the grid
 * paints. It reads each row's IsToplam, RowType and Kalem values and picks a back colour and font
 * from ReportColors, then makes the Toplam column bold and slightly darker. Both methods work on
 * the same gridView1 field, and the styling only finds its data when the bound rows expose the
 * field names the columns use.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Nakit Akış Raporu için yardımcı sınıf
    /// </summary>
    public partial class NakitAkisHelper
    {
        #region gridView1_RowCellStyle

        /// <summary>
        /// Grid satır hücre stillerini ayarlar
        /// </summary>
        public void gridView1_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            // Any exception while styling is swallowed here, so a failing cell keeps whatever
            // appearance it already had and the error never leaves the event handler.
            try
            {
                // The cast only decides whether styling runs at all; the cell values below are
                // read through the gridView1 field, not through view.
                GridView view = sender as GridView;
                if (view != null)
                {
                    // Satır verilerini al
                    bool isToplam = false;
                    // These defaults decide the outcome when reading fails: with rowType empty and
                    // isToplam false, none of the type branches match, and only the Toplam column
                    // rule below can still change the cell.
                    string rowType = "";
                    string kategori = "";
                    string kalem = "";

                    try
                    {
                        // The rows bound to the grid must expose these four field names; the
                        // values are read for e.RowHandle, the row being painted.
                        object isToplamValue = gridView1.GetRowCellValue(e.RowHandle, "IsToplam");
                        object rowTypeValue = gridView1.GetRowCellValue(e.RowHandle, "RowType");
                        object kategoriValue = gridView1.GetRowCellValue(e.RowHandle, "Kategori");
                        object kalemValue = gridView1.GetRowCellValue(e.RowHandle, "Kalem");

                        // IsToplam is unboxed as bool, so a non-bool value throws here and the
                        // inner catch runs. Because rowType, kategori and kalem are assigned only
                        // after this line, all four then keep their defaults.
                        isToplam = (isToplamValue != null && (bool)isToplamValue);
                        rowType = (rowTypeValue?.ToString() ?? "");
                        kategori = (kategoriValue?.ToString() ?? "");
                        kalem = (kalemValue?.ToString() ?? "");
                    }
                    catch { }

                    // === TYPE-BASED COLORING (Yeni Sistem) ===

                    // 1. GRUP BAŞLIKLARI (Header)
                    if (rowType == "Empty")
                    {
                        // Boş satırlar - beyaz yazı
                        e.Appearance.BackColor = Color.White;
                        // Setting back colour and fore colour both to white hides any text in
                        // spacer rows.
                        e.Appearance.ForeColor = Color.White;
                    }
                    else if (rowType == "Header")
                    {
                        // Ana grup başlıkları - Excel HTML'deki gibi
                        if (kalem != null && kalem.Contains("1. FİNANSAL GERÇEKLEŞECEK GELİRLER"))
                        {
                            // Header labels are tested in order and the first match wins.
                            // string.Contains is ordinal and case-sensitive, so a label must carry
                            // exactly these capitals, including the Turkish dotted İ, to get a
                            // colour.
                            e.Appearance.BackColor = ReportColors.GelirBaslik;
                        }
                        else if (kalem != null && kalem.Contains("2. FİNANSAL GERÇEKLEŞECEK ÖDEMELER"))
                        {
                            e.Appearance.BackColor = ReportColors.GiderBaslik;
                        }
                        else if (kalem != null && kalem.Contains("3. MEVCUT VARLIKLAR"))
                        {
                            e.Appearance.BackColor = ReportColors.VarlikBaslik;
                        }
                        else if (kalem != null && kalem.Contains("4. TOPLAM FİNANSAL DENGE"))
                        {
                            e.Appearance.BackColor = ReportColors.DengeBaslik;
                        }
                        else if (kalem != null && kalem.Contains("5. FİNANSAL TAHMİNLEME TAHSİLAT"))
                        {
                            e.Appearance.BackColor = ReportColors.ButceGelirBaslik;
                        }
                        else if (kalem != null && kalem.Contains("6. FİNANSAL TAHMİNLEME ÖDEME"))
                        {
                            e.Appearance.BackColor = ReportColors.ButceGiderBaslik;
                        }
                        else if (kalem != null && kalem.Contains("(BÜTÇE) TAHMİNLEME TAHSİLAT GELİRLERİ"))
                        {
                            e.Appearance.BackColor = ReportColors.ButceGelirBaslik;
                        }
                        else if (kalem != null && kalem.Contains("(BÜTÇE) TAHMİNLEME ÖDEME GİDERLERİ"))
                        {
                            e.Appearance.BackColor = ReportColors.ButceGiderBaslik;
                        }
                        else if (kalem != null && kalem.Contains("7. BÜTÇE FİNANSAL DENGESİ"))
                        {
                            e.Appearance.BackColor = ReportColors.ButceDengeBaslik;
                        }
                        else if (kalem != null && kalem.Contains("Bütçe Yürüyen Bakiye"))
                        {
                            e.Appearance.BackColor = ReportColors.YuruyenBakiyeKirmizi;
                        }
                        else if (kalem != null && kalem.Contains("8. BÜTÇE VE GERÇEK GELİRLER FARKI"))
                        {
                            e.Appearance.BackColor = ReportColors.GelirFarkBaslik;
                        }
                        else if (kalem != null && kalem.Contains("9. BÜTÇE VE GERÇEK GİDERLER FARKI"))
                        {
                            e.Appearance.BackColor = ReportColors.GiderFarkBaslik;
                        }

                        // Font and fore colour are set for every Header row, even when no label
                        // above matched and the back colour was left unchanged.
                        e.Appearance.Font = ReportColors.AnaBaslikFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "SubHeader")
                    {
                        // Alt grup başlıkları - Excel HTML'deki gibi
                        if (kalem != null && kalem.StartsWith("  ") && !kalem.Contains("TOPLAM"))
                        {
                            // Gelir alt grupları
                            if (kalem.Contains("Çek Tahsilatları") || kalem.Contains("Senet Tahsilatları") ||
                                kalem.Contains("Visa Poslar") || kalem.Contains("Diğer Gelirler") ||
                                kalem.Contains("Fatura Tahsilatları") || kalem.Contains("Dbs Tahsilatları") ||
                                kalem.Contains("Finansal Tahsilat") || kalem.Contains("Gelirleri"))
                            {
                                // The groups are checked top to bottom and the first hit sets the
                                // colour. For example, "  Çek Tahsilatları" stops here with
                                // GelirAltGrup, and a label that holds keywords from several
                                // groups gets the earliest group's colour.
                                e.Appearance.BackColor = ReportColors.GelirAltGrup;
                            }
                            // Gider alt grupları
                            else if (kalem.Contains("Borç Çeki") || kalem.Contains("Borç Senedi") ||
                                     kalem.Contains("Kredi Ödemesi") || kalem.Contains("Kredi Kartı") ||
                                     kalem.Contains("Diğer Ödemeler") || kalem.Contains("Fatura Ödemesi") ||
                                     kalem.Contains("Dbs Ödemesi") || kalem.Contains("Finansal Ödeme") ||
                                     kalem.Contains("Giderleri"))
                            {
                                // For example, "  Kredi Ödemesi" misses every income keyword and
                                // lands here with GiderAltGrup.
                                e.Appearance.BackColor = ReportColors.GiderAltGrup;
                            }
                            // Varlık alt grupları
                            else if (kalem.Contains("Kasa Varlıkları") || kalem.Contains("Banka Varlıkları"))
                            {
                                e.Appearance.BackColor = ReportColors.VarlikAltGrup;
                            }
                            // Bütçe Gelir alt grupları
                            else if (kalem.Contains("Genel İşlemler Gelirleri") || kalem.Contains("Çek İşlemleri Gelirleri") ||
                                     kalem.Contains("Nakit İşlemler Gelirleri") || kalem.Contains("Kredi Kartı İşlemleri Gelirleri") ||
                                     kalem.Contains("Banka Havale/EFT Gelirleri") || kalem.Contains("Dbs Gelirleri") ||
                                     kalem.Contains("Yatırım İşlemleri Gelirleri") || kalem.Contains("Kredi İşlemleri Gelirleri"))
                            {
                                e.Appearance.BackColor = ReportColors.ButceGelirAltGrup;
                            }
                            // Bütçe Gider alt grupları
                            else if (kalem.Contains("Genel İşlemler Giderleri") || kalem.Contains("Çek İşlemleri Giderleri") ||
                                     kalem.Contains("Senet İşlemleri Giderleri") || kalem.Contains("Nakit İşlemler Giderleri") ||
                                     kalem.Contains("Kredi Kartı İşlemleri Giderleri") || kalem.Contains("Banka Havale/EFT Giderleri") ||
                                     kalem.Contains("Dbs Giderleri") || kalem.Contains("Teminat İşlemleri Giderleri") ||
                                     kalem.Contains("Yatırım İşlemleri Giderleri") || kalem.Contains("Kredi İşlemleri Giderleri"))
                            {
                                e.Appearance.BackColor = ReportColors.ButceGiderAltGrup;
                            }
                            // Fark alt grupları
                            else if (kalem.Contains("Toplam Gelir Farkı"))
                            {
                                // Difference subgroups are told apart by "Gelir" and "Gider" in
                                // the label, each with its own colour.
                                e.Appearance.BackColor = ReportColors.FarkAltGrup;
                            }
                            else if (kalem.Contains("Toplam Gider Farkı"))
                            {
                                e.Appearance.BackColor = ReportColors.GiderFarkAltGrup;
                            }
                            else
                            {
                                // This is an indented label that holds none of the keywords above.
                                e.Appearance.BackColor = ReportColors.VarsayilanAltGrup;
                            }
                        }
                        else
                        {
                            // This covers labels without two leading spaces and labels containing
                            // "TOPLAM".
                            e.Appearance.BackColor = ReportColors.VarsayilanAltGrup;
                        }

                        e.Appearance.Font = ReportColors.AltGrupFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "SubTotal")
                    {
                        // Alt grup toplamları - Excel HTML'deki gibi
                        if (kalem != null && (kalem.Contains("GELİRLER") || kalem.Contains("GELİR")))
                        {
                            e.Appearance.BackColor = ReportColors.ToplamGelirSatir;
                        }
                        else if (kalem != null && (kalem.Contains("ÖDEMELER") || kalem.Contains("GİDERLER") || kalem.Contains("GİDER")))
                        {
                            e.Appearance.BackColor = ReportColors.ToplamGiderSatir;
                        }
                        else if (kalem != null && (kalem.Contains("VARLIKLAR") || kalem.Contains("VARLIK")))
                        {
                            e.Appearance.BackColor = ReportColors.ToplamVarlikSatir;
                        }
                        else
                        {
                            e.Appearance.BackColor = ReportColors.AltToplam;
                        }

                        e.Appearance.Font = ReportColors.AltToplamFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (isToplam)
                    {
                        // GRAND TOTAL satırları (IsToplam = true) - Alt toplam olmayan satırlar
                        if (kalem != null && (kalem.Contains("GELİRLER") || kalem.Contains("GELİR")))
                        {
                            e.Appearance.BackColor = ReportColors.ToplamGelirSatir;
                        }
                        else if (kalem != null && (kalem.Contains("ÖDEMELER") || kalem.Contains("GİDERLER") || kalem.Contains("GİDER")))
                        {
                            e.Appearance.BackColor = ReportColors.ToplamGiderSatir;
                        }
                        else if (kalem != null && (kalem.Contains("VARLIKLAR") || kalem.Contains("VARLIK")))
                        {
                            e.Appearance.BackColor = ReportColors.ToplamVarlikSatir;
                        }
                        else
                        {
                            // An IsToplam row whose label names no income, expense or asset group
                            // falls back to the general total colour.
                            e.Appearance.BackColor = ReportColors.GenelToplam;
                        }

                        e.Appearance.Font = ReportColors.GenelToplamFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "RealIncome")
                    {
                        // Gerçek Gelir satırları
                        e.Appearance.BackColor = ReportColors.GercekGelir;
                        e.Appearance.Font = ReportColors.VeriFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "RealExpense")
                    {
                        // Gerçek Gider satırları
                        e.Appearance.BackColor = ReportColors.GercekGider;
                        e.Appearance.Font = ReportColors.VeriFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "Asset")
                    {
                        // Varlık satırları
                        e.Appearance.BackColor = ReportColors.Varlik;
                        e.Appearance.Font = ReportColors.VeriFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "Balance")
                    {
                        // Finansal Yürüyen Bakiye satırları - Kırmızı mı beyaz mı?
                        if (kalem != null && (kalem.Contains(" Finansal Yürüyen Bakiye") || kalem.Contains(" Bütçe Yürüyen Bakiye")))
                        {
                            e.Appearance.BackColor = ReportColors.YuruyenBakiyeKirmizi;
                        }
                        else
                        {
                            e.Appearance.BackColor = ReportColors.Bakiye;
                        }
                        e.Appearance.Font = ReportColors.BakiyeFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "BudgetIncome")
                    {
                        // Bütçe Gelir satırları
                        e.Appearance.BackColor = ReportColors.ButceGelir;
                        e.Appearance.Font = ReportColors.VeriFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "BudgetExpense")
                    {
                        // Bütçe Gider satırları
                        e.Appearance.BackColor = ReportColors.ButceGider;
                        e.Appearance.Font = ReportColors.VeriFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "BudgetBalance")
                    {
                        // Bütçe Denge satırları - Bütçe Yürüyen Bakiye kontrolü
                        if (kalem != null && kalem.Contains(" Bütçe Yürüyen Bakiye"))
                        {
                            e.Appearance.BackColor = ReportColors.YuruyenBakiyeKirmizi;
                        }
                        else
                        {
                            e.Appearance.BackColor = ReportColors.ButceDenge;
                        }
                        e.Appearance.Font = ReportColors.BakiyeFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "Difference")
                    {
                        // Fark satırları
                        e.Appearance.BackColor = ReportColors.Fark;
                        e.Appearance.Font = ReportColors.FarkFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }
                    else if (rowType == "GrandTotal")
                    {
                        // GrandTotal satırları
                        if (kalem != null && kalem.Contains("Toplam Gelirler"))
                        {
                            e.Appearance.BackColor = ReportColors.ToplamGelir;
                        }
                        else if (kalem != null && kalem.Contains("Toplam Giderler"))
                        {
                            e.Appearance.BackColor = ReportColors.ToplamGider;
                        }
                        else if (kalem != null && kalem.Contains("Genel Toplam"))
                        {
                            e.Appearance.BackColor = ReportColors.GenelToplamRenk;
                        }
                        else
                        {
                            e.Appearance.BackColor = ReportColors.VarsayilanGrandTotal;
                        }

                        e.Appearance.Font = ReportColors.GenelToplamFont;
                        e.Appearance.ForeColor = ReportColors.SiyahYazi;
                    }

                    // Toplam sütununu bold yap - Tüm satırlar için
                    if (e.Column != null && e.Column.FieldName == "Toplam")
                    {
                        // Mevcut font'u kullanarak Bold style ekle
                        e.Appearance.Font = new Font(e.Appearance.Font.FontFamily, e.Appearance.Font.Size, FontStyle.Bold);

                        // Arkaplan rengini koyulaştır
                        if (e.Appearance.BackColor != Color.Empty)
                        {
                            Color originalColor = e.Appearance.BackColor;
                            // Each channel is lowered by 10 and clamped at 0, so (200, 230, 255)
                            // becomes (190, 220, 245) and a channel of 4 becomes 0. FromArgb with
                            // three arguments gives a fully opaque colour, so any alpha in the
                            // original is not kept.
                            Color darkenedColor = Color.FromArgb(
                                Math.Max(0, originalColor.R - 10),
                                Math.Max(0, originalColor.G - 10),
                                Math.Max(0, originalColor.B - 10)
                            );
                            e.Appearance.BackColor = darkenedColor;
                        }
                    }
                }
            }
            catch
            {
                // Style errors ignored
            }
        }

        #endregion

        #region SetupGridColumns

        /// <summary>
        /// Grid kolonlarını güvenli şekilde temizle ve yeniden oluştur
        /// </summary>
        public void SetupGridColumns(string periyod)
        {
            // Kolonları ve veri kaynağını güvenli şekilde kaldır
            try
            {
                // The data source is detached before the columns are removed, and the grid shows
                // no rows until the caller binds new data.
                gridView1.GridControl.DataSource = null;
                gridView1.Columns.Clear();
            }
            catch
            {
                // If clearing the columns throws, this fallback still detaches the data source,
                // but the old columns may stay and be added to below.
                try
                {
                    // İlk seçenek başarısız olursa, sadece veri kaynağını kaldır
                    gridView1.GridControl.DataSource = null;
                }
                catch { }
            }

            // Grid'in mavi arkaplanını engelle
            gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            // With focused and selected row appearance turned off, the colours from
            // gridView1_RowCellStyle stay visible on the focused row too.
            gridView1.OptionsSelection.EnableAppearanceFocusedRow = false;
            gridView1.OptionsSelection.EnableAppearanceHideSelection = false;
            gridView1.OptionsSelection.MultiSelect = false;
            gridView1.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;

            // Dikey çizgileri gizle, Yatay çizgileri göster
            gridView1.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            gridView1.OptionsView.ShowHorizontalLines = DefaultBoolean.True;
            gridView1.OptionsView.ShowGroupPanel = false;
            gridView1.OptionsView.ShowIndicator = false;
            gridView1.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;


            // Yatay çizgi rengini ayarla
            gridView1.Appearance.HorzLine.BackColor = System.Drawing.Color.LightGray;
            // DevExpress applies an appearance property only when its matching Use flag is on, so
            // each colour here is paired with its option.
            gridView1.Appearance.HorzLine.Options.UseBackColor = true;

            // Row separator rengini ayarla
            gridView1.Appearance.RowSeparator.BackColor = System.Drawing.Color.LightGray;
            gridView1.Appearance.RowSeparator.Options.UseBackColor = true;

            // Başlık ve alt panel kenar renklerini ayarla
            gridView1.Appearance.HeaderPanel.BorderColor = System.Drawing.Color.LightGray;
            gridView1.Appearance.HeaderPanel.Options.UseBorderColor = true;

            gridView1.Appearance.FooterPanel.BorderColor = System.Drawing.Color.LightGray;
            gridView1.Appearance.FooterPanel.Options.UseBorderColor = true;

            // Kolon başlıklarını göster
            gridView1.OptionsView.ShowColumnHeaders = true;

            // All columns up to Ay12 share one try block; if something throws partway, the columns
            // already added stay and the rest are skipped.
            try
            {
                // 1. Kalem kolonu
                GridColumn colKalem = new GridColumn();
                colKalem.Caption = "Açıklama";
                // Each FieldName must match a property or column name in the bound data, or the
                // column shows empty cells.
                colKalem.FieldName = "Kalem";
                colKalem.Name = "colKalem";
                colKalem.Visible = true;
                colKalem.VisibleIndex = 0;
                colKalem.Width = 300;
                gridView1.Columns.Add(colKalem);

                // 2. Açılış kolonu
                GridColumn colAcilis = new GridColumn();
                colAcilis.Caption = "Açılış";
                colAcilis.FieldName = "Acilis";
                colAcilis.Name = "colAcilis";
                colAcilis.Visible = true;
                colAcilis.VisibleIndex = 1;
                colAcilis.Width = 100;
                colAcilis.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                colAcilis.DisplayFormat.FormatString = "N2";
                gridView1.Columns.Add(colAcilis);

                // 3-14. Periyod kolonları (Ay1-Ay12 veya Hafta1-Hafta12)
                string periyodText = periyod ?? "Haftalık";
                DateTime baseDate = DateTime.Today;

                for (int i = 1; i <= 12; i++)
                {
                    GridColumn colMonth = new GridColumn();

                    // Header text'i periyoda göre oluştur
                    if (periyodText == "Aylık")
                    {
                        DateTime monthDate = baseDate.AddMonths(i - 1);
                        // Column 1 is the current month and column 12 is eleven months later. The
                        // caption is the Turkish abbreviated month name followed by the year.
                        colMonth.Caption = monthDate.ToString("MMM yyyy", new CultureInfo("tr-TR"));
                    }
                    else
                    {
                        // DayOfWeek counts Sunday as 0, so on a Wednesday (3) the shift is -3 + 1
                        // = -2, giving that week's Monday. Column 2 then starts seven days later,
                        // and so on up to column 12.
                        DateTime weekStart = baseDate.AddDays(-(int)baseDate.DayOfWeek + 1).AddDays((i - 1) * 7);
                        DateTime weekEnd = weekStart.AddDays(6);
                        // The caption spans the start day and the day six days later, written as
                        // day and month, for example "dd.MM/dd.MM" from Monday to Sunday.
                        colMonth.Caption = $"{weekStart:dd.MM}/{weekEnd:dd.MM}";
                    }

                    // Field names stay Ay1 to Ay12 in both modes, so the bound data must fill them
                    // per period, whether months or weeks.
                    colMonth.FieldName = $"Ay{i}";
                    colMonth.Name = $"colAy{i}";
                    colMonth.Visible = true;
                    // Visible indexes run 2 to 13, placed after Kalem (0) and Acilis (1) and
                    // before Toplam (14).
                    colMonth.VisibleIndex = i + 1;
                    colMonth.Width = 100;
                    colMonth.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                    colMonth.DisplayFormat.FormatString = "N2";

                    gridView1.Columns.Add(colMonth);
                }
            }
            catch
            {
                // Kolon oluşturma hataları görmezden gelinir
            }

            // The Toplam column has its own try block, so it is still added when building the
            // period columns failed.
            try
            {
                // 15. Toplam kolonu
                GridColumn colToplam = new GridColumn();
                colToplam.Caption = "Toplam (Total)";
                colToplam.DisplayFormat.FormatString = "N2";
                colToplam.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                // "Toplam" is the field name that gridView1_RowCellStyle checks to make cells bold
                // and darker.
                colToplam.FieldName = "Toplam";
                colToplam.Name = "colToplam";
                colToplam.Visible = true;
                colToplam.VisibleIndex = 14;
                colToplam.Width = 120;
                gridView1.Columns.Add(colToplam);
            }
            catch
            {
                // Toplam kolonu oluşturma hatası
            }
        }

        #endregion
    }
}
