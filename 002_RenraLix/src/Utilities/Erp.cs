/*
 * Static helpers for a multi-company ERP back end, grouped in one partial class. They read
 * configuration and point a context at the system catalog, compute stock balances and customer
 * account statements, and resolve exchange rates and sales prices. Document numbers come from
 * NumaraSablonu templates in a fixed order: a number is read, the document is saved, the counter
 * is advanced, and a deletion can step it back. Most routines come in pairs: one overload opens
 * its own Erp_EntitiyEntities contexts, and the other works on contexts the caller supplies. The
 * rest translate numeric type codes into Turkish labels, write logs, and check permissions and
 * module locks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using ErpEntityLibrary;
using Kutuphanem;
using RenraLix.Helpers;

namespace RenraLix.Utilities
{
    public partial class Erp
    {

        /// <summary>
        /// Module numbers are stored in tables such as NumaraSablonu.ModulNo and
        /// ModulKitleme.KitlenenModul, and callers get them with ToString("D") or an int cast, so
        /// changing a value breaks lookups of existing rows. The values are not contiguous and not
        /// declared in numeric order. Because each alias shares its target's value, converting such
        /// a number back with ToString() can give either name.
        /// </summary>
        public enum Modul
        {
            Malzeme = 1,
            Cari = 2,
            FaturaIrsaliye = 3,
            Kasa = 4,
            Siparis = 5,
            CekSenet = 6,
            Banka = 7,
            Kredikarti = 8,
            Uretim = 9,
            DuranVarlikYonetimi = 10,
            Muhasebe = 11,
            DuranVarlikYonetimiYeni = 12,
            Teminat = 13,
            Teklifler = 14,
            Mobilsatis = 15,
            Efatura = 16,
            Muhtelif = 17,
            Personel = 18,
            DepoYonetimi = 19,
            MasrafMerkezi = 20,
            ProjeMerkezi = 21,
            DisTicaret = 22,
            DokumanYonetimsistemi = 23,
            GenelRaporlama = 24,
            CrmMusteriIliskileri = 26,
            Palet = 27,
            Ziraat = 28,
            TeknikServis = 29,
            ButceHedefYonetimi = 34,
            MobilRaporlar = 33,
            ETicaret = 32,
            CiftlikYonetimi = 35,
            MailReportEnginde = 36,
            VarlikEmtia = 37,
            Dekont = 38,
            Kooperatif = 39,
            YakitIstasyonu = 40,
            Talep = 42,
            Restaurant = 45,
            // Aliases used by the delete helpers (ErpSil).
            Belgeler = FaturaIrsaliye,
            KasaIslemleri = Kasa,
            CekSenetIslemleri = CekSenet,
            BankaIslemleri = Banka

        }


        /// <summary>
        /// Appends one timestamped message, followed by an 80-character dash separator, to a fixed
        /// text file on the C drive. Nothing is caught, so an I/O or permission error reaches the
        /// caller.
        /// </summary>
        public static void LogYazDosya(string message)
        {
            string path = @"C:\ErpRestLog.txt";
            if (!System.IO.File.Exists(path))
            {
                // File.Create returns an open FileStream. Disposing it at once releases the
                // handle, so the StreamWriter below can open the same file without a sharing
                // conflict.
                System.IO.File.Create(path).Dispose();
            }
            // The true argument opens the file in append mode, so earlier entries are kept and
            // each call adds to the end.
            using (System.IO.StreamWriter w = new System.IO.StreamWriter(path, true))
            {
                w.WriteLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}");
                w.WriteLine(new string('-', 80));
            }
        }


        /// <summary>
        /// Looks up an appSettings key. A missing key returns the literal text "Not Found" rather
        /// than null, and an exception while reading configuration returns "". Callers have to test
        /// for both values.
        /// </summary>
        public static string ReadSetting(string key)
        {
            try
            {
                var appSettings = ConfigurationManager.AppSettings;
                return appSettings[key] ?? "Not Found";
            }
            catch (Exception)
            {
                return "";
            }
        }


        /// <summary>
        /// Returns the named connection string, or null when no entry with that name exists,
        /// because of the null-conditional access. Empty text comes back only when reading
        /// configuration throws.
        /// </summary>
        public static string ReadConnectionString(string name)
        {
            try
            {
                return System.Configuration.ConfigurationManager.ConnectionStrings[name]?.ConnectionString;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Pulls the plain ADO.NET connection string out of the Entity Framework entry
        /// "Erp_EntitiyEntities". An EF entry wraps it as provider connection string="…" after the
        /// metadata part. Returns "" when the entry is missing. SatisFiyatGetir,
        /// SabitSatisFiyatGetir and GetSystemInitialCatalog all build on this value.
        /// </summary>
        public static string GetSystemSqlConnectionString()
        {
            var entry = System.Configuration.ConfigurationManager.ConnectionStrings["Erp_EntitiyEntities"];
            if (entry == null) return "";
            var connStr = entry.ConnectionString;
            // First tries the form where the quotes are written as the &quot; entity. The capture
            // stops at the next '&', so everything up to the closing entity is returned.
            var match = System.Text.RegularExpressions.Regex.Match(connStr,
                @"provider connection string=&quot;([^&]+)&quot;",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Groups[1].Value;
            // Then tries ordinary double quotes. For metadata=…;provider connection string="data
            // source=S;initial catalog=C" the result is data source=S;initial catalog=C.
            match = System.Text.RegularExpressions.Regex.Match(connStr,
                @"provider connection string=""([^""]+)""",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Groups[1].Value;
            // When neither pattern matches, the whole entry is returned unchanged, on the
            // assumption that it is already a plain connection string.
            return connStr;
        }

        /// <summary>
        /// Reads the database name from the system connection string, accepting either the "initial
        /// catalog" or the "database" keyword in any case and with any spacing around '='. For
        /// example, Data Source=S; Initial Catalog = "Db1" ;… yields Db1. Returns "" when there is
        /// no connection string or no such keyword.
        /// </summary>
        public static string GetSystemInitialCatalog()
        {
            string cs = GetSystemSqlConnectionString();
            if (string.IsNullOrEmpty(cs))
                return "";
            var match = System.Text.RegularExpressions.Regex.Match(cs,
                @"(?:initial\s+catalog|database)\s*=\s*([^;]+)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (!match.Success)
                return "";
            // The capture runs up to the next ';', so surrounding spaces and quote characters are
            // trimmed off before the name is returned.
            return match.Groups[1].Value.Trim().Trim('"');
        }

        /// <summary>
        /// Rewrites the catalog in the given context's connection string so that it matches the
        /// catalog configured for the system entry. A null context, database or connection, or an
        /// empty configured catalog, leaves the context unchanged.
        /// </summary>
        public static void SistemKatalogunuUygula(Erp_EntitiyEntities erpsistem)
        {
            if (erpsistem == null || erpsistem.Database == null || erpsistem.Database.Connection == null)
                return;
            string catalog = GetSystemInitialCatalog();
            if (string.IsNullOrWhiteSpace(catalog))
                return;
            string connectionString = erpsistem.Database.Connection.ConnectionString ?? "";
            // The "${1}" back-reference keeps the keyword as written and replaces only the value.
            // For example, "Initial Catalog = Old;" becomes "Initial Catalog=New;". If the string
            // has neither keyword, nothing is replaced.
            string updated = System.Text.RegularExpressions.Regex.Replace(
                connectionString,
                @"(initial\s+catalog|database)\s*=\s*[^;]+",
                "${1}=" + catalog,
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The connection string is assigned only when the text actually changed, so a context
            // that already points at the right catalog is never touched.
            if (!string.Equals(connectionString, updated, StringComparison.Ordinal))
                erpsistem.Database.Connection.ConnectionString = updated;
        }


        #region Stok Miktarı Getir

        /// <summary>
        /// Returns a material's stock quantity, in its main unit, in one warehouse for one company,
        /// counting every document line up to and including the given day. The material is found by
        /// its code, and the lines are then filtered by its MalzemeId.
        /// </summary>
        public static decimal StokAnaBirimMiktariGetir(string sirketkodu, Erp_EntitiyEntities erp, string malzemekodu, DateTime SonHareketTarihi, string ambarkodu)
        {
            decimal retAmount = default(decimal);
            // Moves the cut-off to 23:59:59 of the same day, so lines stamped during that day
            // still count even when the caller passes a date at midnight.
            SonHareketTarihi = SonHareketTarihi.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            var malzeme = erp.Malzemeler.Where(mal => mal.Kodu == malzemekodu && mal.SirketKodu == sirketkodu).FirstOrDefault();

            // The query is enumerated once in the loop below, so every matching line is loaded and
            // summed in memory rather than in SQL.
            IQueryable<BelgeDetaylari> stokBakiye = erp.BelgeDetaylari.Where(stokbakiye => stokbakiye.MalzemeId == malzeme.MalzemeId && stokbakiye.AmbarKodu == ambarkodu && stokbakiye.SirketKodu == sirketkodu && stokbakiye.Tarih <= SonHareketTarihi);

            decimal sum = 0;
            foreach (BelgeDetaylari stokBakiye2 in stokBakiye)
            {
                try
                {
                    // Each line adds AnaMiktari multiplied by GirisCikisKodu, which works as a
                    // signed direction factor. For example, lines (10, 1) and (4, -1) give 10 − 4
                    // = 6. If either field is null, .Value throws and the empty catch skips that
                    // line.
                    sum += stokBakiye2.AnaMiktari.Value * (decimal)stokBakiye2.GirisCikisKodu.Value;
                }
                catch
                {
                }
            }
            retAmount = sum; ;

            return retAmount;
        }
        /// <summary>
        /// Stores an error entry in LogHataBilgi, stamped with the user's ID, name, active company
        /// and the current time. Every exception, including a failed save, is swallowed, so logging
        /// never interrupts the caller.
        /// </summary>
        public static void HataLoguEkle(Kullanicilar user, Erp_EntitiyEntities erp, string Header, string Details)
        {
            try
            {

                LogHataBilgi logHatabilgi = new LogHataBilgi
                {

                };
                // Each text stands in for the other when one is empty. Header "X" with Details ""
                // stores Details "X", and Header "" with Details "Y" stores Header "Y". A null
                // Details is not "", so it is stored as null.
                if (Details == "")
                {
                    logHatabilgi.Details = Header;
                }
                else
                {
                    logHatabilgi.Details = Details;
                }
                if (Header == "")
                {
                    Header = Details;
                }
                logHatabilgi.Header = Header;
                logHatabilgi.KullaniciId = user.ID;
                logHatabilgi.KullaniciAdiSoyadi = user.AdiSoyadi;
                logHatabilgi.Tarih = DateTime.Now;
                logHatabilgi.SirketKodu = user.AktifSirket;
                erp.LogHataBilgi.Add(logHatabilgi);
                // SaveChanges commits every pending change tracked by the passed context, not only
                // this log row. Call this only when those other changes are meant to be saved too.
                erp.SaveChanges();

            }
            catch
            {

            }
        }

        #endregion





        /// <summary>
        /// Builds a customer account statement for one cari and a date range as a DataTable of 46
        /// columns. All movements from CariExtreHelper are walked to keep a running balance in
        /// local and foreign currency, but only movements inside the range become rows. A
        /// carried-forward "Devir" row opens the range, and invoice movements can expand into one
        /// row per line item. The erpsistem parameter is not read here.
        /// </summary>
        public static DataTable _CariDetayliExtreGetir(Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, Kullanicilar user, int cariid, string baslangic, string bitis, int gizliBelgeTuru = 0, string sirketKodu = null)
        {
            string sirket = !string.IsNullOrEmpty(sirketKodu) ? sirketKodu : user.AktifSirket;
            DateTime islemBaslangic = System.DateTime.Now;

            // Rows are filled by column index further down, so the order of these Add calls is
            // part of the contract. For example, index 4 is Borc, 17 is DovizBorc, 20 is
            // MalzemeKodu, 28 is CariKodu and 37–41 are Devir through CariDovizTuru. Inserting or
            // reordering a column shifts every indexed write.
            DataTable dttransaction = new DataTable("CariDetayliExtre");

            dttransaction.Columns.Add("Tarih", System.Type.GetType("System.DateTime"));
            dttransaction.Columns.Add("Fisno");
            dttransaction.Columns.Add("Tur");
            dttransaction.Columns.Add("Aciklama");
            dttransaction.Columns.Add("Borc", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("Alacak", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("Bakiye", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("Vade");
            dttransaction.Columns.Add("VadeGun");
            dttransaction.Columns.Add("AcikTutar", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("DovizTuruYazi");
            dttransaction.Columns.Add("DovizTutar", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("BelgeNo");
            dttransaction.Columns.Add("BelgeOzelKodu");
            dttransaction.Columns.Add("BelgeAmbari");
            dttransaction.Columns.Add("SubeAdi");
            dttransaction.Columns.Add("SubeAdresi");
            dttransaction.Columns.Add("DovizBorc", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("DovizAlacak", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("DovizBakiye", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("MalzemeKodu");
            dttransaction.Columns.Add("MalzemeAdi");
            dttransaction.Columns.Add("Miktar", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("Brm");
            dttransaction.Columns.Add("BrmFiyat", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("Net", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("Kdv", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("Genel", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("CariKodu");
            dttransaction.Columns.Add("CariAdi");
            dttransaction.Columns.Add("CariAdres");
            dttransaction.Columns.Add("CariIl");
            dttransaction.Columns.Add("CariIlce");
            dttransaction.Columns.Add("CariVergino");
            dttransaction.Columns.Add("CariVergiDairesi");
            dttransaction.Columns.Add("BaslangicTarihi");
            dttransaction.Columns.Add("BitisTarihi");
            dttransaction.Columns.Add("Devir", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("GenelBakiyeSonuc", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("GenelBakiye", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("GenelDovizBakiye", System.Type.GetType("System.Decimal"));
            dttransaction.Columns.Add("CariDovizTuru");
            dttransaction.Columns.Add("GizliBelgeTuru");
            dttransaction.Columns.Add("SatirAciklama");
            dttransaction.Columns.Add("ProjeKodu");
            dttransaction.Columns.Add("ProjeAdi");

            // Both bounds are parsed with the current culture. The start is cut to midnight, and
            // the end is pushed to the last tick of its day, so a range given as two equal days
            // covers that whole day.
            DateTime baslangicTarihi = System.DateTime.Parse(baslangic).Date;
            DateTime bitisTarihi = System.DateTime.Parse(bitis).Date.AddDays(1).AddTicks(-1);

            // The cari is matched within the company first, then by ID alone in any company. If
            // neither lookup finds a row, the method throws instead of returning an empty table.
            var tbl_cari = erp.Cariler.Where(c => c.CariId == cariid && c.SirketKodu == sirket).FirstOrDefault();
            if (tbl_cari == null)
                tbl_cari = erp.Cariler.Where(c => c.CariId == cariid).FirstOrDefault();
            if (tbl_cari == null)
                throw new InvalidOperationException("Cari bulunamadı. CariId=" + cariid + ", SirketKodu=" + sirket);

            // The order of these calls matters. The raw movements are loaded first, then a cache
            // of related lookups (currency, document lines, projects, materials) is built from
            // them, and the mapping step uses both to produce HareketSatir items.
            var rawHareketler = CariExtreHelper.LoadRawHareketler(erp, cariid, sirket, gizliBelgeTuru);
            var lookupCache = CariExtreHelper.BuildLookupCache(
                erp,
                tbl_cari,
                rawHareketler,
                true,
                false,
                baslangicTarihi,
                bitisTarihi,
                cariid,
                sirket);
            var hareketSatirlar = CariExtreHelper.MapHareketler(rawHareketler, lookupCache, tbl_cari, false);

            // When the cache reports no currency for the cari, the statement labels it TRY.
            string cariDovizTuru = lookupCache.CariDovizTuru ?? "TRY";
            int j = 0;
            decimal genelBakiye = 0;
            decimal devirBakiyesi = 0;
            decimal devirBorc = 0;
            decimal devirAlacak = 0;
            decimal genelDovizBakiye = 0;
            decimal oncekiDovizBakiye = 0;

            // The balance is built from every movement, including those before the start date, so
            // the first in-range row already carries the correct opening balance. genelBakiye is
            // Borc minus Alacak and genelDovizBakiye the same in foreign currency. For example,
            // earlier movements of Borc 100 and Alacak 30 leave 70 on entering the range.
            foreach (CariExtreHelper.HareketSatir item in hareketSatirlar)
            {
                // The balance before the current movement is kept. For the first in-range movement
                // it becomes the carried-forward (Devir) amount.
                devirBakiyesi = genelBakiye;
                oncekiDovizBakiye = genelDovizBakiye;

                // A null Borc or Alacak makes .Value throw, and the catch treats that side as zero
                // for the running total.
                try
                {
                    genelBakiye += item.Borc.Value;
                }
                catch
                {
                }
                try
                {
                    genelBakiye -= item.Alacak.Value;
                }
                catch
                {
                }

                try
                {
                    genelDovizBakiye += item.DovizBorc;
                    genelDovizBakiye -= item.DovizAlacak;
                }
                catch
                {
                }

                // Only movements dated inside the range produce output. Earlier ones only move the
                // running balance, and later ones are still summed but not shown.
                if (item.Tarih >= baslangicTarihi && item.Tarih <= bitisTarihi)
                {
                    DataRow drtransaction = dttransaction.NewRow();

                    // Before the first in-range row (j is 0), a Devir row dated one day before
                    // that movement is added, but only if the opening balance is non-zero.
                    if (j == 0 && devirBakiyesi != 0)
                    {
                        devirBorc = devirBakiyesi;
                        drtransaction[0] = item.Tarih.Value.AddDays(-1);
                        drtransaction[1] = "";
                        drtransaction[2] = "Devir";
                        drtransaction[3] = "Devir.";
                        // A positive opening balance goes in Borc. Otherwise the signed value goes
                        // in Alacak, so an opening of −50 shows Borc 0 and Alacak −50, with the
                        // foreign amounts placed the same way.
                        if (devirBakiyesi > 0)
                        {
                            drtransaction[4] = devirBakiyesi;
                            drtransaction[5] = 0;
                            drtransaction[17] = oncekiDovizBakiye;
                            drtransaction[18] = 0;
                        }
                        else
                        {
                            drtransaction[4] = 0;
                            drtransaction[5] = devirBakiyesi;
                            drtransaction[17] = 0;
                            drtransaction[18] = oncekiDovizBakiye;
                        }
                        drtransaction[6] = devirBakiyesi;
                        drtransaction[19] = oncekiDovizBakiye;
                        try
                        {
                            drtransaction[7] = item.Vade;
                        }
                        catch
                        {
                            drtransaction[7] = item.Tarih.Value.AddDays(-1);
                        }
                        drtransaction[10] = "";
                        drtransaction[11] = 0;
                        drtransaction[28] = tbl_cari.Kodu;
                        drtransaction[29] = tbl_cari.Adi;
                        drtransaction[30] = tbl_cari.Adres;
                        drtransaction[31] = tbl_cari.Il;
                        drtransaction[32] = tbl_cari.Ilce;
                        drtransaction[33] = tbl_cari.VergiNo;
                        drtransaction[34] = tbl_cari.VergiDaire;
                        drtransaction[35] = baslangicTarihi;
                        drtransaction[36] = bitisTarihi;
                        drtransaction[37] = devirBorc;
                        drtransaction[38] = genelBakiye;
                        drtransaction[39] = devirAlacak;
                        drtransaction[40] = genelDovizBakiye;
                        drtransaction[41] = cariDovizTuru;
                        dttransaction.Rows.Add(drtransaction);
                    }

                    // The movement's own row carries the balance after this movement in Bakiye
                    // (index 6). Several cells are wrapped in try blocks so that a missing value
                    // leaves the cell empty instead of stopping the statement.
                    drtransaction = dttransaction.NewRow();
                    drtransaction[0] = item.Tarih;
                    drtransaction[1] = item.No;
                    drtransaction[2] = item.TuruSozel;
                    drtransaction[3] = item.Aciklama;
                    drtransaction[4] = item.Borc;
                    drtransaction[5] = item.Alacak;
                    drtransaction[6] = genelBakiye;
                    // devirAlacak follows the balance after the latest in-range movement and ends
                    // up in column 39 (GenelBakiye) of every row.
                    devirAlacak = genelBakiye;
                    try
                    {
                        drtransaction[7] = item.Vade;
                    }
                    catch
                    {
                        drtransaction[7] = item.Tarih;
                    }

                    try
                    {
                        // VadeGun is the whole-and-fractional day gap between the due date and the
                        // movement date. A due date 30 days after the movement gives 30, and a
                        // null date on either side gives 0.
                        drtransaction[8] = (item.Vade.Value - item.Tarih.Value).TotalDays;
                    }
                    catch
                    {
                        drtransaction[8] = 0;
                    }

                    try
                    {
                        drtransaction[9] = item.AcikTutar;
                    }
                    catch
                    {
                        // If AcikTutar cannot be stored, the open amount falls back to Borc plus
                        // Alacak.
                        drtransaction[9] = item.Borc + item.Alacak;
                    }

                    try
                    {
                        drtransaction[10] = item.DovizTuruYazi;
                        drtransaction[11] = item.DovizTutar;
                    }
                    catch
                    {
                    }
                    try
                    {
                        drtransaction[12] = item.BelgeNo;
                        drtransaction[13] = item.BelgeOzelKodu;
                        drtransaction[14] = item.AmbarId;
                    }
                    catch
                    {
                    }
                    try
                    {
                        drtransaction[15] = item.SubeAdi;
                        drtransaction[16] = item.SubeAdres;
                    }
                    catch
                    {
                    }
                    try
                    {
                        drtransaction[17] = item.DovizBorc;
                    }
                    catch
                    {
                    }
                    try
                    {
                        drtransaction[18] = item.DovizAlacak;
                    }
                    catch
                    {
                    }
                    try
                    {
                        drtransaction[19] = genelDovizBakiye;
                    }
                    catch
                    {
                    }
                    drtransaction[28] = tbl_cari.Kodu;
                    drtransaction[29] = tbl_cari.Adi;
                    drtransaction[30] = tbl_cari.Adres;
                    drtransaction[31] = tbl_cari.Il;
                    drtransaction[32] = tbl_cari.Ilce;
                    drtransaction[33] = tbl_cari.VergiNo;
                    drtransaction[34] = tbl_cari.VergiDaire;
                    drtransaction[35] = baslangicTarihi;
                    drtransaction[36] = bitisTarihi;
                    drtransaction[37] = devirBorc;
                    drtransaction[38] = genelBakiye;
                    drtransaction[39] = devirAlacak;
                    drtransaction[40] = genelDovizBakiye;
                    drtransaction[41] = cariDovizTuru;

                    try
                    {
                        drtransaction[42] = item.GizliBelgeYazi;
                    }
                    catch
                    {
                        drtransaction[42] = "";
                    }
                    try
                    {
                        drtransaction[43] = item.Aciklama;
                    }
                    catch
                    {
                    }
                    try
                    {
                        drtransaction[44] = item.ProjeKodu;
                        drtransaction[45] = item.ProjeAdi;
                    }
                    catch
                    {
                    }

                    // Movements from module 3 (FaturaIrsaliye) are expanded into their document
                    // lines, taken from the cache by HareketBelgeId. The first line is written
                    // onto the row already filled for the movement. Each later line gets a fresh
                    // row that holds only the line columns (20–27, 43–45).
                    if ((int?)item.HareketModul == 3)
                    {
                        if (item.HareketBelgeId.HasValue && lookupCache.BelgeDetaylariByBelgeId.TryGetValue(item.HareketBelgeId.Value, out List<BelgeDetaylari> belgeDetaylari))
                        {
                            int kalemIndex = 0;
                            foreach (BelgeDetaylari belgeDetayi in belgeDetaylari)
                            {
                                ProjeKodlari proje = null;
                                int projeId = belgeDetayi.ProjeId ?? 0;
                                if (projeId > 0)
                                    lookupCache.Projeler.TryGetValue(projeId, out proje);

                                Malzeme malzeme = null;
                                int malzemeId = belgeDetayi.MalzemeId ?? 0;
                                if (malzemeId > 0)
                                    lookupCache.Malzemeler.TryGetValue(malzemeId, out malzeme);

                                // kalemIndex grows only when a row is actually added. If a line is
                                // filtered out, the next line overwrites the same row instead of
                                // starting a new one.
                                if (kalemIndex > 0)
                                {
                                    drtransaction = dttransaction.NewRow();
                                }

                                drtransaction[20] = malzeme?.Kodu ?? "";
                                drtransaction[21] = malzeme?.Adi ?? "";
                                try
                                {
                                    drtransaction[22] = belgeDetayi.Miktar;
                                }
                                catch
                                {
                                }
                                drtransaction[23] = belgeDetayi.Brm;
                                try
                                {
                                    drtransaction[24] = belgeDetayi.BrmFiyati;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    drtransaction[25] = belgeDetayi.Net;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    drtransaction[26] = belgeDetayi.Kdv;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    drtransaction[27] = belgeDetayi.GenelTutar;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    drtransaction[43] = belgeDetayi.Aciklama;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (proje != null)
                                    {
                                        drtransaction[44] = proje.Kodu;
                                        drtransaction[45] = proje.Adi;
                                    }
                                }
                                catch
                                {
                                }

                                // When the movement has a project code, only lines whose project
                                // code equals it are added. With no project code, every line is
                                // added. If no line passes the filter, the movement row itself is
                                // never added.
                                if (item.ProjeKodu != null && item.ProjeKodu != "")
                                {
                                    if (proje != null && proje.Kodu == item.ProjeKodu)
                                    {
                                        dttransaction.Rows.Add(drtransaction);
                                        kalemIndex++;
                                    }
                                }
                                else
                                {
                                    dttransaction.Rows.Add(drtransaction);
                                    kalemIndex++;
                                }
                            }
                        }
                        else
                        {
                            // An invoice movement without a document ID, or without cached lines,
                            // is shown as a single row, like any other module.
                            dttransaction.Rows.Add(drtransaction);
                        }
                    }
                    else
                    {
                        dttransaction.Rows.Add(drtransaction);
                    }

                    j++;
                }
            }

            // When nothing fell inside the range, the table still gets exactly one Devir row,
            // dated on the start day, that carries the final running balance. Consumers therefore
            // always receive at least one row.
            if (dttransaction.Rows.Count == 0)
            {
                devirBorc = genelBakiye;
                var devirRow = dttransaction.NewRow();
                devirRow[0] = baslangicTarihi;
                devirRow[1] = "";
                devirRow[2] = "Devir";
                devirRow[3] = "Devir.";
                if (devirBakiyesi > 0)
                {
                    devirRow[4] = genelBakiye;
                    devirRow[5] = 0;
                    devirRow[17] = genelDovizBakiye;
                    devirRow[18] = 0;
                }
                else
                {
                    devirRow[4] = 0;
                    devirRow[5] = genelBakiye;
                    devirRow[17] = 0;
                    devirRow[18] = genelDovizBakiye;
                }
                devirRow[6] = genelBakiye;
                devirRow[19] = genelDovizBakiye;
                try
                {
                    devirRow[7] = baslangicTarihi;
                }
                catch
                {
                    devirRow[7] = baslangicTarihi.AddDays(-1);
                }
                devirRow[10] = "";
                devirRow[11] = 0;
                devirRow[28] = tbl_cari.Kodu;
                devirRow[29] = tbl_cari.Adi;
                devirRow[30] = tbl_cari.Adres;
                devirRow[31] = tbl_cari.Il;
                devirRow[32] = tbl_cari.Ilce;
                devirRow[33] = tbl_cari.VergiNo;
                devirRow[34] = tbl_cari.VergiDaire;
                devirRow[35] = baslangicTarihi;
                devirRow[36] = bitisTarihi;
                devirRow[37] = devirBorc;
                devirRow[38] = genelBakiye;
                devirRow[39] = devirAlacak;
                devirRow[40] = genelDovizBakiye;
                devirRow[41] = cariDovizTuru;
                dttransaction.Rows.Add(devirRow);
            }
            else
            {
                // After the loop, columns 35–40 of every row, including the Devir row, are
                // overwritten with the final totals, so each row carries the same closing figures
                // whatever it held while the loop ran.
                for (int i = 0; i < dttransaction.Rows.Count; i++)
                {
                    dttransaction.Rows[i][35] = baslangicTarihi;
                    dttransaction.Rows[i][36] = bitisTarihi;
                    dttransaction.Rows[i][37] = devirBorc;
                    dttransaction.Rows[i][38] = genelBakiye;
                    dttransaction.Rows[i][39] = devirAlacak;
                    dttransaction.Rows[i][40] = genelDovizBakiye;
                }
            }

            return dttransaction;
        }

        #region Malzeme Yabancı Dil Karşılığını Getir

        /// <summary>
        /// Returns a material's translation for one country code. It looks for a Languages row with
        /// Module 1 and Turu 1 whose SourceId is the material ID, within the company. Returns ""
        /// when there is no such row.
        /// </summary>
        public static string MalzemeYabanciDilGetir(string sirketkodu, Erp_EntitiyEntities erp, string UlkeKodu, int MalzemeId)
        {
            var lang = erp.Languages.Where(l => l.SirketKodu == sirketkodu && l.Module == 1 && l.Turu == 1 && l.SourceId == MalzemeId && l.UlkeKodu == UlkeKodu).FirstOrDefault();
            if (lang != null)
            {
                try
                {
                    // The translation is first taken by decoding the CevirTxtDat bytes as UTF-8.
                    // If decoding throws (for example, on a null array), the plain Ceviri text
                    // column is returned instead.
                    string tx = System.Text.Encoding.UTF8.GetString(lang.CevirTxtDat);
                    return tx;
                }
                catch (Exception)
                {
                    return lang.Ceviri;

                }

            }
            else
            {
                return "";
            }
        }

        #endregion

        #region Kayit Numarası Getir
        /// <summary>
        /// Convenience overload: opens two short-lived contexts, delegates to the context-taking
        /// overload and disposes both when it returns.
        /// </summary>
        public static string YeniKayitNumarasiGetir(Erp.Modul Modulu, int Islemtipi, string SirketNo)
        {
            using (var erp = new Erp_EntitiyEntities())
            {
                using (var erpsistem = new Erp_EntitiyEntities())
                {
                    return YeniKayitNumarasiGetir(Modulu, Islemtipi, SirketNo, erp, erpsistem);
                }
            }
        }

        /// <summary>
        /// Formats the next document number from the NumaraSablonu template matching the company,
        /// module number and operation type: the prefix (Onek) followed by No + 1, left-padded with
        /// zeros to a total length of Uzunluk. The stored counter is not changed;
        /// YeniKayitNumaraArtir does that once the document is saved.
        /// </summary>
        public static string YeniKayitNumarasiGetir(Erp.Modul Modulu, int Islemtipi, string SirketNo, Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem)
        {
            // ToString("D") yields the enum's numeric value, so Modul.Efatura becomes "16" and
            // then 16. Aliases such as Belgeler resolve to their target's number.
            int modulno = Convert.ToInt32(Modulu.ToString("D"));
            string yenior = "";
            int nouzunluk = 0;
            string nonumaraonek = "";
            int nono = 0;

            var nos = erp.NumaraSablonu.Where(sab => sab.SirketKodu == SirketNo && sab.ModulNo == modulno && sab.Islemtipi == Islemtipi).FirstOrDefault();
            if (nos != null)
            {
                nonumaraonek = nos.Onek ?? "";
                nouzunluk = nos.Uzunluk.Value;
                // The template stores the last number used, so the next one is No + 1. A template
                // with a null No or Uzunluk throws here, outside the try block.
                nono = nos.No.Value + 1;

            }
            try
            {
                int size = nouzunluk - nonumaraonek.Length;

                // Strings.Right keeps the rightmost 'size' characters of the zero-padded number.
                // With prefix "FT", Uzunluk 8 and No 41, size is 6 and the result is "000042",
                // giving "FT000042". A number longer than size loses its leftmost digits.
                yenior = Microsoft.VisualBasic.Strings.Right("00000000000000000000000000000000000000000000000000000000" + Convert.ToString(nono), size);

                yenior = nonumaraonek + yenior;
            }
            catch
            {
                // A negative size, when the prefix is longer than Uzunluk, makes Strings.Right
                // throw, and the method then returns empty text. With no template, size is 0 and
                // the result is also empty.
                yenior = "";
            }
            return yenior;
        }
        #endregion

        #region Döviz Kuru Getir
        /// <summary>
        /// Convenience overload: opens two contexts for the lookup and disposes them when it
        /// returns.
        /// </summary>
        public static decimal KurSatisGetir(DateTime tarih, int dovizturu, int maxgeritarih, string SirketNo)
        {
            using (var erp = new Erp_EntitiyEntities())
            {
                using (var erpsistem = new Erp_EntitiyEntities())
                {
                    return KurSatisGetir(tarih, dovizturu, maxgeritarih, SirketNo, erp, erpsistem);
                }
            }
        }
        /// <summary>
        /// Returns the selling rate (SatisKuru) for a currency code and company. An exact rate on
        /// the given calendar day is used first. Otherwise Saturday and Sunday fall back to the
        /// preceding Friday only, and other days search back up to maxgeritarih days. Any missing
        /// rate, or a failed conversion, gives 0 rather than an exception.
        /// </summary>
        public static decimal KurSatisGetir(DateTime tarih, int dovizturu, int maxgeritarih, string SirketNo, Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem)
        {
            // Only the date part of tarih is compared here, so a time of day on the argument does
            // not prevent an exact match.
            DovizKurlari kur = erp.DovizKurlari.Where(p => p.DovizTuru == dovizturu && p.Tarih == tarih.Date && p.SirketKodu == SirketNo).FirstOrDefault();
            if (kur != null)
            {
                try
                {
                    return Convert.ToDecimal(kur.SatisKuru);
                }
                catch
                {
                    return 0;
                }
            }
            // On a Saturday the rate is read from the day before. If that is also missing the
            // result is 0, and the wider search below is not tried.
            if (tarih.DayOfWeek == DayOfWeek.Saturday)
            {
                DateTime yenitarih = tarih.Date.AddDays(-1.0);
                kur = erp.DovizKurlari.Where(p => p.DovizTuru == dovizturu && p.Tarih == yenitarih && p.SirketKodu == SirketNo).FirstOrDefault();
                if (kur != null)
                {
                    try
                    {
                        return Convert.ToDecimal(kur.SatisKuru);
                    }
                    catch
                    {
                        return 0m;
                    }
                }
                return 0m;
            }
            // On a Sunday the rate is read from two days earlier, which is the Friday. A missing
            // rate again returns 0 without the wider search.
            if (tarih.DayOfWeek == DayOfWeek.Sunday)
            {
                DateTime yenitarih = tarih.Date.AddDays(-2.0);
                kur = erp.DovizKurlari.Where(p => p.DovizTuru == dovizturu && p.Tarih == yenitarih && p.SirketKodu == SirketNo).FirstOrDefault();
                if (kur != null)
                {
                    try
                    {
                        return Convert.ToDecimal(kur.SatisKuru);
                    }
                    catch
                    {
                        return 0m;
                    }
                }
                return 0m;
            }
            // For weekdays without an exact rate, the newest rate dated on or after maxgeritarih
            // days earlier is taken. For example, Monday the 20th with 10 days searches from the
            // 10th. Rates dated after the requested date are not used.
            DateTime yenitarih3 = tarih.AddDays((double)(maxgeritarih * -1));
            kur = erp.DovizKurlari.Where(p => p.DovizTuru == dovizturu && p.Tarih >= yenitarih3 && p.Tarih <= tarih && p.SirketKodu == SirketNo).OrderByDescending(p => p.Tarih).FirstOrDefault();
            if (kur != null)
            {
                try
                {
                    return Convert.ToDecimal(kur.SatisKuru);
                }
                catch
                {
                    return 0m;
                }
            }
            return 0m;
        }

        #endregion

        #region Satış Fiyatını Getir
        /// <summary>
        /// Resolves a unit sales price for a material and customer in the company's currency. A
        /// matching Fiyatlar price-list row wins; its price is converted with the day's selling
        /// rate when it is in another currency. Without such a row, the fixed list price from
        /// SabitSatisFiyatGetir is returned. The erpsistem context is redirected to the system
        /// catalog before the company is read.
        /// </summary>
        public static decimal SatisFiyatGetir(int malzemeid, int CariId, decimal kdvoran, DateTime Tarih, string SirketNo, Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem)
        {
            string systemCatalog = GetSystemInitialCatalog();
            string baseSystemCS = GetSystemSqlConnectionString();
            string systemCS = baseSystemCS;
            if (!string.IsNullOrWhiteSpace(systemCatalog))
            {
                systemCS = System.Text.RegularExpressions.Regex.Replace(
                    baseSystemCS,
                    @"(initial\s+catalog|database)\s*=\s*[^;]+",
                    "${1}=" + systemCatalog,
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // The system context's connection string is replaced only when its current database
            // name differs from the configured catalog, compared without regard to case.
            if (!string.Equals(erpsistem.Database.Connection.Database, systemCatalog, StringComparison.OrdinalIgnoreCase))
            {
                erpsistem.Database.Connection.ConnectionString = systemCS;
            }
            // systemCS is handed to Kutuphanem.mytype.sqlbaglantiayarla before the price-list
            // lookup, whose SqlCommand is built without a connection of its own.
            Kutuphanem.mytype.sqlbaglantiayarla(systemCS);
            Sirketler sk = erpsistem.Sirketler.Where(s => s.SirketKodu == SirketNo).FirstOrDefault();



            Cari car = erp.Cariler.Where(c => c.CariId == CariId).FirstOrDefault();
            var frt = default(ErpEntityLibrary.Fiyatlar);
            // With no customer, every customer filter is passed as empty text. With a customer,
            // its code, group, subgroup and five special codes are matched against the price-list
            // patterns. The -1 currency argument leaves the currency unfiltered.
            if (car == null)
            {
                frt = SatisFiyatGetirNesne(malzemeid, Tarih, -1, "", "", "", "", "", "", "", "", SirketNo, erp, erpsistem);
            }
            else
            {
                frt = SatisFiyatGetirNesne(malzemeid, Tarih, -1, car.Kodu, car.GrupKodu, car.AltGrupKodu, car.Ozelkod1, car.Ozelkod2, car.Ozelkod3, car.Ozelkod4, car.Ozelkod5, SirketNo, erp, erpsistem);
            }

            var mlz = erp.Malzemeler.Where(m => m.MalzemeId == malzemeid).FirstOrDefault();
            decimal sabitfiyat = default(decimal);
            // The fixed price is computed even when a price-list row is found, because it is the
            // fallback returned at the end.
            sabitfiyat = SabitSatisFiyatGetir(mlz.MalzemeId, car == null ? 0 : car.CariId, SirketNo, erp, erpsistem);
            if (frt != null)
            {
                Dovizturleri dov = erp.Dovizturleri.Where(h => h.DovizTuru == frt.DovizTuru).FirstOrDefault();


                // A price already in the company's own currency (Sirketler.DovizTuru) is returned
                // as stored.
                if (frt.DovizTuru == sk.DovizTuru)
                {
                    return frt.Fiyat.Value;
                }
                // parakur2 starts at 1, so if the rate lookup throws, the price is returned
                // unconverted. If the lookup only finds no rate, it returns 0 and the price
                // becomes 0.
                decimal parakur2 = 1m;
                try
                {
                    parakur2 = KurSatisGetir(Tarih, frt.DovizTuru.Value, 10, SirketNo, erp, erpsistem);
                }
                catch
                {
                }
                decimal SatirKur = parakur2;
                // For example, a list price of 5 in a currency whose selling rate is 30 gives 5 ×
                // 30 = 150. The rate search looks back up to 10 days.
                return SatirKur * frt.Fiyat.Value;
            }
            return sabitfiyat;

        }
        /// <summary>
        /// Convenience overload: opens two contexts for the price-list lookup and disposes them
        /// afterwards.
        /// </summary>
        public static ErpEntityLibrary.Fiyatlar SatisFiyatGetirNesne(int malzemeid, DateTime tarih, int dovizturu, string carikodu, string carigrubu, string carialtgrubu, string CariOzelKod1, string CariOzelKod2, string CariOzelKod3, string CariOzelKod4, string CariOzelKod5, string SirketNo)
        {
            using (var erp = new Erp_EntitiyEntities())
            {
                using (var erpsistem = new Erp_EntitiyEntities())
                {
                    return SatisFiyatGetirNesne(malzemeid, tarih, dovizturu, carikodu, carigrubu, carialtgrubu, CariOzelKod1, CariOzelKod2, CariOzelKod3, CariOzelKod4, CariOzelKod5, SirketNo, erp, erpsistem);
                }
            }
        }

        /// <summary>
        /// Finds the best active price-list row of type 0 (Turu=0) for a material on a given date.
        /// The row must not belong to a variant table and must match the company and the customer
        /// attribute patterns. Only the winning row's ID is read through raw SQL, and the full
        /// entity is then loaded through EF. Returns null when nothing matches.
        /// </summary>
        public static ErpEntityLibrary.Fiyatlar SatisFiyatGetirNesne(int malzemeid, DateTime tarih, int dovizturu, string carikodu, string carigrubu, string carialtgrubu, string CariOzelKod1, string CariOzelKod2, string CariOzelKod3, string CariOzelKod4, string CariOzelKod5, string SirketNo, Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem)
        {
            string s2 = "SELECT ID,Fiyat FROM  Fiyatlar WHERE Turu=0 ";
            // The currency clause and its @P3 parameter are added under the same condition, so a
            // dovizturu of -1 or less means "any currency" and no unused parameter is sent.
            if (dovizturu > -1)
            {
                s2 += " AND DovizTuru=@P3";
            }
            s2 += " AND BaslangicTarihi<=@P1 ";
            s2 += " AND BitisTarihi>=@P1 ";
            s2 += " AND MalzemeId=@P2 ";
            s2 += " AND Aktif=1 ";
            s2 += " AND (VaryantTablosuId=0 or VaryantTablosuId is null) ";
            s2 += " AND SirketKodu=@P4 ";
            // Each stored customer pattern turns its '*' into the SQL '%' wildcard and is matched
            // against the caller's value. A stored CariKodu of "*" matches any customer code, and
            // "AB*" matches codes starting with AB. All eight patterns must match.
            s2 += " AND @P5 like REPLACE(CariKodu,'*','%')  ";
            s2 += " AND @P6 like REPLACE(CariGrupKodu,'*','%')  ";
            s2 += " AND @P7 like REPLACE(CariAltGrupKodu,'*','%')  ";
            s2 += " AND @P8 like REPLACE(CariOzelKod1,'*','%')  ";
            s2 += " AND @P9 like REPLACE(CariOzelKod2,'*','%')  ";
            s2 += " AND @P10 like REPLACE(CariOzelKod3,'*','%')  ";
            s2 += " AND @P11 like REPLACE(CariOzelKod4,'*','%')  ";
            s2 += " AND @P12 like REPLACE(CariOzelKod5,'*','%')  ";
            // Only the first row is used, so this descending order on customer code, subgroup and
            // group decides which of several matching price rows wins.
            s2 += "order by CariKodu desc, CariAltGrupKodu desc,CariGrupKodu desc ";


            // All values go in as typed parameters, not concatenated text. The date is compared as
            // DateTime against both validity bounds.
            System.Data.SqlClient.SqlCommand sqlsorgu = new System.Data.SqlClient.SqlCommand();
            sqlsorgu.CommandText = s2;
            sqlsorgu.Parameters.Add("@P1", SqlDbType.DateTime).Value = tarih;
            sqlsorgu.Parameters.Add("@P2", SqlDbType.Int).Value = malzemeid;
            if (dovizturu > -1)
            {
                sqlsorgu.Parameters.Add("@P3", SqlDbType.Int).Value = dovizturu;
            }
            sqlsorgu.Parameters.Add("@P4", SqlDbType.NVarChar).Value = SirketNo ?? "";
            sqlsorgu.Parameters.Add("@P5", SqlDbType.NVarChar).Value = carikodu ?? "";
            sqlsorgu.Parameters.Add("@P6", SqlDbType.NVarChar).Value = carigrubu ?? "";
            sqlsorgu.Parameters.Add("@P7", SqlDbType.NVarChar).Value = carialtgrubu ?? "";
            sqlsorgu.Parameters.Add("@P8", SqlDbType.NVarChar).Value = CariOzelKod1 ?? "";
            sqlsorgu.Parameters.Add("@P9", SqlDbType.NVarChar).Value = CariOzelKod2 ?? "";
            sqlsorgu.Parameters.Add("@P10", SqlDbType.NVarChar).Value = CariOzelKod3 ?? "";
            sqlsorgu.Parameters.Add("@P11", SqlDbType.NVarChar).Value = CariOzelKod4 ?? "";
            sqlsorgu.Parameters.Add("@P12", SqlDbType.NVarChar).Value = CariOzelKod5 ?? "";

            DataTable d2 = new DataTable();
            // The Kutuphanem helper fills d2 from the command. The third argument is passed as
            // true.
            Kutuphanem.Datatable_islem.data_tablo_doldur_sql_d_source_met_Command_Nesne(d2, sqlsorgu, true);
            if (d2.Rows.Count > 0)
            {
                int frtid = 0;
                try
                {
                    // If the ID cell cannot be converted to an int, the method returns null rather
                    // than failing the price lookup.
                    frtid = Convert.ToInt32(d2.Rows[0][0].ToString());
                }
                catch
                {
                    return null;
                }
                ErpEntityLibrary.Fiyatlar frt = erp.Fiyatlar.Where(er => er.ID == frtid).FirstOrDefault();
                return frt;
            }
            return null;
        }
        /// <summary>
        /// Returns one of a material's five fixed sales prices, FiyatS1 to FiyatS5. The list number
        /// comes from the customer's SabitFiyatSira when a customer is given, and otherwise from
        /// the company's SatisFiyatListesiTipi. Like SatisFiyatGetir, it first redirects the system
        /// context to the configured catalog.
        /// </summary>
        public static decimal SabitSatisFiyatGetir(int MalzemeId, int CariId, string SirketNo, Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem)
        {

            string systemCatalog = GetSystemInitialCatalog();
            string systemCS = GetSystemSqlConnectionString();
            if (!string.IsNullOrWhiteSpace(systemCatalog))
            {
                systemCS = System.Text.RegularExpressions.Regex.Replace(
                    systemCS,
                    @"(initial\s+catalog|database)\s*=\s*[^;]+",
                    "${1}=" + systemCatalog,
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            if (!string.Equals(erpsistem.Database.Connection.Database, systemCatalog, StringComparison.OrdinalIgnoreCase))
            {
                erpsistem.Database.Connection.ConnectionString = systemCS;
            }
            ErpEntityLibrary.Sirketler sk = erpsistem.Sirketler.Where(s => s.SirketKodu == SirketNo).FirstOrDefault();

            Malzeme malz = erp.Malzemeler.Where(m => m.MalzemeId == MalzemeId).FirstOrDefault();
            decimal fiyat = 0m;

            if (malz != null)
            {
                // List 1 is the default. It stays in effect for a customer without SabitFiyatSira,
                // and for a company whose setting is null.
                int SatisFiyatListesiTipi = 1;
                // With a customer ID, only the customer's setting is used; the company setting is
                // not consulted at all.
                if (CariId > 0)
                {
                    var car = erp.Cariler.Where(c => c.CariId == CariId).FirstOrDefault();
                    if (car != null && car.SabitFiyatSira != null)
                    {
                        SatisFiyatListesiTipi = car.SabitFiyatSira.Value;
                    }
                }
                else if (sk.SatisFiyatListesiTipi != null)
                {

                    // A company setting of 0 means the first list, in order 1 to 5, with a price
                    // above zero. For example, FiyatS1 = 0 and FiyatS2 = 12.5 picks list 2. A null
                    // price throws and ends the scan, and the last choice made (list 1 by default)
                    // stays.
                    if (sk.SatisFiyatListesiTipi == 0)
                    {
                        try
                        {
                            if (malz.FiyatS1.Value > decimal.Zero)
                            {
                                SatisFiyatListesiTipi = 1;
                            }
                            else if (malz.FiyatS2.Value > decimal.Zero)
                            {
                                SatisFiyatListesiTipi = 2;
                            }
                            else if (malz.FiyatS3.Value > decimal.Zero)
                            {
                                SatisFiyatListesiTipi = 3;
                            }
                            else if (malz.FiyatS4.Value > decimal.Zero)
                            {
                                SatisFiyatListesiTipi = 4;
                            }
                            else if (malz.FiyatS5.Value > decimal.Zero)
                            {
                                SatisFiyatListesiTipi = 5;
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        SatisFiyatListesiTipi = sk.SatisFiyatListesiTipi.Value;
                    }


                }
                // A list number outside 1–5, or a null price in the chosen list, leaves the result
                // at 0.
                if (SatisFiyatListesiTipi == 1)
                {
                    try { fiyat = malz.FiyatS1.Value; } catch { }
                }
                else if (SatisFiyatListesiTipi == 2)
                {
                    try { fiyat = malz.FiyatS2.Value; } catch { }
                }
                else if (SatisFiyatListesiTipi == 3)
                {
                    try { fiyat = malz.FiyatS3.Value; } catch { }
                }
                else if (SatisFiyatListesiTipi == 4)
                {
                    try { fiyat = malz.FiyatS4.Value; } catch { }
                }
                else if (SatisFiyatListesiTipi == 5)
                {
                    try { fiyat = malz.FiyatS5.Value; } catch { }
                }

            }
            else
            {
                // With no material found, the property access throws inside the try, so the result
                // stays 0.
                try { fiyat = malz.FiyatS1.Value; } catch { }
            }
            return fiyat;
        }

        #endregion

        #region Kayit Numarası Artır
        /// <summary>
        /// Convenience overload: advances the counter using two contexts of its own, so the
        /// increment is saved independently of any caller context.
        /// </summary>
        public static void YeniKayitNumaraArtir(Erp.Modul Modulu, int Islemtipi, string SirketNo)
        {
            using (var erp = new Erp_EntitiyEntities())
            {
                using (var erpsistem = new Erp_EntitiyEntities())
                {
                    YeniKayitNumaraArtir(Modulu, Islemtipi, SirketNo, erp, erpsistem);

                }
            }
        }
        /// <summary>
        /// Advances the template counter by one and saves at once. Call it only after the number
        /// from YeniKayitNumarasiGetir has really been used; otherwise a number is skipped.
        /// </summary>
        public static void YeniKayitNumaraArtir(Erp.Modul Modulu, int Islemtipi, string SirketNo, Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem)
        {
            int modulno = Convert.ToInt32(Modulu.ToString("D"));

            var nos = erp.NumaraSablonu.Where(sab => sab.SirketKodu == SirketNo && sab.ModulNo == modulno && sab.Islemtipi == Islemtipi).FirstOrDefault();
            if (nos != null)
            {
                nos.No = nos.No + 1;
            }
            // SaveChanges runs even when no template matched, so it also commits any other pending
            // changes in the caller's context.
            erp.SaveChanges();
        }
        #endregion

        #region Son kayıt Numarası Getir
        /// <summary>
        /// Formats the last number issued: the prefix plus the stored No, without adding one,
        /// zero-padded to Uzunluk. With prefix "FT", Uzunluk 8 and No 41 the result is "FT000041".
        /// FaturaKayitNumaraAzaltDene compares a deleted document's number against this value.
        /// </summary>
        public static string SonKayitNumarasiGetir(Erp.Modul Modulu, int Islemtipi, string SirketNo, Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem)
        {
            int modulno = Convert.ToInt32(Modulu.ToString("D"));
            string yenior = "";


            int nouzunluk = 0;
            string nonumaraonek = "";
            int nono = 0;

            var nos = erp.NumaraSablonu.Where(sab => sab.SirketKodu == SirketNo && sab.ModulNo == modulno && sab.Islemtipi == Islemtipi).FirstOrDefault();
            if (nos != null)
            {
                nonumaraonek = nos.Onek ?? "";

                nouzunluk = nos.Uzunluk.Value;

                nono = nos.No.Value;
            }

            try
            {
                int size = nouzunluk - nonumaraonek.Length;

                yenior = Microsoft.VisualBasic.Strings.Right("00000000000000000000000000000000000000000000000000000000" + Convert.ToString(nono), size);

                yenior = nonumaraonek + yenior;

            }
            catch
            {
                yenior = "";
            }
            return yenior;
        }

        #endregion

        #region Fatura Kayıt Numarası Artır / Azalt
        /// <summary>Sistem kayıt numarası ile kaydedilen numara aynıysa sıra artırılır.</summary>
        public static void FaturaKayitNumaraArtirDene(Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem, string sirketKodu, string kaydedilenNo, int faturaTuru, int cariId, bool gizliBelge, Cari aktifCari)
        {
            // Blank numbers are ignored, and the saved number is trimmed before it is compared
            // with the expected next number. The counter advances only on an exact match, so a
            // number typed by hand does not move the sequence. For example, with the next expected
            // number FT000042, saving FT000042 sets No to 42, while saving FT000100 changes
            // nothing.
            if (string.IsNullOrWhiteSpace(kaydedilenNo)) return;
            var no = kaydedilenNo.Trim();
            if (gizliBelge)
            {
                // Hidden documents (gizliBelge) keep their own sequence under the invoice module,
                // at operation type invoice type + 30. Invoice type 8 therefore uses template type
                // 38.
                int gizliIslemTipi = faturaTuru + 30;
                var gizliBeklenen = YeniKayitNumarasiGetir(Erp.Modul.FaturaIrsaliye, gizliIslemTipi, sirketKodu, erp, erpsistem);
                if (gizliBeklenen == no) YeniKayitNumaraArtir(Erp.Modul.FaturaIrsaliye, gizliIslemTipi, sirketKodu, erp, erpsistem);
                return;
            }
            // Invoice types 8, 9 and 6 with a customer are numbered from the Efatura module:
            // operation type 1 when the active customer is an e-invoice user, otherwise 2.
            if (cariId != 0 && (faturaTuru == 8 || faturaTuru == 9 || faturaTuru == 6))
            {
                int eIslemTipi = (aktifCari != null && aktifCari.Efatura == true) ? 1 : 2;
                var eBeklenen = YeniKayitNumarasiGetir(Erp.Modul.Efatura, eIslemTipi, sirketKodu, erp, erpsistem);
                if (eBeklenen == no) YeniKayitNumaraArtir(Erp.Modul.Efatura, eIslemTipi, sirketKodu, erp, erpsistem);
                return;
            }
            // All other invoices use the FaturaIrsaliye template whose operation type equals the
            // invoice type.
            var fisBeklenen = YeniKayitNumarasiGetir(Erp.Modul.FaturaIrsaliye, faturaTuru, sirketKodu, erp, erpsistem);
            if (fisBeklenen == no) YeniKayitNumaraArtir(Erp.Modul.FaturaIrsaliye, faturaTuru, sirketKodu, erp, erpsistem);
        }

        /// <summary>Belgenin numarası son kayıt numarasıysa sıra bir geri alınır (kayıt -1).</summary>
        public static void FaturaKayitNumaraAzaltDene(Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem, string sirketKodu, Belgeler belge, Cari aktifCari)
        {
            // Undo step for a deleted document. The same template choice as
            // FaturaKayitNumaraArtirDene is made from the document itself, and the counter is
            // lowered by one only if the document's number is the last one issued. The routing
            // here must stay in step with FaturaKayitNumaraArtirDene, or the wrong template is
            // lowered.
            if (belge == null || string.IsNullOrWhiteSpace(belge.No) || belge.Turu == null)
                return;
            var no = belge.No.Trim();
            int islemTipi;
            Erp.Modul modul;
            if (belge.GizliBelge == true)
            {
                modul = Erp.Modul.FaturaIrsaliye;
                islemTipi = belge.Turu.Value + 30;
            }
            else if (belge.CariId.GetValueOrDefault() > 0 && (belge.Turu == 8 || belge.Turu == 9 || belge.Turu == 6))
            {
                modul = Erp.Modul.Efatura;
                // Here the e-invoice type is 1 when either the active customer or the document's
                // own Efatura flag is set.
                islemTipi = (aktifCari != null && aktifCari.Efatura == true) || belge.Efatura == true ? 1 : 2;
            }
            else
            {
                modul = Erp.Modul.FaturaIrsaliye;
                islemTipi = belge.Turu.Value;
            }

            var sonKayit = SonKayitNumarasiGetir(modul, islemTipi, sirketKodu, erp, erpsistem);
            // A document that is not the latest in its sequence leaves the counter unchanged, so
            // deleting an older document never causes a number to be reused.
            if (sonKayit != no) return;

            int modulNo = Convert.ToInt32(modul.ToString("D"));
            var sablon = erp.NumaraSablonu.FirstOrDefault(x => x.SirketKodu == sirketKodu && x.ModulNo == modulNo && x.Islemtipi == islemTipi);
            if (sablon != null)
            {
                // The counter is clamped so it never goes below 0. No SaveChanges is called here,
                // so the decrement stays pending in the caller's context until the caller saves.
                int yeni = (sablon.No ?? 0) - 1;
                sablon.No = yeni < 0 ? 0 : yeni;
            }
        }
        #endregion

        #region Fatura Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps invoice type codes to display names. Codes 5 and any other unlisted value return
        /// "". The same codes select numbering templates in the Fatura numbering methods.
        /// </summary>
        public static string Fatura_Turu_SozelGetir(short turu)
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
                    return "Alım İade faturası";
                case 7:
                    return "Perakende Satış Fişi";
                case 8:
                    return "Toptan Satış Faturası";
                case 9:
                    return "Verilen Hizmet Faturası";
                default:
                    return "";
            }
        }
        #endregion

        #region Kasa Fişi Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps cash-desk voucher type codes to display names. Unknown codes return "".
        /// </summary>
        public static string KasaFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Nakit Cari Tahsilat";
                case 2:
                    return "Nakit Cari Ödeme";
                case 5:
                    return "Muhtelif Giriş";
                case 20:
                    return "Perakende Tahsilat Girişi";
                case 30:
                    return "Çek Tahsilatı";
                case 31:
                    return "Çek Ödeme";
                case 32:
                    return "Senet Tahsilatı";
                case 34:
                    return "Parçalı Senet Tahsilatı";
                case 35:
                    return "Senet Ödeme";
                case 70:
                    return "Banka Hesabtan Çekme";
                case 71:
                    return "Banka Hesaba Yatırma";
                case 72:
                    return "Kendi Kredi Kartı Borç Ödemesi";
                case 73:
                    return "Kredi Kartından Nakit Avans";
                case 74:
                    return "Kredi Girişi";
                case 80:
                    return "Muhtelif Fiş";
                case 90:
                    return "Kasa Devir Girişi";
                case 91:
                    return "Virman Fişi";
                default:
                    return "";
            }
        }




        #endregion

        #region Banka Fişi Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps bank voucher type codes to display names. Unknown codes return "".
        /// </summary>
        public static string BankaFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Gelen Havale";
                case 2:
                    return "Gelen Eft";
                case 3:
                    return "Gönderilen Havale";
                case 4:
                    return "Gönderilen Eft";
                case 5:
                    return "Hesaplar Arası Havale";
                case 6:
                    return "Hesaplar Arası Eft";
                case 7:
                    return "Kredi Kartı Visa Blokaj Çözülmesi";
                case 8:
                    return "Kredi Kartından Nakit Avans";
                case 9:
                    return "Kredi Girişi";
                case 10:
                    return "Hesaptan Kredi Taksidi Ödeme";
                case 11:
                    return "İşlem Fişi";
                case 13:
                    return "Hesaptan Kredi Kartı Ödeme";
                case 70:
                    return "Banka Hesabtan Çekme";
                case 71:
                    return "Banka Hesaba Yatırma";
                case 72:
                    return "Personele Ödemeler";
                case 73:
                    return "Personelden Gelen İadeler";
                case 90:
                    return "Banka Devir Girişi";
                case 91:
                    return "Hesaplar Arası Virman Fişi";
                default:
                    return "";
            }
        }
        #endregion

        #region Malzeme Fişi Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps stock voucher type codes (waybills, transfers, count differences, consumption,
        /// production, waste and opening) to display names. Unknown codes return "".
        /// </summary>
        public static string MalzemeFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 11:
                    return "Alım İrsaliyesi";
                case 13:
                    return "Toptan Satış İade İrsaliyesi";
                case 16:
                    return "Alım İade İrsaliyesi";
                case 18:
                    return "Toptan Satış İrsaliyesi";
                case 20:
                    return "Ambar Depolar Arası Transfer Fişi";
                case 21:
                    return "Sayım Fazlası Fişi (Depo Girişi)";
                case 22:
                    return "Sayım Eksiği Fişi  (Depo Çıkışı)";
                case 25:
                    return "Sarf Fişi";
                case 26:
                    return "Üretimden Giriş Fişi";
                case 27:
                    return "Fire Fişi";
                case 90:
                    return "Devir Fişi";
                default:
                    return "";
            }
        }
        #endregion

        #region Palet Fişi Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps pallet voucher type codes to display names. They use the same numbers as the
        /// matching invoice types (1, 3, 6, 8). Unknown codes return "".
        /// </summary>
        public static string PaletFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Palet Alım Fişi";
                case 3:
                    return "Palet Satıştan İade Fişi";
                case 6:
                    return "Palet Alım İade Fişi";
                case 8:
                    return "Palet Satış Fişi";
                default:
                    return "";
            }
        }
        #endregion

        #region Cari Fişi Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps customer voucher type codes to display names. Unknown codes return "".
        /// </summary>
        public static string CariFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 2:
                    return "Kredi Kartı Tahsilatı";
                case 6:
                    return "Cari Alacak Fişi";
                case 11:
                    return "Kredi Kartı İle Ödeme";
                case 16:
                    return "Cari Borç Fişi";
                case 85:
                    return "Kur Farkı Fişi";
                case 90:
                    return "Devir Fişi";
                case 91:
                    return "Virman Fişi";
                default:
                    return "";
            }
        }
        #endregion

        #region Sipariş Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps order direction codes to display names, "" for any other value.
        /// </summary>
        public static string SiparisFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Verilen Sipariş";
                case 2:
                    return "Alınan Sipariş";
                default:
                    return "";
            }
        }

        #endregion

        #region Teklif Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps quotation direction codes to display names. The numbering is the reverse of orders:
        /// here 1 is the received quotation.
        /// </summary>
        public static string TeklifFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Alınan Teklif";
                case 2:
                    return "Verilen Teklif";
                default:
                    return "";
            }
        }

        #endregion

        #region Çek Hareket Fişi Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps cheque and promissory-note bordro type codes to display names: 1–4 for cheques and
        /// 11–14 for notes. CekSenetBordro_Turu_SozelGetir holds the same table, so a change here
        /// needs a matching change there.
        /// </summary>
        public static string CekHareketFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Çek Giriş Bordrosu (Müşteri Çeki)";
                case 2:
                    return "Çek Çıkış Bordrosu (Borç Çeki)";
                case 3:
                    return "Müşteri Çeki İşlem Bordrosu";
                case 4:
                    return "Borç Çeki İşlem Bordrosu";
                case 11:
                    return "Senet Giriş Bordrosu (Müşteri Senedi)";
                case 12:
                    return "Senet Çıkış Bordrosu (Borç Senedi)";
                case 13:
                    return "Müşteri Senedi İşlem Bordrosu";
                case 14:
                    return "Borç Senedi İşlem Bordrosu";
                default:
                    return "";
            }
        }

        /// <summary>
        /// The label of an operation line depends on the bordro type. Types 3 and 13 (customer
        /// cheque or note operations) share five codes and differ only in the text for code 3.
        /// Types 4 and 14 (own cheque or note operations) share two codes. Any other bordro type
        /// returns "".
        /// </summary>
        public static string CekHareketIslemBordrosu_Turu_SozelGetir(short Belgeturu, int islemTuru)
        {
            if (Belgeturu == 3)
            {
                switch (islemTuru)
                {
                    case 1:
                        return "Müşteride Tahsil";
                    case 2:
                        return "Müşteriye Pörtföyden İade";
                    case 3:
                        return "Banka Tahsil Hesabına Çek Çıkışı";
                    case 4:
                        return "Banka Tahsil";
                    case 5:
                        return "Bankada Karşılığı Yok.";
                    default:
                        return "";
                }
            }
            if (Belgeturu == 4)
            {
                switch (islemTuru)
                {
                    case 1:
                        return "Tahsil";
                    case 2:
                        return "İade";
                    default:
                        return "";
                }
            }
            if (Belgeturu == 13)
            {
                switch (islemTuru)
                {
                    case 1:
                        return "Müşteride Tahsil";
                    case 2:
                        return "Müşteriye Pörtföyden İade";
                    case 3:
                        return "Banka Tahsil Hesabına Senet Çıkışı";
                    case 4:
                        return "Banka Tahsil";
                    case 5:
                        return "Bankada Karşılığı Yok.";
                    default:
                        return "";
                }
            }
            if (Belgeturu == 14)
            {
                switch (islemTuru)
                {
                    case 1:
                        return "Tahsil";
                    case 2:
                        return "İade";
                    default:
                        return "";
                }
            }
            return "";
        }
        #endregion

        #region Çek Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps cheque kind codes to display names, "" for any other value.
        /// </summary>
        public static string Cek_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Müşteri Çeki";
                case 2:
                    return "Borç Çeki";
                default:
                    return "";
            }
        }
        #endregion

        #region Senet Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps promissory-note kind codes to display names, "" for any other value.
        /// </summary>
        public static string Senet_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Müşteri Senedi";
                case 2:
                    return "Borç Senedi";
                default:
                    return "";
            }
        }
        #endregion

        #region Çek Durumunu Sözel Olarak Getir
        /// <summary>
        /// Maps cheque status codes to display names. Cek_Durumu_SozelGetir reverses this mapping,
        /// so edit both together. Codes 6 and 7 have no cheque text.
        /// </summary>
        public static string Cek_Durumu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 0:
                    return "Pörtföyde";
                case 1:
                    return "Ciro Edildi";
                case 2:
                    return "Teminata Verildi";
                case 3:
                    return "Tahsile Verildi";
                case 4:
                    return "Karşılığı Yok";
                case 5:
                    return "Tahsil Edilemiyor";
                case 9:
                    return "İade Edildi";
                case 8:
                    return "Tahsil Edildi";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Reverse of Cek_Durumu_SozelGetir, matched exactly and with case sensitivity.
        /// Unrecognised text returns 0, the same value as "Pörtföyde", so the two cannot be told
        /// apart.
        /// </summary>
        public static short Cek_Durumu_SayiGetir(string turadi)
        {
            switch (turadi)
            {
                case "Pörtföyde":
                    return 0;
                case "Ciro Edildi":
                    return 1;
                case "Teminata Verildi":
                    return 2;
                case "Tahsile Verildi":
                    return 3;
                case "Karşılığı Yok":
                    return 4;
                case "Tahsil Edilemiyor":
                    return 5;
                case "İade Edildi":
                    return 9;
                case "Tahsil Edildi":
                    return 8;
                default:
                    return 0;
            }
        }
        #endregion

        #region Senet Durumunu Sözel Olarak Getir
        /// <summary>
        /// Maps promissory-note status codes to display names. It extends the cheque table with
        /// codes 6 and 7 for protested notes. Senet_Durumu_SayiGetir reverses it.
        /// </summary>
        public static string Senet_Durumu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 0:
                    return "Pörtföyde";
                case 1:
                    return "Ciro Edildi";
                case 2:
                    return "Teminata Verildi";
                case 3:
                    return "Tahsile Verildi";
                case 4:
                    return "Karşılığı Yok";
                case 5:
                    return "Tahsil Edilemiyor";
                case 6:
                    return "Tahsile Verildi (Protestolu)";
                case 7:
                    return "Protesto Edildi";
                case 9:
                    return "İade Edildi";
                case 8:
                    return "Tahsil Edildi";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Reverse of Senet_Durumu_SozelGetir. Any unmatched text gives 0, the code for
        /// "Pörtföyde".
        /// </summary>
        public static short Senet_Durumu_SayiGetir(string turadi)
        {
            switch (turadi)
            {
                case "Pörtföyde":
                    return 0;
                case "Ciro Edildi":
                    return 1;
                case "Teminata Verildi":
                    return 2;
                case "Tahsile Verildi":
                    return 3;
                case "Karşılığı Yok":
                    return 4;
                case "Tahsil Edilemiyor":
                    return 5;
                case "Tahsile Verildi (Protestolu)":
                    return 6;
                case "Protesto Edildi":
                    return 7;
                case "İade Edildi":
                    return 9;
                case "Tahsil Edildi":
                    return 8;
                default:
                    return 0;
            }
        }
        #endregion

        #region Personel Hareket Fiş Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps personnel voucher type codes to display names. Unknown codes return "".
        /// </summary>
        public static string PersonelFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Nakit Fazla Ödeme Tahsilatı";
                case 2:
                    return "Personelden Maaş Avans İadesi Kasa Tahsilatı";
                case 3:
                    return "Bankadan Personel Maaş Avans İadesi";
                case 6:
                    return "Personel Maaş Hakedişi (Alacak)";
                case 7:
                    return "Personel Prim Hakedişi (Alacak)";
                case 8:
                    return "Personel EkÖdeme Hakedişi (Alacak)";
                case 9:
                    return "Personel Muhtelif Alacak Fişi";
                case 10:
                    return "Personel Nakit Maaş Ödemesi";
                case 11:
                    return "Personel Nakit Avans Ödemesi";
                case 12:
                    return "Personel Banka Hesaba Maaş Yatırma";
                case 13:
                    return "Personel Banka Hesaba Avans Yatırma";
                case 14:
                    // Code 14 returns empty text, the same result as an unknown code.
                    return "";
                case 16:
                    return "Personel Muhtelif Borç Fişi";
                case 19:
                    return "Personel Diğer Fiş";
                case 90:
                    return "Devirden Fişi";
                case 91:
                    return "Virman Fişi";
                default:
                    return "";
            }
        }
        #endregion

        #region Personel Bordro Fiş Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps payroll type codes to display names: 0 and 1 only, "" otherwise.
        /// </summary>
        public static string PersonelBordro_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 0:
                    return "Maaş Bordrosu";
                case 1:
                    return "İkramiye Bordrosu";
                default:
                    return "";
            }
        }

        #endregion

        #region Muhasebe Fiş Türünü Sözel Olarak Getir
        /// <summary>
        /// Maps accounting voucher type codes to display names. Unknown codes return "".
        /// </summary>
        public static string MuhasebeFisi_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Mahsup Fişi";
                case 2:
                    return "Tahsil Fişi";
                case 3:
                    return "Tediye Fişi";
                case 4:
                    return "Özel Fiş";
                case 90:
                    return "Devir (Açılış Fişi)";
                case 91:
                    return "Virman Fişi";
                default:
                    return "";
            }
        }
        #endregion

        #region Log Gir

        /// <summary>
        /// Convenience overload: writes the audit entry through a context of its own, so the save
        /// does not touch the caller's pending changes.
        /// </summary>
        public static void LogEkle(string Header, string Details, int ModuleNo, int ProgramNo, int KayitId, bool Silme, bool Degistirme, bool Ekleme, ErpEntityLibrary.Kullanicilar aktifkullanici, string SirketNo)
        {
            using (var erp = new ErpEntityLibrary.Erp_EntitiyEntities())
            {
                LogEkle(Header, Details, ModuleNo, ProgramNo, KayitId, Silme, Degistirme, Ekleme, aktifkullanici, SirketNo, erp);
            }
        }
        /// <summary>
        /// Adds an audit entry to the Log table with the user, company, module and program numbers,
        /// record ID, the delete/change/add flags and the current time, then saves. Unlike
        /// HataLoguEkle, exceptions are not caught, and a null user throws.
        /// </summary>
        public static void LogEkle(string Header, string Details, int ModuleNo, int ProgramNo, int KayitId, bool Silme, bool Degistirme, bool Ekleme, ErpEntityLibrary.Kullanicilar aktifkullanici, string SirketNo, Erp_EntitiyEntities erp)
        {
            ErpEntityLibrary.Log logpublic = new ErpEntityLibrary.Log();

            if (Details == null || Details == "")
            {
                logpublic.Details = Header;
            }
            else
            {
                logpublic.Details = Details;
            }
            logpublic.Header = Header;

            logpublic.KayitId = KayitId;
            logpublic.KullaniciId = aktifkullanici.ID;
            logpublic.KullaniciAdiSoyadi = aktifkullanici.AdiSoyadi;

            logpublic.ModuleNo = ModuleNo;

            logpublic.ProgramNo = ProgramNo;

            logpublic.Tarih = System.DateTime.Now;
            logpublic.SirketKodu = SirketNo;
            logpublic.Silme = Silme;
            logpublic.Degistirme = Degistirme;
            logpublic.Ekleme = Ekleme;
            erp.Log.Add(logpublic);
            // SaveChanges on the passed context also commits anything else pending in it. Use the
            // context-free overload to keep the log write separate.
            erp.SaveChanges();


        }
        #endregion

        #region Form İsmine Göre Menü Numarası Getir
        /// <summary>
        /// Returns the menu code used as the Program key in KullaniciYetkileri for a form name, or
        /// "" for a name that is not listed. Matching is exact and case-sensitive. Several forms
        /// share a code, so they share one permission entry: for example, "Malzemeler" and
        /// "FormMalzemeler" both give "1-1-1".
        /// </summary>
        public static string MenuKoduGetir(string FormName)
        {
            string FormMenuKodu = "";


            switch (FormName)
            {
                case "FormBankaFisleri":
                    FormMenuKodu = "4-2-3";
                    break;
                case "FormBankaHareketleri":
                    FormMenuKodu = "4-2-6";
                    break;
                case "FormBankaHesaplari":
                    FormMenuKodu = "4-1-6";
                    break;
                case "FormBankaKart":
                    FormMenuKodu = "4-1-5";
                    break;
                case "FormCariAltGruplari":
                    FormMenuKodu = "4-1-3";
                    break;
                case "FormCariGruplari":
                    FormMenuKodu = "4-1-2";
                    break;
                case "FormCariHareketFisleri":
                    FormMenuKodu = "4-2-1";
                    break;
                case "FormCariHareketleri":
                    FormMenuKodu = "4-2-5";
                    break;
                case "FormCariler":
                    FormMenuKodu = "4-1-1";
                    break;
                case "FormFinansOdemeKodlari":
                    FormMenuKodu = "4-1-11";
                    break;
                case "FormBelgelerMustahsilMakbuzlari":
                    FormMenuKodu = "3-2-5";
                    break;
                case "FormCekHareketleri":
                    FormMenuKodu = "4-2-7";
                    break;
                case "FormCekKartlari":
                    FormMenuKodu = "4-1-9";
                    break;
                case "FormCekSenetBordrolari":
                    FormMenuKodu = "4-2-4";
                    break;
                case "FormKasaIslemleri":
                    FormMenuKodu = "4-2-2";
                    break;
                case "FormSenetHareketleri":
                    FormMenuKodu = "4-2-8";
                    break;
                case "FormSenetKartlari":
                    FormMenuKodu = "4-1-10";
                    break;


                case "Malzemeler":
                    FormMenuKodu = "1-1-1";
                    break;



                case "FormDemirbasAlimSatimFisleri":
                    FormMenuKodu = "12-2-1";
                    break;
                case "FormDemirbaslar":
                    FormMenuKodu = "12-1-2";
                    break;
                case "FormDemirbasZimmetleme":
                    FormMenuKodu = "12-2-3";
                    break;
                case "FormKasalar":
                    FormMenuKodu = "4-1-4";
                    break;
                case "FormVisaPoslar":
                    FormMenuKodu = "4-1-7";
                    break;
                case "FormMalzemeAltKategorileri":
                    FormMenuKodu = "1-1-3";
                    break;
                case "FormMalzemeAmbarlari":
                    FormMenuKodu = "1-1-7";
                    break;
                case "FormMalzemeGruplari":
                    FormMenuKodu = "1-1-4";
                    break;
                case "FormMalzemeHareketleri":
                    FormMenuKodu = "1-2-2";
                    break;
                case "FormMalzemeKategorileri":
                    FormMenuKodu = "1-1-2";
                    break;
                case "FormMalzemeler":
                    FormMenuKodu = "1-1-1";
                    break;
                case "FormMalzemeRenkleri":
                    FormMenuKodu = "1-1-5";
                    break;
                case "FormMalzemeSayimFisleri":
                    FormMenuKodu = "1-2-3";
                    break;
                case "FormMalzemeFisleri":
                    FormMenuKodu = "1-2-1";
                    break;
                case "FormPaletDurumu":
                    FormMenuKodu = "8-3-2";
                    break;
                case "FormPaletFisleri":
                    FormMenuKodu = "8-2-1";
                    break;
                case "FormPaletHareketleri":
                    FormMenuKodu = "8-2-2";
                    break;
                case "FormPaletler":
                    FormMenuKodu = "8-1-1";
                    break;
                case "FormPersonelFazlaMesailer":
                    FormMenuKodu = "7-2-5";
                    break;
                case "FormPersonelHareketFisleri":
                    FormMenuKodu = "7-2-1";
                    break;
                case "FormPersonelHareketleri":
                    FormMenuKodu = "7-2-2";
                    break;
                case "FormPersonelizinleri":
                    FormMenuKodu = "7-2-4";
                    break;
                case "FormPersoneller":
                    FormMenuKodu = "7-1-1";
                    break;
                case "FormPersonelPuantaj":
                    FormMenuKodu = "7-2-3";
                    break;
                case "FormBelgelerAlisFaturalari":
                    FormMenuKodu = "3-2-1";
                    break;
                case "FormBelgelerAlisIrsaliyeleri":
                    FormMenuKodu = "3-2-2";
                    break;
                case "FormBelgelerSatisFaturalari":
                    FormMenuKodu = "2-2-1";
                    break;
                case "FormBelgelerSatisIrsaliyeleri":
                    FormMenuKodu = "2-2-2";
                    break;
                case "FormPlasiyerler":
                    FormMenuKodu = "2-1-2";
                    break;
                case "FormSiparislerAlinanlar":
                    FormMenuKodu = "2-2-3";
                    break;
                case "FormSiparislerVerilenler":
                    FormMenuKodu = "3-2-3";
                    break;
                case "FormTeklifAlinanlar":
                    FormMenuKodu = "3-2-4";
                    break;
                case "FormTeklifVerilenler":
                    FormMenuKodu = "2-2-4";
                    break;
                case "FormUretimIsEmirleri":
                    FormMenuKodu = "5-2-1";
                    break;
                case "FormUretimler":
                    FormMenuKodu = "5-2-2";
                    break;
                case "FormUretimReceteleri":
                    FormMenuKodu = "5-1-1";
                    break;
                case "FormAraziArzTurleri":

                    FormMenuKodu = "9-1-3";
                    break;
                case "FormAraziler":
                    FormMenuKodu = "9-1-2";
                    break;
                case "FormAraziSahiplikTuru":
                    FormMenuKodu = "9-1-4";
                    break;
                case "FormCmkIslemMerkezi":
                    FormMenuKodu = "9-2-1";
                    break;
                case "FormHayvanlar":
                    FormMenuKodu = "9-1-9";
                    break;
                case "FormHayvanTuru":
                    FormMenuKodu = "9-1-8";
                    break;
                case "FormMahalle":
                    FormMenuKodu = "9-1-10";
                    break;
                case "FormSicilHareketleri":
                    FormMenuKodu = "9-2-3";
                    break;
                case "FormSiciller":
                    FormMenuKodu = "9-1-1";
                    break;
                case "FormZiraatSabitleri":
                    FormMenuKodu = "9-1-11";
                    break;
                case "FormTeknikServisBakimSozlesmesi":
                    FormMenuKodu = "11-2-1";
                    break;
                case "FormTeknikServisBakimTakvimi":
                    FormMenuKodu = "11-3-1";
                    break;
                case "FormTeknikServisFormlari":
                    FormMenuKodu = "11-2-1";
                    break;
                case "FormTeknikServisFormlariSektorElektrik1":
                    FormMenuKodu = "11-2-2";
                    break;
                case "FormTeknikServisMalzemeleri":
                    FormMenuKodu = "11-1-2";
                    break;
                case "FormTeknikServisKolayBakimTakibi":
                    FormMenuKodu = "11-2-4";
                    break;

                case "FormGelenFaturalar":
                    FormMenuKodu = "16-1-1";
                    break;
                case "FormGelenEirsaliyeler":
                    FormMenuKodu = "16-6-1";
                    break;
                case "FormGidenEfaturalar":
                    FormMenuKodu = "16-1-2";
                    break;
                case "FormGidenEArsivfaturalar":
                    FormMenuKodu = "16-2-1";
                    break;
                case "FormGidenEirsaliye":
                    FormMenuKodu = "16-6-2";
                    break;
                case "FormKullanimVeKontorBilgisi":
                    FormMenuKodu = "16-4-5";
                    break;
                case "FormEirsaliyeGonder":
                    FormMenuKodu = "16-6-3";
                    break;
                case "FormEfaturaGonder":
                    FormMenuKodu = "16-1-3";
                    break;
                case "FormCariHesapEfaturaKontrol":
                    FormMenuKodu = "16-4-1";
                    break;

                case "FormMuhasebeHesapPlani":
                    FormMenuKodu = "13-1-1";
                    break;
                case "FormBiloncaKayitlari":
                    FormMenuKodu = "13-1-3";
                    break;
                case "FormMuhasebeFisleri":
                    FormMenuKodu = "13-2-1";
                    break;
                case "FormMuhasebelestirme":
                    FormMenuKodu = "13-2-4";
                    break;
                case "FormMuhasebeHareketleri":
                    FormMenuKodu = "13-2-2";
                    break;
                case "FormDemirbasZimmetleri":
                    FormMenuKodu = "12-2-3";
                    break;
                case "FormihracatFisleri":
                    FormMenuKodu = "22-2-1";
                    break;
                case "FormihracatFis":
                    FormMenuKodu = "22-2-1";
                    break;
                case "FormIthalatFisleri":
                    FormMenuKodu = "22-2-2";
                    break;
                case "Formithalatfis":
                    FormMenuKodu = "22-2-2";
                    break;
                case "FormAraclar":
                    FormMenuKodu = "22-1-4";
                    break;
                case "FormMuhasebeHesapPlanYeni":
                    FormMenuKodu = "13-1-1";
                    break;
                case "FormMuhasebeHareketFisiYeni":
                    FormMenuKodu = "13-2-1";
                    break;
                case "FormMasrafMerkezleri":
                    FormMenuKodu = "20-1-1";
                    break;
                case "FormMasrafDagilimFisleri":
                    FormMenuKodu = "20-2-1";
                    break;
                case "FormMasrafVirmanFisiYeni":
                    FormMenuKodu = "20-2-1";
                    break;
                case "FormMasrafVirmanFisiDemirbasYeni":
                    FormMenuKodu = "20-2-1";
                    break;
                // Unlike the other entries, this code does not follow the three-part hyphenated
                // pattern, so code that splits menu codes on '-' has to handle it separately.
                case "FormNumaraSablonlari":
                    FormMenuKodu = "99-004";
                    break;
                case "FormUretimSonuc":
                    FormMenuKodu = "5-2-6";
                    break;
                case "FormKaliteKontrolKriteriYeni":
                    FormMenuKodu = "5-1-6";
                    break;
                case "FormKaliteKontrolKriterLeri":
                    FormMenuKodu = "5-1-6";
                    break;
                case "FormTasiyiciPersonel":
                    FormMenuKodu = "2-1-8";
                    break;
                case "FormTasiyiciFirmalar":
                    FormMenuKodu = "2-1-7";
                    break;
                case "FormKarlilikAnalizi":
                    FormMenuKodu = "2-3-3";
                    break;
                case "FormKantarTartimlar":
                    FormMenuKodu = "19-2-5";
                    break;
            }
            return FormMenuKodu;
        }
        #endregion

        #region Menü Silme Yetkilerini Kontrol Et
        /// <summary>
        /// Decides whether a user may delete on a form. Users with AdminYetki are always allowed.
        /// Otherwise the form name is turned into a menu code, and the user's permission row for
        /// that code supplies the answer. With no permission row, deletion is refused.
        /// </summary>
        public static bool MenuSilmeYetkileriniKontrolEt(string formName, int belgeturkodu, Erp_EntitiyEntities erpsistem, int userId)
        {
            bool retseflik = false;
            var user = erpsistem.Kullanicilar.FirstOrDefault(x => x.ID == userId);
            // The user is looked up in erpsistem. An unknown user ID gives null, which throws here
            // before any permission row is read.
            if (user.AdminYetki == true)
                return true;
            string ProgramNo = MenuKoduGetir(formName);

            using (var erp = new ErpEntityLibrary.Erp_EntitiyEntities())
            {

                {
                    // Permission rows are read through erpsistem, matched on the user ID and the
                    // exact menu code string.
                    var yetki = erpsistem.KullaniciYetkileri.Where(p => p.KullaniciId == user.ID && p.Program == ProgramNo).FirstOrDefault();

                    if (yetki != null)
                    {

                        if (yetki.Oku.HasValue)
                        {
                            retseflik = yetki.Cikar.Value;
                        }
                        else
                        {
                            retseflik = false;
                        }

                    }
                }

            }
            return retseflik;
        }
        #endregion

        #region Modul Kitli Mi 
        /// <summary>
        /// Reports whether entries dated Tarih are locked for a module in the user's active
        /// company. A lock row for this module whose Baslangic–Bitis interval contains the date
        /// counts, and so does a row with module -1, which applies to every module. The lock table
        /// is read through a new context, while the user comes from erpsistem.
        /// </summary>
        public static bool ModulKitlimi(Erp.Modul modul, DateTime Tarih, Erp_EntitiyEntities erpsistem, int userId)
        {
            var user = erpsistem.Kullanicilar.FirstOrDefault(x => x.ID == userId);

            using (var erp = new Erp_EntitiyEntities())
            {
                int modulum = (int)modul;
                var kitle = erp.ModulKitleme.Where(f => f.SirketKodu == user.AktifSirket && f.KitlenenModul == modulum && f.Baslangic <= Tarih && f.Bitis >= Tarih).FirstOrDefault();
                if (kitle == null)
                {
                    // KitlenenModul -1 is checked only when no lock exists for this specific
                    // module; either match returns true.
                    kitle = erp.ModulKitleme.Where(f => f.SirketKodu == user.AktifSirket && f.KitlenenModul == -1 && f.Baslangic <= Tarih && f.Bitis >= Tarih).FirstOrDefault();
                }
                if (kitle == null)
                {
                    return false;
                }

                return true;
            }
        }
        #endregion

        #region Çek Senet Bordro Türünü Sözel Olarak Getir

        /// <summary>
        /// Same code-to-name table as CekHareketFisi_Turu_SozelGetir, kept as a separate entry
        /// point for bordro screens.
        /// </summary>
        public static string CekSenetBordro_Turu_SozelGetir(short turu)
        {
            switch (turu)
            {
                case 1:
                    return "Çek Giriş Bordrosu (Müşteri Çeki)";
                case 2:
                    return "Çek Çıkış Bordrosu (Borç Çeki)";
                case 3:
                    return "Müşteri Çeki İşlem Bordrosu";
                case 4:
                    return "Borç Çeki İşlem Bordrosu";
                case 11:
                    return "Senet Giriş Bordrosu (Müşteri Senedi)";
                case 12:
                    return "Senet Çıkış Bordrosu (Borç Senedi)";
                case 13:
                    return "Müşteri Senedi İşlem Bordrosu";
                case 14:
                    return "Borç Senedi İşlem Bordrosu";
                default:
                    return "";
            }
        }

        #endregion

        #region Özel Hesap Bağlantı Sil

        /// <summary>
        /// Removes every CariOzelHesap link in which the given customer movement appears on either
        /// the debit or the credit side. Everything happens in a context of its own with one
        /// SaveChanges. Errors are reported in IslemResult with the full exception text rather than
        /// thrown. When no links exist, the success message is still returned.
        /// </summary>
        public static IslemResult OzelHesapBaglantiSil(int CariHareketId, Erp_EntitiyEntities erpsistem, int userId)
        {
            try
            {
                using (var erp = new Erp_EntitiyEntities())
                {
                    // The query is enumerated once and each row is marked Deleted in the tracker.
                    // The rows are removed only when SaveChanges runs after the loop.
                    var ozelHesaplar = erp.CariOzelHesap.Where(p => p.CariHareketBorcId == CariHareketId || p.CariHareketAlacakId == CariHareketId);
                    foreach (var item in ozelHesaplar)
                    {
                        erp.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                    }

                    erp.SaveChanges();
                }
                return new IslemResult { hata = false, mesaj = "Özel hesap bağlantıları silindi." };
            }
            catch (Exception ex)
            {
                return new IslemResult { hata = true, mesaj = ex.ToString() };
            }
        }
        #endregion

        #region Fatura Kalem Metod

        /// <summary>
        /// Convenience overload: counts the lines through a context of its own.
        /// </summary>
        public static decimal FaturaKalemSayisiGetir(int FaturaId)
        {
            using (var erp = new Erp_EntitiyEntities())
            {
                return FaturaKalemSayisiGetir(FaturaId, erp);
            }
        }

        /// <summary>
        /// Counts the lines of a document. Lines are matched on BelgeId and on having the same Turu
        /// as the header, so lines of another type under that ID are not counted. An ID of 0 or
        /// less returns 0. The count is returned as a decimal.
        /// </summary>
        public static decimal FaturaKalemSayisiGetir(int FaturaId, Erp_EntitiyEntities erp)
        {
            if (FaturaId > 0)
            {
                Belgeler belge = erp.Belgeler.Where(p => p.BelgeId == FaturaId).FirstOrDefault();
                IOrderedQueryable<BelgeDetaylari> satirlar = erp.BelgeDetaylari.Where(har => har.BelgeId == belge.BelgeId && har.Turu == belge.Turu).OrderBy(har => har.ID);
                return satirlar.Count();
            }
            else
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Convenience overload: averages through a context of its own.
        /// </summary>
        public static decimal FaturaOrtalamaBrmFiyatGetir(int FaturaId, bool Kdvli)
        {
            using (var erp = new Erp_EntitiyEntities())
            {
                return FaturaOrtalamaBrmFiyatGetir(FaturaId, Kdvli, erp);
            }
        }

        /// <summary>
        /// Returns a document's average unit price: the summed line totals divided by the summed
        /// main-unit quantities. The totals are the gross GenelTutar when Kdvli is true and the Net
        /// amount otherwise. For example, lines (2, 10) and (3, 20) give 30 / 5 = 6. A null
        /// quantity or amount leaves out only that field, not the whole line.
        /// </summary>
        public static decimal FaturaOrtalamaBrmFiyatGetir(int FaturaId, bool Kdvli, Erp_EntitiyEntities erp)
        {
            if (FaturaId > 0)
            {
                Belgeler belge = erp.Belgeler.Where(p => p.BelgeId == FaturaId).FirstOrDefault();
                IOrderedQueryable<BelgeDetaylari> satirlar = erp.BelgeDetaylari.Where(har => har.BelgeId == belge.BelgeId && har.Turu == belge.Turu).OrderBy(har => har.ID);
                decimal MiktarToplam = 0;
                decimal BrutToplam = 0;
                foreach (BelgeDetaylari satir in satirlar)
                {
                    if (Kdvli)
                    {
                        try { MiktarToplam += satir.AnaMiktari.Value; } catch { }
                        try { BrutToplam += satir.GenelTutar.Value; } catch { }
                    }
                    else
                    {
                        try { MiktarToplam += satir.AnaMiktari.Value; } catch { }
                        try { BrutToplam += satir.Net.Value; } catch { }
                    }
                }
                // A total quantity of zero returns 0 instead of raising a DivideByZeroException.
                if (MiktarToplam == 0)
                    return decimal.Zero;
                return BrutToplam / MiktarToplam;
            }
            else
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Convenience overload: reads the weight through a context of its own.
        /// </summary>
        public static decimal FaturaKgGetir(int FaturaId, bool Brut)
        {
            using (var erp = new Erp_EntitiyEntities())
            {
                return FaturaKgGetir(FaturaId, Brut, erp);
            }
        }

        /// <summary>
        /// Returns the document's gross (MiktarBrutKg) or net (MiktarNetKg) weight, taken from the
        /// header record rather than summed from lines. An ID of 0 or less returns 0, and a null
        /// weight on the header throws.
        /// </summary>
        public static decimal FaturaKgGetir(int FaturaId, bool Brut, Erp_EntitiyEntities erp)
        {
            if (FaturaId > 0)
            {
                Belgeler belge = erp.Belgeler.Where(p => p.BelgeId == FaturaId).FirstOrDefault();
                IOrderedQueryable<BelgeDetaylari> satirlar = erp.BelgeDetaylari.Where(har => har.BelgeId == belge.BelgeId && har.Turu == belge.Turu).OrderBy(har => har.ID);
                if (Brut)
                {
                    return belge.MiktarBrutKg.Value;
                }
                else
                {
                    return belge.MiktarNetKg.Value;
                }
            }
            else
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Convenience overload: sums the quantities through a context of its own.
        /// </summary>
        public static decimal FaturaMiktarToplamGetir(int FaturaId, bool Anamiktar)
        {
            using (var erp = new Erp_EntitiyEntities())
            {
                return FaturaMiktarToplamGetir(FaturaId, Anamiktar, erp);
            }
        }

        /// <summary>
        /// Sums a document's line quantities, using AnaMiktari (main unit) when Anamiktar is true
        /// and Miktar (entered unit) otherwise. Lines are matched on BelgeId and the header's Turu.
        /// A null quantity adds nothing, and an ID of 0 or less returns 0.
        /// </summary>
        public static decimal FaturaMiktarToplamGetir(int FaturaId, bool Anamiktar, Erp_EntitiyEntities erp)
        {
            if (FaturaId > 0)
            {
                Belgeler belge = erp.Belgeler.Where(p => p.BelgeId == FaturaId).FirstOrDefault();
                IOrderedQueryable<BelgeDetaylari> satirlar = erp.BelgeDetaylari.Where(har => har.BelgeId == belge.BelgeId && har.Turu == belge.Turu).OrderBy(har => har.ID);
                decimal Toplam = 0;
                foreach (BelgeDetaylari satir in satirlar)
                {
                    if (Anamiktar)
                    {
                        try { Toplam += satir.AnaMiktari.Value; } catch { }
                    }
                    else
                    {
                        try { Toplam += satir.Miktar.Value; } catch { }
                    }
                }
                return Toplam;
            }
            else
            {
                return decimal.Zero;
            }
        }
        #endregion
    }
}
