/*
 * Manages customer and supplier account records ("Cari") for the signed-in company, and produces
 * statements, tax-status lookups and collection receipts for them. Each action calls
 * AuthenticationHelper.AuthenticateAndSetupDatabase and returns its error response if that fails.
 * On success it uses the two contexts it gets back, ErpSistem and Erp, and disposes both when the
 * action ends. Account lookups by id also require the company's SirketKodu. Report actions fill
 * DataTables, load an XtraReport layout stored in the database, and export it to PDF, returned as
 * bytes or Base64 text. The taxpayer lookup posts a hand-built SOAP envelope and maps the newest
 * returned record to a view model, and the receipt action spells out its amount using the private
 * number-to-words helpers at the end.
 */
using ErpEntityLibrary;
using Newtonsoft.Json;
using RenraLix.Helpers;
using RenraLix.Models.Cari;
using RenraLix.Models.Common;
using RenraLix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using static RenraLix.Utilities.Erp;

namespace RenraLix.Controllers
{
    /// <summary>
    /// As an ApiController, public methods whose names start with Post, Delete or Get are bound by
    /// Web API convention to those HTTP verbs.
    /// </summary>
    public class CurrentAccountsController : ApiController
    {
        /// <summary>
        /// Result envelope with four settable properties: the controller and action names, the
        /// boolean hata and the text mesaj.
        /// </summary>
        public class IslemResultCari
        {
            public string controller { get; set; }
            public string action { get; set; }
            public bool hata { get; set; }
            public string mesaj { get; set; }
        }
        /// <summary>
        /// Adds a payload of any type T, exposed under the property name Cariler.
        /// </summary>
        public class IslemResultCari<T> : IslemResultCari
        {
            public T Cariler { get; set; }
        }

        /// <summary>
        /// Creates an account when request.Id is 0 and otherwise updates the matching account of
        /// the current company. Both paths copy the same request fields onto the tracked entity,
        /// save once, then write an audit log entry. The log comes after SaveChanges so that a new
        /// record already has its database-generated CariId when it is logged.
        /// </summary>
        public IHttpActionResult PostCreateOrUpdateCari([FromBody] PostCreateOrUpdateCariRequest request)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                int result = 0;
                // An Id of 0 is the only value that selects the create path; any other value must
                // match an existing account of this company.
                bool isNew = request.Id == 0;
                Cari cari = null;
                // One timestamp serves as the creation time on the create path and the edit time
                // on the update path.
                DateTime ekleme_tarihi = DateTime.Now;

