/*
 * Web API endpoints for production on work-order operations: recording a production entry, listing
 * work stations and machines, changing an operation's status, and listing the serials an operation
 * can consume or process. Every action first calls
 * AuthenticationHelper.AuthenticateAndSetupDatabase, which supplies the company code, the user and
 * two database contexts; both contexts are disposed when the action ends, and every lookup is
 * limited to that company code. The production entry runs inside one database transaction. It
 * checks the quantity against the previous operation and the work order, then picks, carries over
 * or creates serial rows according to the tree's UretimSeriDavranimi value. It then writes
 * production records and documents through UretimGoreviHelper, logs the entry, and commits. The
 * two serial-list endpoints use the same carry-over rule as the entry method, so the serials a
 * client offers match what the entry will accept.
 */
using ErpEntityLibrary;
using System;
using RenraLix.Models;
using RenraLix.Helpers;
using RenraLix.Utilities;
using RenraLix.Models.Uretim;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using QRCoder;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Holds no fields, so each action is self-contained and reads everything it needs from the
    /// request, the authentication result and the database.
    /// </summary>
    public class UretimController : ApiController
    {
        #region  UrunAgacIsEmirleriOperasyonlari

        // POST: api/Uretim/PostUrunAgacIsEmirOperasyonUretimGirisi
        public IHttpActionResult PostUrunAgacIsEmirOperasyonUretimGirisi(RenraLix.Models.Uretim.PostUrunAgacIsEmirOperasyonUretimGirisiRequest request)
        {
            // The completed quantity written on each per-serial production record in the
            // serial-tracked path, so one record stands for one unit.
            int icv = 1;

            // These checks run before authentication, so a malformed request is rejected without
            // opening any database context.
            if (request == null)
                return BadRequest("İstek verisi boş olamaz.");
            if (request.UrunAgacIsEmriOperasyonId <= 0)
                return BadRequest("Operasyon ID boş olamaz.");

            // When authentication fails, the failure is turned into the HTTP response as it is,
            // and no database work happens.
            var authResult = Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);
            // Every query below filters on this company code, so rows that belong to other
            // companies are never read or changed.
            string sirketKodu = authResult.SirketKodu;

            // Both contexts come from the authentication result and are disposed together when
            // this block ends, including on the early BadRequest returns.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Every read and write in this method goes through this one context, so they all
                // join the transaction opened below.
                var erp = authResult.Erp;

                // Transaction başlat
                using (var transaction = erp.Database.BeginTransaction())
                {
                    // An early BadRequest return leaves the using block without Commit, so the
                    // transaction is disposed uncommitted. Exceptions go to the catch, which rolls
                    // back explicitly.
                    try
                    {
                        #region İş emri ve ürün ağacı bilgileri
                        // The operation row is the entry point. Its UrunAgaciIsEmriId, UrunAgaciId
                        // and SiraNo drive every later lookup and check.
                        UrunAgacIsemirleriOperasyonlari urunAgacIsemirleri = erp.UrunAgacIsemirleriOperasyonlari.FirstOrDefault(x => x.Id == request.UrunAgacIsEmriOperasyonId && x.SirketKodu == sirketKodu);
                        if (urunAgacIsemirleri == null)
                            return BadRequest("Operasyon bulunamadı.");

                        // İş emri bilgileri
                        UrunAgacIsemirleri isEmir = erp.UrunAgacIsemirleri.FirstOrDefault(x => x.Id == urunAgacIsemirleri.UrunAgaciIsEmriId && x.SirketKodu == sirketKodu);
                        // After this check isEmir is known to be non-null for the rest of the
                        // method, including the log lines that read isEmir.No.
                        if (isEmir == null)
                            return BadRequest("İş emri bulunamadı.");

                        // A tree id is required because the main material and the serial behaviour
                        // both come from the tree row.
                        if (!urunAgacIsemirleri.UrunAgaciId.HasValue)
                            return BadRequest("Operasyona bağlı ürün ağacı bulunamadı.");

                        UrunAgaclari agac = erp.UrunAgaclari.FirstOrDefault(x => x.Id == urunAgacIsemirleri.UrunAgaciId.Value && x.SirketKodu == sirketKodu);
                        // The tree must name a main material. That material decides whether the
                        // entry follows the serial-tracked path.
                        if (agac == null || !agac.AnaMalzemeId.HasValue)
                            return BadRequest("Ürün ağacı veya ana malzeme bulunamadı.");

                        // Ana malzeme bilgisi
                        var malzeme = erp.Malzemeler.FirstOrDefault(x => x.MalzemeId == agac.AnaMalzemeId.Value && x.SirketKodu == sirketKodu);
                        // Fails when the main material id has no material row under this company.
                        if (malzeme == null)
                            return BadRequest("Malzeme bulunamadı.");

                        // Request values are copied into locals here. Later steps may replace
                        // uretilenMiktar, but the other values stay as the client sent them.
                        int sorumluPersonelId = request.SorumluPersonelId;
                        int makineTezgahId = request.MakineId;
                        // HazirlikSure and GercekSure are cast to decimal so that the per-record
                        // time arithmetic below stays in decimal.
                        Decimal hazirlikSuresiDk = (decimal)request.HazirlikSure;
                        Decimal gercekSuresiDk = (decimal)request.GercekSure;
                        Decimal uretilenMiktar = request.Miktar;
                        Decimal fireMiktari = request.FireMiktari;
                        // A missing scrap reason is stored as an empty string rather than null.
                        string fireNedeni = request.FireNedeni ?? "";
                        // A request without a date (DateTime default) is stamped with the server's
                        // current local time.
                        DateTime tarih = (request.Tarih == default(DateTime))?DateTime.Now: request.Tarih;

                        // Seri bazlı sarf fiş için operasyon özel seri seçimleri (varsa)
                        Dictionary<int, List<int>> sarfDagilimiMalzemeSeriIdlerByMalzemeId = null;
                        // When the request has no serial selections, the dictionary stays null and
                        // is passed to SarfFisiOlustur as null.
                        if (request.SarfSeriSecimleri != null && request.SarfSeriSecimleri.Count > 0)
                        {
                            // Groups the selections by material id. Entries that are null or have
                            // MalzemeId ≤ 0 are dropped, a null SeriIdler counts as empty, and ids
                            // ≤ 0 and duplicates are removed. For example, {5:[3,3,0]} and {5:[4]}
                            // become 5 → [3,4].
                            sarfDagilimiMalzemeSeriIdlerByMalzemeId = request.SarfSeriSecimleri
                                .Where(x => x != null && x.MalzemeId > 0)
                                .GroupBy(x => x.MalzemeId)
                                .ToDictionary(
                                    g => g.Key,
                                    g => g.SelectMany(x => x.SeriIdler ?? new List<int>())
                                          .Where(id => id > 0)
                                          .Distinct()
                                          .ToList()
                                );
                        }
                        #endregion

                        // Bakım & TS takipli ürün + aktif üretim seri davranışı 1 (Lot Seri) ise miktar = seçilen seri sayısı olmalı
                        bool teknikServisTakipli = (malzeme.TeknikServisTakipli.GetValueOrDefault() || malzeme.SeriNoZorunlu.GetValueOrDefault());
                        // A material is serial-tracked when either TeknikServisTakipli or
                        // SeriNoZorunlu is true; a null flag counts as false. The flag is computed
                        // once and picks the branch used further down.
                        int uretimSeriDavranimi = 0;
                        // A null UretimSeriDavranimi converts to 0, and a conversion failure is
                        // also treated as 0. In this method 0 means new serials get an automatic
                        // SeriNo.
                        try { uretimSeriDavranimi = Convert.ToInt32(agac.UretimSeriDavranimi); } catch { uretimSeriDavranimi = 0; }
                        // In behaviour 1 the quantity comes from the selected serials, not from
                        // request.Miktar, and it is set here so the quantity checks below use it.
                        if (teknikServisTakipli && uretimSeriDavranimi == 1)
                        {
                            if (request.BakimTsMalzemeIds == null || request.BakimTsMalzemeIds.Count == 0)
                                return BadRequest("Lütfen en az bir seri seçiniz!");

                            // This count still includes duplicate ids. For example, [7,7,9] gives
                            // 3 here, and the lot branch later recomputes the quantity as 2 after
                            // Distinct.
                            uretilenMiktar = (decimal)request.BakimTsMalzemeIds.Count;
                        }

                        // Covers a zero or negative Miktar on every path. On the lot path it
                        // cannot trigger, because a non-empty list gives at least 1.
                        if (uretilenMiktar <= 0)
                            return BadRequest("Miktar sıfırdan büyük olmalıdır!");

                        // Bu operasyonun sıra numarasını bul
                        int mevcutSiraNo = urunAgacIsemirleri.SiraNo ?? 0;

                        // 2️⃣ Önceki operasyonda tamamlanan miktarı kontrol et
                        if (mevcutSiraNo > 1)
                        {
                            // The previous step is the operation with SiraNo one lower in the same
                            // work order. The first operation (SiraNo ≤ 1) and a gap in the
                            // numbering both skip this check.
                            UrunAgacIsemirleriOperasyonlari oncekiOperasyon = erp.UrunAgacIsemirleriOperasyonlari
                                .FirstOrDefault(op =>
                                    op.UrunAgaciIsEmriId == urunAgacIsemirleri.UrunAgaciIsEmriId &&
                                    op.SiraNo == (mevcutSiraNo - 1));

                            // When no operation has the preceding SiraNo, the check is skipped and
                            // any quantity passes this stage.
                            if (oncekiOperasyon != null)
                            {
                                // Sums every completed quantity recorded for the previous
                                // operation on this work order. A null sum, meaning no records,
                                // counts as 0.
                                decimal oncekiTamamlanan = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                                    .Where(u => u.UrunAgacIsemirleriOperasyonId == oncekiOperasyon.Id
                                             && u.UrunAgaciIsEmriId == urunAgacIsemirleri.UrunAgaciIsEmriId)
                                    .Sum(u => u.TamamlananMiktar) ?? 0;

                                // Sums what has already been recorded for this operation, before
                                // the current entry is added.
                                decimal buOperasyondaTamamlanan = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                                    .Where(u => u.UrunAgacIsemirleriOperasyonId == request.UrunAgacIsEmriOperasyonId
                                             && u.UrunAgaciIsEmriId == urunAgacIsemirleri.UrunAgaciIsEmriId)
                                    .Sum(u => u.TamamlananMiktar) ?? 0;

                                // For example, previous completed 10, this operation already 6,
                                // entering 5: the total is 11, which is greater than 10, so the
                                // entry is rejected. Entering 4 gives exactly 10, which passes.
                                decimal buKayitEkleyince = buOperasyondaTamamlanan + uretilenMiktar;

                                if (buKayitEkleyince > oncekiTamamlanan)
                                {
                                    // The message lists the previous total, the current total, the
                                    // entered amount and the resulting sum, so the user can see
                                    // how far over the limit the entry is.
                                    return BadRequest(
                                        $"Önceki operasyonda tamamlanan miktar: {oncekiTamamlanan} " +
                                        $"Bu operasyonda tamamlanan: {buOperasyondaTamamlanan} " +
                                        $"Girilen miktar: {uretilenMiktar} " +
                                        $"Toplam: {buKayitEkleyince} " +
                                        $"Önceki operasyonun tamamlanan miktarını aşamazsınız! "
                                    );
                                }
                            }
                        }

                        // İş emri miktarı ile toplam üretilenleri kontrol et
                        if (isEmir != null && isEmir.Miktar.HasValue)
                        {
                            // This check runs only when the work order has a target quantity. A
                            // null Miktar means there is no upper limit.
                            decimal isEmirMiktari = isEmir.Miktar.Value;

                            // Records with a null or empty company code are counted too, so older
                            // rows without a company still use up the work-order quantity.
                            decimal toplamTamamlanan = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                                .Where(x => x.UrunAgacIsemirleriOperasyonId == urunAgacIsemirleri.Id
                                         && x.UrunAgaciIsEmriId == urunAgacIsemirleri.UrunAgaciIsEmriId
                                         && (x.SirketKodu == sirketKodu || x.SirketKodu == null || x.SirketKodu == ""))

                                .Sum(x => x.TamamlananMiktar) ?? 0;

                            // For example, Miktar 100, already completed 98, entering 3: 101 >
                            // 100, so it is rejected. Entering 2 reaches exactly 100 and passes.
                            if ((toplamTamamlanan + uretilenMiktar) > isEmirMiktari)
                            {
                                return BadRequest("İş emri miktarını aşamazsınız!");
                            }
                        }

                        // Filled by whichever serial branch runs. If it ends up non-empty, the
                        // serial-tracked recording path is used further down.
                        List<int> kullanilanSeriIdler = new List<int>();
                        // Set to the first serial id of the branch that runs. It stays 0 for
                        // materials without serial tracking.
                        int olusanSeriAdayiId = 0;

                        // Each branch below fills kullanilanSeriIdler with at least one id, so a
                        // serial-tracked material always reaches the per-serial recording path.
                        if (teknikServisTakipli)
                        {
                            // Behaviour 1: the client picks existing serials, and each picked
                            // serial becomes one unit of output.
                            if (uretimSeriDavranimi == 1)
                            {
                                // Lot Seri akışı: seçilen seriler kullanılır
                                if (request.BakimTsMalzemeIds == null || request.BakimTsMalzemeIds.Count == 0)
                                    return BadRequest("Lütfen en az bir seri seçiniz!");

                                // Seçilen seriler bu şirkete ve ana malzemeye ait olmalı
                                int seriMalzemeId = malzeme.MalzemeId;
                                // Duplicates are removed, so picking the same serial twice counts
                                // once.
                                List<int> secilenSeriIdler = request.BakimTsMalzemeIds.Distinct().ToList();
                                // Counts how many of the picked ids exist as serial rows of the
                                // main material under this company. Any foreign or unknown id
                                // makes this count smaller than the list size.
                                int gecerliSeriSayisi = erp.TeknikServisMalzemeler
                                    .Count(s => s.SirketKodu == sirketKodu
                                             && s.MalzemeId == seriMalzemeId
                                             && secilenSeriIdler.Contains(s.Id));
                                // For example, picking [4,8,15] where 15 belongs to another
                                // material gives 2 ≠ 3, so the whole entry is rejected.
                                if (gecerliSeriSayisi != secilenSeriIdler.Count)
                                    return BadRequest("Seçilen seriler bu malzemeye ait değil!");

                                // The quantity is recomputed after Distinct. The record count
                                // below and the sarf count then both equal the number of distinct
                                // serials.
                                uretilenMiktar = (decimal)secilenSeriIdler.Count;
                                // A copy of the validated list. Each id in it later gets its own
                                // production record.
                                kullanilanSeriIdler = secilenSeriIdler.ToList();
                                // TSSeriNoId olarak listedeki ilk ID kullanılır
                                olusanSeriAdayiId = secilenSeriIdler[0];
                            }
                            else if (uretimSeriDavranimi == 2)
                            {
                                // Adet Seri akışı: önceki operasyondan devreden seriler kullanılır, yoksa yeni seri oluşturulur
                                if (uretilenMiktar % 1 != 0)
                                    return BadRequest("Seri takipli üretimde miktar tam sayı olmalıdır!");

                                // Reached only with a whole number after the modulo check. A value
                                // beyond the int range throws here, and the outer catch rolls
                                // back.
                                int adet = Convert.ToInt32(uretilenMiktar);
                                // Repeats the quantity guard for this branch, as a whole count of
                                // units.
                                if (adet <= 0)
                                    return BadRequest("Miktar sıfırdan büyük olmalıdır!");                                

                                // Collects the serials carried over from the previous operation,
                                // without duplicates and in the order they were recorded there.
                                List<int> kullanilabilirSeriIdler = new List<int>();

                                // Read again from the operation row with the same null-to-0 rule,
                                // so the first operation never looks for a predecessor.
                                int currentSiraNo = urunAgacIsemirleri.SiraNo ?? 0;
                                // Only a non-first operation can inherit serials; otherwise the
                                // list stays empty and new serials are created below.
                                if (currentSiraNo > 1)
                                {
                                    // Önceki operasyonu bul
                                    UrunAgacIsemirleriOperasyonlari oncekiOperasyon = erp.UrunAgacIsemirleriOperasyonlari.FirstOrDefault(x =>
                                        x.UrunAgaciIsEmriId == urunAgacIsemirleri.UrunAgaciIsEmriId &&
                                        x.SiraNo == currentSiraNo - 1 &&
                                        x.SirketKodu == sirketKodu);

                                    // Unlike the quantity check above, this predecessor lookup
                                    // also filters by company code.
                                    if (oncekiOperasyon != null)
                                    {
                                        // Önceki operasyonda girilen üretimlerde işlenen TSSeriNoId'leri al
                                        var oncekiGirilenSeriler = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                                            .Where(u =>
                                                u.UrunAgacIsemirleriOperasyonId == oncekiOperasyon.Id &&
                                                u.UrunAgaciIsEmriId == urunAgacIsemirleri.UrunAgaciIsEmriId &&
                                                u.SirketKodu == sirketKodu &&
                                                u.TSSeriNoId != null)
                                            .OrderBy(u => u.Tarih)
                                            .ThenBy(u => u.Id)
                                            .Select(u => u.TSSeriNoId.Value)
                                            .ToList();

                                        // Devredilmiş seriler = Önceki operasyonda işlenen seriler
                                        var seenSet = new HashSet<int>();
                                        // Keeps the first occurrence of each serial id, in
                                        // Tarih-then-Id order. For example, [5,7,5,9] becomes
                                        // [5,7,9].
                                        foreach (var id in oncekiGirilenSeriler)
                                        {
                                            // The set lookup makes removing duplicates linear
                                            // instead of rescanning the list for each id.
                                            if (!seenSet.Contains(id))
                                            {
                                                // The id is marked seen before it is appended, so a
                                                // later repeat of the same id is skipped.
                                                seenSet.Add(id);
                                                // The list order is the previous operation's
                                                // recording order, and Take below relies on it.
                                                kullanilabilirSeriIdler.Add(id);
                                            }
                                        }
                                    }
                                }

                                // With carried serials present, the serials this operation has
                                // already recorded are removed, and new serials are never created
                                // on this path. If every carried serial is already used, the entry
                                // fails instead of creating new ones.
                                if (kullanilabilirSeriIdler.Any())
                                {
                                    // Bu operasyonda işlenmiş seriler
                                    var buOperasyondaKullanilanSeriIdler = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                                        .Where(u =>
                                            u.UrunAgacIsemirleriOperasyonId == request.UrunAgacIsEmriOperasyonId &&
                                            u.UrunAgaciIsEmriId == urunAgacIsemirleri.UrunAgaciIsEmriId &&
                                            u.TSSeriNoId != null)
                                        .Select(u => u.TSSeriNoId.Value)
                                        .ToList();

                                    // Bu operasyonda işlenen seriler düşülür
                                    kullanilabilirSeriIdler = kullanilabilirSeriIdler
                                        .Where(id => !buOperasyondaKullanilanSeriIdler.Contains(id))
                                        .ToList();

                                    // For example, carried [11,12,13,14], already used [11], so
                                    // [12,13,14] remain. adet 2 takes [12,13], and adet 4 is
                                    // rejected.
                                    if (kullanilabilirSeriIdler.Count < adet)
                                    {
                                        // Rejected because fewer unused carried serials remain
                                        // than the units being entered.
                                        return BadRequest("Önceki operasyondan yeterli seri bulunamadı!");
                                    }

                                    // Kullanılabilir serileri al (sadece Id'ler)
                                    kullanilanSeriIdler = kullanilabilirSeriIdler.Take(adet).ToList();
                                }
                                else
                                {
                                    // Devreden seri yoksa adet kadar yeni seri oluştur
                                    for (int i = 0; i < adet; i++)
                                    {
                                        // A new serial row starts without a SeriNo and carries the
                                        // material name and a description with the work-order id.
                                        // It is created inside the transaction, so a later failure
                                        // removes it again.
                                        TeknikServisMalzemeler yeniSeri = new TeknikServisMalzemeler
                                        {
                                            MalzemeId = malzeme.MalzemeId,
                                            SeriNo = null,
                                            Adi = malzeme.Adi,
                                            CariId = 0,
                                            Aktif = true,
                                            Durumu = 1,
                                            Aciklama = string.Format("Üretim İş Emri: {0}", urunAgacIsemirleri.UrunAgaciIsEmriId),
                                            Tarih = DateTime.Now,
                                            SirketKodu = sirketKodu
                                        };
                                        // Each new serial is saved on its own, so its
                                        // database-generated Id is known before the next one is
                                        // added.
                                        erp.TeknikServisMalzemeler.Add(yeniSeri);
                                        // Saves the new serial immediately so its Id can be read
                                        // on the next line.
                                        erp.SaveChanges();
                                        // Collects the generated id for use as this unit's
                                        // TSSeriNoId.
                                        kullanilanSeriIdler.Add(yeniSeri.Id);
                                    }
                                }

                                // Returns 0 only when the list is empty, which cannot happen here
                                // because adet is at least 1.
                                olusanSeriAdayiId = kullanilanSeriIdler.FirstOrDefault();
                            }
                            else
                            {
                                // Diğer seri davranışları: adet kadar yeni seri oluştur
                                if (uretilenMiktar % 1 != 0)
                                    return BadRequest("Seri takipli üretimde miktar tam sayı olmalıdır!");

                                // Same whole-number guard as behaviour 2. Every behaviour other
                                // than 1 and 2 always creates fresh serials, one per unit.
                                int adet = Convert.ToInt32(uretilenMiktar);
                                // Rejects a zero or negative count for this branch.
                                if (adet <= 0)
                                    return BadRequest("Miktar sıfırdan büyük olmalıdır!");

                                // Creates adet new serial rows, one per unit. This branch never
                                // looks at serials from the previous operation.
                                for (int i = 0; i < adet; i++)
                                {
                                    // Same fields as the serials created in behaviour 2, so both
                                    // kinds of new serial look the same in the serial table.
                                    TeknikServisMalzemeler yeniSeri = new TeknikServisMalzemeler
                                    {
                                        MalzemeId = malzeme.MalzemeId,
                                        SeriNo = null,
                                        Adi = malzeme.Adi,
                                        CariId = 0,
                                        Aktif = true,
                                        Durumu = 1,
                                        Aciklama = string.Format("Üretim İş Emri: {0}", urunAgacIsemirleri.UrunAgaciIsEmriId),
                                        Tarih = DateTime.Now,
                                        SirketKodu = sirketKodu
                                    };
                                    // Adds the new serial row to the context.
                                    erp.TeknikServisMalzemeler.Add(yeniSeri);
                                    // The first save is needed because the automatic serial number
                                    // below is built from the generated Id.
                                    erp.SaveChanges();

                                    // Seri davranışı tanımsızsa otomatik seri numarası verilir
                                    if (uretimSeriDavranimi == 0)
                                    {
                                        // For behaviour 0, an Id of 512 gives SeriNo and Kodu
                                        // "OtoSeri512". Other undefined behaviours keep a null
                                        // SeriNo.
                                        yeniSeri.SeriNo = "OtoSeri" + yeniSeri.Id.ToString();
                                        // Kodu is set to the same value as SeriNo.
                                        yeniSeri.Kodu = yeniSeri.SeriNo;
                                        // A second save stores the number that was derived from
                                        // the Id.
                                        erp.SaveChanges();
                                    }

                                    // The id is added to the list of serials that get a production
                                    // record below.
                                    kullanilanSeriIdler.Add(yeniSeri.Id);
                                }

                                // The first created serial becomes the candidate id, the same as
                                // in behaviour 2.
                                olusanSeriAdayiId = kullanilanSeriIdler.FirstOrDefault();
                            }
                        }

                        // Operasyon henüz başlatılmadıysa başlat
                        UretimGoreviHelper.OperasyonBaslatEgerGerekli(urunAgacIsemirleri, authResult.User?.AdiSoyadi);

                        // 3️⃣ Sarf Belgesi ve Üretim Belgesi Stok Hareketlerini Oluştur

                        if (teknikServisTakipli && kullanilanSeriIdler.Count > 0)
                        {
                            // BakimTs akışı: Sarf fişi oluştur
                            int sarfFisId = UretimGoreviHelper.SarfFisiOlustur(
                                erp, authResult, sirketKodu, isEmir, urunAgacIsemirleri,
                                kullanilanSeriIdler.Count,
                                null,
                                tarih,
                                sarfDagilimiMalzemeSeriIdlerByMalzemeId);
                            // A non-positive id from SarfFisiOlustur aborts the whole entry. The
                            // exception rolls back the serials and everything else written so far.
                            if (sarfFisId <= 0)
                                throw new Exception("Sarf fişi oluşturulamadı.");

                            // Üretim kaydı oluştur - HER SERİ İÇİN BİR KAYIT (miktar = 1)
                            bool sonuc = true;
                            // Collects one line per failed serial transfer, so the final exception
                            // reports all failures, not only the first.
                            string basarisizSeriRaporu = "";

                            
                            // Önce tüm üretim kayıtlarını oluştur (hata durumunda transaction rollback olacak)
                            List<Tuple<UrunAgacIsemirleriOperasyonlariUretimleri, int>> olusanUretimKayitlari = new List<Tuple<UrunAgacIsemirleriOperasyonlariUretimleri, int>>();
                            // One record per serial, all linked to the same sarf document. For
                            // example, 3 serials give 3 records of quantity 1 each.
                            foreach (int seriId in kullanilanSeriIdler)
                            {
                                // A new production record for one serial unit.
                                UrunAgacIsemirleriOperasyonlariUretimleri yeniKayit = new UrunAgacIsemirleriOperasyonlariUretimleri();
                                // Each per-serial record counts exactly one unit, so the completed
                                // totals used by the quantity checks rise by the number of
                                // serials.
                                yeniKayit.TamamlananMiktar = (decimal)icv; // Her kayıt 1 adet
                                // Stamped with the company code so the company-filtered totals and
                                // the serial carry-over queries find this record.
                                yeniKayit.SirketKodu = sirketKodu;
                                // All records of one entry share the same date.
                                yeniKayit.Tarih = tarih;
                                // Preparation time is split evenly across the serials. For
                                // example, 30 minutes over 3 serials stores 10 on each record.
                                yeniKayit.HazirlikSuresiDk = kullanilanSeriIdler.Count > 0 ? (hazirlikSuresiDk / kullanilanSeriIdler.Count) : hazirlikSuresiDk;
                                // The description names the serial id instead of using the
                                // request's Aciklama.
                                yeniKayit.Aciklama = $"Seri No: {seriId}";
                                // The subcontract flag is copied from the operation.
                                yeniKayit.Fason = urunAgacIsemirleri.Fason;
                                // Unlike preparation time, the actual time is copied to each
                                // record unchanged, not divided.
                                yeniKayit.GercekSureDk = gercekSuresiDk;
                                // The machine id comes from the request.
                                yeniKayit.MakineTezgahId = makineTezgahId;
                                // The operation definition id is copied from the work-order
                                // operation.
                                yeniKayit.OperasyonId = urunAgacIsemirleri.OperasyonId;
                                // The responsible person id comes from the request.
                                yeniKayit.PersonelId = sorumluPersonelId;
                                // The tree id is copied from the work-order operation.
                                yeniKayit.UrunAgaciId = urunAgacIsemirleri.UrunAgaciId;
                                // The work-order id matches what the quantity and carry-over
                                // queries filter on.
                                yeniKayit.UrunAgaciIsEmriId = urunAgacIsemirleri.UrunAgaciIsEmriId;
                                // The work-order operation id is what ties this record to the
                                // operation in every sum above.
                                yeniKayit.UrunAgacIsemirleriOperasyonId = urunAgacIsemirleri.Id;
                                // An unauthenticated user object gives 0 as the user id.
                                yeniKayit.KullaniciId = authResult.User?.ID ?? 0; 
                                // Scrap is not recorded per serial, so any FireMiktari in the
                                // request is ignored on this path.
                                yeniKayit.FireMiktari = 0; // Seri bazlı kayıtta fire yok
                                // The scrap reason is still copied even though the scrap quantity
                                // is 0.
                                yeniKayit.FireNedeni = fireNedeni;
                                // The next operation's carry-over query reads TSSeriNoId, so this
                                // field is what passes the serial down the chain.
                                yeniKayit.TSSeriNoId = seriId; // Bu üretim kaydı için özel seri ID
                                // Every record of this entry points at the same sarf document.
                                yeniKayit.OlusanSarfFisiId = sarfFisId; // aynı Sarf Fiş ID'si
                                // No scrap document is created on this path, so the field is 0.
                                yeniKayit.OlusanFireFisId = 0; // Fire kaydı olmadığından 0

                                // Only queued in the context. The batch is saved together after
                                // the loop.
                                erp.UrunAgacIsemirleriOperasyonlariUretimleri.Add(yeniKayit);
                                // Pairs the record with its serial id. Both values are needed for
                                // the transfer call, which can run only after the save gives the
                                // record its Id.
                                olusanUretimKayitlari.Add(new Tuple<UrunAgacIsemirleriOperasyonlariUretimleri, int>(yeniKayit, seriId));
                            }

                            // Üretim kayıtlarını kaydet
                            erp.SaveChanges();

                            // Adet Seri akışında tüm üretim kayıtları için seri aktarımı yap
                            if (uretimSeriDavranimi == 2)
                            {
                                // Runs only for behaviour 2. The records have had their Ids since
                                // the save just above, and each record's Id is passed with its
                                // serial id.
                                foreach (var kayitBilgisi in olusanUretimKayitlari)
                                {
                                    // Önceki operasyonun çıktısından bu operasyonun girişine seri taşınır
                                    var aktarimSonuc = UretimGoreviHelper.SeriNoAktarVeBirlestir(
                                        erp,
                                        kayitBilgisi.Item1.Id,
                                        kayitBilgisi.Item2);

                                    // Success is detected by the returned text containing
                                    // "Başarılı". Any other text counts as a failure but does not
                                    // stop the loop.
                                    if (!aktarimSonuc.Contains("Başarılı"))
                                    {
                                        // Marks the entry as failed but keeps looping, so every
                                        // serial is tried.
                                        sonuc = false;
                                        // Each failure adds one line naming the serial id and the
                                        // helper's returned text.
                                        basarisizSeriRaporu += $"Seri aktarımı (SeriId: {kayitBilgisi.Item2}): {aktarimSonuc}\n";
                                    }
                                }
                            }

                            
                            // Any single failed transfer fails the whole entry.
                            if (sonuc == false)
                            {
                                // Throwing here sends control to the catch, which rolls back the
                                // records, the sarf document and any serials created above.
                                throw new Exception("Seri aktarımında hata oluştu:\n" + basarisizSeriRaporu);
                            }

                            // Son operasyon kontrolü - Tamamlananları Fiile Dönüştür
                            UretimGoreviHelper.SonOperasyonIseUretimdenGirisYap(erp, authResult, sirketKodu, urunAgacIsemirleri, tarih);

                            // Saves whatever SonOperasyonIseUretimdenGirisYap added to the context
                            // before the log is written.
                            erp.SaveChanges();

                            // Log oluştur
                            string logKodu = string.Format("Üretim Girişi Ekledi. İş Emri No: {0} Operasyon Id: {1} Miktar: {2}", isEmir.No, urunAgacIsemirleri.Id, uretilenMiktar);
                            // Same text as the log code with the entry date added in dd.MM.yyyy
                            // format.
                            string logAciklama = string.Format("Üretim Girişi Ekledi. İş Emri No: {0} Operasyon Id: {1} Miktar: {2} Tarih: {3:dd.MM.yyyy}", isEmir.No, urunAgacIsemirleri.Id, uretilenMiktar, tarih);
                            // Called before Commit, on the same context as the entry.
                            Utilities.Erp.LogEkle(logKodu, logAciklama, 9, 1, urunAgacIsemirleri.Id, false, false, true, authResult.User, authResult.Company.SirketKodu, authResult.Erp);

                            // Transaction'ı commit et
                            transaction.Commit();
                        }
                        else
                        {
                            // Seri kaydı olmayan akış: tek kayıt
                            UrunAgacIsemirleriOperasyonlariUretimleri yeniKayit = new UrunAgacIsemirleriOperasyonlariUretimleri();
                            // Without serials, one record holds the whole quantity.
                            yeniKayit.TamamlananMiktar = uretilenMiktar;
                            // Stamped with the company code, as in the serial path.
                            yeniKayit.SirketKodu = sirketKodu;
                            // Uses the request date, or the current time when the request had
                            // none.
                            yeniKayit.Tarih = tarih;
                            // Preparation time is stored once, not multiplied by the quantity.
                            yeniKayit.HazirlikSuresiDk = hazirlikSuresiDk;
                            // The request's description is used here, with null stored as an empty
                            // string.
                            yeniKayit.Aciklama = request.Aciklama ?? "";
                            // The subcontract flag is copied from the operation.
                            yeniKayit.Fason = urunAgacIsemirleri.Fason;
                            // GercekSure is treated as time per unit. For example, 2.5 minutes × 4
                            // units stores 10.
                            yeniKayit.GercekSureDk = gercekSuresiDk * uretilenMiktar;
                            // The machine id comes from the request.
                            yeniKayit.MakineTezgahId = makineTezgahId;
                            // The operation definition id is copied from the work-order operation.
                            yeniKayit.OperasyonId = urunAgacIsemirleri.OperasyonId;
                            // The responsible person id comes from the request.
                            yeniKayit.PersonelId = sorumluPersonelId;
                            // The tree id is copied from the work-order operation.
                            yeniKayit.UrunAgaciId = urunAgacIsemirleri.UrunAgaciId;
                            // The work-order id is what the quantity totals filter on.
                            yeniKayit.UrunAgaciIsEmriId = urunAgacIsemirleri.UrunAgaciIsEmriId;
                            // The work-order operation id ties this record to its operation.
                            yeniKayit.UrunAgacIsemirleriOperasyonId = urunAgacIsemirleri.Id;
                            // An unauthenticated user object gives 0 as the user id.
                            yeniKayit.KullaniciId = authResult.User?.ID ?? 0;
                            // The request's scrap quantity is kept only on this path.
                            yeniKayit.FireMiktari = fireMiktari;
                            // The scrap reason is copied from the request.
                            yeniKayit.FireNedeni = fireNedeni;
                            // This path is reached only for materials without serial tracking, so
                            // the value stored here is 0.
                            yeniKayit.TSSeriNoId = olusanSeriAdayiId;

                            // SARF FİŞİ OLUŞTUR (üretilen miktar kadar sarf düşülür)
                            int sarfFisId = UretimGoreviHelper.SarfFisiOlustur(
                                erp, authResult, sirketKodu, isEmir, urunAgacIsemirleri, 
                                uretilenMiktar, null, tarih, sarfDagilimiMalzemeSeriIdlerByMalzemeId);
                            // As in the serial path, a non-positive document id aborts the entry
                            // and rolls everything back.
                            if (sarfFisId <= 0)
                                throw new Exception("Sarf fişi oluşturulamadı.");

                            // FİRE FİŞİ OLUŞTUR (fire miktarı varsa)
                            int fireFisId = 0;
                            // A scrap document is requested only for a positive scrap quantity.
                            if (yeniKayit.FireMiktari > 0)
                            {
                                // Receives the scrap quantity, the reason and the entry date. When
                                // this call is skipped, fireFisId stays 0.
                                fireFisId = UretimGoreviHelper.FireFisiOlustur(
                                    erp, authResult, sirketKodu, isEmir, urunAgacIsemirleri, 
                                    yeniKayit.FireMiktari.GetValueOrDefault(), yeniKayit.FireNedeni, tarih);
                            }

                            // The document ids are set before the record is added, so a single
                            // save stores them.
                            yeniKayit.OlusanSarfFisiId = sarfFisId;
                            // Stays 0 when there was no scrap.
                            yeniKayit.OlusanFireFisId = fireFisId; // 0 veya 0'dan büyük olabilir

                            // The record is added only after both documents exist.
                            erp.UrunAgacIsemirleriOperasyonlariUretimleri.Add(yeniKayit);

                            // The record is saved before the end-of-chain helper runs, so the
                            // helper's queries can see the new completed quantity.
                            erp.SaveChanges();

                            // Son operasyon kontrolü - Tamamlananları Fiile Dönüştür
                            UretimGoreviHelper.SonOperasyonIseUretimdenGirisYap(erp, authResult, sirketKodu, urunAgacIsemirleri, tarih);

                            // Saves whatever the helper added to the context.
                            erp.SaveChanges();

                            // Log oluştur
                            string logKodu = string.Format("Üretim Girişi Ekledi. İş Emri No: {0} Operasyon Id: {1} Miktar: {2}", isEmir.No, urunAgacIsemirleri.Id, uretilenMiktar);
                            // Same text as the log code with the entry date added.
                            string logAciklama = string.Format("Üretim Girişi Ekledi. İş Emri No: {0} Operasyon Id: {1} Miktar: {2} Tarih: {3:dd.MM.yyyy}", isEmir.No, urunAgacIsemirleri.Id, uretilenMiktar, tarih);
                            // Logged before Commit, in the same way as the serial path.
                            Utilities.Erp.LogEkle(logKodu, logAciklama, 9, 1, urunAgacIsemirleri.Id, false, false, true, authResult.User, authResult.Company.SirketKodu, authResult.Erp);

                            // Transaction'ı commit et
                            transaction.Commit();
                        }
                        // Reached only after one of the two branches has committed.
                        return Ok();
                    }
                    catch (Exception ex)
                    {
                        // Hata durumunda transaction'ı geri al
                        try { transaction.Rollback(); } catch { }
                        // Logs the operation id, the quantity and the company with the exception.
                        // request is non-null here, but the null-conditional guards the
                        // interpolation.
                        UretimLogHelper.LogError("PostUrunAgacIsEmirOperasyonUretimGirisi", $"OperasyonId={request?.UrunAgacIsEmriOperasyonId}, Miktar={request?.Miktar}, Sirket={sirketKodu}", ex);
                        // The exception message goes back to the client as a 400 response.
                        return BadRequest("Hata: " + ex.Message);
                    }
                }
            }
        }

        #endregion

        #region IsIstasyonlari

        // GET: api/Uretim/GetAllIsIstasyonlari
        public IHttpActionResult GetAllIsIstasyonlari()
        {
            // Listing stations needs the same authentication and company context as every other
            // action.
            var authResult = Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Returns the authentication failure without touching the database.
            if (!authResult.IsSuccess) return Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed when the listing is done.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The station and depot queries below all run on this context.
                var erp = authResult.Erp;
                // Both the station query and the depot subqueries filter on this code.
                string sirketKodu = authResult.SirketKodu;
                // The user row decides whether the list is limited to a single station.
                var kullanici = authResult.User;

                // Kullanıcının üretim istasyonu var mı kontrol et
                int istasyonId = 0;
                // A null user object makes the property read throw, and the catch turns that into
                // 0, meaning no station limit.
                try { istasyonId = kullanici.UretimIstasyonId ?? 0; } catch { istasyonId = 0; }

                // Eğer kullanıcının üretim istasyonu varsa, sadece onu getir, yoksa tüm istasyonları getir
                var query = erp.IsIstasyonlari.Where(x => x.SirketKodu == sirketKodu && x.Aktif == true);
                // A user bound to a station sees only that station, and only if it is active in
                // this company.
                if (istasyonId > 0)
                {
                    // Narrows the query to the user's station.
                    query = query.Where(x => x.Id == istasyonId);
                }

                // The depot names and ids are looked up by matching AmbarKodu inside the
                // projection, so the whole list is built in one query. A depot code with no
                // matching depot row gives an empty name.
                var data = query
                    .Select(istasyon => new IsIstasyonViewModel
                    {
                        Adi = istasyon.Adi,
                        Id = istasyon.Id,
                        HammaddeTuketimDeposuKodu = istasyon.HammaddeTuketimDeposu,
                        HammaddeTuketimDeposuAdi = erp.MalzemeAmbarlari.Where(x => x.AmbarKodu == istasyon.HammaddeTuketimDeposu && x.SirketKodu == sirketKodu).Select(x => x.Adi).FirstOrDefault() ?? "",
                        HammaddeTuketimDeposuId = erp.MalzemeAmbarlari.Where(x => x.AmbarKodu == istasyon.HammaddeTuketimDeposu && x.SirketKodu == sirketKodu).Select(x => x.ID).FirstOrDefault(),
                        UretimdenCikisDeposuKodu = istasyon.UretimdenCikisDeposu,
                        UretimdenCikisDeposuAdi = erp.MalzemeAmbarlari.Where(x => x.AmbarKodu == istasyon.UretimdenCikisDeposu && x.SirketKodu == sirketKodu).Select(x => x.Adi).FirstOrDefault() ?? "",
                        UretimdenCikisDeposuId = erp.MalzemeAmbarlari.Where(x => x.AmbarKodu == istasyon.UretimdenCikisDeposu && x.SirketKodu == sirketKodu).Select(x => x.ID).FirstOrDefault()
                    })
                    .ToList();

                // An empty list is returned as-is when no active station matches.
                return Ok(data);
            }
        }

        #endregion

        #region Makineler

        // GET: api/Uretim/GetAllMakineler
        public IHttpActionResult GetAllMakineler(int istasyonid = 0)
        {
            // Listing machines authenticates the same way as the other actions.
            var authResult = Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Returns the authentication failure unchanged.
            if (!authResult.IsSuccess) return Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed at the end of the call.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The machine query runs on this context.
                var erp = authResult.Erp;
                // Only machines of this company are listed.
                string sirketKodu = authResult.SirketKodu;

                // Kullanıcı bilgilerini al
                int kullaniciDepartmanId = authResult.User?.DepartmanId ?? 0;
                string departmanKodu = "";
                
                // Kullanıcının departmanını bul
                if (kullaniciDepartmanId > 0)
                {
                    // The department is read from the ErpSistem context, not from erp, and is
                    // matched by the user's DepartmanId and company code.
                    var departmanKayit = authResult.ErpSistem.PersonelDepertman.FirstOrDefault(x => x.ID == kullaniciDepartmanId && x.SirketKodu == sirketKodu);
                    // A missing department or a null Kodu gives an empty code, which disables the
                    // department filter below. Otherwise the code is trimmed before comparing.
                    departmanKodu = departmanKayit?.Kodu is string depKodu ? depKodu.Trim() : "";
                }

                // Sadece bu şirketteki aktif makineleri getir
                var query = erp.Makineler.Where(m => m.SirketKodu == sirketKodu && m.Aktif == true);
                
                // Sadece kullanıcının departmanındaki makineleri getir
                if (!string.IsNullOrEmpty(departmanKodu))
                {
                    // Matches the machine's Bolumu exactly against the trimmed department code.
                    // Users without a department see all active machines of the company.
                    query = query.Where(m => m.Bolumu == departmanKodu);
                }

                // Sorted by name. A null Bolumu is returned as an empty string.
                var data = query
                    .OrderBy(makine => makine.Adi)
                    .Select(makine => new MakineViewModel
                    {
                        Id = makine.Id,
                        Kodu = makine.Kodu,
                        Adi = makine.Adi,
                        Bolumu = makine.Bolumu ?? "",
                    })
                    .ToList();

                // Returns the machines as a list of MakineViewModel.
                return Ok(data);
            }
        }

        #endregion

        #region Durum Güncelle
        
        // GET: api/Uretim/GetUrunAgacIsEmirOperasyonDurumDegistir?id=1&durum=
        public IHttpActionResult GetUrunAgacIsEmirOperasyonDurumDegistir(int id, int durum)
        {
            // Status changes authenticate the same way as the other actions.
            var authResult = Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Returns the authentication failure unchanged.
            if (!authResult.IsSuccess) return Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed at the end of the call.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The operation row is changed and saved through this context.
                var erp = authResult.Erp;
                // The operation is looked up only within this company.
                string sirketKodu = authResult.SirketKodu;

                // The operation must belong to the caller's company; otherwise the request is
                // rejected.
                UrunAgacIsemirleriOperasyonlari operasyon = erp.UrunAgacIsemirleriOperasyonlari.Where(x => x.Id == id && x.SirketKodu == sirketKodu).FirstOrDefault();
                // Returns 400 when the operation id does not exist for this company.
                if (operasyon == null)
                    return BadRequest("İş Emri Operasyonu bulunamadı.");

                // The user's full name is recorded as both the starter and the completer. A null
                // User makes this line throw.
                string KullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                // The same value is stored in the DurumDegistiren, Baslatan and Tamamlayan fields
                // below.
                string KullaniciAdi = KullaniciAdiSoyadi;

                // Durum: Tamamlandı olarak işaretlenecekse, önce operasyonel üretim girişi yapılmış olmalı
                if (durum == 2)
                {
                    // Önce "Üretim Başlatıldı" yapılmış mı kontrol et
                    
                    if (operasyon.Durum == 0)
                    {
                        // Completion (durum 2) is refused while the operation's stored Durum is
                        // still 0.
                        return BadRequest("Üretim operasyonu başlatılmadı. Lütfen önce başlatın.");
                    }

                    // Operasyonel üretim girişi kontrolü
                    decimal tamamlananMiktar = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                        .Where(x => x.UrunAgacIsemirleriOperasyonId == operasyon.Id && x.UrunAgaciIsEmriId == operasyon.UrunAgaciIsEmriId
                            && (x.SirketKodu == sirketKodu || x.SirketKodu == null || x.SirketKodu == ""))
                        .Sum(x => x.TamamlananMiktar) ?? 0;
                    
                    // Completion also needs at least some recorded output. The sum counts records
                    // with a null or empty company code, the same way as the entry method.
                    if (tamamlananMiktar <= 0)
                    {
                        // The message tells the client which endpoint records production before
                        // completing.
                        return BadRequest("Operasyon tamamlanmadan önce operasyonel üretim girişi yapılmalıdır. PostUrunAgacIsEmirOperasyonUretimGirisi endpoint'ini kullanın.");
                    }
                }

                // Üretim durumu 1 ise ve operasyon henüz başlamadıysa, Üretimin Başlatıldığı Bilgisi Log olarak atılacak
                if (durum == 1 && operasyon.Durum == 0)
                {
                    // The start log is written only on the first move from 0 to 1. Repeated start
                    // requests skip it.
                    UretimGoreviHelper.LogtxtUretimiBaslatti(operasyon, KullaniciAdiSoyadi);
                }

                // Any other durum value, for example 0 or 3, is stored as given, with the text
                // "Belirsiz".
                operasyon.Durum = durum;
                // 1 gives "Üretim Başladı.", 2 gives "Üretim Tamamlandı.", and anything else gives
                // "Belirsiz".
                operasyon.DurumYazi = durum == 1 ? "Üretim Başladı." : durum == 2 ? "Üretim Tamamlandı." : "Belirsiz";
                // The change time uses the server's local clock.
                operasyon.DurumDegismeZamani = DateTime.Now;
                // The user's full name is stored as the one who made the change.
                operasyon.DurumDegistiren = KullaniciAdi;

                // Üretim durumu 1 ise, Operasyonun Baslandı kolonu 1 olarak atılacak
                if (durum == 1)
                {
                    // Every durum 1 request overwrites BaslamaZamani, even when the operation was
                    // already started.
                    operasyon.BaslamaZamani = DateTime.Now;
                    // Başlangıç zamanı, operasyon ekranındaki üretime basılma zamanıdır
                    operasyon.Baslandi = true;
                    // The starter is overwritten on each start request, in the same way as the
                    // start time.
                    operasyon.Baslatan = KullaniciAdi;
                }

                // Üretim durumu 2 ise, Operasyonun Tamamlandı kolonu 1 olarak atılacak
                else if (durum == 2)
                {
                    // The completion log is written before the completion fields are set.
                    UretimGoreviHelper.LogtxtUretimiTamamlandi(operasyon, KullaniciAdiSoyadi);

                    // Like the start time, the completion time is overwritten on each completion
                    // request.
                    operasyon.TamamlanmaZamani = DateTime.Now;
                    // Bitiş zamanı, operasyon ekranındaki üretim tamamlandıya basılma zamanıdır
                    operasyon.Tamamlandi = true;
                    // The completer is overwritten on each completion request.
                    operasyon.Tamamlayan = KullaniciAdi;

                    // Son operasyon kontrolü - Tamamlananları Fiile Dönüştür
                    UretimGoreviHelper.SonOperasyonIseUretimdenGirisYap(erp, authResult, sirketKodu, operasyon, DateTime.Now);
                }
                // One save stores the status fields and whatever SonOperasyonIseUretimdenGirisYap
                // added, with no explicit transaction.
                erp.SaveChanges();

                // Code and description carry the same text: the operation id and the new status
                // text.
                string logKodu = string.Format("Üretim Operasyon Durumu Değiştirdi. Operasyon Id: {0} Durum: {1}", operasyon.Id, operasyon.DurumYazi);
                string logAciklama = string.Format("Üretim Operasyon Durumu Değiştirdi. Operasyon Id: {0} Durum: {1}", operasyon.Id, operasyon.DurumYazi);
                // Written after the save, so a failing save leaves no log entry.
                Utilities.Erp.LogEkle(logKodu, logAciklama, 9, 1, operasyon.Id, false, true, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);

                // Returns 200 with no body.
                return Ok();
            }

        }

        #endregion

        #region Seri Seçim

        // GET: api/Uretim/GetSarfdanSeriSecimOperasyonId
        public IHttpActionResult GetSarfdanSeriSecimOperasyonId(int operasyonId)
        {
            // This action also authenticates the same way as the others.
            var authResult = Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Returns the authentication failure unchanged.
            if (!authResult.IsSuccess) return Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed at the end of the call.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // All serial and depot queries here run on this context.
                var erp = authResult.Erp;
                // The operation, the materials, the depots and the serials are all limited to this
                // company.
                string sirketKodu = authResult.SirketKodu;

                // The operation is looked up only within this company.
                var operasyon = erp.UrunAgacIsemirleriOperasyonlari.FirstOrDefault(x =>
                    x.Id == operasyonId && x.SirketKodu == sirketKodu);
                // Returns 400 when the operation id does not exist for this company.
                if (operasyon == null)
                    return BadRequest("Operasyon bulunamadı.");

                // Bu operasyonda tüketilen SERİ TAKİPLİ malzemeleri bulup,
                // istasyon depo mantığı ile bu depolarda stok gözüken serileri döndür.

                // 1) Operasyonun iş emri detaylarından malzeme listesi
                var agacDetaylari = erp.UrunAgacIsemirDetaylari
                    .Join(erp.Malzemeler, d => d.MalzemeId, m => (int?)m.MalzemeId, (d, m) => new { d, m })
                    .Where(x => x.d.UrunAgaciIsEmriId == operasyon.UrunAgaciIsEmriId
                                && x.d.TuketimOperasyonId == operasyon.OperasyonId
                                && x.d.MalzemeId.HasValue
                                && x.m.SirketKodu == sirketKodu
                                && (x.m.TeknikServisTakipli == true || x.m.SeriNoZorunlu == true))
                    .Select(x => new
                    {
                        MalzemeId = x.d.MalzemeId.Value,
                        MalzemeKodu = x.m.Kodu,
                        MalzemeAdi = x.m.Adi,
                        AmbarKodu = x.d.AmbarKodu
                    })
                    .ToList();

                // The query above takes the work-order detail rows whose TuketimOperasyonId is
                // this operation's OperasyonId and keeps only serial-tracked materials. This
                // groups them per material and collects the distinct non-blank depot codes named
                // on the details.
                var aday = agacDetaylari
                    .GroupBy(x => new { x.MalzemeId, x.MalzemeKodu, x.MalzemeAdi })
                    .Select(g => new
                    {
                        MalzemeId = g.Key.MalzemeId,
                        MalzemeKodu = g.Key.MalzemeKodu,
                        MalzemeAdi = g.Key.MalzemeAdi,
                        AdayAmbarKodlari = g.Select(x => x.AmbarKodu).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().ToList()
                    })
                    .ToList();

                // When no serial-tracked consumption is found, one material is tried as a
                // fallback. This fallback material is added without checking its serial-tracking
                // flags.
                if (!aday.Any())
                {
                    // Son çare fallback:
                    // - Önce operasyonun ürün ağacındaki ana malzeme
                    // - Sonra iş emrindeki malzeme
                    var fallbackMalzemeId = 0;

                    // The fallback first tries the tree's main material.
                    if (operasyon.UrunAgaciId.HasValue)
                    {
                        // Selects only AnaMalzemeId. The result is null both when no tree row
                        // exists and when the tree has no main material.
                        var urunAgaci = erp.UrunAgaclari.Where(x => x.Id == operasyon.UrunAgaciId.Value && x.SirketKodu == sirketKodu).Select(x => x.AnaMalzemeId).FirstOrDefault();
                        // A tree without a main material leaves fallbackMalzemeId at 0.
                        if (urunAgaci != null) fallbackMalzemeId = urunAgaci.Value;
                    }
                    // When the tree gave no main material, the fallback uses the work order's own
                    // material.
                    if (fallbackMalzemeId <= 0)
                    {
                        // Selects the work order's MalzemeId under this company.
                        var isEmri = erp.UrunAgacIsemirleri.Where(x => x.Id == operasyon.UrunAgaciIsEmriId && x.SirketKodu == sirketKodu).Select(x => x.MalzemeId).FirstOrDefault();
                        // A null MalzemeId leaves fallbackMalzemeId at 0.
                        if (isEmri.HasValue) fallbackMalzemeId = isEmri.Value;
                    }

                    // When both fallbacks give nothing, aday stays empty and the response is an
                    // empty list.
                    if (fallbackMalzemeId > 0)
                    {
                        // The fallback material must exist under this company.
                        var m = erp.Malzemeler.Where(x => x.MalzemeId == fallbackMalzemeId && x.SirketKodu == sirketKodu).FirstOrDefault();
                        // A missing material row adds nothing.
                        if (m != null)
                        {
                            // This anonymous object has the same property names, types and order
                            // as the one built above, so C# treats it as the same type and it can
                            // be added to that list.
                            aday.Add(new { MalzemeId = m.MalzemeId, MalzemeKodu = m.Kodu, MalzemeAdi = m.Adi, AdayAmbarKodlari = new List<string>() });
                        }
                    }
                }

                // 2) İstasyon hammadde deposunu al (boşsa rehberden ilk ambar fallback)
                string hammaddeDepo = erp.IsIstasyonlari.Where(x => x.Id == operasyon.PlanlananIstasyonId && x.SirketKodu == sirketKodu)
                    .Select(x => x.HammaddeTuketimDeposu).FirstOrDefault();
                // The depot with RehberSira 1 is the last resort. This lookup and the station's
                // raw-material depot above are read once and used for every material.
                string fallbackAmbar = erp.MalzemeAmbarlari.Where(a => a.SirketKodu == sirketKodu && a.RehberSira == 1)
                    .Select(a => a.AmbarKodu).FirstOrDefault();

                // One entry per candidate material is added below.
                var data = new List<OperasyonSeriAdayViewModel>();

                // Each material gets its own depot choice and serial list.
                foreach (var x in aday)
                {
                    // Ambar seçimi: detaydan tek bir tanımlı ambar geliyorsa onu kullan, yoksa istasyon deposu veya rehberdeki ilk ambar
                    string efektifAmbarKodu = null;
                    // Guards against a null depot list, although both places that build aday
                    // always supply a list.
                    var adayAmbarKodlari = (x.AdayAmbarKodlari ?? new List<string>());
                    // Detaydaki ambar kodlarından tanımlı olanları al
                    var gecerliAmbarKodlari = new List<string>();
                    // Depot codes from the detail rows are kept only if a depot row with that code
                    // exists for this company.
                    if (adayAmbarKodlari.Any())
                    {
                        // Keeps only the codes that have a depot row for this company.
                        gecerliAmbarKodlari = erp.MalzemeAmbarlari
                            .Where(a => a.SirketKodu == sirketKodu && adayAmbarKodlari.Contains(a.AmbarKodu))
                            .Select(a => a.AmbarKodu)
                            .Distinct()
                            .ToList();
                    }

                    // Exactly one valid depot is used directly. With none, or with two or more,
                    // the code falls back to the station depot and then to the RehberSira 1 depot.
                    if (gecerliAmbarKodlari.Count == 1)
                    {
                        // The single valid depot becomes the effective depot.
                        efektifAmbarKodu = gecerliAmbarKodlari[0];
                    }

                    // Eğer hala boşsa, depo veya fallback kullan
                    if (string.IsNullOrWhiteSpace(efektifAmbarKodu))
                    {
                        // A blank station depot falls through to the RehberSira 1 depot, which may
                        // itself be null.
                        efektifAmbarKodu = !string.IsNullOrWhiteSpace(hammaddeDepo) ? hammaddeDepo : fallbackAmbar;
                    }

                    // Teknik servis seri listesi
                    var seriler = erp.TeknikServisMalzemeler
                        .Where(s =>
                            s.SirketKodu == sirketKodu &&
                            s.MalzemeId == x.MalzemeId);

                    // Ambar bazlı seri filtreleme - sadece giriş ambarında stokta olanları al
                    if (!string.IsNullOrWhiteSpace(efektifAmbarKodu))
                    {
                        // Her seri için giriş/çıkış hareketlerinden net stok kontrolü
                        var stokluSeriIdler = erp.BelgeDetaySeriler
                            .Where(s =>
                                s.SirketKodu == sirketKodu &&
                                s.AmbarKodu == efektifAmbarKodu &&
                                s.MalzemeId == x.MalzemeId &&
                                s.MalzemeSeriId != null)
                            .GroupBy(s => s.MalzemeSeriId.Value)
                            .Where(g => (g.Sum(s => (decimal?)(s.GirisCikisKodu * 1)) ?? 0) > 0)
                            .Select(g => g.Key);

                        // A serial is kept only when its GirisCikisKodu values in this depot sum
                        // to a positive number. Movements that sum to 0 or less drop it. When no
                        // depot could be chosen, every serial of the material is returned.
                        seriler = seriler.Where(s => stokluSeriIdler.Contains(s.Id));
                    }

                    // Sorted by Id, so older serial rows come first.
                    var seriList = seriler
                        .OrderBy(s => s.Id)
                        .Select(s => new OperasyonSeriItemViewModel
                        {
                            Id = s.Id,
                            Kodu = s.Kodu,
                            SeriNo = s.SeriNo,
                            SeriNo2 = s.SeriNo2,
                            SeriNo3 = s.SeriNo3,
                            Adi = s.Adi,
                            Tarih = s.Tarih
                        }).ToList();

                    // A material with no serial in stock is still returned, with an empty Seriler
                    // list.
                    data.Add(new OperasyonSeriAdayViewModel
                    {
                        MalzemeId = x.MalzemeId,
                        MalzemeKodu = x.MalzemeKodu,
                        MalzemeAdi = x.MalzemeAdi,
                        Seriler = seriList
                    });
                }

                // Returns the per-material candidate lists.
                return Ok(data);
            }
        }

        // GET: api/Uretim/GetSeriNoByOperasyonId
        public IHttpActionResult GetSeriNoByOperasyonId(int operasyonId)
        {
            // This action also authenticates the same way as the others.
            var authResult = Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Returns the authentication failure unchanged.
            if (!authResult.IsSuccess) return Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // All queries here run on this context.
                var erp = authResult.Erp;
                // The operation, the tree, the material and the serials are all limited to this
                // company.
                string sirketKodu = authResult.SirketKodu;

                // The operation is looked up only within this company.
                var operasyon = erp.UrunAgacIsemirleriOperasyonlari
                    .FirstOrDefault(x => x.Id == operasyonId && x.SirketKodu == sirketKodu);
                // Returns 400 when the operation id does not exist for this company.
                if (operasyon == null)
                    return BadRequest("Operasyon bulunamadı.");

                // Without a tree there is neither a serial behaviour nor a main material to list
                // serials for.
                if (!operasyon.UrunAgaciId.HasValue)
                    return BadRequest("Operasyona bağlı ürün ağacı bulunamadı.");

                // Ana malzeme bilgisine ilgili Ürün Ağacı üzerinden ulaşılıyor
                var agacBilgisi = erp.UrunAgaclari
                    .Where(x => x.Id == operasyon.UrunAgaciId.Value && x.SirketKodu == sirketKodu)
                    .Select(x => new { x.UretimSeriDavranimi, x.AnaMalzemeId })
                    .FirstOrDefault();

                // Returns 400 when the tree row is missing for this company.
                if (agacBilgisi == null)
                    return BadRequest("Ürün ağacı bulunamadı.");

                // A null behaviour counts as 0 and is rejected on the next line.
                int uretimSeriDavranimi = agacBilgisi.UretimSeriDavranimi ?? 0;
                // Only behaviour 1 lists selectable serials, matching the entry method, where only
                // behaviour 1 reads BakimTsMalzemeIds.
                if (uretimSeriDavranimi != 1)
                    return BadRequest("Bu endpoint sadece ÜretimSeriDavranımı = 1 (çoklu seçim) olan operasyonlar içindir.");

                // The main material id must be present and positive.
                if (!agacBilgisi.AnaMalzemeId.HasValue || agacBilgisi.AnaMalzemeId.Value <= 0)
                    return BadRequest("Ürün ağacı ana malzemesi bulunamadı.");

                // Every serial query below is limited to this material.
                int anaMalzemeId = agacBilgisi.AnaMalzemeId.Value;

                // Malzeme bilgisi + seri takipli kontrolü
                var malzeme = erp.Malzemeler.FirstOrDefault(m => m.MalzemeId == anaMalzemeId && m.SirketKodu == sirketKodu);
                // Returns 400 when the main material has no row under this company.
                if (malzeme == null)
                    return BadRequest("Malzeme bulunamadı.");

                // The same tracking rule as in the entry method: either flag being true marks the
                // material as serial-tracked.
                bool teknikServisTakipli = (malzeme.TeknikServisTakipli.GetValueOrDefault() || malzeme.SeriNoZorunlu.GetValueOrDefault());

                // Materials without serial tracking have no serials to list.
                if (!teknikServisTakipli)
                    return BadRequest("Bu malzeme seri takipli değil.");

                // Follows the entry method's SiraNo rule: a null SiraNo counts as a first
                // operation.
                int mevcutSiraNo = operasyon.SiraNo ?? 0;
                // Filled by one of the two branches below, then filtered and ordered.
                List<int> kullanilabilirSeriIdler = new List<int>();

                // A later operation offers the serials recorded by its predecessor. A first
                // operation offers the main material's serial rows that have no BelgeDetaySeriler
                // movement at all. If no predecessor with SiraNo - 1 is found, the list stays
                // empty.
                if (mevcutSiraNo > 1)
                {
                    // Önceki operasyonu bul
                    UrunAgacIsemirleriOperasyonlari oncekiOperasyon = erp.UrunAgacIsemirleriOperasyonlari.FirstOrDefault(x =>
                        x.UrunAgaciIsEmriId == operasyon.UrunAgaciIsEmriId &&
                        x.SiraNo == (mevcutSiraNo - 1) &&
                        x.SirketKodu == sirketKodu);

                    // When the predecessor is missing, nothing is offered.
                    if (oncekiOperasyon != null)
                    {
                        // Önceki operasyonda girilen üretimlerde işlenen seri ID'lerini al
                        var oncekiGirilenSeriler = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                            .Where(u =>
                                u.UrunAgacIsemirleriOperasyonId == oncekiOperasyon.Id &&
                                u.UrunAgaciIsEmriId == operasyon.UrunAgaciIsEmriId &&
                                u.SirketKodu == sirketKodu &&
                                u.TSSeriNoId != null)
                            .OrderBy(u => u.Tarih).ThenBy(u => u.Id)
                            .Select(u => u.TSSeriNoId.Value)
                            .ToList();

                        // Devredilmiş seriler = Önceki operasyonda işlenen seriler
                        var seenSet = new HashSet<int>();
                        // HashSet.Add returns false for an id already seen, so only the first
                        // occurrence is kept, in Tarih-then-Id order.
                        foreach (var id in oncekiGirilenSeriler)
                        {
                            // Only ids not seen before pass.
                            if (seenSet.Add(id))
                            {
                                // Appended in first-seen order, which decides the order of the
                                // final response.
                                kullanilabilirSeriIdler.Add(id);
                            }
                        }
                    }
                }
                else
                {
                    // İlk operasyon - hareketi olmayan teknik servis serileri
                    var hareketliSeriIdler = erp.BelgeDetaySeriler
                        .Where(x => 
                            x.SirketKodu == sirketKodu && 
                            x.MalzemeId == anaMalzemeId && 
                            x.MalzemeSeriId != null)
                        .Select(x => x.MalzemeSeriId.Value)
                        .Distinct()
                        .ToList();

                    // Teknik servisten gelen seriler
                    kullanilabilirSeriIdler = erp.TeknikServisMalzemeler
                        .Where(x =>
                            x.SirketKodu == sirketKodu &&
                            x.MalzemeId == anaMalzemeId &&
                            !hareketliSeriIdler.Contains(x.Id))
                        .OrderBy(x => x.Id)
                        .Select(x => x.Id)
                        .ToList();
                }

                // Bu operasyonda kullanılan serileri filtrele
                if (kullanilabilirSeriIdler.Any())
                {
                    // Serials this operation has already recorded are removed, so the same serial
                    // cannot be offered twice.
                    var kullanilanSeriIdler = erp.UrunAgacIsemirleriOperasyonlariUretimleri
                        .Where(u =>
                            u.UrunAgacIsemirleriOperasyonId == operasyon.Id &&
                            u.UrunAgaciIsEmriId == operasyon.UrunAgaciIsEmriId &&
                            u.SirketKodu == sirketKodu &&
                            u.TSSeriNoId != null)
                        .Select(u => u.TSSeriNoId.Value)
                        .ToList();

                    // The set makes each membership test constant-time.
                    var kullanilanSet = new HashSet<int>(kullanilanSeriIdler);
                    // Keeps the carried order while removing the serials already recorded.
                    kullanilabilirSeriIdler = kullanilabilirSeriIdler.Where(id => !kullanilanSet.Contains(id)).ToList();
                }

                // Sıralama: kullanilabilirSeriIdler sırası korunur
                var indexMap = new Dictionary<int, int>();
                // Maps each serial id to its position. The database query below does not return
                // rows in list order, so the rows are reordered by this map.
                for (int i = 0; i < kullanilabilirSeriIdler.Count; i++)
                {
                    // Ids are unique at this point, so no position is overwritten.
                    indexMap[kullanilabilirSeriIdler[i]] = i;
                }

                // Starts empty, which is what is returned when no serial is available.
                var seriList = new List<OperasyonSeriItemViewModel>();
                // The database is queried only when there are ids to fetch.
                if (kullanilabilirSeriIdler.Any())
                {
                    // The rows are brought into memory first, and the sort then uses indexMap. For
                    // example, ids [14,9,12] come back ordered 14, 9, 12 whatever order the
                    // database returns them in.
                    seriList = erp.TeknikServisMalzemeler
                        .Where(x => x.SirketKodu == sirketKodu && x.MalzemeId == anaMalzemeId && kullanilabilirSeriIdler.Contains(x.Id))
                        .Select(x => new OperasyonSeriItemViewModel
                        {
                            Id = x.Id,
                            Kodu = x.Kodu,
                            SeriNo = x.SeriNo,
                            SeriNo2 = x.SeriNo2,
                            SeriNo3 = x.SeriNo3,
                            Adi = x.Adi,
                            Tarih = x.Tarih
                        })
                        .ToList()
                        // kullanilabilirSeriIdler sırasına göre sırala
                        .OrderBy(x => indexMap.ContainsKey(x.Id) ? indexMap[x.Id] : int.MaxValue)
                        .ToList();
                }
                else
                {
                    // No available serial gives an empty list.
                    seriList = new List<OperasyonSeriItemViewModel>();
                }

                // Returns the ordered serial list, possibly empty.
                return Ok(seriList);
            }
        }

        #endregion
    }
}
