/*
 * Loads one customer account's movement rows (CariHareketleri) for one company code, filtered by
 * the hidden-document mode and sorted by date. It then builds a LookupCache by running batched
 * queries keyed by the distinct IDs found in those rows: currency codes, salespeople, projects,
 * document branch name and address, warehouse names, document lines, materials, invoice summaries
 * and unit totals. Preview passes the same movement list and cache to MapHareketler, which
 * flattens each movement into a HareketSatir. Export uses the DataTable factories for its schemas
 * and fills the single-row unit totals table from the cache. MapHareketler reads the internal
 * dictionaries that BuildLookupCache fills, so the cache must be built from the same movement list
 * before mapping.
 */
using ErpEntityLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Cari Extre Raporu — veri çekme ve DataTable oluşturma yardımcıları.
    ///
    /// Export akışı: LoadRawHareketler → BuildLookupCache → BuildBirimToplamlari →
    ///               CreateBaslikTable + CreateDetayTable + CreateBirimToplamlariTable → DataSet → XtraReport
    ///
    /// Preview akışı: LoadRawHareketler → BuildLookupCache → MapHareketler → JSON
    /// </summary>
    public static class CariExtreHelper
    {
        // ── Gizli belge filtresi ────────────────────────────────────────────────

        /// <summary>
        /// gizliBelgeTuru: 0=Normal (false|null), 1=Gizli (true|null), 2=Tümü
        /// </summary>
        public static bool GizliBelgeFiltresi(CariHareketleri h, int gizliBelgeTuru)
        {
            // Mode 2 accepts every row. Any value other than 0 or 2 falls through to the last line
            // and acts like mode 1. The query in LoadRawHareketler matches no rows for values
            // outside 0–2.
            if (gizliBelgeTuru == 2) return true;
            // A null GizliBelge passes both mode 0 and mode 1, so unflagged rows appear in normal
            // and hidden reports alike.
            if (gizliBelgeTuru == 0) return h.GizliBelge == false || h.GizliBelge == null;
            return h.GizliBelge == true || h.GizliBelge == null;
        }

        // ── Ham hareket verisi çekimi ──────────────────────────────────────────

        /// <summary>
        /// Cari hareketlerini AsNoTracking ile, sorguda gizli belge filtresi uygulayarak çeker.
        /// NULL GizliBelge inklüjyonu korunur.
        /// </summary>
        public static List<CariHareketleri> LoadRawHareketler(
            Erp_EntitiyEntities erp,
            int cariId,
            string sirketKodu,
            int gizliBelgeTuru)
        {
            // The company, account and hidden-document conditions are inside the LINQ query, so
            // the database filters them and not memory. AsNoTracking returns entities the context
            // does not track for changes. The list is in ascending Tarih order; MapHareketler
            // keeps that order in its output. For gizliBelgeTuru outside 0–2 no branch of the OR
            // holds, and the list is empty.
            return erp.CariHareketleri
                .AsNoTracking()
                .Where(c => c.CariId == cariId
                         && c.SirketKodu == sirketKodu
                         && (gizliBelgeTuru == 2
                             || (gizliBelgeTuru == 0 && (c.GizliBelge == false || c.GizliBelge == null))
                             || (gizliBelgeTuru == 1 && (c.GizliBelge == true || c.GizliBelge == null))))
                .OrderBy(c => c.Tarih)
                .ToList();
        }

        // ── Lookup cache oluşturma ─────────────────────────────────────────────

        /// <summary>
        /// Export ve preview için ortak lookup cache oluşturur.
        /// Tüm lookup'lar sıralı olarak AsNoTracking + ToList ile yapılır.
        /// </summary>
        public static LookupCache BuildLookupCache(
            Erp_EntitiyEntities erp,
            Cari carim,
            List<CariHareketleri> hareketler,
            bool includeBelgeDetaylari,
            bool includeFaturaOzetleri,
            DateTime baslangic,
            DateTime bitis,
            int cariId,
            string sirketKodu)
        {
            // Every collection starts empty and CariDovizTuru starts as "TRY". A lookup skipped
            // below for lack of IDs or flags leaves a usable empty value instead of null.
            // PlasiyerDict, DovizDict and BelgeSubeDict are assigned further down on every path.
            var cache = new LookupCache
            {
                BelgeDetaylariByBelgeId = new Dictionary<int, List<BelgeDetaylari>>(),
                Malzemeler = new Dictionary<int, Malzeme>(),
                Projeler = new Dictionary<int, ProjeKodlari>(),
                FaturaOzetleri = new Dictionary<int, FaturaOzet>(),
                BirimToplamlari = new List<BirimToplamSatir>(),
                AmbarDict = new Dictionary<int, string>(),
                CariDovizTuru = "TRY"
            };

            // ── Döviz dict ────────────────────────────────────────────────────────
            var dovizDict = erp.Dovizturleri.AsNoTracking()
                .ToDictionary(d => d.DovizTuru, d => d.MerkezBankasıKodu ?? "");
            // ToDictionary throws if two currency rows share a DovizTuru key. A missing central
            // bank code is stored as "", so a later lookup can hit and still return an empty code.
            cache.DovizDict = dovizDict;

            // ── Cari döviz türü ───────────────────────────────────────────────────
            if (carim != null && carim.DovizTuru.HasValue)
            {
                // The cast matches the short key type of dovizDict. If the account's currency id
                // is not in the table, CariDovizTuru keeps its "TRY" default.
                short cariDTuru = (short)carim.DovizTuru.Value;
                if (dovizDict.TryGetValue(cariDTuru, out var cdkod))
                    cache.CariDovizTuru = cdkod;
            }

            // ── Plasiyer lookup ───────────────────────────────────────────────────
            var plasiyerIds = hareketler
                .Where(h => h.PlasiyerId.HasValue)
                .Select(h => h.PlasiyerId.Value)
                .Distinct()
                .ToList();
            // The database is not queried when no movement has a salesperson. Otherwise the
            // distinct ID list becomes a Contains filter and one query fetches only those rows.
            cache.PlasiyerDict = plasiyerIds.Count == 0
                ? new Dictionary<int, Plasiyer>()
                : erp.Plasiyer.AsNoTracking()
                    .Where(p => plasiyerIds.Contains(p.PlasiyerId))
                    .ToDictionary(p => p.PlasiyerId);

            // ── Proje lookup ──────────────────────────────────────────────────────
            var projeIds = hareketler
                .Where(h => h.ProjeId.HasValue)
                .Select(h => h.ProjeId.Value)
                .Distinct()
                .ToList();
            // When no movement carries a project, Projeler stays the empty dictionary from the
            // initializer. Projects referenced only by document lines may still be added further
            // down.
            if (projeIds.Count > 0)
            {
                cache.Projeler = erp.ProjeKodlari.AsNoTracking()
                    .Where(p => projeIds.Contains(p.Id))
                    .ToDictionary(p => p.Id);
            }

            // ── Belge sube lookup ─────────────────────────────────────────────────
            var belgeIds = hareketler
                .Where(h => h.HareketModul == 3 && h.HareketBelgeId.HasValue)
                .Select(h => h.HareketBelgeId.Value)
                .Distinct()
                .ToList();
            // Maps BelgeId to a (branch name, branch address) pair. It covers only module-3
            // movements, the same check MapHareketler uses, and ignores the report date range. A
            // document with no branch, or with a branch that is not found, still gets an entry of
            // ("", "").
            var belgeSubeDict = new Dictionary<int, Tuple<string, string>>();
            if (belgeIds.Count > 0)
            {
                // Only the two needed columns are selected, so whole document rows are not loaded
                // just to find their branch id.
                var belgelerDb = erp.Belgeler
                    .AsNoTracking()
                    .Where(b => belgeIds.Contains(b.BelgeId))
                    .Select(b => new { b.BelgeId, b.CariSubeId })
                    .ToList();
                // Several documents can share a branch, so Distinct keeps the second query's ID
                // list short.
                var subeIds = belgelerDb
                    .Where(b => b.CariSubeId.HasValue)
                    .Select(b => b.CariSubeId.Value)
                    .Distinct()
                    .ToList();
                // The branch query runs only when at least one document has a branch id.
                var subeDict = subeIds.Count == 0
                    ? new Dictionary<int, ErpEntityLibrary.CariSube>()
                    : erp.CariSube.AsNoTracking()
                        .Where(s => subeIds.Contains(s.CariSubeId))
                        .ToDictionary(s => s.CariSubeId);
                // Every loaded document gets an entry, whether or not its branch resolved.
                foreach (var b in belgelerDb)
                {
                    string sAdi = "", sAdres = "";
                    // Name and address fall back to "" one by one, so a branch with a name but no
                    // address yields ("name", "").
                    if (b.CariSubeId.HasValue && subeDict.TryGetValue(b.CariSubeId.Value, out var cs))
                    { sAdi = cs.Adi ?? ""; sAdres = cs.Adres ?? ""; }
                    // The indexer assignment overwrites instead of throwing if a BelgeId were seen
                    // twice.
                    belgeSubeDict[b.BelgeId] = Tuple.Create(sAdi, sAdres);
                }
            }
            // Set even when no module-3 movements exist, so MapHareketler gets an empty dictionary
            // and not null.
            cache.BelgeSubeDict = belgeSubeDict;

            // ── Ambar cache ───────────────────────────────────────────────────────
            var ambarIds = hareketler
                .Where(h => h.AmbarId.HasValue && h.AmbarId.Value > 0)
                .Select(h => h.AmbarId.Value)
                .Distinct()
                .ToList();
            // Only positive warehouse IDs are looked up, matching ResolveBelgeAmbari, which does
            // not search the cache for zero or negative IDs.
            if (ambarIds.Count > 0)
            {
                // A warehouse with a null name is stored as "". ResolveBelgeAmbari then shows the
                // numeric id instead.
                cache.AmbarDict = erp.MalzemeAmbarlari.AsNoTracking()
                    .Where(a => ambarIds.Contains(a.ID))
                    .ToDictionary(a => a.ID, a => a.Adi ?? "");
            }

            // ── Belge detayları ──────────────────────────────────────────────────
            var belgeIdsInRange = hareketler
                .Where(h => h.HareketModul == 3 && h.HareketBelgeId.HasValue
                         && h.Tarih >= baslangic && h.Tarih <= bitis)
                .Select(h => h.HareketBelgeId.Value)
                .Distinct()
                .ToList();

            // Unlike belgeIds above, the IDs used here come only from movements dated within
            // baslangic to bitis, both ends inclusive. A movement at 14:00 on the bitis day is
            // left out if bitis carries 00:00. The list stays null when neither flag is set or no
            // document falls in range.
            List<BelgeDetaylari> belgeDetaylariDb = null;
            if ((includeBelgeDetaylari || includeFaturaOzetleri) && belgeIdsInRange.Count > 0)
            {
                // One query serves both document-line grouping and unit totals. It is also limited
                // to this account and company code, so lines belonging to other accounts on the
                // same document are excluded.
                belgeDetaylariDb = erp.BelgeDetaylari.AsNoTracking()
                    .Where(d => belgeIdsInRange.Contains((int)d.BelgeId)
                             && d.CariHesapId == cariId
                             && d.SirketKodu == sirketKodu)
                    .ToList();
            }

            // When only includeFaturaOzetleri is set, the lines are loaded for unit totals but not
            // grouped. BelgeDetaylariByBelgeId then stays empty.
            if (includeBelgeDetaylari && belgeDetaylariDb != null && belgeDetaylariDb.Count > 0)
            {
                // d.BelgeId.Value cannot be null here, because the query's Contains filter on
                // BelgeId matches no row whose BelgeId is null.
                cache.BelgeDetaylariByBelgeId = belgeDetaylariDb
                    .GroupBy(d => d.BelgeId.Value)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // Detay projeleri cache'de yoksa ekstra sorgu
                var detayProjeIds = belgeDetaylariDb
                    .Select(d => d.ProjeId.GetValueOrDefault())
                    .Where(id => id > 0 && !cache.Projeler.ContainsKey(id))
                    .Distinct().ToList();
                // Only projects not already cached from movement rows are queried. A null ProjeId
                // maps to 0 and was dropped by the id > 0 filter.
                if (detayProjeIds.Count > 0)
                {
                    // Projects are merged into the existing dictionary through the indexer, so
                    // projects already loaded for movements are kept.
                    foreach (var p in erp.ProjeKodlari.AsNoTracking().Where(x => detayProjeIds.Contains(x.Id)))
                        cache.Projeler[p.Id] = p;
                }

                var malzemeIds = belgeDetaylariDb
                    .Select(d => d.MalzemeId.GetValueOrDefault())
                    .Where(id => id > 0)
                    .Distinct().ToList();
                // Materials are loaded only for lines with a positive MalzemeId and replace the
                // empty initial dictionary.
                if (malzemeIds.Count > 0)
                {
                    cache.Malzemeler = erp.Malzemeler.AsNoTracking()
                        .Where(m => malzemeIds.Contains(m.MalzemeId))
                        .ToDictionary(m => m.MalzemeId);
                }
            }

            // ── Fatura özetleri + birim toplamları ────────────────────────────────
            if (includeFaturaOzetleri && belgeIdsInRange.Count > 0)
            {
                // LoadFaturaOzetleri reads all lines of these documents without the account
                // filter. Summaries can therefore count lines that the unit totals below leave
                // out.
                cache.FaturaOzetleri = LoadFaturaOzetleri(erp, belgeIdsInRange);
                // belgeDetaylariDb was loaded under a condition that includes this one, so it is
                // non-null here. The ?? fallback only supplies an empty list if it were null.
                cache.BirimToplamlari = BuildBirimToplamlari(belgeDetaylariDb ?? new List<BelgeDetaylari>());
            }

            // The cache is returned with every dictionary non-null, including those whose lookups
            // were skipped.
            return cache;
        }

        // ── Birim toplamları ───────────────────────────────────────────────────

        /// <summary>
        /// Belge detaylarından benzersiz birimleri ve toplam miktarlarını çıkarır.
        /// Export'taki 6 birim kolonu için kullanılır.
        /// </summary>
        public static List<BirimToplamSatir> BuildBirimToplamlari(List<BelgeDetaylari> detaylar)
        {
            // Units keep the order in which they are first seen, and that order decides which ones
            // fill Birim1..Birim6 in export. Example: lines (AD, 2), (KG, 1.5), (AD, 3) give [AD
            // 5, KG 1.5].
            var birimler = new List<BirimToplamSatir>();
            // Null or empty input returns an empty list, which gives an export row with all six
            // unit slots left as DBNull.
            if (detaylar == null || detaylar.Count == 0) return birimler;

            foreach (var d in detaylar)
            {
                // A null unit is merged with "" into one entry. Matching is exact and
                // case-sensitive, so "KG" and "kg" stay separate.
                string birim = d.Brm ?? "";
                // A null quantity adds 0 but still creates the unit entry if it is new.
                decimal miktar = d.Miktar.GetValueOrDefault();
                // This is a linear search per line, so cost grows with lines times distinct units.
                var mevcut = birimler.FirstOrDefault(x => x.Birim == birim);
                if (mevcut != null)
                    mevcut.Miktar += miktar;
                else
                    birimler.Add(new BirimToplamSatir { Birim = birim, Miktar = miktar });
            }
            return birimler;
        }

        // ── Ambar çözümleme ────────────────────────────────────────────────────

        /// <summary>
        /// BelgeAmbari kolonu için ambar adını cache'ten çözümler.
        /// </summary>
        public static string ResolveBelgeAmbari(LookupCache cache, int? ambarId)
        {
            // Null returns "". Zero or negative IDs skip the lookup and are shown as their number,
            // for example 0 gives "0" and -1 gives "-1".
            if (!ambarId.HasValue || ambarId.Value <= 0)
                return ambarId.HasValue ? ambarId.Value.ToString() : "";
            // A null cache or AmbarDict is tolerated. A hit with an empty name is treated as a
            // miss.
            if (cache?.AmbarDict != null &&
                cache.AmbarDict.TryGetValue(ambarId.Value, out var adi) &&
                !string.IsNullOrEmpty(adi))
                return adi;
            // Unknown IDs fall back to their number, for example 7 with no cached name gives "7".
            return ambarId.Value.ToString();
        }

        // ── DataTable fabrikaları (export) ─────────────────────────────────────

        /// <summary>Export DataSet için Başlık DataTable'ı oluşturur.</summary>
        public static DataTable CreateBaslikTable()
        {
            // The table and column names are the keys used to fill and read rows by name, so
            // renaming one requires changing every place that uses it. The table is returned with
            // no rows, and every column allows DBNull by default.
            var dt = new DataTable("DataTableCariHesapExtresiBaslik");
            dt.Columns.Add("Kodu", typeof(string));
            dt.Columns.Add("Adi", typeof(string));
            dt.Columns.Add("Adres", typeof(string));
            dt.Columns.Add("Il", typeof(string));
            dt.Columns.Add("Ilce", typeof(string));
            dt.Columns.Add("Vno", typeof(string));
            dt.Columns.Add("Vdaire", typeof(string));
            dt.Columns.Add("BaslangicTarihi", typeof(DateTime));
            dt.Columns.Add("BitisTarihi", typeof(DateTime));
            dt.Columns.Add("Devir", typeof(decimal));
            dt.Columns.Add("BakiyeSonuc", typeof(decimal));
            dt.Columns.Add("Bakiye", typeof(decimal));
            dt.Columns.Add("DovizBakiye", typeof(decimal));
            dt.Columns.Add("CariDovizTuru", typeof(string));
            dt.Columns.Add("SorumluSaticiTemsilciPlasiyer", typeof(string));
            return dt;
        }

        /// <summary>Export DataSet için Detay DataTable'ı oluşturur.</summary>
        public static DataTable CreateDetayTable()
        {
            // Columns whose names differ only by a space or a letter, such as "AcikTutar" and
            // "Acik Tutar", are separate columns and each must be filled on its own. The table is
            // returned empty.
            var dt = new DataTable("DataTableCariHesapExtreDetay");
            dt.Columns.Add("Tarih", typeof(DateTime));
            dt.Columns.Add("Fisno", typeof(string));
            dt.Columns.Add("Tur", typeof(string));
            dt.Columns.Add("Aciklama", typeof(string));
            dt.Columns.Add("Borc", typeof(decimal));
            dt.Columns.Add("Alacak", typeof(decimal));
            dt.Columns.Add("Bakiye", typeof(decimal));
            dt.Columns.Add("Vade", typeof(DateTime));
            dt.Columns.Add("VadeGun", typeof(decimal));
            dt.Columns.Add("AcikTutar", typeof(decimal));
            dt.Columns.Add("Acik Tutar", typeof(decimal));
            dt.Columns.Add("DovizTuruYazi", typeof(string));
            dt.Columns.Add("DovizTutar", typeof(decimal));
            dt.Columns.Add("BelgeNo", typeof(string));
            dt.Columns.Add("BelgeOzelKodu", typeof(string));
            dt.Columns.Add("BelgeAmbari", typeof(string));
            dt.Columns.Add("SubeAdi", typeof(string));
            dt.Columns.Add("SubeAdresi", typeof(string));
            dt.Columns.Add("DovizBorc", typeof(decimal));
            dt.Columns.Add("DovizAlacak", typeof(decimal));
            dt.Columns.Add("DovizBakiye", typeof(decimal));
            dt.Columns.Add("GizliBelgeTuru", typeof(string));
            dt.Columns.Add("MiktarToplami", typeof(decimal));
            dt.Columns.Add("KgToplami", typeof(decimal));
            dt.Columns.Add("HacimToplami", typeof(decimal));
            dt.Columns.Add("hacimds", typeof(decimal));
            dt.Columns.Add("KalemAdeti", typeof(decimal));
            dt.Columns.Add("OrtalamBrmFiyat", typeof(decimal));
            dt.Columns.Add("OrtalamaBrmFiyat", typeof(decimal));
            dt.Columns.Add("OrtalamaBrmFiyatKdvli", typeof(decimal));
            dt.Columns.Add("SaticiTemsilciPlasiyer", typeof(string));
            dt.Columns.Add("ProjeKodu", typeof(string));
            dt.Columns.Add("ProjeAdi", typeof(string));
            // Döviz raporu kolonları (rapor tasarımcısı için)
            dt.Columns.Add("RaporDovizTuruYazi", typeof(string));
            // These report-currency columns are only declared here. Nothing in this file fills
            // them.
            dt.Columns.Add("RaporDovizBorc", typeof(decimal));
            dt.Columns.Add("RaporDovizAlacak", typeof(decimal));
            dt.Columns.Add("RaporDovizBakiye", typeof(decimal));
            dt.Columns.Add("RaporDovizKuru", typeof(decimal));
            return dt;
        }

        /// <summary>Export DataSet için Birim Toplamları DataTable'ı oluşturur (tek satır, 6 birim kolonu).</summary>
        public static DataTable CreateBirimToplamlariTable(List<BirimToplamSatir> birimler)
        {
            // Always returns exactly one row, whatever the input. Slots without a unit stay
            // DBNull.
            var dt = new DataTable("DataTableBirimToplamlari");
            dt.Columns.Add("Birim1", typeof(string));
            dt.Columns.Add("Birim1Miktar", typeof(decimal));
            dt.Columns.Add("Birim2", typeof(string));
            dt.Columns.Add("Birim2Miktar", typeof(decimal));
            dt.Columns.Add("Birim3", typeof(string));
            dt.Columns.Add("Birim3Miktar", typeof(decimal));
            dt.Columns.Add("Birim4", typeof(string));
            dt.Columns.Add("Birim4Miktar", typeof(decimal));
            dt.Columns.Add("Birim5", typeof(string));
            dt.Columns.Add("Birim5Miktar", typeof(decimal));
            dt.Columns.Add("Birim6", typeof(string));
            dt.Columns.Add("Birim6Miktar", typeof(decimal));

            var row = dt.NewRow();
            // A null list still adds the single row, with all twelve values DBNull.
            if (birimler != null)
            {
                // At most six units are written. With eight units, the seventh and eighth are
                // dropped; with two, Birim3 to Birim6 stay DBNull.
                for (int i = 0; i < birimler.Count && i < 6; i++)
                {
                    // Column names are built from the index: i = 0 writes "Birim1" and
                    // "Birim1Miktar".
                    row["Birim" + (i + 1)] = birimler[i].Birim ?? "";
                    row["Birim" + (i + 1) + "Miktar"] = birimler[i].Miktar;
                }
            }
            dt.Rows.Add(row);
            return dt;
        }

        // ── Preview hareket eşlemesi ───────────────────────────────────────────

        /// <summary>
        /// Ham hareketleri Preview için HareketSatir'a dönüştürür.
        /// cache.BelgeSubeDict, cache.Projeler, cache.DovizDict, cache.PlasiyerDict kullanılır.
        /// </summary>
        public static List<HareketSatir> MapHareketler(
            List<CariHareketleri> hareketler,
            LookupCache cache,
            Cari carim,
            bool extendedTuruSozel)
        {
            // Null dictionaries are replaced by empty ones, so lookups below just miss. The cache
            // itself and cache.Projeler are read without a null check, so both must be set, as
            // BuildLookupCache does.
            var plasiyerDict = cache.PlasiyerDict ?? new Dictionary<int, Plasiyer>();
            var dovizDict = cache.DovizDict ?? new Dictionary<short, string>();
            var belgeSubeDict = cache.BelgeSubeDict ?? new Dictionary<int, Tuple<string, string>>();

            // The capacity is preset to the input count, and each input row produces exactly one
            // output row in the same order.
            var list = new List<HareketSatir>(hareketler.Count);
            foreach (var carihar in hareketler)
            {
                // A missing or unknown salesperson leaves pl null, and the PKodu and PAdi fields
                // become "".
                var pl = carihar.PlasiyerId.HasValue && plasiyerDict.TryGetValue(carihar.PlasiyerId.Value, out var p) ? p : null;
                // Gives "" when the movement has no currency or its currency id is not in the
                // table.
                string dovizAdi = carihar.DovizTuru.HasValue && dovizDict.TryGetValue(carihar.DovizTuru.Value, out var d) ? d : "";

                string subeAdi = "", subeAdres = "";
                // Checks the same module 3 as the cache builder, so movements of other modules
                // always get empty branch fields even if their HareketBelgeId matches a document.
                if (carihar.HareketModul == 3 && carihar.HareketBelgeId.HasValue && belgeSubeDict.TryGetValue(carihar.HareketBelgeId.Value, out var sube))
                { subeAdi = sube.Item1; subeAdres = sube.Item2; }

                string projeKodu = "", projeAdi = "";
                // Projects can come from movement rows or from document lines, because
                // BuildLookupCache merged both into this dictionary.
                if (carihar.ProjeId.HasValue && cache.Projeler.TryGetValue(carihar.ProjeId.Value, out var proje))
                { projeKodu = proje.Kodu ?? ""; projeAdi = proje.Adi ?? ""; }

                // A null GizliBelge is labelled "Normal Belgeler". With extendedTuruSozel false,
                // types 75 and 76 get "" as TuruSozel. DovizBorc and DovizAlacak are computed, and
                // CariDovizTuru is the same account-level value on every row.
                list.Add(new HareketSatir
                {
                    Aciklama = carihar.Aciklama,
                    Alacak = carihar.Alacak,
                    Borc = carihar.Borc,
                    CariId = carihar.CariId,
                    DovizKuru = carihar.DovizKuru,
                    DovizTuru = carihar.DovizTuru,
                    DovizTutar = carihar.DovizTutar,
                    GirisCikisKodu = carihar.GirisCikisKodu,
                    HareketBelgeId = carihar.HareketBelgeId,
                    HareketModul = carihar.HareketModul,
                    ID = carihar.ID,
                    KayitTarihi = carihar.KayitTarihi,
                    No = carihar.No,
                    PlasiyerId = carihar.PlasiyerId,
                    SirketKodu = carihar.SirketKodu,
                    Tarih = carihar.Tarih,
                    Turu = carihar.Turu,
                    SubeAdi = subeAdi,
                    SubeAdres = subeAdres,
                    Tutar = carihar.Tutar,
                    Vade = carihar.Vade,
                    AcikTutar = carihar.AcikTutar,
                    GizliBelge = carihar.GizliBelge,
                    GizliBelgeYazi = (carihar.GizliBelge ?? false) ? "Gizli Belge" : "Normal Belgeler",
                    TuruSozel = extendedTuruSozel ? GetTuruSozelExtre(carihar.Turu) : GetTuruSozelDetayli(carihar.Turu),
                    PKodu = pl?.Kodu ?? "",
                    PAdi = pl?.Adi ?? "",
                    CKodu = carim?.Kodu ?? "",
                    CAdi = carim?.Adi ?? "",
                    DovizTuruYazi = dovizAdi ?? "",
                    BelgeNo = carihar.BelgeNo,
                    BelgeOzelKodu = carihar.BelgeOzelKodu,
                    AmbarId = carihar.AmbarId,
                    HareketModulSozel = GetHareketModulSozel(carihar.HareketModul),
                    DovizBorc = HesaplaDovizBorc(carihar),
                    DovizAlacak = HesaplaDovizAlacak(carihar),
                    CariDovizTuru = cache.CariDovizTuru,
                    ProjeKodu = projeKodu,
                    ProjeAdi = projeAdi,
                });
            }
            // An empty input list returns an empty list without touching the cache dictionaries.
            return list;
        }

        // ── Fatura özetleri ────────────────────────────────────────────────────

        /// <summary>
        /// Belge ID listesinden fatura özetlerini yükler.
        /// Belgeler ve BelgeDetaylari için BelgeId+Turu eşleştirmesi yapar.
        /// </summary>
        public static Dictionary<int, FaturaOzet> LoadFaturaOzetleri(
            Erp_EntitiyEntities erp,
            List<int> belgeIds)
        {
            var result = new Dictionary<int, FaturaOzet>();
            // Returns an empty dictionary without querying when there are no IDs.
            if (belgeIds == null || belgeIds.Count == 0) return result;

            // Two queries load headers and lines for all requested documents. The lines are not
            // filtered by account or company code here.
            var belgelerListe = erp.Belgeler.AsNoTracking()
                .Where(b => belgeIds.Contains(b.BelgeId)).ToList();
            var detaylarListe = erp.BelgeDetaylari.AsNoTracking()
                .Where(d => belgeIds.Contains((int)d.BelgeId)).ToList();
            // Lines are grouped by BelgeId and Turu together, so only lines whose Turu equals the
            // header's Turu count toward that document. The anonymous key compares by value. Lines
            // with a null BelgeId were excluded by the query filter, so .Value does not throw.
            var detaylarDict = detaylarListe
                .GroupBy(d => new { BelgeId = d.BelgeId.Value, Turu = d.Turu })
                .ToDictionary(g => g.Key, g => g.ToList());

            // One summary is produced per header row found. Requested IDs with no header get no
            // entry.
            foreach (var b in belgelerListe)
            {
                var key = new { BelgeId = b.BelgeId, Turu = b.Turu };
                // A document with no matching lines still gets a summary with zero counts and zero
                // averages.
                var detaylar = detaylarDict.TryGetValue(key, out var dl) ? dl : new List<BelgeDetaylari>();

                // The totals restart at 0 for each document.
                decimal miktarToplami = 0, toplamTutar = 0, toplamNet = 0;
                foreach (var d in detaylar)
                {
                    // If adding a value overflows decimal, the OverflowException is swallowed and
                    // that value is left out of its total while the loop continues.
                    try { miktarToplami += d.AnaMiktari.GetValueOrDefault(); } catch { }
                    try { toplamTutar += d.GenelTutar.GetValueOrDefault(); } catch { }
                    try { toplamNet += d.Net.GetValueOrDefault(); } catch { }
                }

                decimal ortalamaBirim = 0, ortalamaBrmKdvli = 0;
                // Zero total quantity leaves both averages at 0 instead of dividing by zero.
                if (miktarToplami != 0)
                {
                    // Net and gross totals are each divided by the same quantity. Example: net
                    // 100, gross 118, quantity 4 give 25 and 29.5.
                    ortalamaBirim = toplamNet / miktarToplami;
                    ortalamaBrmKdvli = toplamTutar / miktarToplami;
                }

                // Weight and volume come from the document header, while quantity, line count and
                // averages come from the matched lines.
                result[b.BelgeId] = new FaturaOzet
                {
                    KalemAdeti = detaylar.Count,
                    KgToplami = b.MiktarNetKg.GetValueOrDefault(),
                    HacimToplami = b.MiktarHacimDs.GetValueOrDefault(),
                    MiktarToplami = miktarToplami,
                    OrtalamaBirimFiyat = ortalamaBirim,
                    OrtalamaBrmFiyatKdvli = ortalamaBrmKdvli
                };
            }
            return result;
        }

        // ── Preview hareket/faturaOzet/birimToplam modelleri ───────────────────

        public class HareketSatir
        {
            /// <summary>
            /// Flat preview row with nullable fields copied from the movement, plus lookup-derived
            /// text. Empty lookups appear as "".
            /// </summary>
            public string Aciklama { get; set; }
            public decimal? Alacak { get; set; }
            public decimal? Borc { get; set; }
            public int? CariId { get; set; }
            public decimal? DovizKuru { get; set; }
            public short? DovizTuru { get; set; }
            public decimal? DovizTutar { get; set; }
            public short? GirisCikisKodu { get; set; }
            public int? HareketBelgeId { get; set; }
            public short? HareketModul { get; set; }
            public int ID { get; set; }
            public DateTime? KayitTarihi { get; set; }
            public string No { get; set; }
            public int? PlasiyerId { get; set; }
            public string SirketKodu { get; set; }
            public DateTime? Tarih { get; set; }
            public short? Turu { get; set; }
            public string SubeAdi { get; set; }
            public string SubeAdres { get; set; }
            public decimal? Tutar { get; set; }
            public DateTime? Vade { get; set; }
            public decimal? AcikTutar { get; set; }
            public bool? GizliBelge { get; set; }
            public string GizliBelgeYazi { get; set; }
            public string TuruSozel { get; set; }
            public string PKodu { get; set; }
            public string PAdi { get; set; }
            public string CKodu { get; set; }
            public string CAdi { get; set; }
            public string DovizTuruYazi { get; set; }
            public string BelgeNo { get; set; }
            public string BelgeOzelKodu { get; set; }
            public int? AmbarId { get; set; }
            public string HareketModulSozel { get; set; }
            /// <summary>
            /// These two are non-nullable because HesaplaDovizBorc and HesaplaDovizAlacak always
            /// return a number, 0 when no amount applies.
            /// </summary>
            public decimal DovizBorc { get; set; }
            public decimal DovizAlacak { get; set; }
            public string CariDovizTuru { get; set; }
            public string ProjeKodu { get; set; }
            public string ProjeAdi { get; set; }
        }

        /// <summary>
        /// Per-document summary keyed by BelgeId in LoadFaturaOzetleri. Both averages are 0 when
        /// the document's quantity total is 0.
        /// </summary>
        public class FaturaOzet
        {
            public decimal MiktarToplami { get; set; }
            public decimal KgToplami { get; set; }
            public decimal HacimToplami { get; set; }
            public int KalemAdeti { get; set; }
            public decimal OrtalamaBirimFiyat { get; set; }
            public decimal OrtalamaBrmFiyatKdvli { get; set; }
        }

        /// <summary>
        /// BuildLookupCache fills every member with a non-null value. The internal members are read
        /// only inside this assembly, where MapHareketler uses them.
        /// </summary>
        public class LookupCache
        {
            public string CariDovizTuru { get; set; }
            public Dictionary<int, List<BelgeDetaylari>> BelgeDetaylariByBelgeId { get; set; }
            public Dictionary<int, Malzeme> Malzemeler { get; set; }
            public Dictionary<int, ProjeKodlari> Projeler { get; set; }
            public Dictionary<int, FaturaOzet> FaturaOzetleri { get; set; }
            public List<BirimToplamSatir> BirimToplamlari { get; set; }

            // Internal cache (preview MapHareketler içinde kullanılır)
            internal Dictionary<int, Plasiyer> PlasiyerDict { get; set; }
            /// <summary>
            /// Maps a currency type id to its central bank code, with "" when the code is missing.
            /// </summary>
            internal Dictionary<short, string> DovizDict { get; set; }
            /// <summary>
            /// Item1 is the branch name and Item2 the branch address, both "" when unknown.
            /// </summary>
            internal Dictionary<int, Tuple<string, string>> BelgeSubeDict { get; set; }
            /// <summary>
            /// Holds positive warehouse IDs only, read through ResolveBelgeAmbari.
            /// </summary>
            internal Dictionary<int, string> AmbarDict { get; set; }
        }

        /// <summary>
        /// One distinct unit with its summed quantity. Birim is "" for lines without a unit.
        /// </summary>
        public class BirimToplamSatir
        {
            public string Birim { get; set; }
            public decimal Miktar { get; set; }
        }

        // ── Yardımcı metodlar (private) ────────────────────────────────────────

        private static decimal HesaplaDovizBorc(CariHareketleri carihar)
        {
            // Without a foreign amount, the local debit is returned as the currency debit, and
            // null becomes 0.
            if (!carihar.DovizTutar.HasValue)
                return carihar.Borc ?? 0;
            // A foreign amount counts only on debit rows. Rows with a zero or negative Borc give 0
            // here, so a credit row puts its foreign amount into DovizAlacak only. Example: Borc
            // 3400, DovizTutar 100, DovizTuru 2 gives 100; the same row with Borc 0 gives 0.
            if ((carihar.Borc ?? 0) > 0)
            {
                // A null DovizTuru also enters this branch, because the lifted != returns true,
                // and then gets the local Borc. DovizTuru 1 returns the local Borc too.
                if (carihar.DovizTuru != 1)
                    return carihar.DovizTuru.HasValue ? (carihar.DovizTutar ?? 0) : (carihar.Borc ?? 0);
                return carihar.Borc ?? 0;
            }
            return 0;
        }

        private static decimal HesaplaDovizAlacak(CariHareketleri carihar)
        {
            // Mirrors HesaplaDovizBorc on the credit side: with no foreign amount, the local
            // credit is returned, and null becomes 0.
            if (!carihar.DovizTutar.HasValue)
                return carihar.Alacak ?? 0;
            // Only positive credits use the foreign amount. Example: Alacak 3400, DovizTutar 100,
            // DovizTuru 2 gives 100; DovizTuru 1 or null gives 3400.
            if ((carihar.Alacak ?? 0) > 0)
            {
                if (carihar.DovizTuru != 1)
                    return carihar.DovizTuru.HasValue ? (carihar.DovizTutar ?? 0) : (carihar.Alacak ?? 0);
                return carihar.Alacak ?? 0;
            }
            return 0;
        }

        /// <summary>
        /// Module codes not listed here, including null, return "".
        /// </summary>
        private static string GetHareketModulSozel(short? modul)
        {
            if (modul == null) return "";
            switch (modul)
            {
                case 1: return "Malzemeler";
                case 2: return "Cariler";
                case 3: return "Faturalar";
                case 4: return "Kasa";
                case 5: return "Sipariş";
                case 6: return "Çek Senet";
                case 7: return "Banka";
                case 8: return "Kredi Kartı";
                case 9: return "Üretim";
                case 10: return "Duran Varlık Yönetimi (Demirbaş)";
                case 15: return "Mobil Satış";
                case 16: return "Web Satış";
                case 26: return "Crm Müşteri İlişkileri";
                case 31: return "Dental Klinik";
                default: return "";
            }
        }

        /// <summary>
        /// Hareket türünün sözel karşılığını döndüren, dışarıdan çağrılabilen versiyon.
        /// </summary>
        public static string TuruSozelGetir(short? turu)
            => GetTuruSozelDetayli(turu);

        /// <summary>
        /// Same code-to-text table as GetTuruSozelExtre except for 75 and 76, which return "" here.
        /// A label changed in one table must also be changed in the other to keep both in step.
        /// Unknown or null codes give "".
        /// </summary>
        private static string GetTuruSozelDetayli(short? turu)
        {
            if (turu == null) return "";
            switch (turu)
            {
                case 1: return "Nakit Tahsilat";
                case 2: return "Kredi Kartı Tahsilatı";
                case 5: return "Yemek Çeki Tahsilatı";
                case 6: return "Cari Alacak Fişi";
                case 10: return "Nakit Cari Hesap Ödemesi";
                case 11: return "Kredi Kartı İle Ödeme";
                case 12: return "Çek İle Ödeme";
                case 16: return "Cari Borç Fişi";
                case 21: return "Alım Faturası";
                case 22: return "Müstahsil Makbuzu";
                case 23: return "Toptan Satış İade Faturası";
                case 24: return "Alınan Hizmet Faturası";
                case 25: return "Alınan Serbest Meslek Makbuzu";
                case 26: return "Alım İade faturası";
                case 27: return "Perakande Satış Fişi";
                case 28: return "Toptan Satış Faturası";
                case 29: return "Verilen Hizmet Faturası";
                case 30: return "Kesilen Serbest Meslek Makbuzu";
                case 41: return "Demirbaş Alım Belgesi";
                case 45: return "Demirbaş Satış Belgesi";
                case 48: return "Satış İrsaliyesi Ödemeli";
                case 49: return "Veresiye Fişi Ödemeli";
                case 61: return "Çek Giriş Bordrosu (Müşteri Çeki)";
                case 62: return "Çek Çıkış Bordrosu (Borç Çeki)";
                case 63: return "Çek İade Bordrosu Müşteri Çeki İşlem";
                case 64: return "Çek İade Bordrosu Borç Çeki İşlem";
                case 65: return "Senet Giriş Bordrosu (Müşteri Senedi)";
                case 66: return "Senet Çıkış Bordrosu (Borç Senedi)";
                case 67: return "Senet İade Bordrosu Müşteri Senedi İşlem";
                case 68: return "Senet İade Bordrosu Borç Senedi İşlem";
                case 69: return "Çek İade Bordrosu Ciro Çeki İşlem";
                case 71: return "Gelen Havale";
                case 72: return "Gelen Eft";
                case 73: return "Gönderilen Havale";
                case 74: return "Gönderilen Eft";
                case 85: return "Kur Farkı Fişi";
                case 90: return "Devirden Giriş Fişi";
                case 91: return "Virman Fişi";
                case 261: return "Sözleşme Kaydı";
                case 262: return "Sözleşme Diğer Alacaklar";
                case 318: return "Dental Tedavi Fişi";
                default: return "";
            }
        }

        /// <summary>Extre için 75 ve 76 türlerini de içeren versiyon.</summary>
        private static string GetTuruSozelExtre(short? turu)
        {
            // MapHareketler uses this table when extendedTuruSozel is true. It differs from
            // GetTuruSozelDetayli only in adding codes 75 and 76.
            if (turu == null) return "";
            switch (turu)
            {
                case 1: return "Nakit Tahsilat";
                case 2: return "Kredi Kartı Tahsilatı";
                case 5: return "Yemek Çeki Tahsilatı";
                case 6: return "Cari Alacak Fişi";
                case 10: return "Nakit Cari Hesap Ödemesi";
                case 11: return "Kredi Kartı İle Ödeme";
                case 12: return "Çek İle Ödeme";
                case 16: return "Cari Borç Fişi";
                case 21: return "Alım Faturası";
                case 22: return "Müstahsil Makbuzu";
                case 23: return "Toptan Satış İade Faturası";
                case 24: return "Alınan Hizmet Faturası";
                case 25: return "Alınan Serbest Meslek Makbuzu";
                case 26: return "Alım İade faturası";
                case 27: return "Perakande Satış Fişi";
                case 28: return "Toptan Satış Faturası";
                case 29: return "Verilen Hizmet Faturası";
                case 30: return "Kesilen Serbest Meslek Makbuzu";
                case 41: return "Demirbaş Alım Belgesi";
                case 45: return "Demirbaş Satış Belgesi";
                case 48: return "Satış İrsaliyesi Ödemeli";
                case 49: return "Veresiye Fişi Ödemeli";
                case 61: return "Çek Giriş Bordrosu (Müşteri Çeki)";
                case 62: return "Çek Çıkış Bordrosu (Borç Çeki)";
                case 63: return "Çek İade Bordrosu Müşteri Çeki İşlem";
                case 64: return "Çek İade Bordrosu Borç Çeki İşlem";
                case 65: return "Senet Giriş Bordrosu (Müşteri Senedi)";
                case 66: return "Senet Çıkış Bordrosu (Borç Senedi)";
                case 67: return "Senet İade Bordrosu Müşteri Senedi İşlem";
                case 68: return "Senet İade Bordrosu Borç Senedi İşlem";
                case 69: return "Çek İade Bordrosu Ciro Çeki İşlem";
                case 71: return "Gelen Havale";
                case 72: return "Gelen Eft";
                case 73: return "Gönderilen Havale";
                case 74: return "Gönderilen Eft";
                case 75: return "Dbs Hesaba Geçme (Fatura Tahsilatı)";
                case 76: return "Dbs Ödeme Çıkış (Fatura Ödemesi)";
                case 85: return "Kur Farkı Fişi";
                case 90: return "Devirden Giriş Fişi";
                case 91: return "Virman Fişi";
                case 261: return "Sözleşme Kaydı";
                case 262: return "Sözleşme Diğer Alacaklar";
                case 318: return "Dental Tedavi Fişi";
                default: return "";
            }
        }
    }
}