                if (isNew)
                {
                    // The duplicate-code check runs only when a code is supplied, and it compares
                    // Kodu alone without a SirketKodu condition.
                    if (request.Kodu != null)
                    {
                        var kod_kontrol = authResult.Erp.Cariler.Where(x => x.Kodu == request.Kodu).Any();
                        if (kod_kontrol) return BadRequest("Bu kod ile cari bulunmaktadır.Lütfen başka kod kullanınız.");
                    }

                    // The new entity is added to the set before its fields are filled, so the
                    // assignments below are still picked up by the single SaveChanges call.
                    cari = new Cari();
                    cari.SirketKodu = authResult.Company.SirketKodu;
                    cari.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                    cari.EkleyenKullaniciId = authResult.User.ID;
                    cari.EklemeZamani = ekleme_tarihi;
                    authResult.Erp.Cariler.Add(cari);
                }
                else
                {
                    // Filtering by SirketKodu means an id that belongs to another company is
                    // answered as "not found" rather than updated.
                    cari = authResult.Erp.Cariler.Where(x => x.CariId == request.Id && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    if (cari == null) return BadRequest("Cari bulunamadı.Lütfen kontrol ediniz.");
                    cari.SirketKodu = authResult.Company.SirketKodu;
                    cari.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                    cari.DuzeltenKullaniciId = authResult.User.ID;
                    cari.DuzeltmeZamani = ekleme_tarihi;
                }

                // Only an exact empty string triggers automatic numbering; a null Kodu stays null.
                // The next number is fetched first and the counter is advanced afterwards, so a
                // failure between the two calls leaves the counter unchanged.
                if (request.Kodu == "")
                {
                    request.Kodu = Erp.YeniKayitNumarasiGetir(Erp.Modul.Cari, 210, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                    Erp.YeniKayitNumaraArtir(Erp.Modul.Cari, 210, authResult.Company.SirketKodu);
                }
                // The request's Unvan is stored in the entity's Adi field, and that same value
                // appears in the log text below.
                cari.Adi = request.Unvan;
                cari.Kodu = request.Kodu;
                cari.SahisAdi = request.SahisAdi;
                cari.SahisSoyadi = request.SahisSoyadi;
                cari.Aktif = request.Aktif;
                cari.Adres = request.Adres;
                cari.Ulke = request.Ulke;
                cari.Il = request.Il;
                cari.Ilce = request.Ilce;
                cari.Email = request.Email;
                cari.Tel1 = request.Tel;
                cari.RutGunu = request.RutGunu;
                // The two nullable flags default to false when the request leaves them out.
                cari.MobilSatisdaGunuGecInsiyatifi = request.MobilSatisdaGunuGecInsiyatifi ?? false;
                cari.MobilSatisRiskInsiyatifli = request.MobilSatisRiskInsiyatifli ?? false;
                cari.Risklimit = request.Risklimit;
                // A missing RiskDavranim becomes 0 before the cast to short.
                cari.RiskDavranim = (short)request.RiskDavranim.GetValueOrDefault();
                cari.SirketKodu = authResult.Company.SirketKodu;
                // The account takes the lowest of the user's Bolumler values after sorting; if the
                // list is empty, FirstOrDefault gives the element type's default.
                cari.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                // Every account saved through this action gets the fixed marker "MobilApp" in
                // Ozelkod1, overwriting any previous value on update.
                cari.Ozelkod1 = "MobilApp";
                cari.Efatura = request.Efatura;
                cari.EfaturaGbEtiketi = request.EfaturaGbEtiketi;
                cari.EfaturaPkEtiketi = request.EfaturaPkEtiketi;
                cari.EfaturaSenaryo = request.EfaturaSenaryo;
                cari.EfaturaSenaryoText = request.EfaturaSenaryoText;
                cari.PlasiyerId = request.PlasiyerId;
                cari.GrupKodu = request.GrupKodu;
                cari.VergiNo = request.VergiNo;
                cari.VergiDaire = request.VergiDairesi;
                cari.TckNo = request.Tckno;
                cari.Turu = (short)request.Turu;
                cari.SirketTuru = request.SirketTuru;

                // A single SaveChanges call persists either the new row or the edits, together
                // with all fields set above.
                authResult.Erp.SaveChanges();

                if (isNew)
                {
                    // The log title and body use the same text, built from the saved code and
                    // name.
                    string logBaslik = "Cari Ekledi. Cari Kodu : " + cari.Kodu + " Adı : " + cari.Adi;
                    string logBilgi = "Cari Ekledi. Cari Kodu : " + cari.Kodu + " Adı : " + cari.Adi;
                    // The create and update log calls differ only in their text and in the order
                    // of the three positional booleans after the CariId.
                    Erp.LogEkle(logBaslik, logBilgi, 2, 1, cari.CariId, false, false, true, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                }
                else
                {
                    string logBaslik = "Cari Değiştirdi. Cari Kodu : " + cari.Kodu + " Adı : " + cari.Adi;
                    string logBilgi = "Cari Değiştirdi. Cari Kodu : " + cari.Kodu + " Adı : " + cari.Adi;
                    Erp.LogEkle(logBaslik, logBilgi, 2, 1, cari.CariId, false, true, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                }
                return Ok(result);
            }
        }

        /// <summary>
        /// Deletes an account only after three checks in order: it must exist in this company, it
        /// must not be active, and it must have no movements. Each failed check returns its own
        /// BadRequest message.
        /// </summary>
        public IHttpActionResult DeleteCari(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var cari = authResult.Erp.Cariler.Where(x => x.CariId == id && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                if (cari == null) return BadRequest("Cari bulunamadı.Lütfen silinecek cariyi kontrol ediniz.");

                // Only an Aktif value of exactly true blocks deletion; false lets the delete go
                // on.
                if (cari.Aktif == true) return BadRequest("Aktif durumda olan cariler silinemez.");

                // The movement check matches on CariId alone, so any movement row pointing at this
                // account blocks the delete.
                var cari_hareket_kontrol = authResult.Erp.CariHareketleri.Where(x => x.CariId == cari.CariId).Any();
                if (cari_hareket_kontrol) return BadRequest("Hareketi bulunan cariler silinemez.");

                authResult.Erp.Cariler.Remove(cari);
                authResult.Erp.SaveChanges();

                return Ok();
            }
        }

        /// <summary>
        /// Looks up the account's e-invoice registrations through the EfaturaSmart helper. It
        /// returns one row per registration day with the PK and GB labels found for that day,
        /// newest day first. If nothing is registered it returns an empty list.
        /// </summary>
        public IHttpActionResult GetCariMukellefiyetSorgula(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                Helpers.SmartDonusum.EfaturaSmart eFatura = new Helpers.SmartDonusum.EfaturaSmart();
                // The company's integrator user name must be filled in before any database or
                // service call is made.
                if (string.IsNullOrWhiteSpace(authResult.Company.EntegratorKullaniciAdi))
                    return BadRequest("Entegratör kullanıcı adı bilgisi eksik. Şirket profilinizi tamamlamak için bu alanın doldurulması zorunludur.");

                var cari = authResult.Erp.Cariler.Where(x => x.CariId == id && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                if (cari == null) return BadRequest("Cari bulunamadı.");

                // A SirketTuru of 1 searches by VergiNo; every other value, including null,
                // searches by TckNo.
                var search = cari.SirketTuru == 1 ? cari.VergiNo : cari.TckNo;

                // The current time is passed as the query's reference time.
                var einvoiceUsers = eFatura.EfaturaKullanicilariGetir(authResult.Company, search, DateTime.Now);
                List<MukellefSorguModel> result = new List<MukellefSorguModel>();
                // The service's hata flag is checked before Data is read, and its mesaj is passed
                // back in the error text.
                if (einvoiceUsers.hata) return BadRequest("Mükellef Sorgulama Servisi Hatası:" + einvoiceUsers.mesaj);

                if (einvoiceUsers.Data != null)
                {
                    foreach (var item in einvoiceUsers.Data)
                    {
                        result.Add(new MukellefSorguModel
                        {
                            Label = item.etiket,
                            LabelType = item.tip,
                            CompanyTitle = item.unvan_ad,
                            LabelDate = Convert.ToDateTime(item.etiketKayitZamani)
                        });
                    }
                }

                eFatura = null;
                if (result != null && result.Count > 0)
                {
                    // Entries are grouped by the date part of LabelDate, and each group takes the
                    // first PK label and the first GB label it contains. Example: a PK entry and a
                    // GB entry registered on the same day give one row carrying both labels, while
                    // a day with only a PK entry gives GB_Etiketi null.
                    var downloadData = result.GroupBy(x => x.LabelDate.Date).Select(g => new
                    {
                        Date = g.Key,
                        PK_Etiketi = g.FirstOrDefault(x => x.LabelType == "PK")?.Label,
                        GB_Etiketi = g.FirstOrDefault(x => x.LabelType == "GB")?.Label
                    }).OrderByDescending(x => x.Date).ToList();
                    return Ok(downloadData);
                }
                else
                {
                    // An empty list is returned instead of null, so clients always get a JSON
                    // array.
                    return Ok(new List<object>());
                }
            }
        }

        /// <summary>
        /// Builds the detailed statement: it validates the hidden-document filter, confirms that
        /// the account belongs to the company, gets a prepared DataTable from
        /// Erp._CariDetayliExtreGetir, and renders it with the stored layout. The PDF is returned
        /// as a byte array, which the JSON formatter sends as a Base64 string.
        /// </summary>
        public IHttpActionResult GetCariDetayliExtre(int cariid, string baslangic, string bitis, int gizliBelgeTuru = 0)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // gizliBelgeTuru must be 0, 1 or 2; this is checked after authentication but before
            // the contexts are used.
            if (gizliBelgeTuru < 0 || gizliBelgeTuru > 2)
                return BadRequest("Gizli belge türü 0, 1 veya 2 olmalıdır.");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The projection only confirms that the id belongs to this company; the statement
                // helper is given cariid itself, not this record.
                var cari = authResult.Erp.Cariler
                    .Where(x => x.CariId == cariid && x.SirketKodu == authResult.Company.SirketKodu)
                    .Select(x => new { x.Kodu, x.Adi, x.CariId })
                    .FirstOrDefault();

                if (cari == null)
                    return BadRequest("Cari bulunamadı.");
                // The helper receives authResult.SirketKodu, the user and the raw baslangic and
                // bitis strings, and returns the rows ready for binding.
                DataTable cariDetayExtreDt = Utilities.Erp._CariDetayliExtreGetir(authResult.ErpSistem, authResult.Erp, authResult.User, cariid, baslangic, bitis, gizliBelgeTuru, authResult.SirketKodu);
                // This empty report is only a placeholder; it is replaced when the stored layout
                // loads, and the action returns early if loading fails.
                DevExpress.XtraReports.UI.XtraReport rapor = new DevExpress.XtraReports.UI.XtraReport();

                var preferredLayout = ReportsLayoutHelper.GetPreferred(authResult.Erp, 2, 8);
                if (preferredLayout != null)
                {
                    try
                    {
                        using (MemoryStream xtraAdresi = new MemoryStream(preferredLayout.Report))
                        {
                            rapor = DevExpress.XtraReports.UI.XtraReport.FromStream(xtraAdresi, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The full exception text, including the stack trace, goes to the error
                        // log, while the client gets only a general message.
                        string errorDetail = ex.ToString();
                        Erp.HataLoguEkle(authResult.User, authResult.Erp, "Cari Detaylı Ekstre Rapor Hatası", "Rapor dosyası yüklenirken bir hata oluştu. Hata Detayı: " + errorDetail);
                        return BadRequest("Cari Detaylı Ekstre raporu yüklenirken bir hata oluştu. Lütfen sistem yöneticinizle iletişime geçin. Ayrıntılar hata loguna kaydedildi.");
                    }
                }
                else
                {
                    // A missing layout is logged and reported before any data is bound.
                    Erp.HataLoguEkle(authResult.User, authResult.Erp, "Cari Detaylı Ekstre Rapor Hatası", "Rapor tasarım dosyası (Layout) veritabanında bulunamadı.");
                    return BadRequest("Cari Detaylı Ekstre rapor tasarımı bulunamadı. Lütfen rapor tasarım dosyasının sisteme yüklü olduğundan emin olun.");
                }

                // The DataMember must match the table name the stored layout was designed against,
                // or the detail band gets no rows.
                rapor.DataSource = cariDetayExtreDt;
                rapor.DataMember = "CariDetayliExtre";

                MemoryStream ms = new MemoryStream();
                // The PDF is written into memory and sent back as its raw bytes.
                rapor.ExportToPdf(ms);
                return Ok(ms.ToArray());
            }
        }

        /// <summary>
        /// Builds the account statement for a date range. All movements are walked in the order the
        /// helper returns them, keeping a running local balance and a running foreign-currency
        /// balance. Movements before the start date are summed per currency into carry-forward
        /// ("Devir") figures. Movements inside the range become detail rows, preceded by the
        /// carry-forward rows when the first of them is reached. If nothing falls inside the range,
        /// the carry-forward rows are written on their own. A header row and a unit-totals table
        /// complete the DataSet, which is rendered to PDF and returned as Base64.
        /// </summary>
        public IHttpActionResult GetCariExtre(int cariid, string baslangic, string bitis, int gizliBelgeTuru = 0)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (gizliBelgeTuru < 0 || gizliBelgeTuru > 2)
                return BadRequest("Gizli belge türü 0, 1 veya 2 olmalıdır.");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The whole entity is loaded here because its address, tax and salesperson fields
                // fill the header row.
                var carim = authResult.Erp.Cariler.FirstOrDefault(c => c.CariId == cariid && c.SirketKodu == authResult.Company.SirketKodu);
                if (carim == null)
                    return BadRequest("Cari bulunamadı.");

                // DateTime.Parse runs outside any try block, so a date string that cannot be
                // parsed throws out of the action instead of returning BadRequest.
                DateTime startLocal = DateTime.Parse(baslangic).Date;
                // The end bound is the last tick of the bitis day, so movements at any time of
                // that day still count as inside the range.
                DateTime endLocal = DateTime.Parse(bitis).Date.AddDays(1).AddTicks(-1);

                DataTable dtBaslikS = CariExtreHelper.CreateBaslikTable();
                DataTable dt = CariExtreHelper.CreateDetayTable();

                // All movements of the account are loaded, not only those in the range, because
                // the earlier ones make up the opening balance.
                var rawHareketler = CariExtreHelper.LoadRawHareketler(authResult.Erp, cariid, authResult.Company.SirketKodu, gizliBelgeTuru);
                // Invoice summaries are requested here; this is why lookups.FaturaOzetleri can be
                // read for invoice rows below.
                var lookups = CariExtreHelper.BuildLookupCache(authResult.Erp, carim, rawHareketler, includeBelgeDetaylari: false, includeFaturaOzetleri: true, startLocal, endLocal, cariid, authResult.Company.SirketKodu);
                var hareketler = CariExtreHelper.MapHareketler(rawHareketler, lookups, carim, extendedTuruSozel: true);

                // Accounts without a currency in the lookups are treated as TRY for the report
                // currency columns.
                string cariDovizTuru = lookups.CariDovizTuru ?? "TRY";

                // sayac counts the detail rows written so far; while it is 0, the next in-range
                // movement first writes the carry-forward rows.
                int sayac = 0;
                decimal bakiye = 0;
                decimal onceBakiye = 0;
                decimal devir = 0;
                // bakiyeSonuc holds the balance of the last in-range row and stays 0 when there is
                // none.
                decimal bakiyeSonuc = 0;
                decimal dovizbakiye = 0;
                decimal dovizOnceki = 0;
                // Both lists are keyed by the movement's currency text: slDevir holds the
                // foreign-currency net before the start date, and SlDevirdovz holds the
                // local-currency net of the same movements. SortedList enumerates in key order, so
                // carry-forward rows appear sorted by currency text.
                SortedList slDevir = new SortedList();
                SortedList SlDevirdovz = new SortedList();

                // Fills the report-currency columns of a row, falling back to the account
                // currency. RaporDovizBakiye is read from the captured dovizbakiye when the lambda
                // runs, not from a parameter, so it shows the running foreign balance at that
                // moment.
                Action<DataRow, decimal, decimal, decimal, decimal, string, decimal?> VarliklarDoviz = (row, borc, alacak, dovizBorc, dovizAlacak, dovizTuruYazi, dovizKuru) =>
                {
                    row["RaporDovizTuruYazi"] = string.IsNullOrEmpty(dovizTuruYazi) ? cariDovizTuru : dovizTuruYazi;
                    row["RaporDovizBorc"] = dovizBorc;
                    row["RaporDovizAlacak"] = dovizAlacak;
                    row["RaporDovizBakiye"] = dovizbakiye;
                    row["RaporDovizKuru"] = dovizKuru ?? 0m;
                };

                foreach (var hareket in hareketler)
                {
                    // The balances before this movement are kept so that the first in-range row
                    // can use them as the carry-forward amount.
                    onceBakiye = bakiye;
                    dovizOnceki = dovizbakiye;

                    // A debit raises and a credit lowers the running balance. Example: a balance
                    // of 50 and a movement with Alacak 80 and a null Borc gives -30.
                    try { bakiye += hareket.Borc ?? 0; } catch { }
                    try { bakiye -= hareket.Alacak ?? 0; } catch { }
                    // The foreign running balance follows the same rule using DovizBorc and
                    // DovizAlacak.
                    try { dovizbakiye += hareket.DovizBorc; dovizbakiye -= hareket.DovizAlacak; } catch { }

                    // dovizHareket is the foreign net of this movement alone, used only for the
                    // carry-forward totals.
                    decimal dovizHareket = 0;
                    try { dovizHareket += hareket.DovizBorc; dovizHareket -= hareket.DovizAlacak; } catch { }

                    // plainHareket is the local net of this movement alone, positive for a debit.
                    decimal plainHareket = 0;
                    // A null Borc or Alacak counts as 0 for that movement.
                    try { plainHareket += hareket.Borc ?? 0; plainHareket -= hareket.Alacak ?? 0; } catch { }

                    // A movement with a null Tarih fails this test and the range test below, so it
                    // changes the running balances but never adds to a carry-forward bucket or
                    // produces a row. A null currency text is stored under the empty key. Example:
                    // two earlier USD movements with DovizBorc 10 and DovizAlacak 4 leave
                    // slDevir["USD"] at 6.
                    if (hareket.Tarih < startLocal)
                    {
                        string dt2 = hareket.DovizTuruYazi ?? "";
                        if (!slDevir.Contains(dt2)) slDevir.Add(dt2, dovizHareket);
                        else slDevir[dt2] = (decimal)slDevir[dt2] + dovizHareket;

                        if (!SlDevirdovz.Contains(dt2)) SlDevirdovz.Add(dt2, plainHareket);
                        else SlDevirdovz[dt2] = (decimal)SlDevirdovz[dt2] + plainHareket;
                    }

                    // Both bounds are inclusive; movements after endLocal are still added to the
                    // running balances above but produce no rows.
                    if (hareket.Tarih >= startLocal && hareket.Tarih <= endLocal)
                    {
                        // Carry-forward rows are written once, just before the first in-range row,
                        // one per currency seen before the start. If no earlier movement exists,
                        // no rows are written but devir is still set to the opening balance.
                        if (sayac == 0)
                        {
                            devir = onceBakiye;
                            foreach (DictionaryEntry deger in slDevir)
                            {
                                // anamount is the currency's foreign net and diger is its local
                                // net; the sign of anamount decides which side both go on.
                                decimal anamount = Convert.ToDecimal(deger.Value);
                                string thisdoviz = deger.Key.ToString();
                                decimal diger = 0;
                                try { diger = Convert.ToDecimal(SlDevirdovz[thisdoviz]); } catch { }

                                // devir is reset to the overall opening balance on every pass, so
                                // it never becomes a per-currency figure.
                                devir = onceBakiye;
                                DataRow drDevir = dt.NewRow();
                                // Dating carry-forward rows one day before the first in-range
                                // movement places them ahead of it when sorted by date.
                                // Tarih.Value is non-null here because a null Tarih fails the
                                // range test.
                                drDevir["Tarih"] = hareket.Tarih.Value.AddDays(-1);
                                drDevir["Fisno"] = "";
                                drDevir["Tur"] = "Devir ";
                                drDevir["Aciklama"] = "Devir." + thisdoviz;
                                // A positive foreign net goes to the debit side. Zero or negative
                                // goes to the credit side with signs flipped. Example: anamount
                                // -25 and diger -750 give Alacak 750 and DovizAlacak 25.
                                if (anamount > 0) { drDevir["Borc"] = diger; drDevir["Alacak"] = 0; drDevir["DovizBorc"] = anamount; drDevir["DovizAlacak"] = 0; }
                                else { drDevir["Borc"] = 0; drDevir["Alacak"] = diger * -1; drDevir["DovizBorc"] = 0; drDevir["DovizAlacak"] = anamount * -1; }
                                // The Bakiye of a carry-forward row is that currency's local
                                // subtotal, not the overall running balance.
                                drDevir["Bakiye"] = diger;
                                drDevir["DovizBakiye"] = anamount;
                                try { drDevir["Vade"] = hareket.Vade; } catch { drDevir["Vade"] = hareket.Tarih.Value.AddDays(-1); }
                                drDevir["DovizTuruYazi"] = thisdoviz;
                                drDevir["DovizTutar"] = 0;
                                // The row's own values are read back for the report-currency
                                // columns, with no exchange rate, which becomes 0.
                                VarliklarDoviz(drDevir, Convert.ToDecimal(drDevir["Borc"]), Convert.ToDecimal(drDevir["Alacak"]), Convert.ToDecimal(drDevir["DovizBorc"]), Convert.ToDecimal(drDevir["DovizAlacak"]), thisdoviz, null);
                                dt.Rows.Add(drDevir);
                            }
                        }

                        DataRow dr = dt.NewRow();
                        dr["Tarih"] = hareket.Tarih;
                        dr["Fisno"] = hareket.No ?? "";
                        dr["Tur"] = hareket.TuruSozel ?? "";
                        dr["Aciklama"] = hareket.Aciklama ?? "";
                        try { dr["Borc"] = hareket.Borc ?? 0; } catch { dr["Borc"] = 0; }
                        try { dr["Alacak"] = hareket.Alacak ?? 0; } catch { dr["Alacak"] = 0; }
                        // Bakiye includes every earlier movement in the walk, including those
                        // before the start date, so it continues from the carry-forward.
                        dr["Bakiye"] = bakiye;
                        bakiyeSonuc = bakiye;
                        try { dr["Vade"] = hareket.Vade; } catch { dr["Vade"] = hareket.Tarih; }
                        // VadeGun is the fractional day count from Tarih to Vade; when Vade is
                        // null, .Value throws and the catch writes 0. Example: a due date exactly
                        // 30 days after the movement gives 30.
                        try { dr["VadeGun"] = (hareket.Vade.Value - hareket.Tarih.Value).TotalDays; } catch { dr["VadeGun"] = 0; }
                        decimal acik = 0;
                        // When the helper gives no AcikTutar, the sum of Borc and Alacak is used,
                        // not their difference. Example: Borc 100 and Alacak null gives 100.
                        try { acik = hareket.AcikTutar ?? ((hareket.Borc ?? 0) + (hareket.Alacak ?? 0)); } catch { try { acik = (hareket.Borc ?? 0) + (hareket.Alacak ?? 0); } catch { } }
                        dr["AcikTutar"] = acik;
                        // The same open amount is written under two column names, so layouts that
                        // bind to either name find it.
                        dr["Acik Tutar"] = acik;
                        dr["DovizTuruYazi"] = hareket.DovizTuruYazi ?? "";
                        dr["DovizTutar"] = hareket.DovizTutar ?? 0;
                        dr["BelgeNo"] = hareket.BelgeNo ?? "";
                        dr["BelgeOzelKodu"] = hareket.BelgeOzelKodu ?? "";
                        // The warehouse name is resolved through the lookup cache instead of a
                        // query per row.
                        dr["BelgeAmbari"] = CariExtreHelper.ResolveBelgeAmbari(lookups, hareket.AmbarId);
                        dr["SubeAdi"] = hareket.SubeAdi ?? "";
                        dr["SubeAdresi"] = hareket.SubeAdres ?? "";
                        dr["DovizBorc"] = hareket.DovizBorc;
                        dr["DovizAlacak"] = hareket.DovizAlacak;
                        dr["DovizBakiye"] = dovizbakiye;
                        dr["GizliBelgeTuru"] = hareket.GizliBelgeYazi ?? "";

                        // Only movements whose HareketModul is 3 and whose HareketBelgeId has an
                        // entry in FaturaOzetleri get the quantity, weight, volume and price
                        // columns; other rows leave them unset.
                        int? hareketModul = hareket.HareketModul == null ? (int?)null : (int)hareket.HareketModul.Value;
                        if (hareketModul == 3)
                        {
                            if (hareket.HareketBelgeId.HasValue && lookups.FaturaOzetleri.TryGetValue(hareket.HareketBelgeId.Value, out var faturaOzeti))
                            {
                                dr["MiktarToplami"] = faturaOzeti.MiktarToplami;
                                dr["KgToplami"] = faturaOzeti.KgToplami;
                                dr["HacimToplami"] = faturaOzeti.HacimToplami;
                                // Volume and average price are each written under two column
                                // names, for layouts that bind to either.
                                dr["hacimds"] = faturaOzeti.HacimToplami;
                                dr["KalemAdeti"] = faturaOzeti.KalemAdeti;
                                dr["OrtalamBrmFiyat"] = faturaOzeti.OrtalamaBirimFiyat;
                                dr["OrtalamaBrmFiyat"] = faturaOzeti.OrtalamaBirimFiyat;
                                dr["OrtalamaBrmFiyatKdvli"] = faturaOzeti.OrtalamaBrmFiyatKdvli;
                            }
                        }

                        // An empty salesperson name is shown as "Tanımsız".
                        dr["SaticiTemsilciPlasiyer"] = string.IsNullOrEmpty(hareket.PAdi) ? "Tanımsız" : hareket.PAdi;
                        dr["ProjeKodu"] = hareket.ProjeKodu ?? "";
                        dr["ProjeAdi"] = hareket.ProjeAdi ?? "";

                        // The already-coerced Borc and Alacak cells are passed on, together with
                        // the movement's own currency and rate.
                        VarliklarDoviz(dr, Convert.ToDecimal(dr["Borc"]), Convert.ToDecimal(dr["Alacak"]), hareket.DovizBorc, hareket.DovizAlacak, hareket.DovizTuruYazi, hareket.DovizKuru);
                        dt.Rows.Add(dr);
                        sayac++;
                    }
                }

                // This branch runs only when no movement fell inside the range, since every
                // in-range movement adds a row. The carry-forward rows then carry the start date
                // and are the whole detail table.
                if (dt.Rows.Count == 0)
                {
                    foreach (DictionaryEntry deger in slDevir)
                    {
                        // The same side rule applies here as for the carry-forward rows above: the
                        // sign of the foreign net decides debit or credit.
                        decimal amount = Convert.ToDecimal(deger.Value);
                        string thisdoviz = deger.Key.ToString();
                        decimal diger = 0;
                        try { diger = Convert.ToDecimal(SlDevirdovz[thisdoviz]); } catch { }
                        // Here devir adds up the per-currency local totals of the movements before
                        // the empty range, which gives the balance before that range.
                        devir += diger;
                        DataRow drDevir = dt.NewRow();
                        drDevir["Tarih"] = startLocal;
                        drDevir["Fisno"] = "";
                        drDevir["Tur"] = "Devir ";
                        drDevir["Aciklama"] = "Devir." + thisdoviz;
                        if (amount > 0) { drDevir["Borc"] = diger; drDevir["Alacak"] = 0; drDevir["DovizBorc"] = amount; drDevir["DovizAlacak"] = 0; }
                        else { drDevir["Borc"] = 0; drDevir["Alacak"] = diger * -1; drDevir["DovizBorc"] = 0; drDevir["DovizAlacak"] = amount * -1; }
                        drDevir["Bakiye"] = diger;
                        drDevir["DovizBakiye"] = amount;
                        drDevir["Vade"] = startLocal;
                        drDevir["DovizTuruYazi"] = thisdoviz;
                        drDevir["DovizTutar"] = 0;
                        VarliklarDoviz(drDevir, Convert.ToDecimal(drDevir["Borc"]), Convert.ToDecimal(drDevir["Alacak"]), Convert.ToDecimal(drDevir["DovizBorc"]), Convert.ToDecimal(drDevir["DovizAlacak"]), thisdoviz, null);
                        dt.Rows.Add(drDevir);
                    }
                }

                // The header has one row. Devir is the opening balance. Bakiye is the running
                // total after every movement, including any dated after endLocal. BakiyeSonuc
                // stops at the last in-range row.
                DataRow drBaslik = dtBaslikS.NewRow();
                drBaslik["Kodu"] = carim.Kodu;
                drBaslik["Adi"] = carim.Adi;
                drBaslik["Adres"] = carim.Adres;
                drBaslik["Il"] = carim.Il;
                drBaslik["Ilce"] = carim.Ilce;
                drBaslik["Vno"] = carim.VergiNo;
                drBaslik["Vdaire"] = carim.VergiDaire;
                drBaslik["BaslangicTarihi"] = startLocal;
                drBaslik["BitisTarihi"] = endLocal;
                drBaslik["Devir"] = devir;
                drBaslik["Bakiye"] = bakiye;
                drBaslik["BakiyeSonuc"] = bakiyeSonuc;
                drBaslik["DovizBakiye"] = dovizbakiye;
                drBaslik["CariDovizTuru"] = cariDovizTuru;
                // The responsible salesperson is looked up by the account's PlasiyerId, and
                // "Tanımsız" is used when there is no match.
                drBaslik["SorumluSaticiTemsilciPlasiyer"] = authResult.Erp.Plasiyer.Where(p => p.PlasiyerId == carim.PlasiyerId).Select(p => p.Adi).FirstOrDefault() ?? "Tanımsız";
                dtBaslikS.Rows.Add(drBaslik);

                // The unit totals gathered while building the lookup cache become a third table
                // for the report.
                DataTable birimToplamlariDt = CariExtreHelper.CreateBirimToplamlariTable(lookups.BirimToplamlari);

                // The layout finds its tables by name inside this DataSet, and DataMember below
                // picks the one that drives the detail band.
                DataSet ds = new DataSet("DataSetReport");
                ds.Tables.Add(dtBaslikS);
                ds.Tables.Add(dt);
                ds.Tables.Add(birimToplamlariDt);

                DevExpress.XtraReports.UI.XtraReport rapor = new DevExpress.XtraReports.UI.XtraReport();
                // The layout is checked only after all tables are built; if it is missing, the
                // error is logged and the data is discarded.
                var preferredLayout = ReportsLayoutHelper.GetPreferred(authResult.Erp, 2, 1);
                if (preferredLayout == null)
                {
                    Erp.HataLoguEkle(authResult.User, authResult.Erp, "Cari Ekstre Rapor Hatası", "Rapor tasarım dosyası (Layout) veritabanında bulunamadı.");
                    return BadRequest("Cari Ekstre rapor tasarımı bulunamadı. Lütfen rapor tasarım dosyasının sisteme yüklü olduğundan emin olun.");
                }

                // One try covers loading the layout, binding and PDF export, so a failure at any
                // of these steps is logged with its full detail.
                try
                {
                    using (MemoryStream ms = new MemoryStream(preferredLayout.Report))
                    {
                        rapor = DevExpress.XtraReports.UI.XtraReport.FromStream(ms, true);
                    }

                    rapor.DataSource = ds;
                    rapor.DataMember = "DataTableCariHesapExtreDetay";

                    string retVal;
                    using (MemoryStream ms2 = new MemoryStream())
                    {
                        rapor.ExportToPdf(ms2);
                        // Unlike the detailed statement, this action returns the PDF as an
                        // explicit Base64 string.
                        retVal = Convert.ToBase64String(ms2.ToArray());
                    }
                    rapor.Dispose();
                    return Ok(retVal);
                }
                catch (Exception ex)
                {
                    string errorDetail = ex.ToString();
                    Erp.HataLoguEkle(authResult.User, authResult.Erp, "Cari Ekstre Rapor Hatası", "Rapor veya PDF işlemi sırasında hata oluştu. Hata Detayı: " + errorDetail);
                    return BadRequest("Cari Ekstre raporu işlenirken bir hata oluştu. Lütfen sistem yöneticinizle iletişime geçin.");
                }
            }
        }

