/*
 * Serves a company's bank accounts and bank slips over Web API. Get lists the accounts and
 * rebuilds each account's ledger and currency balances from its movements, then checks the result
 * against the stored live balance. GetBankaHareketiById loads a slip and its movement in the same
 * shape that BankaFisiKaydet accepts. BankaFisiKaydet creates or rewrites a slip inside one
 * transaction, replacing its bank movement and the counter-account (cari) movement linked to it.
 * Every action first calls AuthenticationHelper.AuthenticateAndSetupDatabase and stops with its
 * error response on failure. The two slip actions share a link rule: the cari movement type is the
 * slip type plus 70.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Banka;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Holds no fields, so the actions share no state; each one gets its contexts from
    /// authentication and disposes them through nested using blocks.
    /// </summary>
    public class BankaHesaplariController : ApiController
    {
        /// <summary>
        /// Builds the list in two stages: one projected query for all of the company's accounts,
        /// then one movement query per account to compute balances in memory.
        /// </summary>
        public IHttpActionResult Get()
        {
            // Authentication also sets up authResult.Erp, authResult.ErpSistem and
            // authResult.Company, and the code below depends on all three, so the failure return
            // must stay ahead of it.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            {
                using (authResult.Erp)
                {
                    // SelectMany over DefaultIfEmpty acts as a left join, so an account with no
                    // matching currency row still appears, with DovizturuSozel set to "". TurAdi
                    // maps HesapTuru 0 to 6 onto fixed labels and any other value onto "". The
                    // note, cheque and guarantee sums are correlated subqueries, and a null Tutar
                    // counts as 0.
                    var banka = authResult.Erp.BankaHesaplari
                   .Where(bankhesap => bankhesap.SirketKodu == authResult.Company.SirketKodu)
                   .SelectMany(bankhesap => authResult.Erp.Dovizturleri
                       .Where(doviz => doviz.DovizTuru == bankhesap.DovizTuru)
                       .DefaultIfEmpty(),
                       (bankhesap, doviz) => new { bankhesap, doviz }
                   )
                   .OrderBy(h => h.bankhesap.ID)
                   .Select(h => new
                   {
                       BankaId = h.bankhesap.BankaId,
                       Aktif = h.bankhesap.Aktif,
                       HesapAdi = h.bankhesap.HesapAdi,
                       DovizTuru = h.bankhesap.DovizTuru,
                       HesapKodu = h.bankhesap.HesapKodu,
                       HesapNo = h.bankhesap.HesapNo,
                       HesapTuru = h.bankhesap.HesapTuru,
                       Iban = h.bankhesap.Iban,
                       Il = h.bankhesap.Il,
                       Ilce = h.bankhesap.Ilce,
                       KrediLimiti = h.bankhesap.KrediLimiti,
                       Sube = h.bankhesap.Sube,
                       SubeKodu = h.bankhesap.SubeKodu,
                       TeminatTutari = h.bankhesap.TeminatTutari,
                       ID = h.bankhesap.ID,
                       OzelKodu = h.bankhesap.OzelKodu,
                       DovizturuSozel = h.doviz != null ? h.doviz.MerkezBankasıKodu : "",
                       TurAdi = h.bankhesap.HesapTuru == 0 ? "Ticari Hesap" : 1 == h.bankhesap.HesapTuru ? "Kredi Hesabı" : 2 == h.bankhesap.HesapTuru ? "Kredi Kartına Bağlı Hesabı" : 3 == h.bankhesap.HesapTuru ? "Visa Blokaj Hesabı" : 4 == h.bankhesap.HesapTuru ? "Çek Tahsil Hesabı" : 5 == h.bankhesap.HesapTuru ? "Senet Tahsil Hesabı" : 6 == h.bankhesap.HesapTuru ? "Vadeli Hesap" : "",
                       SenetBakiyesi = authResult.Erp.Senetler
                           .Where(s => s.Durumu == 3 || s.Durumu == 2)
                           .Where(s => s.TahsileCikilanBankaHesapId == h.bankhesap.ID)
                           .Sum(s => s.Tutar == null ? (decimal)0 : s.Tutar),
                       CekBakiyesi = authResult.Erp.Cekler
                           .Where(s => s.Durumu == 3 || s.Durumu == 2)
                           .Where(s => s.TahsileCikilanBankaHesapId == h.bankhesap.ID)
                           .Sum(s => s.Tutar == null ? (decimal)0 : s.Tutar),
                       CanliBakiye = h.bankhesap.CanliBakiye == null ? (decimal)0 : h.bankhesap.CanliBakiye,
                       CanliBakiyeTarihi = h.bankhesap.CanliBakiyeTarihi,
                       Teminatlar = authResult.Erp.Teminatlar
                           .Where(t => t.Durumu == 1)
                           .Where(t => t.BankaId == h.bankhesap.ID)
                           .Sum(t => t.Tutar == null ? (decimal)0 : t.Tutar),
                       YetkiKodu = h.bankhesap.YetkiKodu
                   })
               .ToList();

                    // Filled in the same ID order the query produced.
                    List<BankAccountViewModel> returnValue = new List<BankAccountViewModel>();

                    for (int i1 = 0; i1 < banka.Count(); i1++)
                    {
                        BankAccountViewModel bank = new BankAccountViewModel();
                        bank.ID = banka[i1].ID;
                        bank.HesapNo = banka[i1].HesapNo;
                        bank.Adi = banka[i1].HesapAdi;
                        bank.Kodu = banka[i1].HesapKodu;
                        bank.Iban = banka[i1].Iban;
                        bank.TurAdi = banka[i1].TurAdi;
                        bank.HesapTuru = banka[i1].HesapTuru;
                        bank.OzelKodu = banka[i1].OzelKodu;
                        bank.DovizturuSozel = banka[i1].DovizturuSozel;
                        // The projection has already turned a null CanliBakiye into 0, so
                        // GetValueOrDefault only unwraps the nullable here.
                        bank.CanliBakiye = banka[i1].CanliBakiye.GetValueOrDefault();

                        // The query runs when the foreach below enumerates it, so this is one
                        // database round trip per account.
                        var hesapbakiyeler = authResult.Erp.BankaHareketleri
                            .Where(hesapbakiye => hesapbakiye.BankaId == bank.ID);

                        // tutar is the ledger balance in local amounts and tutardoviz the balance
                        // in the account's own currency. Each term sits in its own try block, so
                        // when one field cannot be cast, only that term is skipped and the others
                        // still apply. Example: Borc 100 with DovizTuru 1 adds 100 to both totals;
                        // Alacak 50 with DovizTuru 2 and DovizTutar 40 takes 50 from tutar and 40
                        // from tutardoviz.
                        decimal tutar = 0;
                        decimal tutardoviz = 0;
                        foreach (var bankaBakiye in hesapbakiyeler)
                        {
                            try
                            {
                                tutar += (decimal)bankaBakiye.Borc;
                            }
                            catch
                            {
                            }

                            try
                            {
                                tutar -= (decimal)bankaBakiye.Alacak;
                            }
                            catch
                            {
                            }

                            try
                            {
                                // A commission is deducted only for these four collection movement
                                // types; any other type keeps its commission in the ledger
                                // balance.
                                if (bankaBakiye.Turu == (int)Erp.BankaHareketTuru.CekTahsilEftBekleme
                                    || bankaBakiye.Turu == (int)Erp.BankaHareketTuru.SenetTahsil
                                    || bankaBakiye.Turu == (int)Erp.BankaHareketTuru.CekTahsil
                                    || bankaBakiye.Turu == (int)Erp.BankaHareketTuru.SenetTahsilBekleme)
                                {
                                    tutar -= (decimal)bankaBakiye.Komisyon;
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                // For a foreign-currency row (DovizTuru above 1) the currency
                                // amount is used, otherwise the local Borc. A null DovizTuru makes
                                // the lifted comparison false, so such rows count their local
                                // amount.
                                if (bankaBakiye.Borc > decimal.Zero)
                                {
                                    if ((int?)bankaBakiye.DovizTuru > 1)
                                        tutardoviz += (decimal)bankaBakiye.DovizTutar;
                                    else
                                        tutardoviz += (decimal)bankaBakiye.Borc;
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                // This mirrors the debit branch; a row that has both Borc and
                                // Alacak above zero adds its DovizTutar and then subtracts it, for
                                // a net of zero.
                                if (bankaBakiye.Alacak > decimal.Zero)
                                {
                                    if ((int?)bankaBakiye.DovizTuru > 1)
                                        tutardoviz -= (decimal)bankaBakiye.DovizTutar;
                                    else
                                        tutardoviz -= (decimal)bankaBakiye.Alacak;
                                }
                            }
                            catch
                            {
                            }

                        }

                        // Set only when non-zero, so an account with no net movement keeps the
                        // view model's default TicariBakiye.
                        if (tutar != (decimal)0)
                            bank.TicariBakiye = (decimal)tutar;

                        decimal canliBakiyesi = (decimal)0;
                        try
                        {
                            canliBakiyesi = bank.CanliBakiye;
                        }
                        catch
                        {
                        }

                        string ticarikontrol = "";
                        // The check compares the currency total tutardoviz, not tutar, with the
                        // live balance, and allows ±0.05. Example: 1000.04 against 1000 gives 0.04
                        // and reads "Sorunsuz"; 1000.10 gives 0.10 and is flagged.
                        var xfark = tutardoviz - canliBakiyesi;
                        var xvarsa = false;
                        if (xfark > 0.05M)
                            xvarsa = true;
                        else if (xfark < -0.05M)
                            xvarsa = true;
                        if (!xvarsa)
                        {
                            ticarikontrol = "Sorunsuz. Canlı ve Ticari Bakiye Eşit";
                        }
                        else
                        {
                            ticarikontrol = "Sorun Var. Canlı ve Ticari Bakiye Eşit Değil.";
                        }

                        bank.BakiyeKontrol = ticarikontrol;

                        // As with TicariBakiye, DovizliBakiye is left at its default when the
                        // currency total is zero.
                        if (tutardoviz != (decimal)0)
                            bank.DovizliBakiye = tutardoviz;


                        returnValue.Add(bank);
                    }

                    // Returns an empty list when the company has no accounts.
                    return Ok(returnValue);
                }
            }
        }

        /// <summary>
        /// hareketid is matched against BankaFisleri.ID, so it is a slip ID. The result is shaped
        /// as a BankaFisiKaydetRequest so that a client can edit it and post it straight back to
        /// BankaFisiKaydet.
        /// </summary>
        public IHttpActionResult GetBankaHareketiById(int hareketid)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            {
                using (authResult.Erp)
                {
                    // The SelectMany is an inner join: a slip yields rows only for movements of
                    // its own type and company that point back to it. Missing IDs become 0 and a
                    // missing date becomes DateTime.Now. Vade comes from the cari movement written
                    // by BankaFisiKaydet, found through the slip type plus 70.
                    var fisler = authResult.Erp.BankaFisleri
                        .Where(bankfis => bankfis.ID == hareketid)
                .SelectMany(
                    bankfis => authResult.Erp.BankaHareketleri
                    .Where(bankhar => bankhar.BankaFisId == bankfis.ID && bankhar.SirketKodu == authResult.Company.SirketKodu && bankhar.Turu == bankfis.Turu),
                    (bankfis, bankhar) => new { bankfis, bankhar })
                .Select(s => new BankaFisiKaydetRequest
                {
                    Aciklama = s.bankfis.Aciklama,
                    BankaId = (int)(s.bankfis.BankaId ?? 0),
                    CariId = (int)(s.bankhar.CariId ?? 0),
                    DovizKuru = (decimal)(s.bankhar.DovizKuru ?? (decimal)0),
                    DovizTutar = (decimal)(s.bankhar.DovizTutar ?? (decimal)0),
                    Tarih = s.bankfis.Tarih ?? DateTime.Now,
                    No = s.bankfis.No,
                    PlasiyerId = s.bankfis.PlasiyerId ?? 0,
                    Id = s.bankfis.ID,
                    Turu = (int)(s.bankfis.Turu ?? (short)0),
                    GizliBelge = s.bankfis.GizliBelge ?? false,
                    Tutar = s.bankhar.Tutar,
                    DovizTuru = (int)(s.bankhar.DovizTuru ?? (short)0),
                    Vade = authResult.Erp.CariHareketleri.Where(carihareket =>
                        carihareket.HareketBelgeId == s.bankhar.ID
                        && carihareket.HareketModul == (short)Moduller.BankaHareket
                        && carihareket.Turu == (short?)(s.bankfis.Turu + 70)
                        && carihareket.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault().Vade ?? DateTime.Now
                });

                    // fisler is a query and is never null. Each Count and the FirstOrDefault below
                    // run it again against the database.
                    if (fisler == null || fisler.Count() == 0)
                        return BadRequest("Banka fişi kaydı bulunamadı.");

                    // Only a slip with exactly one joined movement can be edited here, because
                    // BankaFisiKaydet writes a single movement per slip.
                    if (fisler.Count() > 1)
                        return BadRequest("Bu işlem mobil uygulama üzerinden düzenlenmeye uygun değildir.");


                    return Ok(fisler.FirstOrDefault());
                }
            }
        }

        /// <summary>
        /// Runs in a fixed order: normalise currency fields, authenticate, then find or create the
        /// slip, assign its number, remove its old movements, and write a new bank movement and
        /// cari movement. All of this happens inside one transaction, and the slip ID is returned.
        /// </summary>
        public IHttpActionResult BankaFisiKaydet([FromBody] BankaFisiKaydetRequest request)
        {
            // This runs before authentication. When any currency field is zero and Tutar is
            // positive, the slip is treated as local currency. Example: Tutar 250 with DovizKuru 0
            // becomes rate 1, type 1 and DovizTutar 250, so the amount computed later is 250 × 1 =
            // 250. When Tutar is not positive, the fields are left as sent.
            if (request.DovizKuru == (decimal)0 || request.DovizTuru == 0 || request.DovizTutar == (decimal)0)
            {
                if (request.Tutar > 0)
                {
                    request.DovizKuru = 1;
                    request.DovizTuru = 1;
                    request.DovizTutar = (decimal)request.Tutar;
                }
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            var erp = authResult.Erp;
            // Example: slip type 2 gives cari type 72 and type 4 gives 74; GetBankaHareketiById
            // looks up Vade through the same offset.
            short? cariHareketTuru = (short)(request.Turu + 70);

            using (authResult.ErpSistem)
            {
                using (authResult.Erp)
                {
                    // Every SaveChanges below runs inside this transaction, so nothing is kept
                    // unless Commit is reached; any exception rolls back and returns a generic
                    // message.
                    using (var trans = authResult.Erp.Database.BeginTransaction())
                    {
                        try
                        {

                            // FİŞ
                            var fiche = erp.BankaFisleri.Where(x => x.ID == request.Id && x.Turu == request.Turu && x.SirketKodu == authResult.SirketKodu).FirstOrDefault();
                            // The lookup matches ID, type and company together, so Id 0, or an ID
                            // of a different type or company, creates a new slip. Creation sets
                            // the adding-user audit fields, and an update sets the editing-user
                            // fields instead.
                            if (fiche == null)
                            {
                                fiche = new ErpEntityLibrary.BankaFisleri();
                                fiche.EklemeZamani = DateTime.Now;
                                fiche.EkleyenKullaniciId = authResult.User.ID;
                                fiche.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                                fiche.Turu = (short)request.Turu;
                                erp.BankaFisleri.Add(fiche);
                            }
                            else
                            {
                                fiche.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                                fiche.DuzeltmeZamani = DateTime.Now;
                                fiche.DuzeltenKullaniciId = authResult.User.ID;
                            }

                            // A blank number takes the next counter value for the Banka module and
                            // this slip type, then advances the counter. A number the client
                            // supplies must be unique per type and company, not counting this slip
                            // itself.
                            if (string.IsNullOrWhiteSpace(request.No))
                            {
                                request.No = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.Banka, (int)(short)fiche.Turu, authResult.Company.SirketKodu, erp, authResult.ErpSistem);
                                Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.Banka, (int)(short)fiche.Turu, authResult.Company.SirketKodu, erp, authResult.ErpSistem);
                            }
                            else
                            {
                                var conflictfiche = erp.BankaFisleri.Where(h => h.No == request.No && h.Turu == fiche.Turu && h.SirketKodu == authResult.Company.SirketKodu && h.ID != request.Id);
                                if (conflictfiche.Count() != 0)
                                    return BadRequest("Bu Numarada Kayıt Zaten Var. Lütfen Farklı Bir Numaralandırma Kullanın! " + request.No);
                            }

                            fiche.No = request.No;
                            fiche.PlasiyerId = request.PlasiyerId;
                            fiche.Tarih = request.Tarih;
                            // The slip stores the local amount; for example, DovizTutar 100 at
                            // DovizKuru 32.5 gives 3250.
                            fiche.Tutar = request.DovizTutar * request.DovizKuru;
                            fiche.SozlesmeOdemePlaniId = 0;
                            fiche.BankaId = request.BankaId;
                            fiche.Durumu = 0;
                            fiche.GizliBelge = request.GizliBelge;
                            fiche.BelgeNo = "MobilApp";
                            // The slip takes the first department the user has, or "0" when there
                            // is none.
                            fiche.BolumKodu = authResult.Bolumler.FirstOrDefault() ?? "0";
                            fiche.SirketKodu = authResult.SirketKodu;
                            // The description is prefixed with the cari's name; when no cari
                            // matches, the prefix is "" and the description starts with a space.
                            string x1 = erp.Cariler.Where(x => x.CariId == request.CariId).Select(x => x.Adi).FirstOrDefault() ?? "";
                            fiche.Aciklama = x1 + " " + request.Aciklama;


                            // On an existing slip the old bank movements are removed, along with
                            // the cari movement linked to the first of them. The new pair is
                            // written below, so an edit replaces the movements rather than
                            // patching them.
                            if (fiche.ID > 0)
                            {
                                var bankhar = (erp.BankaHareketleri
                                    .Where(x =>
                                        x.HareketModul == (short)Moduller.BankaHareket
                                        && x.Turu == fiche.Turu && x.SirketKodu == authResult.SirketKodu
                                        && x.HareketBelgeId == fiche.ID)).ToList();

                                if (bankhar.Any())
                                {
                                    erp.BankaHareketleri.RemoveRange(bankhar);

                                    int bankahareketid = bankhar[0].ID;
                                    var cari = erp.CariHareketleri.Where(x =>
                                    x.HareketModul == (short)Moduller.BankaHareket && x.Turu == cariHareketTuru
                                    && x.HareketBelgeId == bankahareketid && x.SirketKodu == authResult.SirketKodu)
                                    .FirstOrDefault();

                                    if (cari != null)
                                    {
                                        erp.CariHareketleri.Remove(cari);
                                    }
                                }
                            }

                            // This save also gives a new slip its database ID, which the movement
                            // needs for HareketBelgeId and BankaFisId.
                            erp.SaveChanges();

                            // BankaHareketleri
                            BankaHareketleri oHareket = new BankaHareketleri();
                            // The movement copies the slip's number, date, bank and type; its
                            // local Tutar is recomputed from the request in the same way as
                            // fiche.Tutar.
                            oHareket.SirketKodu = authResult.SirketKodu;
                            oHareket.No = fiche.No;
                            oHareket.BolumKodu = "0";
                            oHareket.Tarih = fiche.Tarih;
                            oHareket.BankaId = fiche.BankaId;
                            oHareket.Turu = fiche.Turu;
                            oHareket.HareketModul = (short)Moduller.BankaHareket;
                            oHareket.HareketBelgeId = fiche.ID;
                            oHareket.CariId = request.CariId;
                            oHareket.BankaFisId = fiche.ID;
                            oHareket.DovizTuru = (short)request.DovizTuru;
                            oHareket.Tutar = request.DovizTutar * request.DovizKuru;
                            oHareket.DovizTutar = request.DovizTutar;
                            oHareket.DovizKuru = request.DovizKuru;

                            // Only slip types 2 and 4 are accepted: type 2 puts the amount on Borc
                            // and type 4 on Alacak. Any other type returns BadRequest.
                            if (fiche.Turu == 2)
                            {
                                oHareket.Borc = fiche.Tutar;
                                oHareket.Alacak = 0;
                                oHareket.Aciklama = fiche.Aciklama;
                            }
                            else if (fiche.Turu == 4)
                            {
                                oHareket.Borc = 0;
                                oHareket.Alacak = fiche.Tutar;
                                oHareket.Aciklama = oHareket.Aciklama + fiche.Aciklama;
                            }
                            else
                            {
                                return BadRequest("Lütfen geçerli bir banka fişinde işlem yapınız.");
                            }

                            oHareket.KayitTarihi = DateTime.Now;



                            erp.BankaHareketleri.Add(oHareket);
                            // Saving here gives oHareket its ID, which the cari movement stores as
                            // HareketBelgeId; later edits and GetBankaHareketiById find the cari
                            // movement through that link.
                            erp.SaveChanges();

                            // The cari movement mirrors the bank side with the opposite column:
                            // type 2 credits the cari with GirisCikisKodu 1, and type 4 debits it
                            // with GirisCikisKodu -1.
                            var cariHareket = new ErpEntityLibrary.CariHareketleri();
                            cariHareket.SirketKodu = fiche.SirketKodu;
                            cariHareket.BolumKodu = fiche.BolumKodu;
                            cariHareket.Tarih = fiche.Tarih;
                            cariHareket.No = fiche.No;
                            cariHareket.BelgeNo = fiche.BelgeNo;
                            cariHareket.CariId = request.CariId;
                            cariHareket.Turu = cariHareketTuru;
                            cariHareket.HareketModul = (short)Moduller.BankaHareket;
                            cariHareket.HareketBelgeId = oHareket.ID;
                            string a = "";
                            if (fiche.Turu == 2)
                            {
                                cariHareket.GirisCikisKodu = 1;
                                cariHareket.Borc = 0;
                                cariHareket.Alacak = fiche.Tutar;
                                cariHareket.Aciklama = fiche.Aciklama;
                                a = "Gelen Eft " + fiche.Aciklama;
                            }
                            else if (fiche.Turu == 4)
                            {
                                cariHareket.GirisCikisKodu = -1;
                                cariHareket.Borc = fiche.Tutar;
                                cariHareket.Alacak = 0;
                                cariHareket.Aciklama = cariHareket.Aciklama + fiche.Aciklama;
                                a = "Gönderilen Eft " + fiche.Aciklama;
                            }

                            // This overwrites the descriptions set in the branches above with the
                            // prefixed text in a; for a type other than 2 or 4, a would stay "",
                            // but such types have already returned.
                            cariHareket.Aciklama = a;
                            cariHareket.Tutar = oHareket.Tutar;
                            cariHareket.DovizKuru = oHareket.DovizKuru;
                            cariHareket.DovizTuru = oHareket.DovizTuru;
                            cariHareket.DovizTutar = oHareket.DovizTutar;
                            cariHareket.KayitTarihi = DateTime.Now;
                            cariHareket.Vade = request.Vade;
                            try
                            {
                                // One side is always 0 from the branches above, so the open amount
                                // equals the slip amount.
                                cariHareket.AcikTutar = cariHareket.Borc + cariHareket.Alacak;
                            }
                            catch
                            {
                            }
                            erp.CariHareketleri.Add(cariHareket);
                            erp.SaveChanges();

                            // Id 0 logs an addition and any other Id logs a change. Both pass
                            // Islem.Ekle and differ only in the message text and the three boolean
                            // flags.
                            if (request.Id == 0)
                                Utilities.Erp.LogEkle("Banka Fişi Ekledi. Fiş No: " + fiche.No + " Tutar: " + ((decimal)fiche.Tutar).ToString("N2"), "Banka Fişi Ekledi. Fiş No: " + fiche.No + " Tutar: " + ((decimal)fiche.Tutar).ToString("N2") + " Tarih: " + fiche.Tarih.Value.ToShortDateString(), (int)Moduller.BankaHareket, (int)Islem.Ekle, fiche.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                            else
                                Utilities.Erp.LogEkle("Banka Fişi Değiştirdi. Fiş No: " + fiche.No + " Tutar: " + ((decimal)fiche.Tutar).ToString("N2"), "Banka Fişi Değiştirdi. Fiş No: " + fiche.No + " Tutar: " + ((decimal)fiche.Tutar).ToString("N2") + " Tarih: " + fiche.Tarih.Value.ToShortDateString(), (int)Moduller.BankaHareket, (int)Islem.Ekle, fiche.ID, false, true, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);

                            // Commit comes after the log entry, so the log write is inside the
                            // same transaction as the slip.
                            trans.Commit();

                            // The new or existing slip ID is returned so that the client can load
                            // the slip again through GetBankaHareketiById.
                            return Ok(fiche.ID);
                        }
                        catch (Exception ex)
                        {
                            // This undoes every save made since BeginTransaction, including the
                            // slip and its movements.
                            trans.Rollback();
                            return BadRequest("İşlem sırasında hata oluştu.");
                        }
                    }
                }
            }
        }
    }
}
