/*
 * Creates or updates a sales contract from a quote inside one database transaction, and holds
 * static helpers that bind a quote DataSet to an XtraReport and its subreports and find report
 * design files. The endpoint authenticates, loads the quote, checks the contract number and that
 * the payment plan sums to the quote's currency total, then saves the contract header first so its
 * Id can key the line and plan rows. When an existing contract is sent again, lines are matched by
 * material and plan rows by installment number, so they are updated instead of duplicated.
 * ApplyTeklifDataSourceToReport walks every control through EnumerateAllControls, loads file-based
 * subreports through ResolveSubreportPath and strips the calculated fields listed in
 * TeklifDatasetOverrideCalculatedFields.
 */
using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Teklif; // PostTeklifdenSozlesmeOlusturRequest
using System.Data.Entity;

namespace RenraLix.Controllers
{
    public partial class TeklifController : ApiController
    {
        /// <summary>
        /// Returns Ok with the contract Id, or BadRequest when authentication fails, the quote is
        /// missing, the number is taken, the plan total differs or the contract to update is not
        /// found. Each early return leaves the transaction uncommitted.
        /// </summary>
        public IHttpActionResult PostTeklifdenSozlesmeOlustur(
    PostTeklifdenSozlesmeOlusturRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return BadRequest(authResult.ErrorMessage);

            // The using blocks dispose the transaction, the context and ErpSistem in reverse
            // order. A return before Commit disposes the transaction without committing, so rows
            // saved by earlier SaveChanges calls are rolled back.
            using (authResult.ErpSistem)
            using (var db = authResult.Erp)
            using (var tx = db.Database.BeginTransaction())
            {

                // 1) Teklif ve detayları al
                var teklif = db.Teklifler.FirstOrDefault(t => t.TeklifId == request.TeklifId && t.SirketKodu == authResult.Company.SirketKodu);
                var teklifDetaylari = db.TeklifDetaylari.Where(x => x.TeklifId == request.TeklifId).ToList();
                if (teklif == null)
                    return BadRequest("Teklif bulunamadı.");
                // The duplicate-number check skips the contract being updated (Id > 0), so
                // resending that contract's own number is accepted. An empty
                // SozlesmeNo only matches a stored contract with an empty number.
                if (db.SatisSozlesmeleri.Any(x => x.SirketKodu == authResult.SirketKodu && x.No == request.SozlesmeNo && x.Id != request.Id))
                    return BadRequest("Bulunan sözleşme numarasını tekrar ekleyemezsiniz.");
                // 2) Ödeme planı toplamı = Teklif toplamı?
                decimal planToplam = request.OdemePlanlari.Sum(x => x.DovizTutar);
                // A quote with no currency total counts as 0. Example: plan rows of 1000.00 and
                // 999.995 sum to 1999.995, which is 0.005 from a total of 2000 and passes, while
                // 1999.98 is 0.02 off and is rejected.
                decimal teklifToplam = teklif.DovizGenelToplam ?? 0;

                // İpucu: kuruş hatalarına karşı 0.01 tolerans bırak
                if (Math.Abs(planToplam - teklifToplam) > 0.01m)
                    return BadRequest($"Ödeme planı toplamı ({planToplam:N2}) ile teklif toplamı ({teklifToplam:N2}) uyuşmuyor.");

                // 3) Sözleşme kartını oluştur

                SatisSozlesmeleri satisSozlesmesi = null;
                // Id > 0 selects update mode. The contract must belong to the caller's company, so
                // an Id from another company is reported as not found. Durumu and DurumYazi are
                // set only for new contracts, so an update keeps the stored status.
                if (request.Id > 0)
                {
                    satisSozlesmesi = db.SatisSozlesmeleri.FirstOrDefault(x => x.Id == request.Id && x.SirketKodu == authResult.Company.SirketKodu);
                    if (satisSozlesmesi == null)
                        return BadRequest("Güncellenecek sözleşme bulunamadı.");
                }
                else
                {
                    satisSozlesmesi = new SatisSozlesmeleri();
                    satisSozlesmesi.SirketKodu = authResult.Company.SirketKodu;
                    satisSozlesmesi.Durumu = 0; // Bekliyor
                    satisSozlesmesi.DurumYazi = "Yeni Eklendi"; // Bekliyor
                }
                var fisNoIsmi = request.SozlesmeNo;
                // fisNoMi keeps the number exactly as requested, so the step after the first save
                // can tell whether a number was generated.
                var fisNoMi = request.SozlesmeNo;
                if (string.IsNullOrWhiteSpace(fisNoIsmi))
                {
                    // A blank number gets a GUID so the header can be saved before its Id is
                    // known. After saving it is replaced by the Id padded to eight digits, e.g. Id
                    // 125 becomes "00000125".
                    fisNoIsmi = Guid.NewGuid().ToString();
                }
                satisSozlesmesi.No = fisNoIsmi;
                satisSozlesmesi.Tarih = request.SozlesmeTarihi; // Sözleşme tarihi (istek olarak geliyor)
                satisSozlesmesi.Aciklama = request.Aciklama;
                // The customer is looked up within the caller's company. If none is found, CariId
                // is still copied from the quote but the name and contact fields become empty
                // strings.
                var cari = db.Cariler.FirstOrDefault(c => c.CariId == teklif.CariId && c.SirketKodu == authResult.Company.SirketKodu);
                satisSozlesmesi.CariId = teklif.CariId;
                satisSozlesmesi.CariAdi = cari?.Adi ?? "";
                satisSozlesmesi.Tel = cari?.Tel1 ?? "";
                satisSozlesmesi.IkemetgahAdres = cari?.Adres ?? "";
                satisSozlesmesi.Email = cari?.Email ?? "";
                satisSozlesmesi.Meslek = cari?.SahisMeslek ?? "";
                satisSozlesmesi.VadeliTutarToplami = request.OdemePlanlari?.Sum(x => x.DovizTutar) ?? 0m;
                // TaksitSayisi is the number of plan rows sent, and TaksitBaslangici is the Vade
                // of the first row in request order, not the earliest date.
                satisSozlesmesi.TaksitSayisi = request.OdemePlanlari.Count; // İstek olarak gelen taksit sayısı
                satisSozlesmesi.TeklifId = request.TeklifId;
                satisSozlesmesi.TaksitBaslangici = request.OdemePlanlari.FirstOrDefault()?.Vade;
                // 4) Masterı kaydet, Id al

                if (request.Id <= 0)
                    db.SatisSozlesmeleri.Add(satisSozlesmesi);
                // For a new contract, the Id that the padded number, the lines and the plan rows
                // use is read after this save.
                db.SaveChanges();

                // The padded number is set on the tracked entity and written by the save that
                // follows the line loop.
                if (string.IsNullOrWhiteSpace(fisNoMi))
                    satisSozlesmesi.No = satisSozlesmesi.Id.ToString().PadLeft(8, '0');

                // 5) Detayları kaydet (TeklifDetaylari → SatisSozlesmeDetaylari)

                foreach (var item in teklifDetaylari)
                {

                    // Önce DB'ye kayıtlı mı?
                    var mevcut = db.SatisSozlesmeDetaylari.FirstOrDefault(x =>
    x.SozlesmeId == satisSozlesmesi.Id &&
    x.MalzemeId == item.MalzemeId
);

                    // A line is matched by contract Id and material Id, so an existing contract's
                    // row for the same material is overwritten with the quote's current values.
                    SatisSozlesmeDetaylari det;
                    if (mevcut != null)
                    {
                        det = mevcut; // upgrade: update existing row
                    }
                    else
                    {
                        det = new SatisSozlesmeDetaylari();
                        det.SozlesmeId = satisSozlesmesi.Id;
                        det.MalzemeId = item.MalzemeId;
                        db.SatisSozlesmeDetaylari.Add(det);
                    }

                    // Ortak alanları set et (hem insert hem update)
                    det.Miktar = item.Miktar;
                    det.Tutar = item.GenelTutar;

                    // Defaults used when the quote line has no foreign currency: type 1, rate 1
                    // and the line's general amount.
                    var kurHer = 1m;
                    var dovizTur = 1;
                    var dovizliTutar = 0m;
                    // Currency type null, 0 or 1 is treated as type 1. Any other type takes the
                    // line's own rate (1 if missing) and its currency total (0 if missing).
                    if (item.DovizTuru == null || item.DovizTuru == 0 || item.DovizTuru == 1)
                    {
                        dovizTur = 1;
                        kurHer = 1;
                        dovizliTutar = item.GenelTutar.GetValueOrDefault();
                    }
                    else
                    {
                        dovizTur = item.DovizTuru.GetValueOrDefault(1);
                        kurHer = item.DovizKuru.GetValueOrDefault(1);
                        dovizliTutar = item.DovizGenelTutar.GetValueOrDefault();
                    }


                    det.DovizKuru = kurHer;
                    det.DovizTuru = dovizTur;
                    det.DovizliTutar = dovizliTutar;
                    // Unit price is the currency amount divided by quantity, and 0 when quantity
                    // is null or not positive, so no division by zero occurs. Example: currency
                    // total 100 and quantity 4 give 25.
                    det.DovizliFiyat = item.Miktar != null && item.Miktar > 0 ? (dovizliTutar / (item.Miktar ?? 1)) : 0;


                }

                // Saves the contract lines together with the padded number set above.
                db.SaveChanges();

                // 6) Ödeme planı kalemleri (Tablo: SozlesmeOdemePlani)

                // request.OdemePlanlari: taksit no, vade, tutar vs.
                foreach (var item in request.OdemePlanlari)
                {
                    // A plan row is matched by contract, installment number and company, so
                    // resending an installment number updates that row.
                    var planSatiri = db.SozlesmeOdemePlani
                      .FirstOrDefault(x => x.SozlesmeId == satisSozlesmesi.Id &&
                                          x.TaksitNo == item.TaksitNo && x.SirketKodu == authResult.Company.SirketKodu);

                    SozlesmeOdemePlani det;
                    if (planSatiri != null)
                    {
                        det = planSatiri; // upgrade
                    }
                    else
                    {
                        det = new SozlesmeOdemePlani();
                        det.SirketKodu = authResult.Company.SirketKodu;
                        // A new plan row takes the caller's first BolumKodu. First throws when
                        // Bolumler is empty, and the exception leaves before Commit.
                        det.BolumKodu = authResult.Bolumler.First();
                        det.SozlesmeId = satisSozlesmesi.Id;
                        db.SozlesmeOdemePlani.Add(det);
                    }
                    det.Aciklama = item.Aciklama;
                    det.TaksitNo = item.TaksitNo;
                    // TaksitTutari stores the same DovizTutar values that were summed for the
                    // total check.
                    det.TaksitTutari = item.DovizTutar;
                    det.OdemeKodu = item.OdemeKodu;
                    det.DovizTuru = item.DovizTuru;
                    det.Vade = item.Vade;
                    // Every plan row is typed "Taksit", whatever its position in the plan.
                    det.TaksitTipi = "Taksit"; // kendinizde "Peşin" / "Taksit" ayrımı yapabilirsiniz
                }

                // The quote is flagged as converted only after the contract, its lines and its
                // plan are saved. A failure earlier leaves the quote unflagged, and any contract
                // rows already saved are rolled back.
                teklif.SozlesmeId = satisSozlesmesi.Id;
                teklif.SozlesmeOlustu = true;
                db.SaveChanges();


                // Both log texts are identical and carry the final contract number, including a
                // padded generated one.
                string yapilanIslemYeni = "Tekliften Sözleşme Oluşturdu. Sözleşme No : " + satisSozlesmesi.No + " Teklif No : " + teklif.No;
                string eskiDegerYeni = "Tekliften Sözleşme Oluşturdu. Sözleşme No : " + satisSozlesmesi.No + " Teklif No : " + teklif.No;

                // The two calls differ only in their flags: the seventh argument is true for an
                // update and the eighth is true for a new contract. Both receive the same context
                // before Commit.
                if (request.Id > 0)
                    Utilities.Erp.LogEkle(
                               yapilanIslemYeni,
                               eskiDegerYeni,
                               14,
                               1,       // Tablo: SatisSozlesmeleri
                               teklif.TeklifId,
                               false,
                               true,
                               false,
                               authResult.User,
                               authResult.Company.SirketKodu,
                               db
                           );
                else
                    Utilities.Erp.LogEkle(
                          yapilanIslemYeni,
                          eskiDegerYeni,
                          14,
                          1,       // Tablo: SatisSozlesmeleri
                          teklif.TeklifId,
                          false,
                          false,
                          true, // Yeni kayıt
                          authResult.User,
                          authResult.Company.SirketKodu,
                          db
                      );

                // Commits only after every save and the log call have run.
                tx.Commit();
                return Ok(satisSozlesmesi.Id);
            }
        }