        /// <summary>
        /// Looks up a tax or identity number through an external SOAP taxpayer service. It uses the
        /// company's accountant credentials and the license key from the settings file, picks the
        /// newest record returned, and maps it to TurmobMukellefSorguViewModel. Any failure inside
        /// the try block comes back as BadRequest with the exception message. An empty reply or an
        /// empty record set returns Ok with a null body.
        /// </summary>
        public async Task<IHttpActionResult> GetCurrentAccountTurmobQuery(string tckVergiNo, CancellationToken cancellationToken)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Only the trimmed length is checked, 10 or 11 characters; the characters themselves
            // are not checked.
            if (string.IsNullOrWhiteSpace(tckVergiNo) || (tckVergiNo.Trim().Length != 10 && tckVergiNo.Trim().Length != 11))
                return BadRequest("Lütfen 10 veya 11 haneli bir TCKN/Vergi No giriniz.");

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var company = authResult.Company;
                var user = authResult.User;
                if (company == null) return BadRequest("Şirket bulunamadı.");
                if (user == null) return BadRequest("Kullanıcı bulunamadı.");

                // The company name sent to the service falls back from TicariUnvani to Adi and
                // then to the empty string.
                string firmaAdi = company.TicariUnvani ?? company.Adi ?? "";
                // An empty key, returned when the settings file or its entry is missing, causes
                // the parameter check below to reject the request.
                string lisansKey = ReadLisansKeyFromSettings();

