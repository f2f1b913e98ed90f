/*
 * Serves the company's credit cards over HTTP and records card transactions against current
 * accounts. Every action first calls AuthenticationHelper.AuthenticateAndSetupDatabase, returns
 * its error response on failure, and otherwise works inside the two contexts that result owns,
 * disposing both. Get reads each card's totals and derives its remaining limit, debt and statement
 * amount. The two POST actions each run in one database transaction: on an update they delete the
 * earlier rows, then rebuild the header, its account and bank movements and a log entry, and they
 * commit only at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Routing;
using ErpEntityLibrary;
using Kutuphanem;
using Newtonsoft.Json;
using RenraLix.Helpers;
using RenraLix.Models.Kredi;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Web API controller whose actions share no state; each request builds its own authResult and
    /// contexts.
    /// </summary>
    public class KrediKartlariController : ApiController
    {
        /// <summary>
        /// Lists the company's cards with totals computed per card. The first query brings each
        /// card's spending and payment sums back in one round trip. A second query per card, run
        /// inside the loop, gives the statement amount.
        /// </summary>
        [HttpGet]
        public IHttpActionResult Get()
        {
            
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // First day of the current month at midnight; the cut-off date for every card is
                // counted from here.
                var aybastarihi = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                // Spending is summed from the installment detail rows, and payments from bank
                // movements of type 13 linked to the card. Sum over no rows gives null, so "?? 0"
                // turns a card with no rows into zero.
                var model = from kredikard in authResult.Erp.KrediKartlari
                            where kredikard.SirketKodu == authResult.Company.SirketKodu
                            select new
                            {
                                kredikard.BankaHesapId,
                                kredikard.CariKodu,
                                kredikard.HesapKesimGunu,
                                kredikard.Id,
                                kredikard.KartAdi,
                                kredikard.KartSon4No,
                                Limit = kredikard.Limit,
                                kredikard.OdemeHesapKesimGunSayisi,
                                kredikard.SktTarihi,
                                KalanLimit = 0.0,
                                HarcamaToplami = authResult.Erp.KrediKartHarcamaDetay.Where(s => s.KrediKartId == kredikard.Id).Select(s => s.Tutar).Sum() ?? 0,
                                OdemeToplami = authResult.Erp.BankaHareketleri.Where(s => s.KrediKartiId == kredikard.Id && s.Turu == 13).Select(s => s.Tutar).Sum() ?? 0,
                                Borc = 0.0,
                                HesapKesimTarihi = aybastarihi,
                                ExtreTutari = 0.0
                            };
                // Runs the query here, so the conversion loop below works on values already in
                // memory.
                var list = model.ToList();
                var list2 = new List<KrediKartiModel>();

                foreach (var m in list)
                {

                    var model2 = new KrediKartiModel();

                    model2.BankaHesapId = m.BankaHesapId.GetValueOrDefault();
                    model2.CariKodu = m.CariKodu;
                    model2.Id = m.Id;
                    model2.KartAdi = m.KartAdi;
                    model2.KartSon4No = m.KartSon4No;

                    // A null expiry date stays null in the model.
                    if (m.SktTarihi != null)
                        model2.SktTarihi = m.SktTarihi.Value;
                    else
                        model2.SktTarihi = null;


                    int OdemeHesapKesimGunSayisi = m.OdemeHesapKesimGunSayisi;

                    // A HesapKesimGunu that cannot be converted leaves the model's default day
                    // instead of failing the whole list.
                    try
                    {
                        model2.HesapKesimGunu = Convert.ToInt32(m.HesapKesimGunu);
                    }
                    catch (Exception)
                    {

                    }
                    // The cut-off date is the last day of the previous month plus the card's day
                    // count. For example, in May with a count of 10: May 1 minus one day is April
                    // 30, and adding 10 days gives May 10.
                    var HesapKesimTarihi = aybastarihi.AddDays(-1).AddDays(OdemeHesapKesimGunSayisi);
                    model2.HesapKesimTarihi = HesapKesimTarihi;
                    decimal ExtreTutari = 0;
                    try
                    {
                        // Statement amount: the sum of this card's installments that are not
                        // marked paid (Odendi not true) and fall due on or before the cut-off
                        // date. Any error in this per-card query gives 0 rather than failing the
                        // request.
                        ExtreTutari = authResult.Erp.KrediKartHarcamaDetay.Where(s => s.Odendi != true && s.KrediKartId == model2.Id && s.Vade <= HesapKesimTarihi).Select(s => s.Tutar).Sum().GetValueOrDefault();
                    }
                    catch
                    {
                        ExtreTutari = 0;
                    }
                    // Remaining limit = Limit − spending + payments, and debt = spending −
                    // payments. For example, a limit of 10000, spending of 3000 and payments of
                    // 1000 give a remaining limit of 8000 and a debt of 2000.
                    decimal KalanLimit = 0;
                    try
                    {
                        KalanLimit += Convert.ToDecimal(m.Limit);
                    }
                    catch
                    {
                        KalanLimit = 0;
                    }
                    // The model's Limit is set before spending and payments are applied, so it
                    // holds the raw limit, or 0 when the conversion failed.
                    model2.Limit = KalanLimit;
                    decimal Borc = 0;
                    try
                    {
                        // Each step has its own try, so a conversion failure in one sum leaves the
                        // other adjustments in place.
                        KalanLimit -= Convert.ToDecimal(m.HarcamaToplami);
                        Borc += Convert.ToDecimal(m.HarcamaToplami);
                    }
                    catch
                    {
                    }
                    try
                    {
                        KalanLimit += Convert.ToDecimal(m.OdemeToplami);
                        Borc -= Convert.ToDecimal(m.OdemeToplami);
                    }
                    catch
                    {
                    }
                    // The three derived figures are copied into the model only after every
                    // adjustment has run.
                    model2.KalanLimit = KalanLimit;
                    model2.Borc = Borc;
                    model2.ExtreTutari = ExtreTutari;
                    list2.Add(model2);

                }

                return Ok(list2);
            }
        }

        
        /// <summary>
        /// Saves a card spending charged to a current account. A request Id of 0 creates the
        /// spending; a positive Id rebuilds that spending. It writes the header, one detail row per
        /// installment, one debit account movement (module 8, type 11) and one credit bank movement
        /// (module 8, type 14), then links the two movements back to the header. Returns the
        /// account movement's ID.
        /// </summary>
        [HttpPost]
        public IHttpActionResult KrediKartiOdemeKaydetCari([FromBody] KrediKartiOdemeKaydetCariRequest request)
        {

          
            // When any currency field is zero but Tutar is positive, the request is treated as
            // local currency: type 1, rate 1, and the foreign amount equal to Tutar. With Tutar at
            // 0 or below, the fields stay as sent.
            if (request.DovizKuru == 0 || request.DovizTuru == 0 || request.DovizTutar == 0)
            {
                if (request.Tutar > 0)
                {
                    request.DovizKuru = 1;
                    request.DovizTuru = 1;
                    request.DovizTutar = request.Tutar;
                }
            }

            int Id = 0;
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // The transaction spans every SaveChanges below. A return before Commit leaves it
            // uncommitted when it is disposed, including deletions already saved on the update
            // path.
            using (authResult.ErpSistem)
            using (var Erp = authResult.Erp)
            using (var transaction = Erp.Database.BeginTransaction())
            {
                try
                {
                    KrediKartHarcama harcama = null;
                    bool IsUpdate = false;
                    // The account is looked up by ID alone. Only an account that is found and has
                    // Aktif set to false is refused here.
                    var cari = authResult.Erp.Cariler.Where(h => h.CariId == request.CariId).FirstOrDefault();
                    if (cari != null)
                    {
                        if (cari.Aktif == false)
                        {
                            return BadRequest("Cari Hesap Aktif Değil İşlem Yapılamaz! Cari Hesap Kapalı!");
                        }
                    }
                    // The card must belong to the caller's company; its BankaHesapId later selects
                    // the bank account credited.
                    var kredikart = Erp.KrediKartlari.Where(b => b.Id == request.KrediKartiId && b.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    if (kredikart == null)
                    {
                        return BadRequest("Kredi Kartı Bulunamadı!!!");
                    }


                    // On update, everything derived from the old spending is removed first and
                    // regenerated below, so the installments and movements always match the new
                    // request.
                    IsUpdate = (request.Id > 0);

                    if (IsUpdate)
                    {
                        harcama = authResult.Erp.KrediKartHarcama.Where(x => x.HarcamaId == request.Id && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (harcama == null)
                        {
                            return BadRequest("Güncellenecek harcama kaydı bulunamadı!");
                        }

                        // Deletes all old installment rows; the loop below recreates them from the
                        // new count and amount.
                        var delete = authResult.Erp.KrediKartHarcamaDetay.Where(x => x.HarcamaId == harcama.HarcamaId).ToList();
                        if (delete.Any())
                        {
                            authResult.Erp.KrediKartHarcamaDetay.RemoveRange(delete);
                        }
                        // The old movements are deleted only when their module, type and, for the
                        // account movement, company match the spending's kind, so an unrelated row
                        // sharing the ID is not removed.
                        if (harcama.CariFisId != null && harcama.CariFisId > 0)
                        {
                            var FirstOrDefault = authResult.Erp.CariHareketleri.Where(x => x.ID == harcama.CariFisId && x.SirketKodu == authResult.Company.SirketKodu && x.HareketModul == 8 && x.Turu == 11).FirstOrDefault();
                            if (FirstOrDefault != null)
                                authResult.Erp.CariHareketleri.Remove(FirstOrDefault);
                        }
                        if (harcama.BankaHareketId != null && harcama.BankaHareketId > 0)
                        {
                            var FirstOrDefault = authResult.Erp.BankaHareketleri.Where(x => x.ID == harcama.BankaHareketId && x.HareketModul == 8 && x.Turu == 14).FirstOrDefault();
                            if (FirstOrDefault != null)
                                authResult.Erp.BankaHareketleri.Remove(FirstOrDefault);
                        }

                        // Saves the deletions inside the transaction before the header is reused.
                        Erp.SaveChanges();
                    }
                    else
                    {
                        // Creation stamps are set only for a new record, so an update keeps the
                        // original creator and time.
                        harcama = new KrediKartHarcama();
                        harcama.EklemeZamani = DateTime.Now;
                        harcama.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        harcama.EkleyenKullaniciId = authResult.User.ID;
                    }
                    // The links are zeroed here and set again near the end, once the new movements
                    // have IDs.
                    harcama.CariFisId = 0;
                    harcama.BankaHareketId = 0;
                    harcama.SirketKodu = authResult.Company.SirketKodu;
                    harcama.KrediKartId = request.KrediKartiId;
                    harcama.CariId = request.CariId;
                    harcama.TaksitSayisi = request.TaksitSayisi;
                    harcama.Tarih = request.Tarih;
                    harcama.Aciklama = request.Aciklama;
                    // An empty number draws the next account-module number for type 11 and
                    // advances the counter in the same transaction. A supplied number must be
                    // unused by the company's other spendings; excluding request.Id lets an update
                    // keep its own number.
                    if (request.No == "")
                    {
                        request.No = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.Cari, 11, authResult.Company.SirketKodu, Erp, authResult.ErpSistem);
                        Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.Cari, 11, authResult.Company.SirketKodu, Erp, authResult.ErpSistem);
                    }
                    else
                    {
                        var FirstOrDefault = Erp.KrediKartHarcama.Where(h => h.No == request.No && h.SirketKodu == authResult.Company.SirketKodu && h.HarcamaId != request.Id);
                        if (FirstOrDefault.Count() != 0)
                        {
                            return BadRequest(request.No + " Numaralı Kayıtlı Bir Cari Kredi Kartı Harcaması Var.\nLütfen Numarasını Değiştirerek Tekrar Deneyiniz.!");
                        }
                    }
                    harcama.No = request.No;
                    harcama.Tutar = request.Tutar;
                    harcama.TaksitSayisi = request.TaksitSayisi;
                    harcama.ErtelemeSayisi = request.Erteleme;
                    harcama.DovizTutari = request.DovizTutar;
                    harcama.DovizKuru = request.DovizKuru;
                    harcama.DovizTuru = request.DovizTuru;
                    harcama.Devir = false;
                    harcama.ProjeId = 0;
                    harcama.IslemFisiMuhasebeHesapId = 0;
                    harcama.MuhasebeFisId = 0;
                    harcama.Muhasebelesti = false;
                    // Only a new header is added; an updated one is already tracked by the
                    // context. The save assigns HarcamaId, which the detail rows need.
                    if (!IsUpdate)
                        authResult.Erp.KrediKartHarcama.Add(harcama);
                    Erp.SaveChanges();

                    // A null installment count means one payment, and a null deferral means none.
                    int adet = (int)(harcama.TaksitSayisi ?? 1);
                    int gun = (int)(harcama.ErtelemeSayisi ?? 0);
                    for (int i = 0; i < adet; i++)
                    {
                        var detay = new KrediKartHarcamaDetay();
                        detay.HarcamaId = harcama.HarcamaId;
                        detay.KrediKartId = harcama.KrediKartId;
                        detay.Tarih = harcama.Tarih.Value;
                        // Due dates are monthly, starting after the deferral. For example, a date
                        // of Jan 15 with 3 installments and 1 deferral gives Feb 15, Mar 15 and
                        // Apr 15.
                        detay.Vade = harcama.Tarih.Value.AddMonths(i + gun);
                        detay.TaksitNo = i + 1;
                        // Each installment is an equal share of the total with no rounding
                        // applied, so 1000 over 3 gives 333.333…
                        detay.Tutar = harcama.Tutar / adet;
                        detay.Odendi = false;
                        // Description text in the order count, installment number, deferral,
                        // account name; the second of three installments with no deferral reads "3
                        // / 2 Taksit, 0 Ertelemeli, …".
                        detay.Aciklama = string.Format("{0} / {1} Taksit, {2} Ertelemeli, Cari Hesap :{3}", adet, detay.TaksitNo, gun, cari.Adi);
                        detay.ProjeId = 0;
                        authResult.Erp.KrediKartHarcamaDetay.Add(detay);
                        Erp.SaveChanges();
                    }



                    // Debit entry on the account for the full amount, linked to the spending
                    // through HareketBelgeId under module 8.
                    var hareket = new CariHareketleri();
                    hareket.Aciklama = request.Aciklama;
                    // The section code is the smallest of the user's sections; the bank movement
                    // below uses the same choice.
                    hareket.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                    hareket.CariId = harcama.CariId;
                    hareket.HareketBelgeId = harcama.HarcamaId;
                    hareket.HareketModul = 8;
                    hareket.SirketKodu = authResult.Company.SirketKodu;
                    hareket.ProjeId = 0;
                    hareket.No = harcama.No;
                    hareket.KayitTarihi = DateTime.Now;
                    hareket.Tarih = harcama.Tarih;
                    hareket.Vade = request.Tarih;
                    hareket.PlasiyerId = 0;
                    hareket.BelgeOzelKodu = "";
                    hareket.BelgeNo = "MobilApp";
                    hareket.AmbarId = -1;
                    hareket.GizliBelge = false;
                    hareket.Turu = 11;
                    hareket.GirisCikisKodu = -1;
                    hareket.Borc = 0;
                    hareket.Alacak = 0;
                    // Local currency (type 1) posts the foreign amount as is. Any other type posts
                    // amount × rate; for example, 100 at a rate of 30 posts 3000. The rate and
                    // foreign amount are stored in both cases.
                    if (request.DovizTuru == 1)
                    {
                        hareket.Borc = request.DovizTutar;
                        hareket.Tutar = request.DovizTutar;
                    }
                    else
                    {
                        hareket.Borc = request.DovizTutar * request.DovizKuru;
                        hareket.Tutar = request.DovizTutar * request.DovizKuru;
                        try
                        {
                            hareket.DovizKuru = request.DovizKuru;
                            hareket.DovizTutar = request.DovizTutar;
                        }
                        catch
                        {

                        }
                    }
                    hareket.DovizTuru = Convert.ToInt16(request.DovizTuru);
                    hareket.DovizKuru = request.DovizKuru;
                    hareket.DovizTutar = request.DovizTutar;

                    try
                    {
                        // The full debit is left open, since nothing has been settled against it
                        // yet.
                        hareket.AcikTutar = hareket.Borc + hareket.Alacak;
                    }
                    catch
                    {

                    }
                    hareket.PosId = 0;
                    authResult.Erp.CariHareketleri.Add(hareket);
                    Erp.SaveChanges();


                    // Mirror entry crediting the card's bank account with the same local amount as
                    // the account debit.
                    var BankaKart = new BankaHareketleri();
                    BankaKart.Aciklama = string.Format("Kredi Kartı Harcaması {0} ({1} Taksit) {2}", kredikart.KartSon4No, adet, cari.Adi);
                    BankaKart.Alacak = hareket.Tutar;
                    BankaKart.Borc = 0;
                    BankaKart.BankaId = kredikart.BankaHesapId;
                    BankaKart.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                    BankaKart.CariHesapNo = "";
                    BankaKart.CariIban = "";
                    BankaKart.CariId = cari.CariId;
                    BankaKart.DovizKuru = hareket.DovizKuru;
                    BankaKart.DovizTuru = hareket.DovizTuru;
                    BankaKart.DovizTutar = hareket.DovizTutar;
                    BankaKart.GizliBelge = false;
                    BankaKart.GirisCikisKodu = -1;
                    BankaKart.HareketBelgeId = harcama.HarcamaId;
                    BankaKart.HareketModul = 8;
                    BankaKart.KasaId = 0;
                    BankaKart.KayitTarihi = DateTime.Now;
                    BankaKart.Komisyon = 0;
                    BankaKart.No = harcama.No;
                    BankaKart.PlasiyerId = 0;
                    BankaKart.SirketKodu = authResult.Company.SirketKodu;
                    BankaKart.Tarih = harcama.Tarih;
                    BankaKart.Turu = 14;
                    BankaKart.ProjeId = hareket.ProjeId;
                    BankaKart.Tutar = hareket.Tutar;
                    BankaKart.VisaPosId = 0;
                    BankaKart.VisaPosCozuldu = false;
                    authResult.Erp.BankaHareketleri.Add(BankaKart);
                    Erp.SaveChanges();


                    // Both new movement IDs are written back to the header. The update path uses
                    // these links to find and delete the movements the next time the spending is
                    // saved.
                    Id = hareket.ID;
                    harcama.CariFisId = hareket.ID;
                    harcama.BankaHareketId = BankaKart.ID;
                    Erp.SaveChanges();


                    // The flags passed to the log entry differ between a new spending and an
                    // update; both entries are saved through the same context, so they are
                    // committed with the transaction.
                    if (!IsUpdate)
                    {
                        Utilities.Erp.LogEkle("Kredi Kartı Harcaması Ekledi. Fiş No: " + harcama.No + " Tutar: " + harcama.Tutar.Value.ToString("N2"), String.Concat("Kredi Kartı Harcaması Ekledi. Fiş No: ", harcama.No, " Tutar: ", harcama.Tutar.Value.ToString("N2"), " Tarih: ", harcama.Tarih.Value.ToShortDateString()), 8, 1, harcama.HarcamaId, false, false, true, authResult.User, authResult.Company.SirketKodu, Erp);
                    }
                    else
                    {
                        Utilities.Erp.LogEkle("Kredi Kartı Harcaması Değiştirdi. Fiş No: " + harcama.No + " Tutar: " + harcama.Tutar.Value.ToString("N2"), String.Concat("Kredi Kartı Harcaması Değiştirdi. Fiş No: ", harcama.No, " Tutar: ", harcama.Tutar.Value.ToString("N2"), " Tarih: ", harcama.Tarih.Value.ToShortDateString()), 8, 1, harcama.HarcamaId, false, true, false, authResult.User, authResult.Company.SirketKodu, Erp);
                    }

                    // Committing here makes every save above permanent at once.
                    transaction.Commit();
                    return Ok(Id);
                }
                catch (Exception ex)
                {
                    // Any exception undoes every save made in the transaction, including the old
                    // rows deleted on the update path, and the caller gets a generic message only.
                    transaction.Rollback();
                    return BadRequest("İşlem sırasında hata oluştu.");
                }

              
            }
        }

       
        /// <summary>
        /// Saves a card collection slip for a current account, taken through a POS device. It
        /// writes a type-2 slip, one credit account movement (module 2, type 2) and one debit bank
        /// movement (module 2, type 22) carrying the POS commission. A positive request Id rebuilds
        /// that slip. Returns the slip's ID.
        /// </summary>
        [HttpPost]
        public IHttpActionResult KrediKartiTahislatFisiKaydetCari([FromBody] KrediKartiTahislatFisiKaydetCariRequest request)
        {
            // The POS commission rate is a percentage, so the amount is divided by 100 before it
            // is multiplied by the rate.
            int POS_KOMISYON_CARPAN = 100;

            // Same local-currency default as the spending action: rate and type 1, with the
            // foreign amount equal to Tutar, when Tutar is positive.
            if (request.DovizKuru == 0 || request.DovizTuru == 0 || request.DovizTutar == 0)
            {
                if (request.Tutar > 0)
                {
                    request.DovizKuru = 1;
                    request.DovizTuru = 1;
                    request.DovizTutar = request.Tutar;
                }
            }

            int Id = 0;
          

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)

            using (var Erp = authResult.Erp)
            using (var transaction = Erp.Database.BeginTransaction())
            {
                try
                {
                    var cari = authResult.Erp.Cariler.Where(h => h.CariId == request.CariId).FirstOrDefault();
                    if (cari != null)
                    {
                        if (cari.Aktif == false)
                        {
                            return BadRequest("Cari Hesap Aktif Değil İşlem Yapılamaz! Cari Hesap Kapalı!");
                        }
                    }
                    // On update, the slip must be a type-2 slip of the caller's company. Its old
                    // account and bank movements are deleted and recreated below.
                    bool IsUpdate = (request.Id > 0);

                    CariHareketleri hareket;
                    CariHareketFisleri carifis;
                    if (IsUpdate)
                    {
                        carifis = authResult.Erp.CariHareketFisleri.Where(x => x.ID == request.Id && x.SirketKodu == authResult.Company.SirketKodu && x.Turu == 2).FirstOrDefault();

                        if (carifis == null)
                        {
                            return BadRequest("Güncellenecek tahsilat fişi bulunamadı!");
                        }

                        var deleteList = authResult.Erp.CariHareketleri.Where(x => x.HareketBelgeId == carifis.ID && x.HareketModul == 2 && x.SirketKodu == authResult.Company.SirketKodu && x.Turu == 2).ToList();
                        if (deleteList.Any())
                        {
                            authResult.Erp.CariHareketleri.RemoveRange(deleteList);
                        }

                        var Banka = authResult.Erp.BankaHareketleri.Where(x => x.HareketBelgeId == carifis.ID && x.HareketModul == 2 && x.Turu == 22).ToList();
                        if (Banka.Any())
                        {
                            authResult.Erp.BankaHareketleri.RemoveRange(Banka);
                        }

                        Erp.SaveChanges();
                    }
                    else
                    {
                        carifis = new CariHareketFisleri();
                        carifis.EklemeZamani = DateTime.Now;
                        carifis.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        carifis.EkleyenKullaniciId = authResult.User.ID;
                    }
                    carifis.GizliBelge = request.GizliBelge;
                    carifis.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                    carifis.Turu = 2;
                    carifis.Tutar = request.Tutar;
                    carifis.Durumu = 0;
                    // An empty number draws the next number for module 2 and the slip's type, then
                    // advances the counter. A supplied number must be unique among the company's
                    // other slips of the same type.
                    if (request.No == "")
                    {
                        request.No = Utilities.Erp.YeniKayitNumarasiGetir((Utilities.Erp.Modul)2, (int)carifis.Turu, authResult.Company.SirketKodu,Erp,authResult.ErpSistem);
                        Utilities.Erp.YeniKayitNumaraArtir((Utilities.Erp.Modul)2, (int)carifis.Turu, authResult.Company.SirketKodu, Erp, authResult.ErpSistem);
                    }
                    else
                    {
                        var FirstOrDefault = Erp.CariHareketFisleri.Where(h => h.No == request.No && h.Turu == carifis.Turu && h.SirketKodu == authResult.Company.SirketKodu && h.ID != request.Id);
                        if (FirstOrDefault.Count() != 0)
                        {
                            return BadRequest(request.No + " Numaralı Kayıtlı Bir Cari Kredi Kartı Fişi Var.\nLütfen Numarasını Değiştirerek Tekrar Deneyiniz.!");
                        }
                    }

                    carifis.No = request.No;
                    carifis.BelgeNo = "MobilApp";
                    carifis.Ozelkod = "";
                    carifis.SirketKodu = authResult.Company.SirketKodu;
                    carifis.Tarih = request.Tarih;
                    carifis.CariId = request.CariId;
                    // Appends the value stringislem.Soldan returns for the account name and 25, in
                    // parentheses, to the slip's existing description. On an update the stored
                    // text is kept and a further suffix is added.
                    carifis.Aciklama = carifis.Aciklama + " ( " + stringislem.Soldan(cari.Adi, 25) + " )";
                    if (!IsUpdate)
                        authResult.Erp.CariHareketFisleri.Add(carifis);
                    // Saving assigns the slip's ID, which both movements use as HareketBelgeId.
                    Erp.SaveChanges();



                    // The POS record supplies the bank account, commission rate, code and
                    // settlement days used below.
                    var Visa = Erp.VisaPoslar.Where(k => k.PosId == request.VisaPosId).FirstOrDefault();

                    hareket = new CariHareketleri();

                    hareket.Aciklama = request.Aciklama;
                    hareket.BolumKodu = carifis.BolumKodu;
                    hareket.CariId = carifis.CariId;
                    hareket.HareketBelgeId = carifis.ID;
                    hareket.HareketModul = 2;
                    hareket.SirketKodu = authResult.Company.SirketKodu;
                    hareket.ProjeId = 0;
                    hareket.No = carifis.No;
                    hareket.KayitTarihi = DateTime.Now;
                    hareket.Tarih = carifis.Tarih;
                    hareket.Vade = request.Vade;
                    hareket.PlasiyerId = carifis.PlasiyerId;
                    hareket.BelgeOzelKodu = carifis.Ozelkod;
                    hareket.BelgeNo = carifis.No;
                    hareket.AmbarId = -1;
                    hareket.GizliBelge = carifis.GizliBelge;
                    hareket.Turu = 2;
                    hareket.GirisCikisKodu = 1;
                    hareket.Borc = 0;
                    hareket.Alacak = 0;
                    // Credit entry for the customer: the local amount, or foreign amount × rate
                    // when the type is not 1. The whole credit is left open.
                    if (request.DovizTuru == 1)
                    {
                        hareket.Alacak = request.DovizTutar;
                        hareket.Tutar = request.DovizTutar;
                    }
                    else
                    {
                        hareket.Alacak = request.DovizTutar * request.DovizKuru;
                        hareket.Tutar = request.DovizTutar * request.DovizKuru;
                        try
                        {
                            hareket.DovizKuru = request.DovizKuru;
                            hareket.DovizTutar = request.DovizTutar;
                        }
                        catch
                        {

                        }
                    }
                    hareket.DovizTuru = Convert.ToInt16(request.DovizTuru);
                    hareket.DovizKuru = request.DovizKuru;
                    hareket.DovizTutar = request.DovizTutar;
                    try
                    {
                        hareket.AcikTutar = hareket.Borc + hareket.Alacak;
                    }
                    catch
                    {

                    }
                    hareket.PosId = Visa.PosId;
                    // Durumu was set to 0 above, so the movement is always added here.
                    if (carifis.Durumu == 0)
                        authResult.Erp.CariHareketleri.Add(hareket);
                    Erp.SaveChanges();

                    // Debit entry on the POS's bank account for the same local amount as the
                    // account credit.
                    var BankaKart = new BankaHareketleri();
                    BankaKart.Aciklama = Visa.Kodu + " Pos Tahsilatı " + cari.Adi;
                    BankaKart.Alacak = 0;
                    BankaKart.Borc = hareket.Tutar;
                    BankaKart.BankaId = Visa.BankaHesapId;
                    BankaKart.BolumKodu = carifis.BolumKodu;
                    BankaKart.CariHesapNo = "";
                    BankaKart.CariIban = "";
                    BankaKart.CariId = cari.CariId;
                    BankaKart.DovizKuru = hareket.DovizKuru;
                    BankaKart.DovizTuru = hareket.DovizTuru;
                    BankaKart.DovizTutar = hareket.DovizTutar;
                    BankaKart.GizliBelge = carifis.GizliBelge;
                    BankaKart.GirisCikisKodu = 1;
                    BankaKart.HareketBelgeId = carifis.ID;
                    BankaKart.HareketModul = 2;
                    BankaKart.KasaId = 0;
                    BankaKart.KayitTarihi = DateTime.Now;
                    // Commission = amount / 100 × rate. For example, 1000 at a rate of 2.5 gives
                    // 25.
                    BankaKart.Komisyon = (hareket.Tutar / POS_KOMISYON_CARPAN) * Visa.KomisyonOrani;
                    BankaKart.No = carifis.No;
                    BankaKart.PlasiyerId = carifis.PlasiyerId;
                    BankaKart.SirketKodu = carifis.SirketKodu;
                    BankaKart.Tarih = carifis.Tarih;
                    BankaKart.Turu = 22;
                    BankaKart.ProjeId = hareket.ProjeId;
                    BankaKart.Tutar = hareket.Tutar;
                    BankaKart.VisaPosId = Visa.PosId;
                    BankaKart.VisaPosCozuldu = false;
                    try
                    {
                        // Funds are held until the slip date plus the POS's settlement days; for
                        // example, Mar 1 plus 30 days gives Mar 31. A null date or day count
                        // throws on Value, and the catch falls back to the slip date.
                        BankaKart.BlokeCozulmeZamani = carifis.Tarih.Value.AddDays(Visa.VadeHesabaGecmeGunu.Value);
                    }
                    catch (Exception)
                    {
                        BankaKart.BlokeCozulmeZamani = carifis.Tarih;
                    }

                    authResult.Erp.BankaHareketleri.Add(BankaKart);

                    Erp.SaveChanges();

                    // The returned ID is the slip's, unlike the spending action, which returns its
                    // account movement's ID.
                    Id = carifis.ID;
                    if (!IsUpdate)
                    {
                        Utilities.Erp.LogEkle("Kredi Kartı Tahsilat Fişi Ekledi. Fiş No: " + carifis.No + " Tutar: " + carifis.Tutar.Value.ToString("N2"), String.Concat("Kredi Kartı Tahsilat Fişi Ekledi. Fiş No: ", carifis.No, " Tutar: ", carifis.Tutar.Value.ToString("N2"), " Tarih: ", carifis.Tarih.Value.ToShortDateString()), 8, 1, carifis.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, Erp);
                    }
                    else
                    {
                        Utilities.Erp.LogEkle("Kredi Kartı Tahsilat Fişi Değiştirdi. Fiş No: " + carifis.No + " Tutar: " + carifis.Tutar.Value.ToString("N2"), String.Concat("Kredi Kartı Tahsilat Fişi Değiştirdi. Fiş No: ", carifis.No, " Tutar: ", carifis.Tutar.Value.ToString("N2"), " Tarih: ", carifis.Tarih.Value.ToShortDateString()), 8, 1, carifis.ID, false, true, false, authResult.User, authResult.Company.SirketKodu, Erp);
                    }

                    transaction.Commit();
                    return Ok(Id);
                }
                catch (Exception ex)
                {
                    // Any exception rolls back the slip, both movements, any deletions and the
                    // number increment together.
                    transaction.Rollback();
                    return BadRequest("İşlem sırasında hata oluştu.");
                }


            }
        }
    }
}