        /// <summary>
        /// Dataset'teki değerleri ezen CalculatedField'lar varsa kaldırılıyor.
        /// </summary>
        private static void ClearTeklifCalculatedFieldsOverriddenByDataset(XtraReport report)
        {
            if (report == null || report.CalculatedFields == null)
                return;

            // The loop runs backwards so that RemoveAt does not shift indexes not yet visited.
            // Removing index 2 of 5 leaves 0 and 1 in place. Null entries are skipped.
            for (var i = report.CalculatedFields.Count - 1; i >= 0; i--)
            {
                var field = report.CalculatedFields[i];
                if (field == null || !TeklifDatasetOverrideCalculatedFields.Contains(field.Name))
                    continue;

                report.CalculatedFields.RemoveAt(i);
            }
        }

        /// <summary>
        /// Does nothing when the report or the DataSet is null. Otherwise it binds the main report
        /// and every reachable subreport to the DataTableTeklifDetay member of the same DataSet.
        /// </summary>
        private static void ApplyTeklifDataSourceToReport(XtraReport report, DataSet dataSet, bool includeOpsiyonPage, bool includeOzellikPage)
        {
            if (report == null || dataSet == null)
                return;

            report.DataSource = dataSet;
            report.DataMember = "DataTableTeklifDetay";
            // Runs after binding, so dataset columns with the names of the removed calculated
            // fields supply the values shown.
            ClearTeklifCalculatedFieldsOverriddenByDataset(report);

            // Subreports are found at any depth inside every band, not only as direct band
            // children.
            var subreports = EnumerateAllControls(report).OfType<XRSubreport>();

            foreach (var sr in subreports)
            {
                try
                {
                    var url = sr.ReportSourceUrl ?? string.Empty;
                    // A subreport with no URL but an embedded source is matched by its name
                    // instead.
                    if (string.IsNullOrWhiteSpace(url) && sr.ReportSource != null)
                        url = sr.Name ?? string.Empty;

                    // A subreport counts as Opsiyon or Ozellik when its URL or name contains the
                    // given text, ignoring case. Both checks are independent of each other.
                    bool isOpsiyonSubreport = url.IndexOf("Teklif3", StringComparison.OrdinalIgnoreCase) >= 0
                        || string.Equals(sr.Name, "subreport3", StringComparison.OrdinalIgnoreCase);
                    bool isOzellikSubreport = url.IndexOf("Teklif4", StringComparison.OrdinalIgnoreCase) >= 0
                        || string.Equals(sr.Name, "subreport4", StringComparison.OrdinalIgnoreCase);

                    if (isOpsiyonSubreport && !includeOpsiyonPage)
                    {
                        sr.Visible = false;
                        // Clearing the URL as well as hiding the subreport keeps the designer from
                        // loading the excluded file.
                        sr.ReportSourceUrl = null;
                        continue;
                    }
                    if (isOzellikSubreport && !includeOzellikPage)
                    {
                        sr.Visible = false;
                        sr.ReportSourceUrl = null;
                        continue;
                    }

                    var subReport = sr.ReportSource;
                    if (subReport == null)
                    {
                        // A subreport whose file cannot be resolved is left unbound and keeps its
                        // current visibility.
                        var resolvedPath = ResolveSubreportPath(sr.ReportSourceUrl);
                        if (string.IsNullOrEmpty(resolvedPath) || !File.Exists(resolvedPath))
                            continue;

                        subReport = XtraReport.FromFile(resolvedPath, true);
                        sr.ReportSource = subReport;
                        // The URL is cleared so the loaded instance, now bound to the DataSet, is
                        // the one used.
                        sr.ReportSourceUrl = null;
                    }

                    subReport.DataSource = dataSet;
                    subReport.DataMember = "DataTableTeklifDetay";
                    ClearTeklifCalculatedFieldsOverriddenByDataset(subReport);
                    sr.Visible = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Yields the controls band by band, each band's tree in depth-first order with a parent
        /// before its children.
        /// </summary>
        private static IEnumerable<XRControl> EnumerateAllControls(XtraReport report)
        {
            if (report == null)
                yield break;

            foreach (Band band in report.Bands)
            {
                foreach (var control in EnumerateControlTree(band))
                    yield return control;
            }
        }

        private static IEnumerable<XRControl> EnumerateControlTree(XRControl root)
        {
            if (root == null)
                yield break;

            // The root is yielded first, and the recursion goes as deep as the controls are
            // nested.
            yield return root;
            foreach (XRControl child in root.Controls)
            {
                foreach (var c in EnumerateControlTree(child))
                    yield return c;
            }
        }

        /// <summary>
        /// Returns null for a blank URL, for a file that cannot be found, or when a path call
        /// throws.
        /// </summary>
        private static string ResolveSubreportPath(string reportSourceUrl)
        {
            if (string.IsNullOrWhiteSpace(reportSourceUrl))
                return null;

            try
            {
                // An existing path is used as it is. Otherwise only the file name is kept and
                // looked up under Dizaynlar/zennotro, then under Dizaynlar.
                if (File.Exists(reportSourceUrl))
                    return reportSourceUrl;

                var normalized = reportSourceUrl.Replace('/', Path.DirectorySeparatorChar);
                // Example: "a/b/X.repx", if not an existing path, is reduced to "X.repx" before
                // the folder lookups.
                var fileName = Path.GetFileName(normalized);
                if (string.IsNullOrWhiteSpace(fileName))
                    return null;

                // Outside a hosted web app MapPath gives null, so the application's base directory
                // is used instead.
                var appBase = HostingEnvironment.MapPath("~/") ?? AppDomain.CurrentDomain.BaseDirectory;
                if (string.IsNullOrEmpty(appBase))
                    return null;

                var preferred = Path.Combine(appBase, "Dizaynlar", "zennotro", fileName);
                if (File.Exists(preferred))
                    return preferred;

                var alt = Path.Combine(appBase, "Dizaynlar", fileName);
                if (File.Exists(alt))
                    return alt;

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when no candidate exists or a file-system call throws.
        /// </summary>
        private static string ResolveLastTeklifDesignPath()
        {
            try
            {
                var appBase = HostingEnvironment.MapPath("~/") ?? AppDomain.CurrentDomain.BaseDirectory;
                if (string.IsNullOrEmpty(appBase))
                    return null;

                var zennotroDir = Path.Combine(appBase, "Dizaynlar", "zennotro");
                // Order of preference: ZennotroAna.repx, then the XtraReportTeklif2.repx file,
                // then the ZennotroTeklif*.repx name that sorts last, ignoring case.
                var zennotroAna = Path.Combine(zennotroDir, "ZennotroAna.repx");
                if (File.Exists(zennotroAna))
                    return zennotroAna;

                var legacyPath = Path.Combine(appBase, "Dizaynlar", "XtraReportTeklif2.repx");
                if (File.Exists(legacyPath))
                    return legacyPath;

                if (!Directory.Exists(zennotroDir))
                    return null;

                // Whole paths are compared ordinally, ignoring case. In one folder this orders by
                // file name, so ZennotroTeklif9.repx comes before ZennotroTeklif10.repx because
                // '9' sorts after '1'.
                return Directory.GetFiles(zennotroDir, "ZennotroTeklif*.repx")
                    .OrderByDescending(f => f, StringComparer.OrdinalIgnoreCase)
                    .FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads OzellikKategori by reflection, so this compiles whether or not the type declares
        /// it. Returns null for a null set, a missing property, a value that is not a string, or a
        /// getter that throws.
        /// </summary>
        private static string GetOzellikKategori(MalzemeOzellikOpsiyonSetleri set)
        {
            if (set == null) return null;
            try
            {
                var prop = set.GetType().GetProperty("OzellikKategori");
                if (prop == null) return null;
                return prop.GetValue(set) as string;
            }
            catch
            {
                return null;
            }
        }

        private static string BuildMalzemeOzellikleriHtml(IList<MalzemeOzellik> ozellikler)
        {
            if (ozellikler == null)
                return string.Empty;

            // Each feature becomes "name: value", or whichever of the two is not blank, after
            // trimming. Example: " Width " and "120" give "Width: 120". Features where both are
            // blank are dropped.
            var displayItems = ozellikler
                .Select(x =>
                {
                    var ozellik = (x.Ozellik ?? string.Empty).Trim();
                    var deger = (x.OzellikDeger ?? string.Empty).Trim();
                    if (!string.IsNullOrWhiteSpace(ozellik) && !string.IsNullOrWhiteSpace(deger))
                        return ozellik + ": " + deger;
                    if (!string.IsNullOrWhiteSpace(ozellik))
                        return ozellik;
                    if (!string.IsNullOrWhiteSpace(deger))
                        return deger;
                    return string.Empty;
                })
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ToList();

            // With nothing to show, an empty string is returned instead of an empty table.
            if (displayItems.Count == 0)
                return string.Empty;

            var html = new StringBuilder();
            html.Append("<table style=\"width:100%;border-collapse:collapse;font-family:Tahoma;font-size:8.5pt;\">");

            for (var i = 0; i < displayItems.Count; i++)
            {
                // Rows alternate from white at index 0 to light grey at index 1, and so on.
                var rowBackground = (i % 2 == 0) ? "#ffffff" : "#f7f7f7";
                // Each item is HTML-encoded, so characters such as '<' or '&' in a feature show as
                // text instead of markup.
                html.Append("<tr><td style=\"padding:2px 6px;background-color:")
                    .Append(rowBackground)
                    .Append(";\">")
                    .Append(WebUtility.HtmlEncode(displayItems[i]))
                    .Append("</td></tr>");
            }

            html.Append("</table>");

            return html.ToString();
        }


    }
}