                try
                {
                    // All five values must be non-blank before any network call is made.
                    if (string.IsNullOrWhiteSpace(tckVergiNo)
                        || string.IsNullOrWhiteSpace(user.KullaniciAdi)
                        || string.IsNullOrWhiteSpace(lisansKey)
                        || string.IsNullOrWhiteSpace(company.TnbKullaniciAdi)
                        || string.IsNullOrWhiteSpace(company.TnbKullaniciSifresi))
                    {
                        return BadRequest("Türmob sorgusu için gerekli kullanıcı ve şirket parametreleri eksik olduğu için işlem gerçekleştirilemedi. Lütfen muhasebe entegrasyon ve kullanıcı ayarlarını kontrol ediniz.");
                    }

                    // Every value is passed through XmlEscape because it is pasted into the XML
                    // text, where an ampersand or angle bracket would break the envelope.
                    string soapEnv2 = @"<?xml version=""1.0"" encoding=""utf-8""?>
                        <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
                        <soap:Body>
                            <TurmobMukellefSorgusu xmlns=""http://tempuri.org/"">
                            <LisansKey>" + XmlEscape(lisansKey ?? "") + @"</LisansKey>
                            <TckVergiNo>" + XmlEscape(tckVergiNo ?? "") + @"</TckVergiNo>
                            <KullaniciAdi>" + XmlEscape(user.KullaniciAdi ?? "") + @"</KullaniciAdi>
                            <SirketAdi>" + XmlEscape(firmaAdi ?? "") + @"</SirketAdi>
                            <MuhasebeciTckno>" + XmlEscape(company.TnbKullaniciAdi ?? "") + @"</MuhasebeciTckno>
                            <MuhasebeciSecretKey>" + XmlEscape(company.TnbKullaniciSifresi ?? "") + @"</MuhasebeciSecretKey>
                            </TurmobMukellefSorgusu>
                        </soap:Body>
                    </soap:Envelope>";

                    // The same handler is later given to the fallback client while the outer
                    // client is still open.
                    var handler = new HttpClientHandler();
                    handler.MaxConnectionsPerServer = 10;

                    using (HttpClient httpClient = new HttpClient(handler))
                    {
                        // A 90-second timeout bounds each attempt, and the caller's cancellation
                        // token can end it earlier.
                        httpClient.Timeout = TimeSpan.FromSeconds(90);
                        var content = new StringContent(soapEnv2, Encoding.UTF8, "text/xml");
                        // SOAP 1.1 expects the SOAPAction header value in double quotes, matching
                        // the operation named in the body.
                        content.Headers.Add("SOAPAction", "\"http://tempuri.org/TurmobMukellefSorgusu\"");

                        HttpResponseMessage httpResponse;
                        string httpResult;

                        // The fallback below replaces only the host part of this address with a
                        // resolved IP.
                        const string url = "http://vknosorgu.example/VknoService.asmx";

                        try
                        {
                            // EnsureSuccessStatusCode turns a non-2xx reply into an
                            // HttpRequestException, which reaches the fallback only if its message
                            // matches the name-resolution texts.
                            httpResponse = await httpClient.PostAsync(url, content, cancellationToken);
                            httpResponse.EnsureSuccessStatusCode();
                        }
                        catch (HttpRequestException ex) when (ex.Message.Contains("Bilinen böyle bir ana bilgisayar yok") ||
                                                              ex.Message.Contains("No such host is known") ||
                                                              (ex.InnerException != null && (ex.InnerException.Message.Contains("Bilinen böyle bir ana bilgisayar yok") ||
                                                              ex.InnerException.Message.Contains("No such host is known"))))
                        {
                            // The filter above sends only host-not-found failures, recognized by
                            // their Turkish or English message text, into this fallback; every
                            // other error goes to the outer catch.
                            try
                            {
                                // The host is resolved again, this time without the cancellation
                                // token.
                                var dnsAddress = await System.Net.Dns.GetHostEntryAsync("vknosorgu.example");
                                var dnsResult = dnsAddress;
                                if (dnsResult.AddressList.Length > 0)
                                {
                                    // Only the first resolved address is tried.
                                    var ipAddress = dnsResult.AddressList[0].ToString();
                                    var urlWithIp = url.Replace("vknosorgu.example", ipAddress);

                                    using (var ipHttpClient = new HttpClient(handler))
                                    {
                                        ipHttpClient.Timeout = TimeSpan.FromSeconds(90);
                                        var requestMessage = new HttpRequestMessage(HttpMethod.Post, urlWithIp)
                                        {
                                            Content = content
                                        };
                                        // Setting the Host header keeps the original host name on
                                        // the request even though the address is now an IP.
                                        requestMessage.Headers.Host = "vknosorgu.example";
                                        httpResponse = await ipHttpClient.SendAsync(requestMessage, cancellationToken);
                                        httpResponse.EnsureSuccessStatusCode();
                                    }
                                }
                                else
                                {
                                    throw new Exception("DNS çözümleme başarısız: vknosorgu.example domain'i çözümlenemedi.");
                                }
                            }
                            catch (Exception dnsEx)
                            {
                                // Any failure in the fallback is rethrown with its message, and
                                // the outer catch turns that into the BadRequest text.
                                throw new Exception("DNS çözümleme hatası: vknosorgu.example erişilemiyor. Detay: " + dnsEx.Message);
                            }
                        }

                        httpResult = httpResponse.Content.ReadAsStringAsync().Result;

                        var xmlDoc = new System.Xml.XmlDocument();
                        // Without a resolver, the parser does not fetch external resources
                        // referenced by the response document.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(httpResult);
                        System.Xml.XmlNamespaceManager nsManager = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
                        // The prefixes must map to the exact namespace URIs the response uses, or
                        // the XPath queries below find nothing.
                        nsManager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                        nsManager.AddNamespace("temp", "http://tempuri.org/");

                        // A missing or empty result element means the service found nothing, and
                        // the client gets a null body instead of an error.
                        var resultNode = xmlDoc.SelectSingleNode("//temp:TurmobMukellefSorgusuResult", nsManager);
                        if (resultNode == null || !resultNode.HasChildNodes)
                            return Ok<TurmobMukellefSorguViewModel>(null);

                        List<object> kayitlar = new List<object>();
                        // The "//" search collects record elements at any depth in the reply.
                        var items = xmlDoc.SelectNodes("//temp:TurmobMukellefSorgu", nsManager);
                        if (items == null || items.Count == 0)
                            return Ok<TurmobMukellefSorguViewModel>(null);

                        foreach (System.Xml.XmlNode node in items)
                        {
                            // Each record becomes an anonymous object: an unparsable Id becomes 0,
                            // an unparsable Tarih becomes null, and a missing text element becomes
                            // the empty string.
                            var rec = new
                            {
                                Id = int.TryParse(node.SelectSingleNode("temp:Id", nsManager)?.InnerText, out int tmpId) ? tmpId : 0,
                                Tarih = DateTime.TryParse(node.SelectSingleNode("temp:Tarih", nsManager)?.InnerText, out DateTime tmpTarih) ? tmpTarih : default(DateTime?),
                                vkn = node.SelectSingleNode("temp:vkn", nsManager)?.InnerText ?? "",
                                tckn = node.SelectSingleNode("temp:tckn", nsManager)?.InnerText ?? "",
                                ad = node.SelectSingleNode("temp:ad", nsManager)?.InnerText ?? "",
                                soyad = node.SelectSingleNode("temp:soyad", nsManager)?.InnerText ?? "",
                                kimlikUnvani = node.SelectSingleNode("temp:kimlikUnvani", nsManager)?.InnerText ?? "",
                                unvan = node.SelectSingleNode("temp:unvan", nsManager)?.InnerText ?? "",
                                durum = node.SelectSingleNode("temp:durum", nsManager)?.InnerText ?? "",
                                adresBilgileriadresIlAdi = node.SelectSingleNode("temp:adresBilgileriadresIlAdi", nsManager)?.InnerText ?? "",
                                adresBilgileriadresIlceAdi = node.SelectSingleNode("temp:adresBilgileriadresIlceAdi", nsManager)?.InnerText ?? "",
                                adresBilgileriadresmahalleSemt = node.SelectSingleNode("temp:adresBilgileriadresmahalleSemt", nsManager)?.InnerText ?? "",
                                adresBilgileriadresSokak = node.SelectSingleNode("temp:adresBilgileriadresSokak", nsManager)?.InnerText ?? "",
                                adresBilgileriadresdisKapiNo = node.SelectSingleNode("temp:adresBilgileriadresdisKapiNo", nsManager)?.InnerText ?? "",
                                adresBilgileriadresIcKapiNo = node.SelectSingleNode("temp:adresBilgileriadresIcKapiNo", nsManager)?.InnerText ?? ""
                            };
                            kayitlar.Add(rec);
                        }

                        // The list holds objects, so dynamic is used to reach the properties. The
                        // newest Tarih wins, a null Tarih counts as DateTime.MinValue, and the
                        // higher Id breaks ties. Example: records with Id 3 and Id 5 on the same
                        // date give the record with Id 5.
                        var sonKayit = kayitlar.OrderByDescending(x => ((dynamic)x).Tarih ?? DateTime.MinValue).ThenByDescending(x => ((dynamic)x).Id).FirstOrDefault();
                        if (sonKayit == null)
                            return Ok<TurmobMukellefSorguViewModel>(null);

                        List<string> adresler = new List<string>();
                        // The address is built from neighbourhood, street, "No: " door number and
                        // "Daire: " flat number, followed by district and province joined with " /
                        // ". Example: "M, S, No: 12, Daire: 3, D / P".
                        if (((dynamic)sonKayit).adresBilgileriadresmahalleSemt != null && ((dynamic)sonKayit).adresBilgileriadresmahalleSemt != "")
                            adresler.Add(((dynamic)sonKayit).adresBilgileriadresmahalleSemt);
                        if (((dynamic)sonKayit).adresBilgileriadresSokak != null && ((dynamic)sonKayit).adresBilgileriadresSokak != "")
                            adresler.Add(((dynamic)sonKayit).adresBilgileriadresSokak);
                        if (((dynamic)sonKayit).adresBilgileriadresdisKapiNo != null && ((dynamic)sonKayit).adresBilgileriadresdisKapiNo != "")
                            adresler.Add("No: " + ((dynamic)sonKayit).adresBilgileriadresdisKapiNo);
                        if (((dynamic)sonKayit).adresBilgileriadresIcKapiNo != null && ((dynamic)sonKayit).adresBilgileriadresIcKapiNo != "")
                            adresler.Add("Daire: " + ((dynamic)sonKayit).adresBilgileriadresIcKapiNo);
                        List<string> digerAdres = new List<string>();
                        if (((dynamic)sonKayit).adresBilgileriadresIlceAdi != null && ((dynamic)sonKayit).adresBilgileriadresIlceAdi != "")
                            digerAdres.Add(((dynamic)sonKayit).adresBilgileriadresIlceAdi);
                        if (((dynamic)sonKayit).adresBilgileriadresIlAdi != null && ((dynamic)sonKayit).adresBilgileriadresIlAdi != "")
                            digerAdres.Add(((dynamic)sonKayit).adresBilgileriadresIlAdi);
                        if (digerAdres.Any())
                            adresler.Add(string.Join(" / ", digerAdres));

                        // Parts are joined with ", ", and empty strings are filtered out once more
                        // before joining.
                        string tamAdres = string.Join(", ", adresler.Where(p => p != null && p != ""));

                        // The identity title is preferred, and the trade title is used when the
                        // identity title is empty.
                        var kimlik = (((dynamic)sonKayit).kimlikUnvani != null && ((dynamic)sonKayit).kimlikUnvani != "")
                            ? ((dynamic)sonKayit).kimlikUnvani
                            : (((dynamic)sonKayit).unvan ?? "");

                        string durumKodu = "";
                        string durum = ((dynamic)sonKayit).durum ?? "";

                        // Telefon and DurumKodu are always sent empty, and Il and Ilce are also
                        // included in the joined address.
                        TurmobMukellefSorguViewModel sonuc = new TurmobMukellefSorguViewModel
                        {
                            Adi = kimlik,
                            Il = ((dynamic)sonKayit).adresBilgileriadresIlAdi ?? "",
                            Ilce = ((dynamic)sonKayit).adresBilgileriadresIlceAdi ?? "",
                            VergiNo = ((dynamic)sonKayit).vkn ?? "",
                            TcNo = ((dynamic)sonKayit).tckn ?? "",
                            Telefon = "",
                            SahisAdi = ((dynamic)sonKayit).ad ?? "",
                            Soyad = ((dynamic)sonKayit).soyad ?? "",
                            Adres = tamAdres,
                            Durum = durum,
                            DurumKodu = durumKodu
                        };
                        return Ok(sonuc);
                    }
                }
                catch (Exception ex)
                {
                    // The exception message, including the DNS text from the fallback, is returned
                    // to the client.
                    return BadRequest("Turmob sorgusu sırasında bir hata oluştu: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Replaces the five XML special characters with their entities. The ampersand goes first
        /// so that the entities added afterwards are not escaped again. Example: "A&amp;B&lt;C"
        /// becomes "A&amp;amp;B&amp;lt;C". Null or empty input gives the empty string.
        /// </summary>
        private static string XmlEscape(string value)
        {
            if (value == null || string.IsNullOrEmpty(value))
                return string.Empty;

            return value
                .Replace("&", "&amp;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;")
                .Replace("\"", "&quot;")
                .Replace("'", "&apos;");
        }

        /// <summary>
        /// Reads the license key from an INI-style file at ~/Dizaynlar/settings.cfg. It returns the
        /// trimmed text after the first "Key=" line inside the [Lisans] section, with
        /// case-insensitive matching. A missing file, an unmapped path or any read error gives the
        /// empty string. Example: the line "Key= abc " returns "abc", but "Key = abc" does not
        /// match because of the space before the equals sign.
        /// </summary>
        private static string ReadLisansKeyFromSettings()
        {
            try
            {
                string cfgPath = System.Web.Hosting.HostingEnvironment.MapPath("~/Dizaynlar/settings.cfg");
                if (string.IsNullOrEmpty(cfgPath) || !System.IO.File.Exists(cfgPath))
                    return string.Empty;

                string[] allLines = System.IO.File.ReadAllLines(cfgPath);
                bool inLisanssection = false;
                foreach (string rawLine in allLines)
                {
                    string line = (rawLine ?? "").Trim();
                    // Any bracketed line starts a new section, so the key search stops at the next
                    // header after [Lisans].
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        inLisanssection = string.Equals(line, "[Lisans]", StringComparison.OrdinalIgnoreCase);
                        continue;
                    }
                    if (inLisanssection && line.StartsWith("Key=", StringComparison.OrdinalIgnoreCase))
                        return line.Substring("Key=".Length).Trim();
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Renders a receipt for one collection movement. It checks the id before authenticating,
        /// picks a layout with a fallback, loads the movement together with its account, accepts
        /// only the listed collection types, and returns the PDF as Base64.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetTahsilatMakbuzuPdf(int HareketId)
        {
            // Ids of zero or below are rejected before any authentication or database work.
            if (HareketId <= 0)
                return BadRequest("Gecerli bir hareket ID giriniz.");

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var erp = authResult.Erp;
                    var sirketKodu = authResult.SirketKodu;

                    // The first layout is preferred and the second is used only when the first is
                    // missing; a layout row with a null Report counts as missing.
                    var layout = ReportsLayoutHelper.GetPreferred(erp, 4, 4)
                        ?? ReportsLayoutHelper.GetPreferred(erp, 2, 7);
                    if (layout == null || layout.Report == null)
                        return BadRequest("Tahsilat makbuzu rapor sablonu bulunamadi.");

                    // Cari Hareket + Cari bilgilerini al
                    var hareketCari = erp.CariHareketleri
                        .Join(erp.Cariler,
                            ch => new { ch.CariId, ch.SirketKodu },
                            c => new { CariId = (int?)c.CariId, c.SirketKodu },
                            (ch, c) => new { ch, c })
                        .Where(x => x.ch.ID == HareketId && x.ch.SirketKodu == sirketKodu)
                        .Select(x => new
                        {
                            No = x.ch.No,
                            KayitTarihi = x.ch.KayitTarihi ?? x.ch.Tarih ?? DateTime.Now,
                            CariAdi = x.c.Kodu + " - " + x.c.Adi,
                            Turu = x.ch.Turu,
                            Tutar = x.ch.Tutar ?? 0,
                            Aciklama = x.ch.Aciklama ?? ""
                        })
                        .FirstOrDefault();

                    // hareketCari is null when no movement with this ID exists for the company, or
                    // when the inner join finds no account with the same CariId and SirketKodu.
                    // Its KayitTarihi falls back to Tarih and then to the current time.
                    if (hareketCari == null)
                        return BadRequest("Cari hareket bulunamadi.");

                    // Tur mapping
                    short[] tahsilatTurlari = { 1, 2, 5, 71, 72 }; // Nakit, Kredi Kartı, Yemek Çeki, Gelen Havale, Gelen EFT
                    // A null Turu is treated as 0, which is not in the list, so the request is
                    // rejected.
                    if (!tahsilatTurlari.Contains(hareketCari.Turu ?? 0))
                        return BadRequest("Bu islem tahsilat islemi degil, makbuz yazdirilamaz.");

                    string turSozel;
                    // Each allowed type code gets the fixed label printed on the receipt.
                    switch (hareketCari.Turu)
                    {
                        case 1: turSozel = "Nakit Tahsilat"; break;
                        case 2: turSozel = "Kredi Karti Tahsilati"; break;
                        case 5: turSozel = "Yemek Ceki Tahsilati"; break;
                        case 71: turSozel = "Gelen Havale"; break;
                        case 72: turSozel = "Gelen EFT"; break;
                        default: turSozel = "Tahsilat"; break;
                    }

                    // Tutar yazıya çevir
                    string tutarYazi = TutarYaziyaCevir(hareketCari.Tutar, "TL");

                    // DataTable oluştur
                    DataTable dt = new DataTable("TahsilatMakbuzu");
                    // The column names and types must match the fields the stored receipt layout
                    // binds to.
                    dt.Columns.Add("No");
                    dt.Columns.Add("KayitTarihi", typeof(DateTime));
                    dt.Columns.Add("CAdi");
                    dt.Columns.Add("TuruSozel");
                    dt.Columns.Add("Tutar", typeof(decimal));
                    dt.Columns.Add("TutarYaziile");

                    var drRow = dt.NewRow();
                    drRow["No"] = hareketCari.No ?? "";
                    drRow["KayitTarihi"] = hareketCari.KayitTarihi;
                    drRow["CAdi"] = hareketCari.CariAdi;
                    drRow["TuruSozel"] = turSozel;
                    drRow["Tutar"] = hareketCari.Tutar;
                    drRow["TutarYaziile"] = tutarYazi;
                    // The receipt table always holds exactly one row.
                    dt.Rows.Add(drRow);

                    // The DataMember passed here is the same name the DataTable was created with.
                    var base64 = RenderReportToBase64(layout.Report, dt, "TahsilatMakbuzu");
                    // The helper returns null only for empty layout bytes or null data, so this
                    // message covers those cases.
                    if (string.IsNullOrEmpty(base64))
                        return BadRequest("Tahsilat makbuzu olusturulamadi.");

                    return Ok(base64);
                }
                catch (Exception ex)
                {
                    // The full exception text, including the stack trace, is returned in the
                    // response.
                    return BadRequest($"Tahsilat makbuzu olusturulurken bir hata olustu: {ex}");
                }
            }
        }

        /// <summary>
        /// Loads a layout from bytes, binds one table through the given DataMember, exports it to
        /// PDF and returns Base64. The layout stream, the report and the PDF stream are all
        /// disposed. It returns null when the layout bytes are null or empty or the data is null.
        /// </summary>
        private static string RenderReportToBase64(byte[] layoutBytes, DataTable data, string dataMember)
        {
            if (layoutBytes == null || layoutBytes.Length == 0 || data == null)
                return null;

            using (var ms = new MemoryStream(layoutBytes))
            using (var rpt = DevExpress.XtraReports.UI.XtraReport.FromStream(ms, true))
            {
                rpt.DataSource = data;
                rpt.DataMember = dataMember;
                using (var pdfStream = new MemoryStream())
                {
                    rpt.ExportToPdf(pdfStream);
                    return Convert.ToBase64String(pdfStream.ToArray());
                }
            }
        }

        /// <summary>
        /// Spells out an amount in words using three-digit groups for millions, thousands and
        /// units, then the currency suffix, then the kuruş part. Example: 1250.75 splits into 1250
        /// and 75 and gives "Bin Ikiyüz Elli TL Yetmis Bes Kurus".
        /// </summary>
        private static string TutarYaziyaCevir(decimal tutar, string currencySuffix = "TL")
        {
            // Exactly zero gives "Sifir" followed by the suffix.
            if (tutar == 0) return "Sifir " + currencySuffix;

            string[] birler = { "", "Bir", "Iki", "Uc", "Dort", "Bes", "Alti", "Yedi", "Sekiz", "Dokuz" };
            string[] onlar = { "", "", "Yirmi", "Otuz", "Kirk", "Elli", "Altmis", "Yetmis", "Seksen", "Doksan" };

            // Both casts truncate: kurus takes two digits of the fraction, so 0.999 gives 99. A
            // negative amount fails every positive test below and yields only the suffix.
            long lira = (long)tutar;
            int kurus = (int)((tutar - lira) * 100);
            string sonuc = "";

            // Each group is passed to SayiyiYaziyaCevir, which handles values up to 999.
            if (lira >= 1000000)
            {
                long milyon = lira / 1000000;
                sonuc += SayiyiYaziyaCevir(milyon, birler, onlar) + " Milyon ";
                lira %= 1000000;
            }

            if (lira >= 1000)
            {
                long bin = lira / 1000;
                // Exactly one thousand reads "Bin", not "Bir Bin".
                if (bin == 1)
                    sonuc += "Bin ";
                else
                    sonuc += SayiyiYaziyaCevir(bin, birler, onlar) + " Bin ";
                lira %= 1000;
            }

            if (lira > 0)
                sonuc += SayiyiYaziyaCevir(lira, birler, onlar) + " ";

            sonuc += currencySuffix;

            if (kurus > 0)
                sonuc += " " + SayiyiYaziyaCevir(kurus, birler, onlar) + " Kurus";

            return sonuc.Trim();
        }

        /// <summary>
        /// Maps payment movement types to fixed labels; a null or unlisted type gives the general
        /// "Tediye".
        /// </summary>
        private static string GetTediyeTypeDescription(short? turu)
        {
            if (!turu.HasValue) return "Tediye";

            switch (turu.Value)
            {
                case 10: return "Nakit Cari Hesap Odemesi";
                case 11: return "Kredi Karti Ile Odeme";
                case 16: return "Cari Borc Fisi";
                case 73: return "Gonderilen Havale";
                case 74: return "Gonderilen EFT";
                default: return "Tediye";
            }
        }

        /// <summary>
        /// Spells out a number from 0 to 999 using the digit and tens tables it is given. Zero
        /// gives the empty string, and a hundreds digit of 1 gives "Yüz" instead of "Biryüz".
        /// Example: 250 gives "Ikiyüz Elli".
        /// </summary>
        private static string SayiyiYaziyaCevir(long sayi, string[] birler, string[] onlar)
        {
            if (sayi == 0) return "";

            string sonuc = "";
            if (sayi >= 100)
            {
                if (sayi / 100 == 1)
                    sonuc += "Yüz ";
                else
                    sonuc += birler[sayi / 100] + "yüz ";
                sayi %= 100;
            }
            // From 20 up, the tens word comes from onlar and the units digit is handled below.
            if (sayi >= 20)
            {
                sonuc += onlar[sayi / 10] + " ";
                sayi %= 10;
            }
            else if (sayi >= 10)
            {
                // 10 to 19 are taken from their own table at index sayi - 10, so 14 gives
                // "Ondört". Setting sayi to 0 keeps a units word from being added after it.
                string[] teens = { "On", "Onbir", "Oniki", "Onüç", "Ondört", "Onbeş", "Onaltı", "Onyedi", "Onsekiz", "Ondokuz" };
                sonuc += teens[sayi - 10] + " ";
                sayi = 0;
            }
            if (sayi > 0)
                sonuc += birler[sayi] + " ";

            return sonuc.Trim();
        }
    }
}
