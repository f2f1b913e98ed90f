/*
 * Turns restaurant bills closed inside a time window into end-of-day PDF reports. The public entry
 * points check the date strings, pick the newest stored DevExpress layout for a given module, bind
 * a freshly built DataSet to it and export PDF bytes. Each failure is reported as a message
 * through an out parameter and also logged, and any failure while logging is swallowed. The
 * private helpers work on that data. They split each non-cancelled bill into one row per payment
 * kind, look up tables and payment types, find bills made only of free items, total rows by
 * summary type in a fixed order and derive a grouping label from the payment description.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UI.CrossTab;
using ErpEntityLibrary;
using RenraLix.Utilities;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Restoran sipariş / gün sonu yardımcı metodları
    /// </summary>
    public static partial class RestaurantOrderHelper
    {
        /// <summary>Restaurant Gün Sonu Detay — <c>ReportsLayout.Modul</c></summary>
        public const int ModulGunSonuDetay = 45;

        /// <summary>Restaurant Gün Sonu Detay Özet Masa</summary>
        public const int ModulGunSonuOzet = 46;

        /// <summary>Restaurant gün sonu rapor şablonu — <c>ReportsLayout.Tur</c></summary>
        public const int TurGunSonu = 5;

        /// <summary>
        /// Gün sonu PDF istekleri için tipik <c>baslangic</c> / <c>bitis</c> doğrulaması.
        /// </summary>
        public static bool TryParseGunSonuTarihAraligi(string baslangic, string bitis, out DateTime dtBas, out DateTime dtBit, out string errorMessage)
        {
            // The out values are set first, so on every false return the caller gets default dates
            // and only errorMessage tells what failed.
            dtBas = default;
            dtBit = default;
            errorMessage = null;
            // Text that is empty or only whitespace counts as missing, so an argument like "  "
            // fails here and not at the parse step.
            if (string.IsNullOrWhiteSpace(baslangic) || string.IsNullOrWhiteSpace(bitis))
            {
                errorMessage = "baslangic ve bitis zorunludur.";
                return false;
            }
            // The invariant culture with RoundtripKind is tried first, so ISO 8601 text keeps its
            // UTC or offset kind. Only if that fails is the current culture used, and the second
            // TryParse then overwrites dtBas.
            if (!DateTime.TryParse(baslangic, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dtBas)
                && !DateTime.TryParse(baslangic, out dtBas))
            {
                errorMessage = "baslangic geçerli bir tarih formatında olmalıdır.";
                return false;
            }

            // Same two-step parse for the end value, done only after the start has parsed, so at
            // most one error message is ever produced.
            if (!DateTime.TryParse(bitis, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dtBit)
                && !DateTime.TryParse(bitis, out dtBit))
            {
                errorMessage = "bitis geçerli bir tarih formatında olmalıdır.";
                return false;
            }

            return true;
        }

        // Restaurant Gün Sonu PDF
        public static bool TryExportGunSonuPdf(
            Erp_EntitiyEntities erp,
            Kullanicilar user,
            string sirketKodu,
            DateTime baslangic,
            DateTime bitis,
            int reportsLayoutModul,
            out byte[] pdfBytes,
            out string errorMessage)
        {
            pdfBytes = null;
            errorMessage = null;
            // Several layouts can match one Tur/Modul pair, and the one with the highest ID wins.
            // With IDs 12 and 30 for module 45, the layout with ID 30 is used.
            var layout = erp.ReportsLayout
                .Where(r => r.Tur == TurGunSonu && r.Modul == reportsLayoutModul)
                .OrderByDescending(r => r.ID)
                .FirstOrDefault();
            // A row whose Report bytes are null or zero-length is handled like a missing row,
            // because FromStream would have nothing to load.
            if (layout == null || layout.Report == null || layout.Report.Length == 0)
            {
                errorMessage = "Restaurant gün sonu rapor şablonu bulunamadı veya boş (ReportsLayout Tur=5 Modul=" + reportsLayoutModul + ").";
                // The log call sits in its own empty catch, so a failure to write the log cannot
                // replace the message already in errorMessage.
                try { Utilities.Erp.HataLoguEkle(user, erp, "Restaurant GunSonu PDF", errorMessage); } catch { }
                return false;
            }

            DataSet ds;
            try
            {
                // The data is built before the layout is read, so a data failure returns without
                // ever deserializing the template.
                ds = BuildGunSonuReportDataSet(erp, baslangic, bitis);
            }
            catch (Exception ex)
            {
                errorMessage = "Gün sonu verisi oluşturulurken hata: " + ex.Message;
                try { Utilities.Erp.HataLoguEkle(user, erp, "Restaurant GunSonu PDF", ex.ToString()); } catch { }
                return false;
            }

            XtraReport report;
            try
            {
                // The stored layout bytes are read through a MemoryStream that is disposed once
                // FromStream returns.
                using (var ms = new MemoryStream(layout.Report))
                    report = XtraReport.FromStream(ms, true);
            }
            catch (Exception ex)
            {
                errorMessage = "Rapor şablonu yüklenemedi: " + ex.Message;
                try { Utilities.Erp.HataLoguEkle(user, erp, "Restaurant GunSonu PDF", ex.ToString()); } catch { }
                return false;
            }

            // The whole DataSet becomes the report's source, and each band or cross tab picks its
            // tables by the names stored in the layout.
            report.DataSource = ds;

            // Only the detail module (45) has its cross tab rebound. The summary module (46)
            // renders its layout as stored.
            if (reportsLayoutModul == ModulGunSonuDetay)
            {
                ConfigureDetayKapanisTipiCrossTab(report);
            }

            try
            {
                using (var docMs = new MemoryStream())
                {
                    // The PDF is written to memory, and ToArray copies the bytes out before the
                    // stream is disposed at the end of the using block.
                    report.ExportToPdf(docMs);
                    pdfBytes = docMs.ToArray();
                    return true;
                }
            }
            catch (Exception ex)
            {
                errorMessage = "PDF oluşturulurken hata: " + ex.Message;
                try { Utilities.Erp.HataLoguEkle(user, erp, "Restaurant GunSonu PDF", ex.ToString()); } catch { }
                return false;
            }
        }

        /// <summary>
        /// Within each bill, identified by the Id column, only the first row keeps its cash and
        /// card amounts and its closing type. Every later row gets 0, so the bill's totals are
        /// counted once when rows are summed. Example: bill 7 on three rows, each with
        /// OdemeTutariNakit 100, ends as 100, 0, 0, which sums to 100. A null table or one without
        /// an Id column is left untouched.
        /// </summary>
        private static void TekillestirDetayOdemeAlanlari(DataTable tablo)
        {
            if (tablo == null || !tablo.Columns.Contains("Id"))
                return;

            var odemeKolonlari = new[] { "OdemeTutariNakit", "OdemeTutariKart" };
            bool odemeTipKolonuVar = tablo.Columns.Contains("KapanisOdemeTipi");

            // GroupBy keeps rows in table order inside each group, so "first" means the earliest
            // row of that bill in the table. Convert.ToInt32 throws if an Id cell is DBNull.
            foreach (var adisyonSatirlari in tablo.AsEnumerable().GroupBy(r => Convert.ToInt32(r["Id"])))
            {
                bool ilkSatir = true;
                foreach (var satir in adisyonSatirlari)
                {
                    if (ilkSatir)
                    {
                        ilkSatir = false;
                        continue;
                    }

                    foreach (var kolon in odemeKolonlari)
                    {
                        // Each payment column is checked separately, so a table that has only one
                        // of the two still gets that one zeroed.
                        if (tablo.Columns.Contains(kolon))
                            satir[kolon] = 0m;
                    }

                    if (odemeTipKolonuVar)
                        satir["KapanisOdemeTipi"] = 0;
                }
            }
        }

        /// <summary>
        /// The exclusion list must not be null, because Contains is part of the query. Bills on
        /// that list get no rows at all.
        /// </summary>
        private static DataTable BuildOdemeDetayTable(
            Erp_EntitiyEntities erp,
            DateTime baslangic,
            DateTime bitis,
            List<int> haricTutulacakAdisyonIdler)
        {
            var table = CreateOdemeDetaySchema();

            // Both ends of the closing-time window are inclusive. IptalEdildi != true also keeps
            // bills whose flag is null. ToList runs the query once, and everything after it works
            // in memory.
            var adisyonlar = erp.RestaurantAdisyonlar
                .Where(adisyon => adisyon.KapanisZaman >= baslangic &&
                                  adisyon.KapanisZaman <= bitis &&
                                  adisyon.IptalEdildi != true &&
                                  !haricTutulacakAdisyonIdler.Contains(adisyon.Id))
                .Select(adisyon => new
                {
                    adisyon.Id,
                    adisyon.MasaId,
                    adisyon.Aciklama,
                    adisyon.AcilisZaman,
                    adisyon.AdisyonAcanKullaniciAdi,
                    adisyon.KisiSayisi,
                    adisyon.OdemeTutari,
                    adisyon.KapanisOdemeTipi,
                    adisyon.OdemeTutariDiger,
                    adisyon.OdemeTutariNakit,
                    adisyon.OdemeTutariKart,
                    adisyon.EAdsiyonNo,
                    adisyon.OkcSeriNo,
                    adisyon.RestOdemeTipId
                })
                .ToList();

            var masaIdleri = adisyonlar
                .Where(x => x.MasaId.HasValue)
                .Select(x => x.MasaId.Value)
                .Distinct()
                .ToList();

            // Tables and payment types are each loaded with one query over the distinct IDs, so
            // looking them up per bill needs no further database calls.
            var masaMap = erp.RestaurantMasalar
                .Where(x => masaIdleri.Contains(x.Id))
                .Select(x => new { x.Id, x.Adi, x.No })
                .ToList()
                .ToDictionary(x => x.Id, x => x);

            var odemeTipIdleri = adisyonlar
                .Where(x => x.RestOdemeTipId.HasValue)
                .Select(x => x.RestOdemeTipId.Value)
                .Distinct()
                .ToList();

            var odemeTipMap = erp.RestaurantOdemeTipleri
                .Where(x => odemeTipIdleri.Contains(x.Id))
                .Select(x => new OdemeTipDetay
                {
                    Id = x.Id,
                    Aciklama = x.Aciklama,
                    PosKodu = x.PosKodu,
                    VirmanCariKodu = x.VirmanCariKodu,
                    OkcSeriNo = x.OkcSeriNo
                })
                .ToList()
                .ToDictionary(x => x.Id, x => x);

            foreach (var adisyon in adisyonlar)
            {
                // A bill with no table, or one whose table was not found, gets an empty table name
                // and code, and MasaId becomes 0 later in FillOdemeDetayRow.
                var masa = adisyon.MasaId.HasValue && masaMap.ContainsKey(adisyon.MasaId.Value)
                    ? masaMap[adisyon.MasaId.Value]
                    : null;
                var odemeTipi = adisyon.RestOdemeTipId.HasValue && odemeTipMap.ContainsKey(adisyon.RestOdemeTipId.Value)
                    ? odemeTipMap[adisyon.RestOdemeTipId.Value]
                    : null;

                // Null amounts count as zero, so they produce no row of their own.
                decimal nakit = adisyon.OdemeTutariNakit ?? 0;
                decimal kart = adisyon.OdemeTutariKart ?? 0;
                decimal diger = adisyon.OdemeTutariDiger ?? 0;
                var kapanisOdemeTipi = Convert.ToInt32(adisyon.KapanisOdemeTipi);
                // A bill counts as a paket transfer if its closing type is 5 or if its payment
                // type's description contains "paket" in any case.
                var isPaketVirmanyleKapanmis = kapanisOdemeTipi == 5 ||
                    (odemeTipi != null && !string.IsNullOrWhiteSpace(odemeTipi.Aciklama) &&
                     odemeTipi.Aciklama.IndexOf("paket", StringComparison.OrdinalIgnoreCase) >= 0);

                // Paket virmanıyla kapanan adisyonda kart alanındaki tutar diğer ödeme olarak gösterilir.
                if (isPaketVirmanyleKapanmis && kart > 0m && diger <= 0m)
                {
                    // Example: kart 150, diger 0 moves to kart 0, diger 150, so only an "other"
                    // row is written. If diger is already positive, the card amount stays as it
                    // is.
                    diger = kart;
                    kart = 0m;
                }

                // Each positive amount gives its own row with the same bill Id. A bill paid 60
                // cash and 40 card yields two rows, each holding only its own amount in its own
                // column.
                if (nakit > 0)
                {
                    // Cash rows always have closing type 1 and summary "Nakit", and they carry no
                    // POS, transfer-account or payment-type serial data.
                    var nakitRow = table.NewRow();
                    FillOdemeDetayRow(nakitRow,
                        masa?.Adi,
                        masa != null ? masa.No.ToString() : string.Empty,
                        adisyon.MasaId,
                        adisyon.Id,
                        adisyon.Aciklama,
                        adisyon.AcilisZaman,
                        adisyon.AdisyonAcanKullaniciAdi,
                        adisyon.KisiSayisi,
                        nakit,
                        "Nakit",
                        null,
                        null,
                        null,
                        1,
                        "Nakit",
                        0m,
                        nakit,
                        0m,
                        adisyon.EAdsiyonNo,
                        adisyon.OkcSeriNo);
                    table.Rows.Add(nakitRow);
                }

                if (kart > 0)
                {
                    // Card rows take their description and serial number from the payment type
                    // when it has them. Otherwise they use "Kart" and the bill's own serial
                    // number.
                    var kartRow = table.NewRow();
                    FillOdemeDetayRow(kartRow,
                        masa?.Adi,
                        masa != null ? masa.No.ToString() : string.Empty,
                        adisyon.MasaId,
                        adisyon.Id,
                        adisyon.Aciklama,
                        adisyon.AcilisZaman,
                        adisyon.AdisyonAcanKullaniciAdi,
                        adisyon.KisiSayisi,
                        kart,
                        odemeTipi != null && !string.IsNullOrWhiteSpace(odemeTipi.Aciklama) ? odemeTipi.Aciklama : "Kart",
                        odemeTipi != null ? odemeTipi.PosKodu : null,
                        odemeTipi != null ? odemeTipi.VirmanCariKodu : null,
                        odemeTipi != null && !string.IsNullOrWhiteSpace(odemeTipi.OkcSeriNo)
                            ? odemeTipi.OkcSeriNo
                            : adisyon.OkcSeriNo,
                        2,
                        "Kart",
                        0m,
                        0m,
                        kart,
                        adisyon.EAdsiyonNo,
                        adisyon.OkcSeriNo);
                    table.Rows.Add(kartRow);
                }

                if (diger > 0)
                {
                    // Other-payment rows get closing type 5. Their description is "Paket Virmanı"
                    // for paket bills, otherwise the payment type's description or "Diger Odeme".
                    var digerRow = table.NewRow();
                    FillOdemeDetayRow(digerRow,
                        masa?.Adi,
                        masa != null ? masa.No.ToString() : string.Empty,
                        adisyon.MasaId,
                        adisyon.Id,
                        adisyon.Aciklama,
                        adisyon.AcilisZaman,
                        adisyon.AdisyonAcanKullaniciAdi,
                        adisyon.KisiSayisi,
                        diger,
                        isPaketVirmanyleKapanmis ? "Paket Virmanı" : odemeTipi != null && !string.IsNullOrWhiteSpace(odemeTipi.Aciklama) ? odemeTipi.Aciklama : "Diger Odeme",
                        odemeTipi != null ? odemeTipi.PosKodu : null,
                        odemeTipi != null ? odemeTipi.VirmanCariKodu : null,
                        odemeTipi != null ? odemeTipi.OkcSeriNo : null,
                        5,
                        GetOzetOdemeTipiForDigerOdeme(isPaketVirmanyleKapanmis, odemeTipi),
                        diger,
                        0m,
                        0m,
                        adisyon.EAdsiyonNo,
                        adisyon.OkcSeriNo);
                    table.Rows.Add(digerRow);
                }

                // A bill with no positive amount still gets one row, with the bill total and its
                // own closing type (null converts to 0). Its summary type is "Cari", which
                // BuildOdemeOzetTable does not sum.
                if (nakit <= 0 && kart <= 0 && diger <= 0)
                {
                    var satirsizRow = table.NewRow();
                    FillOdemeDetayRow(satirsizRow,
                        masa?.Adi,
                        masa != null ? masa.No.ToString() : string.Empty,
                        adisyon.MasaId,
                        adisyon.Id,
                        adisyon.Aciklama,
                        adisyon.AcilisZaman,
                        adisyon.AdisyonAcanKullaniciAdi,
                        adisyon.KisiSayisi,
                        adisyon.OdemeTutari ?? 0,
                        Convert.ToInt32(adisyon.KapanisOdemeTipi) == 4 ? "Serbest Odeme" : "Odeme Yok",
                        null,
                        null,
                        adisyon.OkcSeriNo,
                        Convert.ToInt32(adisyon.KapanisOdemeTipi),
                        "Cari",
                        0m,
                        0m,
                        0m,
                        adisyon.EAdsiyonNo,
                        adisyon.OkcSeriNo);
                    table.Rows.Add(satirsizRow);
                }
            }

            return table;
        }

        /// <summary>
        /// Returns the IDs of bills in the same window where no detail line has Genel above 0 and
        /// at least one line is flagged as free or has free-item wording in its note or feature
        /// text. Bills with no detail lines never appear, so they are never excluded.
        /// </summary>
        private static List<int> GetHaricTutulacakAdisyonIdler(Erp_EntitiyEntities erp, DateTime baslangic, DateTime bitis)
        {
            var adisyonDetaylar = erp.RestaurantAdisyonlar
                .SelectMany(
                    adisyon => erp.RestaurantAdisyonDetay.Where(d => d.AdisyonId == adisyon.Id),
                    (adisyon, detay) => new { adisyon, detay })
                .Where(x =>
                    x.adisyon.KapanisZaman >= baslangic &&
                    x.adisyon.KapanisZaman <= bitis &&
                    x.adisyon.IptalEdildi != true)
                .Select(x => new
                {
                    AdisyonId = x.detay.AdisyonId,
                    IkramEdildi = x.detay.IkramEdildi,
                    Genel = x.detay.Genel,
                    IkramNotu = x.detay.IkramNotu,
                    OzellikAciklama = x.detay.OzellikAciklama
                })
                .ToList();

            // Grouping and text matching run in memory after ToList, because ContainsOdenmezMetni
            // cannot be translated into SQL.
            return adisyonDetaylar
                .GroupBy(x => x.AdisyonId)
                .Where(grup =>
                    !grup.Any(x => (x.Genel ?? 0) > 0) &&
                    grup.Any(x => x.IkramEdildi == true || ContainsOdenmezMetni(x.IkramNotu) || ContainsOdenmezMetni(x.OzellikAciklama)))
                .Where(grup => grup.Key.HasValue)
                .Select(grup => grup.Key.Value)
                .ToList();
        }

        /// <summary>
        /// OrdinalIgnoreCase folds case but not accents, so both the accented and unaccented
        /// spellings are searched. A null or blank value never matches.
        /// </summary>
        private static bool ContainsOdenmezMetni(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;

            return value.IndexOf("ödenmez", StringComparison.OrdinalIgnoreCase) >= 0 ||
                   value.IndexOf("odenmez", StringComparison.OrdinalIgnoreCase) >= 0 ||
                   value.IndexOf("ikram", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Each column name here must match what FillOdemeDetayRow writes and the field names the
        /// report layout binds to. Renaming one breaks that binding without any error.
        /// </summary>
        private static DataTable CreateOdemeDetaySchema()
        {
            var table = new DataTable();
            table.Columns.Add("MasaAdi", typeof(string));
            table.Columns.Add("MasaKodu", typeof(string));
            table.Columns.Add("MasaId", typeof(int));
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Aciklama", typeof(string));
            table.Columns.Add("AcilisZaman", typeof(DateTime));
            table.Columns.Add("AdisyonAcanKullaniciAdi", typeof(string));
            table.Columns.Add("KisiSayisi", typeof(int));
            table.Columns.Add("OdemeTutari", typeof(decimal));
            table.Columns.Add("OdemeAciklamasi", typeof(string));
            table.Columns.Add("OzetOdemeTipi", typeof(string));
            table.Columns.Add("OkcBankaGrubu", typeof(string));
            table.Columns.Add("KapanisOdemeTipiAdi", typeof(string));
            table.Columns.Add("OdemePosKodu", typeof(string));
            table.Columns.Add("OdemeVirmanCari", typeof(string));
            table.Columns.Add("OdemeOkcSeriNo", typeof(string));
            table.Columns.Add("KapanisOdemeTipi", typeof(int));
            table.Columns.Add("OdemeTutariDiger", typeof(decimal));
            table.Columns.Add("OdemeTutariNakit", typeof(decimal));
            table.Columns.Add("OdemeTutariKart", typeof(decimal));
            table.Columns.Add("EAdsiyonNo", typeof(string));
            table.Columns.Add("OkcSeriNo", typeof(string));
            return table;
        }

        /// <summary>
        /// Null inputs become an empty string, 0 or DateTime.MinValue, so none of these cells is
        /// left as DBNull. KapanisOdemeTipiAdi always repeats the payment description.
        /// </summary>
        private static void FillOdemeDetayRow(
            DataRow row,
            string masaAdi,
            string masaKodu,
            int? masaId,
            int adisyonId,
            string aciklama,
            DateTime? acilisZaman,
            string acanKullaniciAdi,
            int? kisiSayisi,
            decimal odemeTutari,
            string odemeAciklamasi,
            string odemePosKodu,
            string odemeVirmanCari,
            string odemeOkcSeriNo,
            int kapanisOdemeTipi,
            string ozetOdemeTipi,
            decimal odemeTutariDiger,
            decimal odemeTutariNakit,
            decimal odemeTutariKart,
            string eAdisyonNo,
            string okcSeriNo)
        {
            row["MasaAdi"] = masaAdi ?? string.Empty;
            row["MasaKodu"] = masaKodu ?? string.Empty;
            row["MasaId"] = masaId ?? 0;
            row["Id"] = adisyonId;
            row["Aciklama"] = aciklama ?? string.Empty;
            row["AcilisZaman"] = acilisZaman ?? DateTime.MinValue;
            row["AdisyonAcanKullaniciAdi"] = acanKullaniciAdi ?? string.Empty;
            row["KisiSayisi"] = kisiSayisi ?? 0;
            row["OdemeTutari"] = odemeTutari;
            row["OdemeAciklamasi"] = odemeAciklamasi ?? string.Empty;
            row["OzetOdemeTipi"] = ozetOdemeTipi ?? string.Empty;
            // The grouping label is derived from the raw description and summary type, before
            // either is replaced by an empty string.
            row["OkcBankaGrubu"] = GetOkcBankaGrubu(odemeAciklamasi, ozetOdemeTipi);
            row["KapanisOdemeTipiAdi"] = odemeAciklamasi ?? string.Empty;
            row["OdemePosKodu"] = odemePosKodu ?? string.Empty;
            row["OdemeVirmanCari"] = odemeVirmanCari ?? string.Empty;
            row["OdemeOkcSeriNo"] = odemeOkcSeriNo ?? string.Empty;
            row["KapanisOdemeTipi"] = kapanisOdemeTipi;
            row["OdemeTutariDiger"] = odemeTutariDiger;
            row["OdemeTutariNakit"] = odemeTutariNakit;
            row["OdemeTutariKart"] = odemeTutariKart;
            row["EAdsiyonNo"] = eAdisyonNo ?? string.Empty;
            row["OkcSeriNo"] = okcSeriNo ?? string.Empty;
        }

        /// <summary>
        /// Always returns exactly four rows in Sira order, even with no data. A type with no
        /// matching rows gets a total of 0, and a table missing either column gives four zeros.
        /// </summary>
        private static DataTable BuildOdemeOzetTable(DataTable odemeDetayTable)
        {
            var table = new DataTable();
            table.Columns.Add("Sira", typeof(int));
            table.Columns.Add("OzetOdemeTipi", typeof(string));
            table.Columns.Add("OdemeTutari", typeof(decimal));

            var tipler = new[]
            {
                new { Sira = 1, Tip = "Kart" },
                new { Sira = 2, Tip = "Nakit" },
                new { Sira = 3, Tip = "Paket Virmanı" },
                new { Sira = 4, Tip = "Özel Masa" }
            };

            foreach (var tip in tipler)
            {
                decimal toplam = 0;
                if (odemeDetayTable != null && odemeDetayTable.Columns.Contains("OzetOdemeTipi") && odemeDetayTable.Columns.Contains("OdemeTutari"))
                {
                    // The match is case-sensitive and ordinal, so only rows whose summary is
                    // exactly one of the four labels count. Example: rows Kart 40, Kart 60 and
                    // Cari 25 give Kart 100, and Cari is ignored.
                    toplam = odemeDetayTable.AsEnumerable()
                        .Where(r => string.Equals(Convert.ToString(r["OzetOdemeTipi"]), tip.Tip, StringComparison.Ordinal))
                        .Sum(r => r.Field<decimal?>("OdemeTutari") ?? 0);
                }

                var row = table.NewRow();
                row["Sira"] = tip.Sira;
                row["OzetOdemeTipi"] = tip.Tip;
                row["OdemeTutari"] = toplam;
                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// Non-paket bills always map to "Özel Masa". For a paket bill, a payment type with any
        /// other non-empty description also maps to "Özel Masa". So closing type 5 with a type
        /// described as "Paket Servis" gives "Özel Masa", while a missing type or a blank
        /// description gives "Paket Virmanı".
        /// </summary>
        private static string GetOzetOdemeTipiForDigerOdeme(bool isPaketVirmanyleKapanmis, OdemeTipDetay odemeTipi)
        {
            if (!isPaketVirmanyleKapanmis)
                return "Özel Masa";

            return odemeTipi != null && !string.IsNullOrWhiteSpace(odemeTipi.Aciklama) &&
                   !string.Equals(odemeTipi.Aciklama, "Paket Virmanı", StringComparison.OrdinalIgnoreCase)
                ? "Özel Masa"
                : "Paket Virmanı";
        }

        private static string GetOkcBankaGrubu(string odemeAciklamasi, string ozetOdemeTipi)
        {
            // ToUpperInvariant turns "i" into "I", not the dotted capital, so each fragment below
            // is checked in both dotted and undotted spellings.
            var odemeAciklamasiNormalize = (odemeAciklamasi ?? string.Empty).Trim().ToUpperInvariant();

            // A blank description falls back to the summary type itself, for example "Nakit" stays
            // "Nakit".
            if (string.IsNullOrEmpty(odemeAciklamasiNormalize))
                return ozetOdemeTipi ?? string.Empty;

            // The bank fragments are checked in this order, and the first one found decides the
            // label, even if the description contains more than one.
            if (odemeAciklamasiNormalize.Contains("ZİRAAT") || odemeAciklamasiNormalize.Contains("ZIRAAT"))
                return "ZİRAAT";

            if (odemeAciklamasiNormalize.Contains("YAPI KREDİ") || odemeAciklamasiNormalize.Contains("YAPI KREDI"))
                return "YAPI KREDİ";

            if (odemeAciklamasiNormalize.Contains("VAKIF"))
                return "VAKIFBANK";

            if (odemeAciklamasiNormalize.Contains("NAKIT") || odemeAciklamasiNormalize.Contains("NAKİT"))
                return "NAKİT";

            // The summary type is checked only after every description fragment has failed to
            // match. Example: a card row with description "Kart" matches nothing, is not paket or
            // Özel Masa, and returns "Kart".
            if (string.Equals(ozetOdemeTipi, "Paket Virmanı", StringComparison.OrdinalIgnoreCase))
                return "PAKET VİRMANI";

            if (string.Equals(ozetOdemeTipi, "Özel Masa", StringComparison.OrdinalIgnoreCase))
                return "ÖZEL MASA";

            return odemeAciklamasi ?? string.Empty;
        }

        /// <summary>
        /// Looks up the cross tab by its layout name "crossTab9". Any data field bound to
        /// KapanisOdemeTipi is pointed at KapanisOdemeTipiDetay instead. A layout without that
        /// control is left unchanged.
        /// </summary>
        private static void ConfigureDetayKapanisTipiCrossTab(XtraReport report)
        {
            if (report == null)
                return;

            var crossTab = FindReportControl<XRCrossTab>(report, "crossTab9");
            if (crossTab == null)
                return;

            foreach (CrossTabDataField field in crossTab.DataFields)
            {
                if (string.Equals(field.FieldName, "KapanisOdemeTipi", StringComparison.Ordinal))
                    field.FieldName = "KapanisOdemeTipiDetay";
            }
        }

        /// <summary>
        /// Bands are searched in collection order, and the first control found with the given name
        /// and type is returned. If no band has it, the result is null.
        /// </summary>
        private static T FindReportControl<T>(XtraReport report, string controlName) where T : XRControl
        {
            foreach (Band band in report.Bands)
            {
                var found = FindControlRecursive<T>(band.Controls, controlName);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// In-memory copy of the payment-type fields that the detail rows need, keyed by Id in the
        /// lookup dictionary.
        /// </summary>
        private class OdemeTipDetay
        {
            public int Id { get; set; }
            public string Aciklama { get; set; }
            public string PosKodu { get; set; }
            public string VirmanCariKodu { get; set; }
            public string OkcSeriNo { get; set; }
        }
    }
}
