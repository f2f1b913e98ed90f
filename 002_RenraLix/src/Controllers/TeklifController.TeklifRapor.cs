/*
 * Builds a PDF for one quote. It first authenticates and opens the ERP contexts. It then loads the
 * quote with its customer, sales rep, branch, currency and current balance, and fills a four-table
 * DataSet: one header row, one row per quote line, one VAT breakdown row and one unit-totals row.
 * During the detail loop, kdvMatrahList and birimToplamList collect per-rate and per-unit sums,
 * which are flattened into their single rows afterwards. A DevExpress XtraReport layout is loaded
 * from stored layout bytes or, if none exist, from a design file. The tables are then linked by a
 * TeklifId relation, bound through ApplyTeklifDataSourceToReport and exported to PDF bytes. Every
 * failure path answers with BadRequest, and layout-load and export errors are also written to the
 * error log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using DevExpress.XtraReports.UI;
using RenraLix.Helpers;
using RenraLix.Utilities;
using Kutuphanem;

namespace RenraLix.Controllers
{
    public partial class TeklifController : ApiController
    {
        /// <summary>
        /// Returns 200 with the PDF bytes of quote teklifid. It returns 400 with a message when
        /// authentication fails, the id is not positive, the quote is missing, no layout can be
        /// loaded or the PDF export throws.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetTeklifRapor(int teklifid)
        {
            // Divisor that turns a line's Net into one percent of itself, so Kdv divided by that
            // result gives the VAT rate in percent.
            int yuzde = 100;
            // Supplies the two contexts (Erp, ErpSistem), the company and the user that the rest
            // of the method reads. On failure its ErrorMessage is returned as a 400.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return BadRequest(authResult.ErrorMessage);
            }

            // Both contexts are disposed when this block ends, including on each early return
            // inside it, so all database access and the PDF export happen inside it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                int id = teklifid;

                // The tables are added in a fixed order (header, detail, VAT breakdown, unit
                // totals) under fixed table and column names, and ApplyTeklifDataSourceToReport
                // receives them in that shape.
                var ds = new DataSet("DataSetReport");

                #region DataTable Sırası 0 - TeklifBaslik
                // Header columns up to SirketVDaire are written below by ordinal (0 to 45), and
                // the later ones by name. Inserting, removing or reordering a column here shifts
                // those ordinal writes onto the wrong field.
                var dtBaslik = new DataTable("DataTableTeklifBaslik");
                dtBaslik.Columns.Add("tarih", typeof(DateTime));
                dtBaslik.Columns.Add("no", typeof(string));
                dtBaslik.Columns.Add("belgeno", typeof(string));
                dtBaslik.Columns.Add("carikod", typeof(string));
                dtBaslik.Columns.Add("cariad", typeof(string));
                dtBaslik.Columns.Add("adres", typeof(string));
                dtBaslik.Columns.Add("il", typeof(string));
                dtBaslik.Columns.Add("ilce", typeof(string));
                dtBaslik.Columns.Add("vno", typeof(string));
                dtBaslik.Columns.Add("vdaire", typeof(string));
                dtBaslik.Columns.Add("tckno", typeof(string));
                dtBaslik.Columns.Add("tel1", typeof(string));
                dtBaslik.Columns.Add("tel2", typeof(string));
                dtBaslik.Columns.Add("ceptel", typeof(string));
                dtBaslik.Columns.Add("aciklama", typeof(string));
                dtBaslik.Columns.Add("brut", typeof(decimal));
                dtBaslik.Columns.Add("isk", typeof(decimal));
                dtBaslik.Columns.Add("net", typeof(decimal));
                dtBaslik.Columns.Add("kdv", typeof(decimal));
                dtBaslik.Columns.Add("genel", typeof(decimal));
                dtBaslik.Columns.Add("masraf", typeof(decimal));
                dtBaslik.Columns.Add("ekkdv", typeof(decimal));
                dtBaslik.Columns.Add("kgnet", typeof(string));
                dtBaslik.Columns.Add("kgbrut", typeof(string));
                dtBaslik.Columns.Add("hacimds", typeof(string));
                dtBaslik.Columns.Add("GenelTutarYazi", typeof(string));
                dtBaslik.Columns.Add("OzelKodu", typeof(string));
                dtBaslik.Columns.Add("DovizKuru", typeof(decimal));
                dtBaslik.Columns.Add("DovizTuruYazi", typeof(string));
                dtBaslik.Columns.Add("DovizGenelTutar", typeof(decimal));
                dtBaslik.Columns.Add("SubeAdi", typeof(string));
                dtBaslik.Columns.Add("SubeAdres", typeof(string));
                dtBaslik.Columns.Add("Subellce", typeof(string));
                dtBaslik.Columns.Add("Subell", typeof(string));
                dtBaslik.Columns.Add("OncekiBakiye", typeof(decimal));
                dtBaslik.Columns.Add("SonBakiye", typeof(decimal));
                dtBaslik.Columns.Add("DovizliBrut", typeof(decimal));
                dtBaslik.Columns.Add("Dovizliİndirim", typeof(decimal));
                dtBaslik.Columns.Add("DovizliNet", typeof(decimal));
                dtBaslik.Columns.Add("DovizliKdv", typeof(decimal));
                dtBaslik.Columns.Add("TemsilciKodu", typeof(string));
                dtBaslik.Columns.Add("TemsilciAdi", typeof(string));
                dtBaslik.Columns.Add("SirketAdi", typeof(string));
                dtBaslik.Columns.Add("SirketTel", typeof(string));
                dtBaslik.Columns.Add("SirketVkno", typeof(string));
                dtBaslik.Columns.Add("SirketVDaire", typeof(string));
                dtBaslik.Columns.Add("FirmaFullAdres", typeof(string));
                dtBaslik.Columns.Add("ilveilce", typeof(string));
                dtBaslik.Columns.Add("cariEmail", typeof(string));
                dtBaslik.Columns.Add("Yetkili", typeof(string));
                dtBaslik.Columns.Add("TemsilciTel", typeof(string));
                dtBaslik.Columns.Add("TemsilciMail", typeof(string));
                dtBaslik.Columns.Add("TemsilciOzelkod1", typeof(string));
                dtBaslik.Columns.Add("TemsilciOzelkod2", typeof(string));
                dtBaslik.Columns.Add("TemsilciOzelkod3", typeof(string));
                dtBaslik.Columns.Add("AmbarOzelKodu5", typeof(string));
                dtBaslik.Columns.Add("DovizGenelToplamText", typeof(string));
                dtBaslik.Columns.Add("DovizliKdvText", typeof(string));
                dtBaslik.Columns.Add("KdvBaslik", typeof(string));
                dtBaslik.Columns.Add("DovizGenelTutarYazi", typeof(string));
                dtBaslik.Columns.Add("OdemeSekli", typeof(string));
                dtBaslik.Columns.Add("TeslimZamani", typeof(string));
                ds.Tables.Add(dtBaslik);
                #endregion

                #region DataTable Sırası 1 - TeklifDetay
                // Detail columns 0 to 83 are written by ordinal inside the line loop, so their
                // order here must stay aligned with those indexes. Columns after SeriAdi are set
                // by name.
                var dtDetay = new DataTable("DataTableTeklifDetay");
                dtDetay.Columns.Add("malzemeid", typeof(int));
                dtDetay.Columns.Add("malzemekod", typeof(string));
                dtDetay.Columns.Add("malzemead", typeof(string));
                dtDetay.Columns.Add("miktar", typeof(decimal));
                dtDetay.Columns.Add("brm", typeof(string));
                dtDetay.Columns.Add("brmfiyat", typeof(decimal));
                dtDetay.Columns.Add("brut", typeof(decimal));
                dtDetay.Columns.Add("isk1", typeof(decimal));
                dtDetay.Columns.Add("isk2", typeof(decimal));
                dtDetay.Columns.Add("isk3", typeof(decimal));
                dtDetay.Columns.Add("isk4", typeof(decimal));
                dtDetay.Columns.Add("isk5", typeof(decimal));
                dtDetay.Columns.Add("isk6", typeof(decimal));
                dtDetay.Columns.Add("isktutar", typeof(decimal));
                dtDetay.Columns.Add("net", typeof(decimal));
                dtDetay.Columns.Add("kdv", typeof(decimal));
                dtDetay.Columns.Add("kdvOran", typeof(decimal));
                dtDetay.Columns.Add("genel", typeof(decimal));
                dtDetay.Columns.Add("aciklama", typeof(string));
                dtDetay.Columns.Add("DetayAciklama", typeof(string));
                dtDetay.Columns.Add("DovizKuru", typeof(decimal));
                dtDetay.Columns.Add("DovizBirimFiyat", typeof(decimal));
                dtDetay.Columns.Add("DovizGenelTutar", typeof(decimal));
                dtDetay.Columns.Add("DovizTuruYazi", typeof(string));
                dtDetay.Columns.Add("KdvOran", typeof(decimal));
                dtDetay.Columns.Add("OdemeKodu", typeof(string));
                dtDetay.Columns.Add("MalzemeAciklama1", typeof(string));
                dtDetay.Columns.Add("AmbarNo", typeof(string));
                dtDetay.Columns.Add("MalzemeAciklama2", typeof(string));
                dtDetay.Columns.Add("DovizliBrut", typeof(decimal));
                dtDetay.Columns.Add("Dovizliİndirim", typeof(decimal));
                dtDetay.Columns.Add("DovizliNet", typeof(decimal));
                dtDetay.Columns.Add("DovizliKdv", typeof(decimal));
                dtDetay.Columns.Add("Resim1", typeof(byte[]));
                dtDetay.Columns.Add("Resim2", typeof(byte[]));
                dtDetay.Columns.Add("MalzemeDilEn", typeof(string));
                dtDetay.Columns.Add("MalzemeDilCh", typeof(string));
                dtDetay.Columns.Add("MalzemeDilRu", typeof(string));
                dtDetay.Columns.Add("MalzemeDilAr", typeof(string));
                dtDetay.Columns.Add("MalzemeDilDe", typeof(string));
                dtDetay.Columns.Add("MalzemeDilFr", typeof(string));
                dtDetay.Columns.Add("MalzemeDilInd", typeof(string));
                dtDetay.Columns.Add("MalzemeDilSp", typeof(string));
                dtDetay.Columns.Add("MalzemeDilAz", typeof(string));
                dtDetay.Columns.Add("MalzemeDilAl", typeof(string));
                dtDetay.Columns.Add("MalzemeDilBd", typeof(string));
                dtDetay.Columns.Add("MalzemeDilJp", typeof(string));
                dtDetay.Columns.Add("KategoriKodu", typeof(string));
                dtDetay.Columns.Add("AltKategoriKodu", typeof(string));
                dtDetay.Columns.Add("GrupKodu", typeof(string));
                dtDetay.Columns.Add("MalzOzelKod1", typeof(string));
                dtDetay.Columns.Add("MalzOzelKod2", typeof(string));
                dtDetay.Columns.Add("MalzOzelKod3", typeof(string));
                dtDetay.Columns.Add("MalzOzelKod4", typeof(string));
                dtDetay.Columns.Add("MalzOzelKod5", typeof(string));
                dtDetay.Columns.Add("Stok", typeof(decimal));
                dtDetay.Columns.Add("CariKodu", typeof(string));
                dtDetay.Columns.Add("Carild", typeof(int));
                dtDetay.Columns.Add("Malzemeld", typeof(int));
                dtDetay.Columns.Add("TeknikServisSerild", typeof(int));
                dtDetay.Columns.Add("SeriNo", typeof(string));
                dtDetay.Columns.Add("SeriModel", typeof(string));
                dtDetay.Columns.Add("SeriNo2", typeof(string));
                dtDetay.Columns.Add("SeriModelYili", typeof(string));
                dtDetay.Columns.Add("SeriAciklama", typeof(string));
                dtDetay.Columns.Add("SeriTipi1", typeof(string));
                dtDetay.Columns.Add("SeriTipi2", typeof(string));
                dtDetay.Columns.Add("SeriTipi3", typeof(string));
                dtDetay.Columns.Add("SeriTipi4", typeof(string));
                dtDetay.Columns.Add("SeriTipi5", typeof(string));
                dtDetay.Columns.Add("SeriTipi6", typeof(string));
                dtDetay.Columns.Add("SeriTipi7", typeof(string));
                dtDetay.Columns.Add("SeriOzellik1", typeof(string));
                dtDetay.Columns.Add("SeriOzellik2", typeof(string));
                dtDetay.Columns.Add("SeriOzellik3", typeof(string));
                dtDetay.Columns.Add("SeriOzellik4", typeof(string));
                dtDetay.Columns.Add("SeriOzellik5", typeof(string));
                dtDetay.Columns.Add("SeriOzellik6", typeof(string));
                dtDetay.Columns.Add("SeriOzellik7", typeof(string));
                dtDetay.Columns.Add("SeriOzellik8", typeof(string));
                dtDetay.Columns.Add("SeriOzellik9", typeof(string));
                dtDetay.Columns.Add("SeriMarka", typeof(string));
                dtDetay.Columns.Add("SeriKodu", typeof(string));
                dtDetay.Columns.Add("SeriAdi", typeof(string));
                dtDetay.Columns.Add("OlcuL", typeof(decimal));
                dtDetay.Columns.Add("OlcuW", typeof(decimal));
                dtDetay.Columns.Add("OlcuTh", typeof(decimal));
                dtDetay.Columns.Add("OlcuOuthDim", typeof(decimal));
                dtDetay.Columns.Add("OlcuInnDim", typeof(decimal));
                dtDetay.Columns.Add("OlcuRoll", typeof(decimal));
                dtDetay.Columns.Add("OlcuPiech", typeof(decimal));
                dtDetay.Columns.Add("OlcuCuttToler", typeof(decimal));
                dtDetay.Columns.Add("OlcuScrapRate", typeof(decimal));
                dtDetay.Columns.Add("MalzemeMarka", typeof(string));
                dtDetay.Columns.Add("MalzemeOzellikleri", typeof(string));
                dtDetay.Columns.Add("TeklifMalzemeSeriOpsiyonu", typeof(string));
                dtDetay.Columns.Add("SatirAciklamasi", typeof(string));
                dtDetay.Columns.Add("OdemeSekli", typeof(string));
                dtDetay.Columns.Add("DovizBirimFiyatText", typeof(string));
                dtDetay.Columns.Add("DovizKdvTutarText", typeof(string));
                dtDetay.Columns.Add("GaleriResim1", typeof(byte[]));
                dtDetay.Columns.Add("DinamikResim", typeof(string));
                ds.Tables.Add(dtDetay);
                #endregion

                #region DataTable Sırası 2 - KdvMatrah
                // Six rate/base/amount triples in a single row. Slots 1 to 3 are reserved for the
                // rates 1, 8 and 18, and slots 4 to 6 take any other rates in order of first
                // appearance.
                var dtKdv = new DataTable("DataTableKdvMatrah");
                dtKdv.Columns.Add("KdvOran1", typeof(decimal));
                dtKdv.Columns.Add("KdvMatrah1", typeof(decimal));
                dtKdv.Columns.Add("KdvTutari1", typeof(decimal));
                dtKdv.Columns.Add("KdvOran2", typeof(decimal));
                dtKdv.Columns.Add("KdvMatrah2", typeof(decimal));
                dtKdv.Columns.Add("KdvTutari2", typeof(decimal));
                dtKdv.Columns.Add("KdvOran3", typeof(decimal));
                dtKdv.Columns.Add("KdvMatrah3", typeof(decimal));
                dtKdv.Columns.Add("KdvTutari3", typeof(decimal));
                dtKdv.Columns.Add("KdvOran4", typeof(decimal));
                dtKdv.Columns.Add("KdvMatrah4", typeof(decimal));
                dtKdv.Columns.Add("KdvTutari4", typeof(decimal));
                dtKdv.Columns.Add("KdvOran5", typeof(decimal));
                dtKdv.Columns.Add("KdvMatrah5", typeof(decimal));
                dtKdv.Columns.Add("KdvTutari5", typeof(decimal));
                dtKdv.Columns.Add("KdvOran6", typeof(decimal));
                dtKdv.Columns.Add("KdvMatrah6", typeof(decimal));
                dtKdv.Columns.Add("KdvTutari6", typeof(decimal));
                ds.Tables.Add(dtKdv);
                #endregion

                #region DataTable Sırası 3 - BirimToplam
                // Up to six distinct units with their summed quantities, in the order the units
                // first appear among the quote lines.
                var dtBirimToplam = new DataTable("DataTableBirimToplamlari");
                dtBirimToplam.Columns.Add("Birim1", typeof(string));
                dtBirimToplam.Columns.Add("Birim1Miktar", typeof(decimal));
                dtBirimToplam.Columns.Add("Birim2", typeof(string));
                dtBirimToplam.Columns.Add("Birim2Miktar", typeof(decimal));
                dtBirimToplam.Columns.Add("Birim3", typeof(string));
                dtBirimToplam.Columns.Add("Birim3Miktar", typeof(decimal));
                dtBirimToplam.Columns.Add("Birim4", typeof(string));
                dtBirimToplam.Columns.Add("Birim4Miktar", typeof(decimal));
                dtBirimToplam.Columns.Add("Birim5", typeof(string));
                dtBirimToplam.Columns.Add("Birim5Miktar", typeof(decimal));
                dtBirimToplam.Columns.Add("Birim6", typeof(string));
                dtBirimToplam.Columns.Add("Birim6Miktar", typeof(decimal));
                ds.Tables.Add(dtBirimToplam);
                #endregion

                // The single header row is added to its table only once it is filled. The two
                // lists collect per-rate and per-unit sums while the detail loop runs.
                var dtBaslikRow = dtBaslik.NewRow();
                var kdvMatrahList = new List<Helpers.SmartDonusum.EfaturaSmart.KdvMatrah>();
                var birimToplamList = new List<Utilities.BirimToplamlari>();

                // A zero or negative id skips all work and falls through to the final "not found"
                // response.
                if (id > 0)
                {
                    // An id with no matching quote returns 400 before any row is added.
                    var teklif = authResult.Erp.Teklifler.Where(p => p.TeklifId == id).FirstOrDefault();
                    if (teklif == null)
                    {
                        return BadRequest("Teklif bulunamadı.");
                    }
                    // The rep and the customer may both be null. Later code guards each use with a
                    // null check or a try block.
                    var plasiyer = authResult.Erp.Plasiyer.Where(p => p.PlasiyerId == teklif.PlasiyerId).FirstOrDefault();
                    var carim = authResult.Erp.Cariler.Where(c => c.CariId == teklif.CariId).FirstOrDefault();

                    #region Başlık Dolumu
                    // Ordinal writes: 0 tarih, 1 no, 2 belgeno. Customer fields 3 to 13 follow
                    // only when a customer was found.
                    dtBaslikRow[0] = teklif.Tarih;
                    dtBaslikRow[1] = teklif.No;
                    dtBaslikRow[2] = teklif.BelgeNo;
                    if (carim != null)
                    {
                        dtBaslikRow[3] = carim.Kodu;
                        dtBaslikRow[4] = carim.Adi;
                        dtBaslikRow[5] = carim.Adres;
                        dtBaslikRow[6] = carim.Il;
                        dtBaslikRow[7] = carim.Ilce;
                        dtBaslikRow[8] = carim.VergiNo;
                        dtBaslikRow[9] = carim.VergiDaire;
                        dtBaslikRow[10] = carim.TckNo;
                        dtBaslikRow[11] = carim.Tel1;
                        dtBaslikRow[12] = carim.Tel2;
                        // Column 13 (ceptel) gets Tel1 when Tel1 has non-blank text. Otherwise it
                        // falls back to CepTel, or to an empty string when that is null.
                        dtBaslikRow[13] = string.IsNullOrWhiteSpace(carim.Tel1) ? carim.CepTel ?? "" : carim.Tel1;
                        // Both parts are trimmed, then outer spaces and slashes are stripped. For
                        // example, Il "A" with an empty Ilce gives "A / ", which ends as "A"; with
                        // both empty the result is an empty string.
                        dtBaslikRow["ilveilce"] = $"{(carim.Il ?? "").Trim()} / {(carim.Ilce ?? "").Trim()}".Trim(' ', '/');
                        dtBaslikRow["cariEmail"] = carim.Email ?? "";
                        dtBaslikRow["FirmaFullAdres"] = $"{(carim.Adres ?? "").Trim()} {(carim.Il ?? "").Trim()} / {(carim.Ilce ?? "").Trim()}".Trim();
                        // Contact name is first and last name joined by a space. When one part is
                        // missing, the extra space is trimmed off.
                        dtBaslikRow["Yetkili"] = $"{(carim.SahisAdi ?? "").Trim()} {(carim.SahisSoyadi ?? "").Trim()}".Trim();
                    }
                    else
                    {
                        // Without a customer, these named text columns become empty strings, while
                        // ordinal columns 3 to 13 stay DBNull.
                        dtBaslikRow["Yetkili"] = "";
                        dtBaslikRow["cariEmail"] = "";
                        dtBaslikRow["FirmaFullAdres"] = "";
                        dtBaslikRow["ilveilce"] = "";
                    }
                    // Quote totals, weights and volume for columns 15 to 24 are copied as stored
                    // on the quote; nothing here recomputes them from the lines.
                    dtBaslikRow[14] = teklif.Aciklama;
                    dtBaslikRow[15] = teklif.Brut;
                    dtBaslikRow[16] = teklif.Isk;
                    dtBaslikRow[17] = teklif.Net;
                    dtBaslikRow[18] = teklif.Kdv;
                    dtBaslikRow[19] = teklif.GenelToplam;
                    dtBaslikRow[20] = teklif.Masraf;
                    dtBaslikRow[21] = teklif.EkKdv;
                    dtBaslikRow[22] = teklif.MiktarNetKg;
                    dtBaslikRow[23] = teklif.MiktarBrutKg;
                    dtBaslikRow[24] = teklif.MiktarHacimDs;
                    // GenelToplam must have a value here: .Value throws on null, and this call
                    // sits outside any try block. The amount is turned into text by
                    // YaziyaCevirYeni.
                    dtBaslikRow[25] = stringislem.YaziyaCevirYeni(teklif.GenelToplam.Value);
                    dtBaslikRow[26] = teklif.Ozelkod;
                    dtBaslikRow[27] = teklif.DovizKuru;
                    // dovizKodu is reused later as the header's currency suffix and as each line's
                    // fallback code, so both paths below must set it.
                    string dovizKodu = "TL";
                    try
                    {
                        // Looks up the currency row for the quote's DovizTuru. When none matches,
                        // FirstOrDefault returns null, reading MerkezBankasıKodu throws, and the
                        // catch falls back to the fixed mapping.
                        dovizKodu = authResult.Erp.Dovizturleri.Where(c => c.DovizTuru == teklif.DovizTuru).FirstOrDefault().MerkezBankasıKodu;
                        dtBaslikRow[28] = dovizKodu;
                    }
                    catch
                    {
                        // A null DovizTuru counts as 1. Types 2, 3 and 4 map to USD, EUR and GBP,
                        // and any other value maps to TL; for example, type 3 without a currency
                        // row gives "EUR".
                        dovizKodu = (teklif.DovizTuru ?? 1) switch
                        {
                            2 => "USD",
                            3 => "EUR",
                            4 => "GBP",
                            _ => "TL"
                        };
                        dtBaslikRow[28] = dovizKodu;
                    }
                    dtBaslikRow[29] = teklif.DovizGenelToplam;
                    // For currency type 1 (or none) the rate is 1; otherwise it is the quote's
                    // DovizKuru, or 0 when that is null. Kdv is divided only by a positive rate:
                    // type 2 with rate 30 and Kdv 180 gives 6, and a missing rate gives 0 instead
                    // of dividing by zero.
                    decimal kur = (teklif.DovizTuru ?? 1) != 1 ? teklif.DovizKuru ?? 0 : 1; var dovizliKdv = kur > 0 ? (teklif.Kdv ?? 0) / kur : 0;
                    // Column 39 (DovizliKdv) gets this value first. The block further down
                    // overwrites it with Kdv / DovizKuru only if that block reaches column 39
                    // without throwing.
                    try { dtBaslikRow[39] = dovizliKdv; } catch { }

                    // Amount formatted with n2 and followed by the currency code, for example
                    // 1234.5 in USD as 1,234.50 USD. Group and decimal separators follow the
                    // current culture.
                    dtBaslikRow["DovizGenelToplamText"] = $"{teklif.DovizGenelToplam ?? 0:n2} {dovizKodu}";
                    dtBaslikRow["DovizliKdvText"] = $"{dovizliKdv:n2} {dovizKodu}";
                    dtBaslikRow["KdvBaslik"] = "Kdv";
                    // The foreign-currency total in words. A failure leaves this column as an
                    // empty string rather than DBNull.
                    try { dtBaslikRow["DovizGenelTutarYazi"] = stringislem.YaziyaCevirYeni(teklif.DovizGenelToplam ?? 0); } catch { dtBaslikRow["DovizGenelTutarYazi"] = ""; }
                    // Branch columns 30 to 33 are filled only when the quote's CariSubeId matches
                    // a branch, and otherwise stay DBNull. Column 32 (Subellce) receives Ilce and
                    // column 33 (Subell) receives Il.
                    var carisubem = authResult.Erp.CariSube.Where(c => c.CariSubeId == teklif.CariSubeId).FirstOrDefault();
                    if (carisubem != null)
                    {
                        dtBaslikRow[30] = carisubem.Adi;
                        dtBaslikRow[31] = carisubem.Adres;
                        dtBaslikRow[32] = carisubem.Ilce;
                        dtBaslikRow[33] = carisubem.Il;
                    }
                    // Stays 0 unless the balance query below runs and yields a value.
                    decimal cariBakiye = 0;
                    // Left-joins each customer to its movements within the current company and
                    // groups the movements per customer. It keeps only the quote's customer and
                    // sums Borc - Alacak as the balance; for example, movements 500/0 and 0/200
                    // give 300. The query is only built here and executes at FirstOrDefault on the
                    // next line.
                    var ilkCari = authResult.Erp.Cariler.SelectMany(cari => authResult.Erp.CariHareketleri
                            .Where(har => har.CariId == cari.CariId && har.SirketKodu == authResult.Company.SirketKodu)
                            .DefaultIfEmpty()
                            .GroupBy(har => har.CariId),
                        (cari, hareket) => new
                        {
                            cari = cari,
                            hareket = hareket
                        }).Where(h => h.cari.SirketKodu == authResult.Company.SirketKodu && h.cari.CariId == carim.CariId).Select(h => new
                        {
                            h.cari.Adi,
                            h.cari.Adres,
                            h.cari.Aktif,
                            h.cari.AltGrupKodu,
                            TurAdi = ((int)h.cari.Turu) == 0 ? "Alıcı+Satıcı" : (((int)h.cari.Turu) == 1 ? "Alıcı" : (((int)h.cari.Turu) == 2 ? "Satıcı" : "")),
                            Bakiye = h.hareket.Sum(har => har.Borc - har.Alacak)
                        });
                    // Any exception while running the query or reading Bakiye, including a null
                    // sum, is swallowed, and the balance stays 0.
                    try { decimal? bakiyeDegeri = ilkCari.FirstOrDefault().Bakiye; cariBakiye = bakiyeDegeri.Value; } catch { }
                    // For type 2 the quote total is subtracted from the previous balance, and
                    // every other type adds it. "OncekiBakiye" (34) therefore holds the current
                    // balance and "SonBakiye" (35) holds the projected balance.
                    if (((int?)teklif.Turu) == 2)
                    {
                        // For example, a balance of 1000 and a total of 250 give 750 here and 1250
                        // in the else branch.
                        dtBaslikRow[35] = cariBakiye - (teklif.GenelToplam);
                    }
                    else
                    {
                        dtBaslikRow[35] = cariBakiye + (teklif.GenelToplam);
                    }
                    dtBaslikRow[34] = cariBakiye;
                    // A zero DovizKuru makes the division throw. The catch then leaves the
                    // remaining columns among 36 to 39 unchanged, so column 39 keeps the value
                    // written earlier.
                    try
                    {
                        dtBaslikRow[36] = teklif.Brut / teklif.DovizKuru;
                        dtBaslikRow[37] = teklif.Isk / teklif.DovizKuru;
                        dtBaslikRow[38] = teklif.Net / teklif.DovizKuru;
                        dtBaslikRow[39] = teklif.Kdv / teklif.DovizKuru;
                    }
                    catch { }
                    // Rep, company, warehouse and payment fields share one try. A failure anywhere
                    // inside skips the remaining assignments in this block, but the header row is
                    // still added afterwards.
                    try
                    {
                        if (plasiyer != null)
                        {
                            dtBaslikRow[40] = plasiyer.Kodu;
                            // TemsilciAdi, TemsilciTel and TemsilciMail prefer the rep's Ozelkod1,
                            // Ozelkod2 and Ozelkod3. They fall back to Adi, Tel and Email, then to
                            // an empty string.
                            dtBaslikRow[41] = plasiyer.Ozelkod1 ?? plasiyer.Adi ?? "";
                            dtBaslikRow["TemsilciTel"] = plasiyer.Ozelkod2 ?? plasiyer.Tel ?? "";
                            dtBaslikRow["TemsilciMail"] = plasiyer.Ozelkod3 ?? plasiyer.Email ?? "";
                            dtBaslikRow["TemsilciOzelkod1"] = plasiyer.Ozelkod1 ?? "";
                            dtBaslikRow["TemsilciOzelkod2"] = plasiyer.Ozelkod2 ?? "";
                            dtBaslikRow["TemsilciOzelkod3"] = plasiyer.Ozelkod3 ?? "";
                        }
                        else
                        {
                            dtBaslikRow["TemsilciTel"] = "";
                            dtBaslikRow["TemsilciMail"] = "";
                            dtBaslikRow["TemsilciOzelkod1"] = "";
                            dtBaslikRow["TemsilciOzelkod2"] = "";
                            dtBaslikRow["TemsilciOzelkod3"] = "";
                        }
                        dtBaslikRow[42] = authResult.Company.TicariUnvani;
                        dtBaslikRow[43] = authResult.Company.Tel;
                        // Tax number and national id are joined with one space. A null part
                        // becomes empty, which leaves a stray leading or trailing space.
                        dtBaslikRow[44] = $"{authResult.Company.VNo} {authResult.Company.TckNo}";
                        dtBaslikRow[45] = authResult.Company.Vdairesi;
                        try
                        {
                            // The warehouse's Ozelkod5 is read only for a positive AmbarId. No id,
                            // no matching warehouse or a failing query all yield an empty string.
                            if (teklif.AmbarId.HasValue && teklif.AmbarId.Value > 0)
                            {
                                var ambar = authResult.Erp.MalzemeAmbarlari.AsNoTracking().FirstOrDefault(x => x.ID == teklif.AmbarId.Value);
                                dtBaslikRow["AmbarOzelKodu5"] = ambar?.Ozelkod5 ?? "";
                            }
                            else
                            {
                                dtBaslikRow["AmbarOzelKodu5"] = "";
                            }
                        }
                        catch
                        {
                            dtBaslikRow["AmbarOzelKodu5"] = "";
                        }

                        if (carim != null)
                        {
                            try
                            {
                                // The payment type is matched on the customer's OdemeKodu within
                                // the current company, and its Aciklama becomes the header's
                                // OdemeSekli. teklif.Tarih.Value on the next line throws when
                                // Tarih is null, and the catch then leaves OdemeSekli unset.
                                var odemeTipi = authResult.Erp.OdemeTipleri.Where(o => o.SirketKodu == authResult.Company.SirketKodu && o.OdemeKodu == carim.OdemeKodu).FirstOrDefault();
                                DateTime odemeTarihi = teklif.Tarih.Value;
                                try
                                {
                                    if (teklif.Vade != null)
                                    {
                                        odemeTarihi = teklif.Vade.Value;
                                    }
                                    else if (odemeTipi != null && odemeTipi.Gun.HasValue)
                                    {
                                        odemeTarihi = teklif.Tarih.Value.AddDays(odemeTipi.Gun.Value);
                                    }
                                }
                                catch
                                {
                                }

                                if (odemeTipi != null)
                                {
                                    dtBaslikRow["OdemeSekli"] = odemeTipi.Aciklama ?? "";
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch { }

                    // The header row must be in the table before the detail section runs, because
                    // that section edits dtBaslik.Rows[0] for KdvBaslik and TeklifId.
                    dtBaslik.Rows.Add(dtBaslikRow);
                    #endregion

                    #region Detaylar
                    // Lines are read once, ordered by ID. This order decides which line counts as
                    // first, and the order in which VAT rates and units first appear in the
                    // breakdown rows.
                    var tdListesi = authResult.Erp.TeklifDetaylari.Where(x => x.TeklifId == teklif.TeklifId).OrderBy(x => x.ID).ToList();
                    // Maps payment type ID to its Aciklama, covering types of the current company
                    // and types with a null or empty company code. Grouping by ID keeps
                    // ToDictionary from throwing on duplicate IDs; the first row of each group
                    // wins.
                    var odemeSistemiAdiByOdemeTipiId = authResult.Erp.OdemeTipleri
                        .Where(x => x.SirketKodu == authResult.Company.SirketKodu || x.SirketKodu == null || x.SirketKodu == "")
                        .GroupBy(x => x.ID)
                        .ToDictionary(
                            g => g.Key,
                            g => g.First().Aciklama ?? ""
                        );

                    // Material features and serial options are shown for one material only: the
                    // first line's material, with that line's serial number or, failing that, the
                    // first positive serial number on any line.
                    var ilkSatirTd = tdListesi.FirstOrDefault();
                    var anaMalzemeIdAdayi = ilkSatirTd?.MalzemeId ?? 0;
                    var seriNoIdAdayi = ilkSatirTd?.MalzemeSeriNoId ?? 0;
                    if (seriNoIdAdayi <= 0)
                    {
                        // İlk satırda seriNoId boşsa, satırlar arasından ilk dolu olanı al
                        seriNoIdAdayi = tdListesi.Select(x => x.MalzemeSeriNoId ?? 0).Where(x => x > 0).FirstOrDefault();
                    }

                    var malzemeOzellikleriHtml = string.Empty;
                    var malzemeOzellikleriVar = false;
                    // Features are fetched only for a positive material id. The same HTML is then
                    // written to every detail row, and the flag tells
                    // ApplyTeklifDataSourceToReport whether any features exist.
                    if (anaMalzemeIdAdayi > 0)
                    {
                        var malzemeOzellikleri = authResult.Erp.MalzemeOzellik.AsNoTracking()
                            .Where(x => x.MalzemeId == anaMalzemeIdAdayi)
                            .OrderBy(x => x.Id)
                            .ToList();
                        malzemeOzellikleriVar = malzemeOzellikleri != null && malzemeOzellikleri.Count > 0;
                        malzemeOzellikleriHtml = BuildMalzemeOzellikleriHtml(malzemeOzellikleri);
                    }

                    var teklifMalzemeSeriOpsiyonuHtml = string.Empty;
                    var teklifMalzemeSeriOpsiyonuVar = false;
                    // Distinct positive serial ids across all lines. Their options and the set
                    // data behind them are fetched in at most three batched queries instead of one
                    // query per line.
                    var seriNoIds = tdListesi
                        .Select(x => x.MalzemeSeriNoId ?? 0)
                        .Where(x => x > 0)
                        .Distinct()
                        .ToList();

                    // The maps start empty so the TryGetValue lookups below work unchanged when
                    // nothing is loaded.
                    var seriOpsiyonlariBySeriNoId = new Dictionary<int, List<MalzemeSeriNumaraOzellikOpsiyon>>();
                    var setDetayBySetDetayId = new Dictionary<int, MalzemeOzellikOpsiyonSetDetayi>();
                    var setBySetId = new Dictionary<int, MalzemeOzellikOpsiyonSetleri>();

                    if (seriNoIds.Count > 0)
                    {
                        var seriOpsiyonlari = authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon.AsNoTracking()
                            .Where(x => x.MalzemeSeriNoId.HasValue && seriNoIds.Contains(x.MalzemeSeriNoId.Value))
                            .OrderBy(x => x.Id)
                            .ToList();

                        seriOpsiyonlariBySeriNoId = seriOpsiyonlari
                            .GroupBy(x => x.MalzemeSeriNoId.Value)
                            .ToDictionary(g => g.Key, g => g.ToList());

                        // The options' OzellikOpsiyonSetId values are matched against
                        // MalzemeOzellikOpsiyonSetDetayi.Id. Those set details' OzellikSetId
                        // values are then matched against MalzemeOzellikOpsiyonSetleri.Id.
                        var setDetayIds = seriOpsiyonlari
                            .Where(x => x.OzellikOpsiyonSetId.HasValue)
                            .Select(x => x.OzellikOpsiyonSetId.Value)
                            .Distinct()
                            .ToList();

                        if (setDetayIds.Count > 0)
                        {
                            var setDetaylari = authResult.Erp.MalzemeOzellikOpsiyonSetDetayi.AsNoTracking()
                                .Where(x => setDetayIds.Contains(x.Id))
                                .ToList();
                            setDetayBySetDetayId = setDetaylari.ToDictionary(x => x.Id, x => x);

                            var setIds = setDetaylari
                                .Where(x => x.OzellikSetId.HasValue)
                                .Select(x => x.OzellikSetId.Value)
                                .Distinct()
                                .ToList();

                            if (setIds.Count > 0)
                            {
                                var setler = authResult.Erp.MalzemeOzellikOpsiyonSetleri.AsNoTracking()
                                    .Where(x => setIds.Contains(x.Id))
                                    .ToList();
                                setBySetId = setler.ToDictionary(x => x.Id, x => x);
                            }
                        }
                    }

                    // Only the chosen serial's options are rendered to HTML, using the two maps to
                    // resolve each option's set detail and set.
                    if (seriNoIdAdayi > 0 && seriOpsiyonlariBySeriNoId.TryGetValue(seriNoIdAdayi, out var anaSeriOpsiyonlari))
                    {
                        teklifMalzemeSeriOpsiyonuVar = anaSeriOpsiyonlari != null && anaSeriOpsiyonlari.Count > 0;
                        teklifMalzemeSeriOpsiyonuHtml = BuildTeklifMalzemeSeriOpsiyonuHtml(anaSeriOpsiyonlari, setDetayBySetDetayId, setBySetId);
                    }

                    try
                    {
                        // The header caption uses the first line's KdvOran: 18 gives "Kdv (%18)"
                        // and 8.50 gives "Kdv (%8.5)", because the 0.## format drops trailing
                        // zeros. With no lines the caption is "Kdv (%0)".
                        var kdvOran = tdListesi.Select(x => x.KdvOran ?? 0).FirstOrDefault();
                        if (dtBaslik.Rows.Count > 0)
                        {
                            dtBaslik.Rows[0]["KdvBaslik"] = $"Kdv (%{kdvOran:0.##})";
                        }
                    }
                    catch { }

                    // Each line triggers several separate queries: material, currency, payment
                    // type, two image tables, twelve language texts, stock and service record.
                    foreach (var hareket in tdListesi)
                    {
                        // malzeme may be null. The text columns then get empty strings, and the
                        // later blocks that dereference it sit inside try blocks.
                        var malzeme = authResult.Erp.Malzemeler.Where(c => c.MalzemeId == hareket.MalzemeId).FirstOrDefault();
                        var detayRow = dtDetay.NewRow();

                        // Columns 0 to 19 are set by ordinal straight from the line; the material
                        // id becomes 0 when null.
                        detayRow[0] = hareket.MalzemeId ?? 0;
                        detayRow[1] = malzeme != null ? malzeme.Kodu : "";
                        detayRow[2] = malzeme != null ? malzeme.Adi : "";
                        detayRow[3] = hareket.Miktar;
                        detayRow[4] = hareket.Brm;
                        detayRow[5] = hareket.BrmFiyati;
                        detayRow[6] = hareket.Brut;
                        detayRow[7] = hareket.Isk1;
                        detayRow[8] = hareket.Isk2;
                        detayRow[9] = hareket.Isk3;
                        detayRow[10] = hareket.Isk4;
                        detayRow[11] = hareket.Isk5;
                        detayRow[12] = hareket.Isk6;
                        detayRow[13] = hareket.IskTutari;
                        detayRow[14] = hareket.Net;
                        detayRow[15] = hareket.Kdv;
                        detayRow[16] = hareket.Masraf;
                        detayRow[17] = hareket.GenelTutar;
                        detayRow[18] = hareket.Aciklama;
                        detayRow[19] = hareket.DetayAciklama;
                        // Any failure in this block leaves the remaining columns among 20 to 22
                        // unset.
                        try
                        {
                            detayRow[20] = hareket.DovizKuru;
                            detayRow[21] = hareket.DovizBirimFiyat;
                            detayRow[22] = hareket.DovizGenelTutar;
                        }
                        catch { }

                        // The line's currency code starts as the header's code. If no currency row
                        // matches the line's DovizTuru, the lookup throws and the catch writes the
                        // header code instead.
                        var satirDovizKodu = dovizKodu;
                        try { satirDovizKodu = authResult.Erp.Dovizturleri.Where(c => (int?)c.DovizTuru == (int?)hareket.DovizTuru).FirstOrDefault().MerkezBankasıKodu; detayRow[23] = satirDovizKodu; } catch { detayRow[23] = satirDovizKodu; }

                        // First VAT rate estimate, Kdv / (Net / 100): Net 200 and Kdv 36 give 18.
                        // A zero Net throws and is ignored. Column 24 is overwritten with a
                        // rounded rate further down.
                        try { detayRow[24] = hareket.Kdv / (hareket.Net / yuzde); } catch { }
                        // Payment code of the line's OdemeId. When no payment type matches, the
                        // lookup throws and column 25 stays unset.
                        try { detayRow[25] = authResult.Erp.OdemeTipleri.Where(c => c.ID == hareket.OdemeId).FirstOrDefault().OdemeKodu; } catch { }

                        detayRow[26] = malzeme != null ? malzeme.Aciklama1 : "";
                        detayRow[27] = hareket.AmbarKodu;
                        detayRow[28] = malzeme != null ? malzeme.Aciklama2 : "";

                        // These use the quote's DovizKuru rather than the line's rate. A zero rate
                        // throws and leaves the remaining columns among 29 to 32 unset.
                        try
                        {
                            detayRow[29] = hareket.Brut / teklif.DovizKuru;
                            detayRow[30] = hareket.IskTutari / teklif.DovizKuru;
                            detayRow[31] = hareket.Net / teklif.DovizKuru;
                            detayRow[32] = hareket.Kdv / teklif.DovizKuru;
                        }
                        catch { }

                        try
                        {
                            // The first image row of the material supplies both Resim1 and Resim2.
                            var resim = authResult.Erp.MalzemeResimleri.Where(r => r.MalzemeId == hareket.MalzemeId).FirstOrDefault();
                            if (resim != null)
                            {
                                detayRow[33] = resim.img1;
                                detayRow[34] = resim.img2;
                            }
                        }
                        catch { }

                        try
                        {
                            if (hareket.MalzemeId.HasValue)
                            {
                                var mid = hareket.MalzemeId.Value;
                                // GaleriResim1 is set only when a gallery row with a non-null img1
                                // exists; otherwise it stays DBNull.
                                var galeriResim = authResult.Erp.MalzemeResimleriGaleri.AsNoTracking().FirstOrDefault(x => x.MalzemeId == mid);
                                if (galeriResim != null && galeriResim.img1 != null)
                                {
                                    detayRow["GaleriResim1"] = galeriResim.img1;
                                }
                            }
                        }
                        catch { }

                        detayRow["MalzemeMarka"] = malzeme?.Marka ?? "";
                        // The feature and serial-option HTML built from the first material is
                        // repeated on every line.
                        detayRow["MalzemeOzellikleri"] = malzemeOzellikleriHtml ?? "";
                        detayRow["TeklifMalzemeSeriOpsiyonu"] = teklifMalzemeSeriOpsiyonuHtml ?? "";
                        // Carries the line's Aciklama, as column 18 does, but as an empty string
                        // instead of DBNull when it is null.
                        detayRow["SatirAciklamasi"] = hareket.Aciklama ?? "";
                        detayRow["DinamikResim"] = "";

                        // The currency type comes from the line, else the quote, else 1. Type 1
                        // uses rate 1; other types use the line's rate, else the quote's, else 0.
                        // For example, line type null, quote type 3, line rate null and quote rate
                        // 35 give 35, so Kdv 70 becomes 2.00 followed by the code; a rate of 0
                        // yields 0.
                        var hrSatirDovizKuru = (hareket.DovizTuru ?? teklif.DovizTuru ?? 1) != 1 ? (hareket.DovizKuru ?? teklif.DovizKuru ?? 0) : 1;
                        decimal hrSatirDovizBirimFiyat = hareket.DovizBirimFiyat ?? 0m;
                        decimal hrSatirDovizKdv = hrSatirDovizKuru > 0 ? (hareket.Kdv ?? 0m) / hrSatirDovizKuru : 0m;
                        detayRow["DovizBirimFiyatText"] = $"{hrSatirDovizBirimFiyat:n2} {satirDovizKodu}";
                        detayRow["DovizKdvTutarText"] = $"{hrSatirDovizKdv:n2} {satirDovizKodu}";

                        // Uses the dictionary built above. A line with no OdemeId, or an id
                        // missing from it, gets an empty string.
                        if (hareket.OdemeId.HasValue && odemeSistemiAdiByOdemeTipiId.TryGetValue(hareket.OdemeId.Value, out var odemeSistemiAdi))
                        {
                            detayRow["OdemeSekli"] = odemeSistemiAdi ?? "";
                        }
                        else
                        {
                            detayRow["OdemeSekli"] = "";
                        }
                        try
                        {
                            // Twelve lookups fill columns 35 to 46 in column order, with "INDIA"
                            // feeding MalzemeDilInd. A null malzeme throws on the first call, so
                            // all twelve stay unset.
                            detayRow[35] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "EN", malzeme.MalzemeId);
                            detayRow[36] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "CH", malzeme.MalzemeId);
                            detayRow[37] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "RU", malzeme.MalzemeId);
                            detayRow[38] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "AR", malzeme.MalzemeId);
                            detayRow[39] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "DE", malzeme.MalzemeId);
                            detayRow[40] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "FR", malzeme.MalzemeId);
                            detayRow[41] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "INDIA", malzeme.MalzemeId);
                            detayRow[42] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "SP", malzeme.MalzemeId);
                            detayRow[43] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "AZ", malzeme.MalzemeId);
                            detayRow[44] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "AL", malzeme.MalzemeId);
                            detayRow[45] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "BD", malzeme.MalzemeId);
                            detayRow[46] = Utilities.Erp.MalzemeYabanciDilGetir(authResult.Company.SirketKodu, authResult.Erp, "JP", malzeme.MalzemeId);
                        }
                        catch { }
                        try
                        {
                            // Classification and special codes go into columns 47 to 54. A null
                            // malzeme leaves them unset.
                            detayRow[47] = malzeme.Kategorikodu;
                            detayRow[48] = malzeme.AltKategorikodu;
                            detayRow[49] = malzeme.GrupKodu;
                            detayRow[50] = malzeme.Ozelkod1;
                            detayRow[51] = malzeme.Ozelkod2;
                            detayRow[52] = malzeme.Ozelkod3;
                            detayRow[53] = malzeme.Ozelkod4;
                            detayRow[54] = malzeme.Ozelkod5;
                        }
                        catch { }
                        decimal stok = 0;
                        // Stock in the base unit for the material in the line's warehouse as of
                        // now. Any failure, including a null malzeme, stores 0.
                        try { stok = Utilities.Erp.StokAnaBirimMiktariGetir(authResult.Company.SirketKodu, authResult.Erp, malzeme.Kodu, DateTime.Now, hareket.AmbarKodu); } catch { }

                        detayRow[55] = stok;
                        // With no customer, carim.Kodu throws and both columns stay unset.
                        try { detayRow[56] = carim.Kodu; detayRow[57] = carim.CariId; } catch { }
                        try { detayRow[58] = hareket.MalzemeId; } catch { }
                        try { detayRow[59] = hareket.TeknikServisMalzemeId; } catch { }
                        try
                        {
                            // The service record linked by TeknikServisMalzemeId fills columns 60
                            // to 83, but only when it is found.
                            var sr = authResult.Erp.TeknikServisMalzemeler.Where(x => x.Id == hareket.TeknikServisMalzemeId).FirstOrDefault();
                            if (sr != null)
                            {
                                detayRow[60] = sr.SeriNo;
                                detayRow[61] = sr.Model;
                                detayRow[62] = sr.SeriNo2;
                                detayRow[63] = sr.ModelYili;
                                detayRow[64] = sr.Aciklama;
                                detayRow[65] = sr.Tipi1;
                                detayRow[66] = sr.Tipi2;
                                detayRow[67] = sr.Tipi3;
                                detayRow[68] = sr.Tipi4;
                                detayRow[69] = sr.Tipi5;
                                detayRow[70] = sr.Tipi6;
                                detayRow[71] = sr.Tipi7;
                                detayRow[72] = sr.Ozellik1;
                                detayRow[73] = sr.Ozellik2;
                                detayRow[74] = sr.Ozellik3;
                                detayRow[75] = sr.Ozellik4;
                                detayRow[76] = sr.Ozellik5;
                                detayRow[77] = sr.Ozellik6;
                                detayRow[78] = sr.Ozellik7;
                                detayRow[79] = sr.Ozellik8;
                                detayRow[80] = sr.Ozellik9;
                                detayRow[81] = sr.Marka;
                                detayRow[82] = sr.Kodu;
                                detayRow[83] = sr.Adi;
                            }
                        }
                        catch { }
                        // Rounded VAT rate used for grouping: Net 300 and Kdv 24.9 give 8.3, which
                        // rounds to 8; Math.Round rounds halves to even, so 8.5 gives 8. A null
                        // Kdv or Net, or a zero Net, leaves the rate at 0, and column 24 keeps the
                        // earlier estimate.
                        decimal kdvOrani = 0;
                        try
                        {
                            decimal vergi = hareket.Kdv.Value;
                            decimal netTutar = hareket.Net.Value;
                            kdvOrani = vergi / (netTutar / 100m);
                            kdvOrani = Math.Round(kdvOrani, 0);
                            detayRow[24] = kdvOrani;
                        }
                        catch { }
                        // Lines with the same rounded rate add up their Net and Kdv, and a line
                        // with a new rate starts an entry. For example, (18%, 100, 18), (8%, 200,
                        // 16) and (18%, 50, 9) give 18 with 150/27 and 8 with 200/16, in that
                        // order.
                        bool kdvBulundu = false;
                        foreach (var kdv in kdvMatrahList)
                        {
                            if (kdv.KdvOran == kdvOrani)
                            {
                                kdvBulundu = true;
                                kdv.KdvMatrahi += hareket.Net.Value;
                                kdv.KdvTutar += hareket.Kdv.Value;
                            }
                        }
                        if (!kdvBulundu)
                        {
                            var yeniKdvMatrah = new Helpers.SmartDonusum.EfaturaSmart.KdvMatrah();
                            yeniKdvMatrah.KdvMatrahi = hareket.Net.Value;
                            yeniKdvMatrah.KdvTutar = hareket.Kdv.Value;
                            yeniKdvMatrah.KdvOran = kdvOrani;
                            kdvMatrahList.Add(yeniKdvMatrah);
                        }
                        dtDetay.Rows.Add(detayRow);

                        // Quantities are summed per unit string by exact, case-sensitive match.
                        // For example, pcs 2, kg 1.5 and pcs 3 give pcs 5 and kg 1.5.
                        bool birimBulundu = false;
                        foreach (var birim in birimToplamList)
                        {
                            if (birim.Birim == hareket.Brm)
                            {
                                birimBulundu = true;
                                birim.Miktar += hareket.Miktar.Value;
                            }
                        }
                        if (!birimBulundu)
                        {
                            var yeniBirimToplam = new Utilities.BirimToplamlari();
                            yeniBirimToplam.Birim = hareket.Brm;
                            yeniBirimToplam.Miktar = yeniBirimToplam.Miktar + hareket.Miktar.Value;
                            birimToplamList.Add(yeniBirimToplam);
                        }
                    }

                    // With no lines, a placeholder row is added so the detail section still has
                    // one row carrying the feature and option HTML. It also keeps the detail table
                    // non-empty for the relation check further down.
                    if (dtDetay.Rows.Count == 0)
                    {
                        var bosDetayRow = dtDetay.NewRow();
                        bosDetayRow["malzemeid"] = 0;
                        bosDetayRow["malzemekod"] = "";
                        bosDetayRow["malzemead"] = "";
                        bosDetayRow["miktar"] = 0m;
                        bosDetayRow["MalzemeOzellikleri"] = malzemeOzellikleriHtml ?? "";
                        bosDetayRow["TeklifMalzemeSeriOpsiyonu"] = teklifMalzemeSeriOpsiyonuHtml ?? "";
                        bosDetayRow["SatirAciklamasi"] = "";
                        bosDetayRow["OdemeSekli"] = "";
                        bosDetayRow["DovizBirimFiyatText"] = "";
                        bosDetayRow["DovizKdvTutarText"] = "";
                        bosDetayRow["MalzemeMarka"] = "";
                        bosDetayRow["DinamikResim"] = "";
                        dtDetay.Rows.Add(bosDetayRow);
                    }

                    #endregion

                    // Only the first six units get a slot in the single row. A seventh or later
                    // unit is dropped, and unused slots stay DBNull.
                    var dtBirimRow = dtBirimToplam.NewRow();
                    int birimSirasi = 0;
                    foreach (var bt in birimToplamList)
                    {
                        if (birimSirasi == 0) { dtBirimRow[0] = bt.Birim; dtBirimRow[1] = bt.Miktar; }
                        if (birimSirasi == 1) { dtBirimRow[2] = bt.Birim; dtBirimRow[3] = bt.Miktar; }
                        if (birimSirasi == 2) { dtBirimRow[4] = bt.Birim; dtBirimRow[5] = bt.Miktar; }
                        if (birimSirasi == 3) { dtBirimRow[6] = bt.Birim; dtBirimRow[7] = bt.Miktar; }
                        if (birimSirasi == 4) { dtBirimRow[8] = bt.Birim; dtBirimRow[9] = bt.Miktar; }
                        if (birimSirasi == 5) { dtBirimRow[10] = bt.Birim; dtBirimRow[11] = bt.Miktar; }
                        birimSirasi++;
                    }
                    dtBirimToplam.Rows.Add(dtBirimRow);

                    // Rates 1, 8 and 18 go to fixed slots in columns 0 to 8. Every other rate,
                    // including 0, takes the next free slot from column 9 onward in order of
                    // appearance. For example, rates 18, 10 and 20 fill columns 6-8, 9-11 and
                    // 12-14.
                    int digerKdvSirasi = 0;
                    var dtKdvRow = dtKdv.NewRow();
                    foreach (var kdv in kdvMatrahList)
                    {
                        if (kdv.KdvOran == 1)
                        {
                            dtKdvRow[0] = kdv.KdvOran;
                            dtKdvRow[1] = kdv.KdvMatrahi;
                            dtKdvRow[2] = kdv.KdvTutar;
                        }
                        if (kdv.KdvOran == 8)
                        {
                            dtKdvRow[3] = kdv.KdvOran;
                            dtKdvRow[4] = kdv.KdvMatrahi;
                            dtKdvRow[5] = kdv.KdvTutar;
                        }
                        if (kdv.KdvOran == 18)
                        {
                            dtKdvRow[6] = kdv.KdvOran;
                            dtKdvRow[7] = kdv.KdvMatrahi;
                            dtKdvRow[8] = kdv.KdvTutar;
                        }
                    }
                    foreach (var kdv in kdvMatrahList)
                    {
                        if (kdv.KdvOran != 1 && kdv.KdvOran != 8 && kdv.KdvOran != 18)
                        {
                            // A fourth rate outside 1, 8 and 18 would index column 18, past the
                            // last column. That throws, and the rate is left out of the row.
                            try
                            {
                                dtKdvRow[9 + (digerKdvSirasi * 3)] = kdv.KdvOran;
                                dtKdvRow[10 + (digerKdvSirasi * 3)] = kdv.KdvMatrahi;
                                dtKdvRow[11 + (digerKdvSirasi * 3)] = kdv.KdvTutar;
                            }
                            catch { }
                            digerKdvSirasi++;
                        }
                    }
                    // The default empty report is replaced by a stored layout when GetPreferred
                    // returns non-empty bytes, and otherwise by the design file from
                    // ResolveLastTeklifDesignPath. The quote's Turu is passed to the lookup, or 0
                    // when it is null.
                    XtraReport report = new XtraReport();
                    var hrPreferred = ReportsLayoutHelper.GetPreferred(authResult.Erp, 14, teklif.Turu ?? 0, null);

                    if (hrPreferred?.Report != null && hrPreferred.Report.Length > 0)
                    {
                        MemoryStream ms = null;
                        try
                        {
                            ms = new MemoryStream(hrPreferred.Report);
                            // ClearTeklifCalculatedFieldsOverriddenByDataset runs right after
                            // loading, on both the stored-layout path and the file path.
                            report = XtraReport.FromStream(ms, true);
                            ClearTeklifCalculatedFieldsOverriddenByDataset(report);
                        }
                        catch (Exception ex)
                        {
                            // The full exception text goes to the error log, while the client only
                            // sees a generic message.
                            var msg = ex.ToString();
                            Utilities.Erp.HataLoguEkle(authResult.User, authResult.Erp, "Teklif Rapor Hatası", $"Rapor dosyası yüklenirken bir hata oluştu. Hata Detayı: {msg}");
                            return BadRequest("Teklif raporu yüklenirken bir hata oluştu. Lütfen sistem yöneticinizle iletişime geçin. Ayrıntılar hata loguna kaydedildi.");
                        }
                    }
                    else
                    {
                        var tasarimYolu = ResolveLastTeklifDesignPath();
                        // A missing path or file is logged and answered with 400 before any load
                        // is attempted.
                        if (string.IsNullOrEmpty(tasarimYolu) || !File.Exists(tasarimYolu))
                        {
                            Utilities.Erp.HataLoguEkle(authResult.User, authResult.Erp, "Teklif Rapor Hatası", "Rapor tasarım dosyası (Layout) veritabanında ve Dizaynlar klasöründe bulunamadı.");
                            return BadRequest("Teklif rapor tasarımı bulunamadı. Lütfen rapor tasarım dosyasının sisteme yüklü olduğundan emin olun.");
                        }

                        try
                        {
                            report = XtraReport.FromFile(tasarimYolu, true);
                            ClearTeklifCalculatedFieldsOverriddenByDataset(report);
                        }
                        catch (Exception ex)
                        {
                            Utilities.Erp.HataLoguEkle(authResult.User, authResult.Erp, "Teklif Rapor Hatası", $"Dosyadan rapor yüklenirken hata: {ex}");
                            return BadRequest("Teklif raporu yüklenirken bir hata oluştu. Lütfen sistem yöneticinizle iletişime geçin. Ayrıntılar hata loguna kaydedildi.");
                        }
                    }
                    // Master-detail ilişkisi için TeklifId kolonunu oluştur
                    if (!dtBaslik.Columns.Contains("TeklifId"))
                    {
                        // The TeklifId columns are added after all data rows exist, so existing
                        // rows hold DBNull in them until they are set below.
                        dtBaslik.Columns.Add("TeklifId", typeof(int));
                    }
                    if (!dtDetay.Columns.Contains("TeklifId"))
                    {
                        dtDetay.Columns.Add("TeklifId", typeof(int));
                    }
                    if (dtBaslik.Rows.Count > 0)
                    {
                        dtBaslik.Rows[0]["TeklifId"] = teklif.TeklifId;
                    }
                    foreach (DataRow irow in dtDetay.Rows)
                    {
                        irow["TeklifId"] = teklif.TeklifId;
                    }
                    // The relation links the header row to every detail row through TeklifId and
                    // is added only when both tables have rows. Thanks to the placeholder row, the
                    // detail side is never empty at this point.
                    if (!ds.Relations.Contains("TeklifBaslikDetay") && dtBaslik.Rows.Count > 0 && dtDetay.Rows.Count > 0)
                    {
                        ds.Relations.Add("TeklifBaslikDetay", dtBaslik.Columns["TeklifId"], dtDetay.Columns["TeklifId"]);
                    }

                    // The two flags say whether the first material's serial has options and
                    // whether the first material has features.
                    ApplyTeklifDataSourceToReport(report, ds, teklifMalzemeSeriOpsiyonuVar, malzemeOzellikleriVar);

                    // The VAT row is added after binding but still before ExportToPdf renders the
                    // document.
                    dtKdv.Rows.Add(dtKdvRow);
                    try
                    {
                        using (var pdfStream = new MemoryStream())
                        {
                            // The whole PDF is built in memory, and its bytes are returned as the
                            // 200 response body.
                            report.ExportToPdf(pdfStream);
                            pdfStream.Position = 0;

                            return Ok(pdfStream.ToArray());
                        }
                    }
                    catch (Exception ex)
                    {
                        // Unlike the layout-load failures, only the exception message is logged
                        // here.
                        Utilities.Erp.HataLoguEkle(authResult.User, authResult.Erp, "Teklif Rapor PDF Hata", ex.Message);
                        return BadRequest("PDF oluşturulurken hata oluştu.Lütfen hata loguna bakınız.");
                    }
                }

                // Reached only when teklifid is zero or negative.
                return BadRequest("Teklif bulunamadı.");
            }
        }
    }
}
