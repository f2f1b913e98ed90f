/*
 * Builds one merged PDF for a sales contract from up to four stored report layouts and returns its
 * bytes. After authenticating, it loads the contract with its customer, the linked offer's totals
 * and lines, and the payment plan. Each layout gets its own DataSet whose table and column names
 * must match what that layout binds to. Only the first layout is required. The other three are
 * added when their data condition holds and their layout exists. The exported PDFs are kept in
 * order in a list, and PdfSharp then concatenates their pages into the response.
 */
using DevExpress.XtraReports.UI;
using RenraLix.Helpers;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class SatisSozlesmeController : ApiController
    {
        /// <summary>
        /// Returns the merged PDF bytes for contract sozlesmeid, scoped to the authenticated
        /// company. Any lookup or load failure on the way returns BadRequest with a Turkish message
        /// instead.
        /// </summary>
        public IHttpActionResult GetMobilSozlesmeYazdir(int sozlesmeid)
        {
            // Authentication also prepares the ERP context and the company used by every query
            // below, so nothing else may run before this check succeeds.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both using blocks wrap the rest of the method, so the ERP objects are disposed on
            // every return path, including the early BadRequest ones.
            using (authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // 1. Sözleşme bilgisini bul
                var sozlesme = erp.SatisSozlesmeleri
                    .SelectMany(s => erp.Cariler.Where(x => x.CariId == s.CariId).DefaultIfEmpty(), (s, c) => new { s, c })
                    .Where(x => x.s.Id == sozlesmeid && x.s.SirketKodu == authResult.Company.SirketKodu)
                    .Select(x => new
                    {
                        x.s.Id,
                        x.s.No,
                        x.s.Tarih,
                        x.s.Aciklama,
                        x.s.TeklifId,
                        x.s.CariId,
                        CariAdi = x.c != null ? x.c.Adi : (x.s.CariAdi ?? ""),
                        CariKodu = x.c != null ? x.c.Kodu : "",
                        Adres = x.c != null ? x.c.Adres : "",
                        Il = x.c != null ? x.c.Il : "",
                        Ilce = x.c != null ? x.c.Ilce : "",
                        VergiNo = x.c != null ? x.c.VergiNo : "",
                        TckNo = x.c != null ? x.c.TckNo : "",
                        VergiDaire = x.c != null ? x.c.VergiDaire : "",
                        Tel = x.c != null ? x.c.Tel1 : (x.s.Tel ?? ""),
                        Email = x.c != null ? x.c.Email : (x.s.Email ?? "")
                    }).FirstOrDefault();

                // The query filters on both the id and the caller's SirketKodu. A contract that
                // belongs to another company therefore gives the same "not found" answer as a
                // missing one.
                if (sozlesme == null)
                    return BadRequest("Sözleşme bulunamadı.");

                // TeklifId is nullable, and a stored 0 is treated the same as null: both mean the
                // contract has no linked offer.
                if (sozlesme.TeklifId == null || sozlesme.TeklifId == 0)
                    return BadRequest("Bu sözleşmeye bağlı bir teklif bulunamadı.");

                // The offer header itself may be missing. In that case generation still continues,
                // and both totals written to SozlesmeAnaKaydi stay 0.
                var teklif = erp.Teklifler.FirstOrDefault(t => t.TeklifId == sozlesme.TeklifId);
                decimal teklifGenelToplam = 0;
                decimal teklifDovizGenelToplam = 0;
                if (teklif != null)
                {
                    teklifGenelToplam = teklif.GenelToplam ?? 0;
                    // A stored foreign-currency total wins. Otherwise the local total is divided
                    // by the offer's rate, or by 1 when no rate is stored. For example,
                    // GenelToplam 1000 with DovizKuru 20 gives 50, and with no rate it gives 1000.
                    teklifDovizGenelToplam = teklif.DovizGenelToplam ?? (teklifGenelToplam / (teklif.DovizKuru ?? 1));
                }

                // Offer lines are left-joined to Malzemeler, so a line whose material row is
                // missing still appears, with an empty code and name. No ordering is applied here,
                // and that matters later when the first line is picked for the catalog image.
                var teklifKalemler = erp.TeklifDetaylari
                    .SelectMany(d => erp.Malzemeler.Where(x => x.MalzemeId == d.MalzemeId).DefaultIfEmpty(), (d, m) => new { d, m })
                    .Where(x => x.d.TeklifId == sozlesme.TeklifId)
                    .Select(x => new
                    {
                        x.d.ID,
                        x.d.MalzemeId,
                        MalzemeKodu = x.m != null ? x.m.Kodu : "",
                        MalzemeAdi = x.m != null ? x.m.Adi : "",
                        Miktar = x.d.Miktar ?? 0,
                        DovizTuru = x.d.DovizTuru ?? (short)1,
                        DovizKuru = x.d.DovizKuru ?? 1,
                        DovizliFiyat = x.d.DovizBirimFiyat != null && x.d.DovizBirimFiyat > 0 ? x.d.DovizBirimFiyat.Value : (x.d.BrmFiyati ?? 0) / (x.d.DovizKuru ?? 1),
                        DovizliTutar = x.d.DovizGenelTutar != null && x.d.DovizGenelTutar > 0 ? x.d.DovizGenelTutar.Value : (x.d.GenelTutar ?? 0) / (x.d.DovizKuru ?? 1),
                        Tutar = x.d.GenelTutar ?? 0,
                        BirimFiyat = x.d.BrmFiyati ?? 0,
                        Brm = x.d.Brm ?? "",
                        Isk1 = x.d.Isk1 ?? 0,
                        Isk2 = x.d.Isk2 ?? 0,
                        Isk3 = x.d.Isk3 ?? 0,
                        KdvOran = x.d.KdvOran ?? 0
                    }).ToList();

                // 2. Sirket (Company) bilgisini DataSet'e ekle
                var ds = new DataSet();
                // Holds exactly one row describing the issuing company, taken from the
                // authenticated company record rather than from the database queries above.
                var dtSirket = new DataTable("Sirket");
                dtSirket.Columns.Add("Adi", typeof(string));
                dtSirket.Columns.Add("Adres", typeof(string));
                dtSirket.Columns.Add("Vdairesi", typeof(string));
                dtSirket.Columns.Add("VNo", typeof(string));
                dtSirket.Columns.Add("Email", typeof(string));

                var rowSirket = dtSirket.NewRow();
                // Prefers the trade title over the plain name and falls back to an empty string,
                // so the cell is never DBNull.
                rowSirket["Adi"] = authResult.Company.TicariUnvani ?? authResult.Company.Adi ?? "";
                rowSirket["Adres"] = authResult.Company.Adres ?? "";
                rowSirket["Vdairesi"] = authResult.Company.Vdairesi ?? "";
                // When no tax number is set, the company's TC identity number is printed in its
                // place.
                rowSirket["VNo"] = authResult.Company.VNo ?? authResult.Company.TckNo ?? "";
                rowSirket["Email"] = authResult.Company.Email ?? "";
                dtSirket.Rows.Add(rowSirket);

                // 3. Sözleşme ana bilgisini DataSet'e ekle
                var dtSozlesme = new DataTable("SozlesmeAnaKaydi");
                // Report layouts bind fields by table and column name, so renaming any of these
                // columns silently empties the matching field in the stored layout.
                dtSozlesme.Columns.Add("Id", typeof(int));
                dtSozlesme.Columns.Add("No", typeof(string));
                dtSozlesme.Columns.Add("Tarih", typeof(DateTime));
                dtSozlesme.Columns.Add("Aciklama", typeof(string));
                dtSozlesme.Columns.Add("CariKodu", typeof(string));
                dtSozlesme.Columns.Add("CariAdi", typeof(string));
                dtSozlesme.Columns.Add("Adres", typeof(string));
                dtSozlesme.Columns.Add("Il", typeof(string));
                dtSozlesme.Columns.Add("Ilce", typeof(string));
                dtSozlesme.Columns.Add("VergiNo", typeof(string));
                dtSozlesme.Columns.Add("VknoTckNo", typeof(string));
                dtSozlesme.Columns.Add("VergiD", typeof(string));
                dtSozlesme.Columns.Add("Telefon", typeof(string));
                dtSozlesme.Columns.Add("Email", typeof(string));
                dtSozlesme.Columns.Add("GenelToplam", typeof(decimal));
                dtSozlesme.Columns.Add("DovizGenelToplam", typeof(decimal));

                var rowSozlesme = dtSozlesme.NewRow();
                rowSozlesme["Id"] = sozlesme.Id;
                rowSozlesme["No"] = sozlesme.No ?? "";
                // A contract with no date is printed with the current server time.
                rowSozlesme["Tarih"] = sozlesme.Tarih ?? DateTime.Now;
                rowSozlesme["Aciklama"] = sozlesme.Aciklama ?? "";
                rowSozlesme["CariKodu"] = sozlesme.CariKodu ?? "";
                rowSozlesme["CariAdi"] = sozlesme.CariAdi ?? "";
                rowSozlesme["Adres"] = sozlesme.Adres ?? "";
                rowSozlesme["Il"] = sozlesme.Il ?? "";
                rowSozlesme["Ilce"] = sozlesme.Ilce ?? "";
                rowSozlesme["VergiNo"] = sozlesme.VergiNo ?? "";
                // Holds one identifier for the printout. A non-blank TckNo is used; a null, empty
                // or whitespace-only TckNo falls back to VergiNo. The same rule is repeated for
                // the senet page.
                rowSozlesme["VknoTckNo"] = string.IsNullOrWhiteSpace(sozlesme.TckNo) ? (sozlesme.VergiNo ?? "") : sozlesme.TckNo;
                rowSozlesme["VergiD"] = sozlesme.VergiDaire ?? "";
                rowSozlesme["Telefon"] = sozlesme.Tel ?? "";
                rowSozlesme["Email"] = sozlesme.Email ?? "";
                // These come from the offer header computed above, not from summing the lines
                // below.
                rowSozlesme["GenelToplam"] = teklifGenelToplam;
                rowSozlesme["DovizGenelToplam"] = teklifDovizGenelToplam;
                dtSozlesme.Rows.Add(rowSozlesme);

                // Mirrors each offer line. Some column names differ from the projection's names,
                // such as DovizBirimFiyat being fed from DovizliFiyat.
                var dtTeklifKalemler = new DataTable("TeklifKalemler");
                dtTeklifKalemler.Columns.Add("Id", typeof(int));
                dtTeklifKalemler.Columns.Add("MalzemeId", typeof(int));
                dtTeklifKalemler.Columns.Add("MalzemeKodu", typeof(string));
                dtTeklifKalemler.Columns.Add("MalzemeAdi", typeof(string));
                dtTeklifKalemler.Columns.Add("Miktar", typeof(decimal));
                dtTeklifKalemler.Columns.Add("Brm", typeof(string));
                dtTeklifKalemler.Columns.Add("BirimFiyat", typeof(decimal));
                dtTeklifKalemler.Columns.Add("Isk1", typeof(decimal));
                dtTeklifKalemler.Columns.Add("Isk2", typeof(decimal));
                dtTeklifKalemler.Columns.Add("Isk3", typeof(decimal));
                dtTeklifKalemler.Columns.Add("KdvOran", typeof(decimal));
                dtTeklifKalemler.Columns.Add("DovizTuru", typeof(short));
                dtTeklifKalemler.Columns.Add("DovizKuru", typeof(decimal));
                dtTeklifKalemler.Columns.Add("DovizBirimFiyat", typeof(decimal));
                dtTeklifKalemler.Columns.Add("DovizGenelTutar", typeof(decimal));
                dtTeklifKalemler.Columns.Add("Tutar", typeof(decimal));

                foreach (var k in teklifKalemler)
                {
                    var row = dtTeklifKalemler.NewRow();
                    row["Id"] = k.ID;
                    // Lines without a material id are written as 0, because the int column would
                    // otherwise receive null.
                    row["MalzemeId"] = k.MalzemeId ?? 0;
                    row["MalzemeKodu"] = k.MalzemeKodu;
                    row["MalzemeAdi"] = k.MalzemeAdi;
                    row["Miktar"] = k.Miktar;
                    row["Brm"] = k.Brm;
                    row["BirimFiyat"] = k.BirimFiyat;
                    row["Isk1"] = k.Isk1;
                    row["Isk2"] = k.Isk2;
                    row["Isk3"] = k.Isk3;
                    row["KdvOran"] = k.KdvOran;
                    row["DovizTuru"] = k.DovizTuru;
                    row["DovizKuru"] = k.DovizKuru;
                    row["DovizBirimFiyat"] = k.DovizliFiyat;
                    row["DovizGenelTutar"] = k.DovizliTutar;
                    row["Tutar"] = k.Tutar;
                    dtTeklifKalemler.Rows.Add(row);
                }

                // Payment plan table for the main contract report; it is also the DataMember the
                // first report iterates.
                var dtOdemePlani = new DataTable("OdemePlani");
                dtOdemePlani.Columns.Add("Id", typeof(int));
                dtOdemePlani.Columns.Add("SozlesmeId", typeof(int));
                dtOdemePlani.Columns.Add("TaksitNo", typeof(int));
                dtOdemePlani.Columns.Add("TaksitTipi", typeof(string));
                dtOdemePlani.Columns.Add("TaksitTutari", typeof(decimal));
                dtOdemePlani.Columns.Add("Vade", typeof(DateTime));
                dtOdemePlani.Columns.Add("OdenenTutar", typeof(decimal));
                dtOdemePlani.Columns.Add("OdemeKodu", typeof(string));
                dtOdemePlani.Columns.Add("OdemeTuruYazi", typeof(string));
                dtOdemePlani.Columns.Add("Aciklama", typeof(string));
                dtOdemePlani.Columns.Add("DovizTuru", typeof(short));
                dtOdemePlani.Columns.Add("OdemeDovizKuru", typeof(decimal));
                dtOdemePlani.Columns.Add("SirketKodu", typeof(string));
                dtOdemePlani.Columns.Add("BolumKodu", typeof(string));
                dtOdemePlani.Columns.Add("OdemeKasaHareketId", typeof(int));
                dtOdemePlani.Columns.Add("OdemeBankaHareketId", typeof(int));
                dtOdemePlani.Columns.Add("OdemeCariFisHareketId", typeof(int));


                // Plan rows are filtered by contract and ordered by TaksitNo, which fixes row
                // order for every report below. The payment type join matches on OdemeKodu alone,
                // so a code with several OdemeTipleri rows yields one entry per match. A code with
                // no match gets an empty description.
                var odemePlani = erp.SozlesmeOdemePlani
                    .Where(op => op.SozlesmeId == (int?)sozlesmeid)
                    .SelectMany(op => erp.OdemeTipleri.Where(x => x.OdemeKodu == op.OdemeKodu).DefaultIfEmpty(), (op, od) => new { op, od })
                    .OrderBy(x => x.op.TaksitNo)
                    .Select(x => new
                    {
                        TaksitTutari = x.op.TaksitTutari ?? 0,
                        x.op.Vade,
                        OdemeAciklama = x.od != null ? x.od.Aciklama : "",
                        x.op.OdemeKodu,
                        x.op.Id
                    }).ToList();

                // Only Id, amount, due date and payment code come from the database. The remaining
                // columns are filled with constants, so TaksitNo prints as 0 and OdemeTuruYazi
                // always reads "Senet" in the main report.
                foreach (var op in odemePlani)
                {
                    var row = dtOdemePlani.NewRow();
                    row["Id"] = op.Id;
                    row["SozlesmeId"] = sozlesme.Id;
                    row["TaksitNo"] = 0;
                    row["TaksitTipi"] = "";
                    row["TaksitTutari"] = op.TaksitTutari;
                    // A null due date becomes DateTime.MinValue, because Vade is typed DateTime
                    // and the row would otherwise hold DBNull.
                    row["Vade"] = op.Vade ?? DateTime.MinValue;
                    row["OdenenTutar"] = 0;
                    row["OdemeKodu"] = op.OdemeKodu;
                    row["OdemeTuruYazi"] = "Senet";
                    row["Aciklama"] = "";
                    row["DovizTuru"] = 1;
                    row["OdemeDovizKuru"] = 1;
                    row["SirketKodu"] = "";
                    row["BolumKodu"] = "";
                    row["OdemeKasaHareketId"] = 0;
                    row["OdemeBankaHareketId"] = 0;
                    row["OdemeCariFisHareketId"] = 0;
                    dtOdemePlani.Rows.Add(row);
                }

                ds.Tables.Add(dtSirket);
                ds.Tables.Add(dtSozlesme);
                ds.Tables.Add(dtTeklifKalemler);
                // All four tables must be in the DataSet before the relation is added, since a
                // DataRelation links tables of the same set. Creating it also adds a unique
                // constraint on SozlesmeAnaKaydi.Id and a foreign key on SozlesmeId. Both hold,
                // because there is one parent row and every plan row uses sozlesme.Id.
                ds.Tables.Add(dtOdemePlani);

                // DataTable ilişkisi
                ds.Relations.Add("OdemePlani", ds.Tables["SozlesmeAnaKaydi"].Columns["Id"], ds.Tables["OdemePlani"].Columns["SozlesmeId"]);

                // RAPOR 1: Ana Sözleşme Şablonu (ID: 1 -> Sözleşme Rapor No 1)
                XtraReport report1 = new XtraReport();
                // Layouts are looked up by module 26, type 1 and a name. Only "sozlesme1" is
                // mandatory: when it is missing, the request fails here. When sozlesme2–4 are
                // missing, their pages are simply left out.
                var stream1 = ReportsLayoutHelper.GetPreferred(erp, modul: 26, tur: 1, adi: "sozlesme1");

                if (stream1 == null)
                {
                    // Writes an error-log entry, so the failure can be traced later, before the
                    // client gets its shorter message.
                    Utilities.Erp.HataLoguEkle(authResult.User, authResult.Erp, "Sözleşme Rapor Hatası", $"Rapor tasarım dosyası (Layout) veritabanında bulunamadı. Modul=26, Tur=1");
                    return BadRequest($"Sözleşme rapor tasarımı bulunamadı. Lütfen rapor tasarım dosyasının sisteme yüklü olduğundan emin olun.");
                }

                try
                {
                    // stream1.Report holds the layout bytes, which are deserialized into a fresh
                    // report that replaces the empty one created above.
                    using (var ms = new MemoryStream(stream1.Report))
                    {
                        report1 = XtraReport.FromStream(ms, true);
                    }
                }
                catch (Exception ex)
                {
                    // The full exception, including the stack trace, goes only to the error log.
                    // The client receives a generic message that points to that log.
                    Utilities.Erp.HataLoguEkle(authResult.User, authResult.Erp, "Sözleşme Rapor Hatası", $"Rapor dosyası yüklenirken hata oluştu: {ex.ToString()}");
                    return BadRequest($"Sözleşme raporu yüklenirken bir hata oluştu. Lütfen hata loguna bakınız.");
                }

                // With DataMember set to OdemePlani, the detail band repeats once per payment plan
                // row. The other tables are reached through the DataSet and the OdemePlani
                // relation.
                report1.DataSource = ds;
                report1.DataMember = "OdemePlani";

                // Order of insertion is the page order of the final merged PDF: contract, then
                // senet, then receipt, then catalog.
                var pdfList = new System.Collections.Generic.List<byte[]>();

                // RAPOR 1 PDF Export
                using (var ms = new MemoryStream())
                {
                    // Each report is exported to its own in-memory PDF; these are merged into one
                    // document at the end.
                    report1.ExportToPdf(ms);
                    pdfList.Add(ms.ToArray());
                }

                // RAPOR 2: Senet Sayfası (Eğer senet varsa 2. şablonu bas)
                if (odemePlani.Any(x => (x.OdemeAciklama ?? "").Contains("Senet")))
                {
                    // Built only when at least one plan row's payment type description contains
                    // "Senet". The check is case-sensitive, and a missing description counts as
                    // empty.
                    var dsSenet = new DataSet();
                    var dtSozlesmeSenet = new DataTable("SozlesmeAnaKaydi");
                    dtSozlesmeSenet.Columns.Add("Id", typeof(int));
                    dtSozlesmeSenet.Columns.Add("CariAdi", typeof(string));
                    dtSozlesmeSenet.Columns.Add("Adres", typeof(string));
                    // These column names, including "VergiDaie", "İl" and "İlçe", differ from the
                    // main table on purpose, to match the second layout's bindings exactly.
                    dtSozlesmeSenet.Columns.Add("VergiDaie", typeof(string));
                    dtSozlesmeSenet.Columns.Add("VknoTckNo", typeof(string));
                    dtSozlesmeSenet.Columns.Add("İl", typeof(string));
                    dtSozlesmeSenet.Columns.Add("İlçe", typeof(string));

                    var rowSenetAna = dtSozlesmeSenet.NewRow();
                    rowSenetAna["Id"] = sozlesme.Id;
                    rowSenetAna["CariAdi"] = sozlesme.CariAdi ?? "";
                    rowSenetAna["Adres"] = sozlesme.Adres ?? "";
                    rowSenetAna["VergiDaie"] = sozlesme.VergiDaire ?? "";
                    rowSenetAna["VknoTckNo"] = string.IsNullOrWhiteSpace(sozlesme.TckNo) ? (sozlesme.VergiNo ?? "") : sozlesme.TckNo;
                    rowSenetAna["İl"] = sozlesme.Il ?? "";
                    rowSenetAna["İlçe"] = sozlesme.Ilce ?? "";
                    dtSozlesmeSenet.Rows.Add(rowSenetAna);

                    var dtOdeSenet = new DataTable("OdemePlani");
                    dtOdeSenet.Columns.Add("Id", typeof(int));
                    dtOdeSenet.Columns.Add("SozlesmeId", typeof(int));
                    dtOdeSenet.Columns.Add("TaksitNo", typeof(int));
                    dtOdeSenet.Columns.Add("TaksitTutari", typeof(decimal));
                    dtOdeSenet.Columns.Add("Vade", typeof(DateTime));

                    // Unlike the main report's constant 0, this page numbers the instalments 1, 2,
                    // 3 in TaksitNo order. For example, three plan rows get the numbers 1, 2 and
                    // 3.
                    int taksitSayac = 1;
                    foreach (var op in odemePlani)
                    {
                        var row = dtOdeSenet.NewRow();
                        // Every plan row is copied, including rows whose payment type is not a
                        // senet; the Contains check above only decides whether this page exists at
                        // all.
                        row["Id"] = op.Id;
                        row["SozlesmeId"] = sozlesme.Id;
                        row["TaksitNo"] = taksitSayac++;
                        row["TaksitTutari"] = op.TaksitTutari;
                        row["Vade"] = op.Vade ?? DateTime.MinValue;
                        dtOdeSenet.Rows.Add(row);
                    }

                    dsSenet.Tables.Add(dtSozlesmeSenet);
                    dsSenet.Tables.Add(dtOdeSenet);
                    dsSenet.Relations.Add("OdemePlani", dsSenet.Tables["SozlesmeAnaKaydi"].Columns["Id"], dsSenet.Tables["OdemePlani"].Columns["SozlesmeId"]);

                    var stream2 = ReportsLayoutHelper.GetPreferred(erp, modul: 26, tur: 1, adi: "sozlesme2");
                    // When the sozlesme2 layout is missing, this page is skipped without any log
                    // entry or error.
                    if (stream2 != null)
                    {
                        using (var ms = new MemoryStream(stream2.Report))
                        {
                            var report2 = XtraReport.FromStream(ms, true);
                            report2.DataSource = dsSenet;
                            report2.DataMember = "OdemePlani";
                            using (var ms2 = new MemoryStream())
                            {
                                report2.ExportToPdf(ms2);
                                pdfList.Add(ms2.ToArray());
                            }
                        }
                    }
                }

                // RAPOR 3: Fiş Sayfası (Her zaman basılır)
                var dsFis = new DataSet();
                // The receipt data is always built, but its page is added only when the sozlesme3
                // layout is found.
                var dtAnaFis = new DataTable("SozlesmeAnaKaydi");
                dtAnaFis.Columns.Add("Id", typeof(int));
                dtAnaFis.Columns.Add("Zaman", typeof(DateTime));
                var rowAnaFis = dtAnaFis.NewRow();
                rowAnaFis["Id"] = sozlesme.Id;
                // Zaman uses the same fallback as the main report's Tarih: the current time when
                // the contract has no date.
                rowAnaFis["Zaman"] = sozlesme.Tarih ?? DateTime.Now;
                dtAnaFis.Rows.Add(rowAnaFis);

                var dtOdeFis = new DataTable("OdemePlani");
                dtOdeFis.Columns.Add("Id", typeof(int));
                dtOdeFis.Columns.Add("SozlesmeId", typeof(int));
                dtOdeFis.Columns.Add("TaksitNo", typeof(int));
                dtOdeFis.Columns.Add("TaksitTutari", typeof(decimal));
                dtOdeFis.Columns.Add("Vade", typeof(DateTime));
                dtOdeFis.Columns.Add("OdemeTuruYazi", typeof(string));

                foreach (var op in odemePlani)
                {
                    var row = dtOdeFis.NewRow();
                    row["Id"] = op.Id;
                    row["SozlesmeId"] = sozlesme.Id;
                    row["TaksitNo"] = 0;
                    row["TaksitTutari"] = op.TaksitTutari;
                    row["Vade"] = op.Vade ?? DateTime.MinValue;
                    // As in the main table, every instalment here is labelled "Senet", whatever
                    // its actual payment type.
                    row["OdemeTuruYazi"] = "Senet";
                    dtOdeFis.Rows.Add(row);
                }

                dsFis.Tables.Add(dtAnaFis);
                dsFis.Tables.Add(dtOdeFis);
                dsFis.Relations.Add("OdemePlani", dsFis.Tables["SozlesmeAnaKaydi"].Columns["Id"], dsFis.Tables["OdemePlani"].Columns["SozlesmeId"]);

                var stream3 = ReportsLayoutHelper.GetPreferred(erp, modul: 26, tur: 1, adi: "sozlesme3");
                if (stream3 != null)
                {
                    using (var ms = new MemoryStream(stream3.Report))
                    {
                        var report3 = XtraReport.FromStream(ms, true);
                        report3.DataSource = dsFis;
                        report3.DataMember = "OdemePlani";
                        using (var ms2 = new MemoryStream())
                        {
                            report3.ExportToPdf(ms2);
                            pdfList.Add(ms2.ToArray());
                        }
                    }
                }
                // RAPOR 4: Katalog Görselleri
                byte[] katalogResim = null;
                // The catalog image comes from the first offer line only. Because the offer-line
                // query has no ordering, "first" is whatever order the database returns.
                var ilkDetay = teklifKalemler.FirstOrDefault();
                if (ilkDetay != null && ilkDetay.MalzemeId.HasValue)
                {
                    // A second query reads only the Katalog column, since the earlier join
                    // projected material code and name but not the image.
                    var malzeme = erp.Malzemeler.Where(m => m.MalzemeId == ilkDetay.MalzemeId.Value).Select(m => m.Katalog).FirstOrDefault();
                    katalogResim = malzeme;
                }

                // A null or zero-length image skips the whole catalog page. So does an offer with
                // no lines, or a first line without a material id.
                if (katalogResim != null && katalogResim.Length > 0)
                {
                    var dsKatalog = new DataSet();
                    // This DataSet holds only the plan table, with no parent table and no
                    // relation. An empty payment plan therefore leaves the catalog report with no
                    // rows to iterate.
                    var dtOdeKatalog = new DataTable("OdemePlani");
                    dtOdeKatalog.Columns.Add("Id", typeof(int));
                    dtOdeKatalog.Columns.Add("SozlesmeId", typeof(int));
                    dtOdeKatalog.Columns.Add("TaksitNo", typeof(int));
                    dtOdeKatalog.Columns.Add("TaksitTutari", typeof(decimal));
                    dtOdeKatalog.Columns.Add("Vade", typeof(DateTime));
                    dtOdeKatalog.Columns.Add("OdemeTuruYazi", typeof(string));
                    dtOdeKatalog.Columns.Add("KatalogResim", typeof(byte[]));

                    foreach (var op in odemePlani)
                    {
                        var row = dtOdeKatalog.NewRow();
                        row["Id"] = op.Id;
                        row["SozlesmeId"] = sozlesme.Id;
                        row["TaksitNo"] = 0;
                        row["TaksitTutari"] = op.TaksitTutari;
                        row["Vade"] = op.Vade ?? DateTime.MinValue;
                        row["OdemeTuruYazi"] = "";
                        // The same image bytes are stored in every row, so the layout can show the
                        // image from any detail row.
                        row["KatalogResim"] = katalogResim;
                        // Unlike the join above, this lookup also filters by the caller's company
                        // code. It runs one database query per plan row.
                        var memoTanimi = erp.OdemeTipleri.Where(o => o.OdemeKodu == op.OdemeKodu && o.SirketKodu == authResult.Company.SirketKodu).Select(o => o.Aciklama).FirstOrDefault();
                        row["OdemeTuruYazi"] = memoTanimi ?? "";
                        dtOdeKatalog.Rows.Add(row);
                    }

                    dsKatalog.Tables.Add(dtOdeKatalog);

                    var stream4 = ReportsLayoutHelper.GetPreferred(erp, modul: 26, tur: 1, adi: "sozlesme4");
                    if (stream4 != null)
                    {
                        using (var ms = new MemoryStream(stream4.Report))
                        {
                            var report4 = XtraReport.FromStream(ms, true);
                            report4.DataSource = dsKatalog;
                            report4.DataMember = "OdemePlani";
                            using (var ms2 = new MemoryStream())
                            {
                                report4.ExportToPdf(ms2);
                                pdfList.Add(ms2.ToArray());
                            }
                        }
                    }
                }

                // Merges every exported PDF page by page in pdfList order. A failure while reading
                // or saving any of them is caught below.
                try
                {
                    using (var outputDocument = new PdfSharp.Pdf.PdfDocument())
                    {
                        foreach (var pdfBytes in pdfList)
                        {
                            // PdfSharp only allows pages of another document to be added when that
                            // document is opened in Import mode.
                            using (var ms = new MemoryStream(pdfBytes))
                            using (var input = PdfSharp.Pdf.IO.PdfReader.Open(ms, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                            {
                                for (int i = 0; i < input.PageCount; i++)
                                {
                                    // Copies every page of this part in order, so a multi-page
                                    // contract keeps all its pages.
                                    outputDocument.AddPage(input.Pages[i]);
                                }
                            }
                        }
                        using (var outMs = new MemoryStream())
                        {
                            // Passing false keeps the stream open after saving, so its bytes can
                            // be read right after.
                            outputDocument.Save(outMs, false);
                            // The bytes go through Web API content negotiation; with the JSON
                            // formatter a byte array is written as a Base64 string.
                            return Ok(outMs.ToArray());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the layout-load failure above, only the exception message is logged,
                    // and that same message is also returned to the client.
                    Utilities.Erp.HataLoguEkle(authResult.User, authResult.Erp, "Sözleşme PDF Birleştirme Hata", ex.Message);
                    return BadRequest($"Sözleşme PDF'leri birleştirilirken hata oluştu: {ex.Message}");
                }
            }
        }
    }
}
