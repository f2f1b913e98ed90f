/*
 * Serves a Web API for promissory notes. The GET action lists the caller's company's customer
 * notes in portfolio, with the drawer name, currency code and first entry date. The two POST
 * actions record a note-entry or note-exit slip (bordro) for a customer account. Each POST
 * authenticates, opens a transaction, and either creates the slip or reloads it and removes the
 * movement rows an earlier save left. It then writes the slip, the note, a note movement and an
 * account movement, calling SaveChanges after each so the generated IDs feed the next record. It
 * commits only after logging and returns BadRequest on any exception.
 */
using ErpEntityLibrary;
using Senetler = ErpEntityLibrary.Senetler;
using RenraLix.Helpers;
using RenraLix.Models.CekSenet;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Every action first calls AuthenticateAndSetupDatabase and returns its error response on
    /// failure. The ERP contexts it hands back are wrapped in using blocks, so they are disposed
    /// when the action ends.
    /// </summary>
    public class SenetController : ApiController
    {
        /// <summary>
        /// Returns only notes with Tur 1 and Durumu 0 of the caller's company. An empty result
        /// gives an empty JSON list, not an error.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGirisSenetKartlari()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // ErpSistem is not queried here, but it is still disposed together with Erp.
            using (authResult.ErpSistem)
            using (var Erp = authResult.Erp)
            {
                // The whole projection is one LINQ-to-Entities query. The Dovizturleri join with
                // DefaultIfEmpty is a left join, so a note whose DovizTuru has no row is still
                // returned, with doviz null.
                var list = (from senet in Erp.Senetler
                            from doviz in Erp.Dovizturleri.Where(d => d.DovizTuru == senet.DovizTuru).DefaultIfEmpty()
                            where senet.SirketKodu == authResult.Company.SirketKodu
                            && senet.Tur == 1 // Müşteri Senedi
                            && senet.Durumu == 0 // Portföyde
                            select new GirisSenetKartiViewModel
                            {
                                Id = senet.Id,
                                Tur = senet.Tur,
                                Durumu = senet.Durumu,
                                CariId = senet.VerenCariId,
                                CariAdi = Erp.Cariler.Where(c => c.CariId == senet.VerenCariId).Select(c => c.Adi).FirstOrDefault(),
                                ProjeId = senet.ProjeId,
                                GirisTarihi = Erp.CekSenetHareketleri.Where(h => h.CekSenetId == senet.Id && h.Senet == true && h.SonrakiDurumu == 0).OrderBy(h => h.Tarih).Select(h => h.Tarih).FirstOrDefault(),
                                Vade = senet.Vade,
                                No = senet.No,
                                SeriNo = senet.SeriNo,
                                Ozelkod = senet.Ozelkod,
                                Aciklama = senet.Aciklama,
                                BorcluAdi = senet.BorcluAdi,
                                BorcluVkno = senet.BorcluVergiNoTckNo,
                                OdemeYeri = senet.OdemeYeri,
                                Tutar = senet.Tutar,
                                DovizTutar = senet.DovizTutari,
                                DovizTuru = senet.DovizTuru,
                                DovizTuruYazi = doviz == null ? "" : doviz.MerkezBankasıKodu,
                                DovizKuru = senet.DovizKuru,
                                GizliBelge = senet.GizliBelge,
                                Kefil1 = senet.Kefil1,
                                Kefil2 = senet.Kefil2,
                                Pul = senet.Pul
                            }).ToList();

                return Ok(list);
            }
        }

        /// <summary>
        /// The body is bound to PostCekTahsilatiCekGirisAktarRequest. On success the action returns
        /// the slip ID. When BordroId is non-zero it rewrites that slip, first removing the
        /// movement, note and account row an earlier save created.
        /// </summary>
        public IHttpActionResult PostSenetTahsilatiSenetGirisAktar([FromBody] PostCekTahsilatiCekGirisAktarRequest request)
        {
            // Used as an initial exchange rate that the request's rate then replaces.
            int _ilgiliKurSayisal = 1;
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // These two flags decide which log message is written after saving.
            var yeniBordro = false;
            var bordroUpdated = false;
            try
            {
                // The try is outside the using blocks, so when an exception reaches the catch the
                // transaction has already been disposed without Commit. Its changes are therefore
                // rolled back.
                using (authResult.ErpSistem)
                using (var db = authResult.Erp)
                using (var tx = db.Database.BeginTransaction())
                {
                    var kullanici = authResult.User;
                    // The account must belong to the caller's company; otherwise the action
                    // returns before anything is written.
                    var Cari = db.Cariler.Where(c => c.CariId == request.CariId && c.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    if (Cari == null) return BadRequest("Lütfen aktif bir cari giriniz.");

                    CekSenetBordrolari bordro = null;
                    // BordroId 0 means a new slip. Its ID only exists after the first SaveChanges
                    // below.
                    if (request.BordroId == 0)
                    {
                        bordro = new CekSenetBordrolari();
                        yeniBordro = true;
                        bordro.EklemeZamani = DateTime.Now;
                        bordro.EkleyenKullaniciId = kullanici.ID;
                        bordro.EkleyenKullaniciAdiSoyadi = kullanici.AdiSoyadi;
                        db.CekSenetBordrolari.Add(bordro);
                    }
                    else
                    {
                        // The company filter keeps a caller from loading another company's slip by
                        // ID. bordroUpdated is set before the null check, but a missing slip
                        // returns immediately anyway.
                        bordro = db.CekSenetBordrolari.Where(x => x.ID == request.BordroId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        bordroUpdated = true;
                        if (bordro == null) return BadRequest("Çek senet bordrosu bulunamadı.");

                        bordro.DuzeltmeZamani = DateTime.Now;
                        bordro.DuzeltenKullaniciId = kullanici.ID;
                        bordro.DuzeltenKullaniciAdiSoyadi = kullanici.AdiSoyadi;
                        // FirstOrDefault takes one movement of this slip, matching the single
                        // movement this action writes per slip. Removing it, and the note it
                        // points to, keeps a re-save from leaving a second copy.
                        var BordroControl = db.CekSenetHareketleri.Where(x => x.BordroId == request.BordroId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (BordroControl != null)
                        {
                            db.CekSenetHareketleri.Remove(BordroControl);
                            // The note itself is deleted, not reset, because this action created
                            // it. A query by Id yields at most one row.
                            var senetler = db.Senetler.Where(x => x.Id == BordroControl.CekSenetId).ToList();
                            if (senetler.Count > 0) db.Senetler.RemoveRange(senetler);
                        }
                        // Removes the account movement with Turu 65, the same value this action
                        // writes further down, so the slip keeps one account entry.
                        CariHareketleri BordroCariControl = db.CariHareketleri.Where(x => x.HareketBelgeId == bordro.ID
                        && x.Turu == 65
                        && x.SirketKodu == authResult.Company.SirketKodu
                        && x.HareketModul == 6).FirstOrDefault();
                        if (BordroCariControl != null)
                            db.CariHareketleri.Remove(BordroCariControl);

                        // Marks every column modified, so the whole slip row is written back.
                        db.Entry(bordro).State = EntityState.Modified;
                    }

                    // A null or empty No makes the action take the next number for customer note
                    // entry and advance the counter. A number supplied by the client is used as
                    // given, and the counter is left unchanged.
                    if (request.No == "" || request.No == null)
                    {
                        bordro.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, (int)Erp.CekSenet_IslemTurleri.Musteri_Senedi_Giris, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, (int)Erp.CekSenet_IslemTurleri.Musteri_Senedi_Giris, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                    }
                    else
                        bordro.No = request.No;

                    bordro.GizliBelge = request.GizliBelge;
                    bordro.Turu = (short)Erp.CekSenet_IslemTurleri.Musteri_Senedi_Giris;
                    bordro.IslemBordroTuru = 0;
                    // Picks the smallest of the user's section codes after sorting; with no
                    // sections it is the default value.
                    bordro.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                    bordro.SirketKodu = authResult.Company.SirketKodu;
                    bordro.Tarih = request.Tarih;
                    // Substring(0, 10) throws when the account name is shorter than 10 characters
                    // or null; the catch then stores the prefix alone. Example: a name of "ABC"
                    // throws ArgumentOutOfRangeException and gives "Api Senet Tahsilatı ".
                    try { bordro.Aciklama = "Api Senet Tahsilatı " + Cari.Adi.Substring(0, 10); } catch { bordro.Aciklama = "Api Senet Tahsilatı "; }
                    bordro.BelgeNo = request.BelgeNo;
                    bordro.Durumu = 0;//Portföyde
                    bordro.ProjeId = request.ProjeId;
                    bordro.CariId = request.CariId;
                    bordro.PlasiyerId = request.PlasiyerId;
                    bordro.Tutar = request.Tutar;

                    // This save assigns bordro.ID, which the note movement and the account
                    // movement both need.
                    db.SaveChanges();

                    CekSenetHareketleri Cek = new CekSenetHareketleri();
                    Senetler hSenet = new Senetler();

                    //Senet Kayıt
                    try { hSenet.Aciklama = "Api Kayıt " + request.SeriNo; } catch { }
                    try
                    {
                        // A blank debtor name falls back to the account's name.
                        if (string.IsNullOrEmpty(request.BorcluAdi)) hSenet.BorcluAdi = Cari.Adi;
                        else hSenet.BorcluAdi = request.BorcluAdi;
                    }
                    catch { }
                    try { hSenet.GizliBelge = bordro.GizliBelge; } catch { }
                    try
                    {
                        // A blank tax number falls back to the account's VergiNo.
                        if (string.IsNullOrEmpty(request.BorcluVkno)) hSenet.BorcluVergiNoTckNo = Cari.VergiNo;
                        else hSenet.BorcluVergiNoTckNo = request.BorcluVkno;
                    }
                    catch { }
                    try
                    {
                        // Ciro is true only when the client supplied a debtor tax number.
                        if (string.IsNullOrEmpty(request.BorcluVkno)) hSenet.Ciro = false;
                        else hSenet.Ciro = true;
                    }
                    catch { }
                    hSenet.DovizTuru = request.DovizTuru;
                    hSenet.DovizTutari = request.DovizTutar;
                    try
                    {
                        // The rate is first set to 1 and then replaced by whatever the request
                        // carries.
                        hSenet.DovizKuru = _ilgiliKurSayisal;
                        hSenet.DovizKuru = request.DovizKuru;
                    }
                    catch { }
                    hSenet.Tur = 1; //Müşteri Senedi
                    hSenet.Durumu = 0;//Portföyde

                    hSenet.VerenCariId = Cari.CariId;
                    // GizliBelge picks the number series: Giris_Musteri when true,
                    // DCek_Giris_Firma otherwise. The same series is advanced below, but only when
                    // the note is actually added.
                    if (bordro.GizliBelge == true) hSenet.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, (int)Erp.CekSenetSenet_IslemTurleri.Giris_Musteri, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                    else hSenet.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, (int)Erp.CekSenetSenet_IslemTurleri.DCek_Giris_Firma, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                    hSenet.ProjeId = request.ProjeId;
                    hSenet.OdemeYeri = request.OdemeYeri;
                    hSenet.Ozelkod = "Mobil";
                    hSenet.SeriNo = request.SeriNo;
                    hSenet.SirketKodu = authResult.Company.SirketKodu;
                    hSenet.Tutar = request.Tutar;
                    hSenet.Vade = request.Vade;
                    // A Tutar of zero or less means the note is not added and the counter is not
                    // advanced. hSenet then stays unsaved and its Id keeps the type's default.
                    if (hSenet.Tutar > 0)
                    {
                        db.Senetler.Add(hSenet);
                        if (bordro.GizliBelge == true) Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, (int)Erp.CekSenetSenet_IslemTurleri.Giris_Musteri, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        else Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, (int)Erp.CekSenetSenet_IslemTurleri.DCek_Giris_Firma, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                    }

                    // Saving here assigns hSenet.Id, which the movement below links to.
                    db.SaveChanges();

                    // Çek Senet Hareket Kayıt
                    try { Cek.Aciklama = "Mobilden Giriş"; } catch { }
                    // SonrakiDurumu takes the note's Durumu 0. The GET action uses that value to
                    // find the entry date.
                    Cek.CekSenetId = hSenet.Id;
                    Cek.SonrakiDurumu = hSenet.Durumu;
                    try { Cek.Banka = ""; } catch { }
                    try { Cek.BankaHesapNo = ""; } catch { }
                    try { Cek.BankaIBAN = ""; } catch { }
                    Cek.BankaId = 0;
                    try { Cek.BorcluAdi = hSenet.BorcluAdi; } catch { }
                    try { Cek.BorcluVergiNoTckNo = hSenet.BorcluVergiNoTckNo; } catch { }
                    Cek.Tarih = bordro.Tarih;
                    Cek.CekSenetTuru = hSenet.Tur;
                    Cek.CariId = Cari.CariId;
                    Cek.PlasiyerId = bordro.PlasiyerId;
                    // Senet true and Cek false mark this as a note movement, which is what the GET
                    // filters on.
                    Cek.Senet = true;
                    Cek.Cek = false;

                    Cek.SirketKodu = bordro.SirketKodu;
                    Cek.BolumKodu = bordro.BolumKodu;
                    // BordroId is the key a later re-save of this slip uses to find and remove
                    // this movement.
                    Cek.BordroId = bordro.ID;
                    Cek.ProjeId = request.ProjeId;

                    db.CekSenetHareketleri.Add(Cek);
                    db.SaveChanges();

                    // The credit-side account row puts bordro.Tutar in Alacak and 0 in Borc, with
                    // GirisCikisKodu 1. It is always recorded in TL with DovizTutar equal to
                    // Tutar, whatever the note's currency.
                    var erp = new CariHareketleri();
                    // The text joins two lookups keyed on the slip's Turu and IslemBordroTuru with
                    // the slip description. Both Value calls need those fields set, as they are
                    // above.
                    erp.Aciklama = Erp.CekSenetBordro_Turu_SozelGetir(bordro.Turu.Value) + " " + Erp.CekHareketIslemBordrosu_Turu_SozelGetir(bordro.Turu.Value, bordro.IslemBordroTuru.Value) + " " + bordro.Aciklama;
                    erp.BolumKodu = bordro.BolumKodu;
                    erp.CariId = Cari.CariId;
                    erp.HareketBelgeId = bordro.ID;
                    erp.HareketModul = (short)Erp.Modul.CekSenet;
                    erp.SirketKodu = authResult.Company.SirketKodu;
                    // Turu 65 is the value the update branch searches for when it removes this row
                    // on a re-save.
                    erp.Turu = 65;
                    erp.GizliBelge = bordro.GizliBelge;
                    try { erp.Vade = hSenet.Vade; } catch { }
                    erp.ProjeId = request.ProjeId;
                    erp.Tutar = bordro.Tutar;
                    erp.DovizTutar = bordro.Tutar;
                    erp.DovizTuru = (short)Erp.DovizTuru.TL;
                    erp.Tarih = bordro.Tarih;
                    erp.KayitTarihi = DateTime.Now;
                    erp.No = bordro.No;
                    erp.PlasiyerId = bordro.PlasiyerId;
                    erp.BelgeOzelKodu = bordro.Ozelkod;
                    erp.BelgeNo = bordro.No;
                    erp.AmbarId = -1;
                    erp.GirisCikisKodu = 1;
                    erp.Alacak = bordro.Tutar;
                    erp.Borc = 0;
                    erp.AcikTutar = erp.Alacak;
                    // The row is added only if the slip's Durumu, set to 0 above, equals
                    // Kapanmadi. Otherwise the next SaveChanges writes nothing new.
                    if ((int?)(bordro.Durumu) == (int)Erp.CekSenetBordro_Durumlari.Kapanmadi) db.CariHareketleri.Add(erp);

                    db.SaveChanges();

                    // Stored on the request so that the final Ok, outside the using blocks, can
                    // return the slip ID.
                    request.BordroId = bordro.ID;

                    // The log call receives db and runs before Commit. The message formats the
                    // amount with "N2" and the date in the current culture's short format.
                    if (yeniBordro) Erp.LogEkle("Müşteri Senedi Giriş Bordrosu Ekledi.Api. Fiş No " + bordro.No + " Tutar: " + bordro.Tutar.Value.ToString("N2") + " Tarih " + bordro.Tarih.Value.ToShortDateString(), "", (int)Erp.Modul.CekSenet, (int)Erp.Tablo.CekSenetBordrolari, bordro.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, db);
                    if (bordroUpdated) Erp.LogEkle("Müşteri Senedi Giriş Bordrosu Değiştirdi.Api. Fiş No " + bordro.No + " Tutar: " + bordro.Tutar.Value.ToString("N2") + " Tarih " + bordro.Tarih.Value.ToShortDateString(), "", (int)Erp.Modul.CekSenet, (int)Erp.Tablo.CekSenetBordrolari, bordro.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, db);
                    // Without this Commit, disposing the transaction would roll back every save
                    // above.
                    tx.Commit();
                }
            }
            catch (Exception ex)
            {
                // The response carries only the slip number and a fixed text; the exception
                // details are not returned.
                var ErrMesaj = (request == null ? "" : request.No) + " Nolu Fişde! Çek Senet Bordro Fişi Hata Var!";
                return BadRequest(ErrMesaj);
            }

            return Ok(request.BordroId);
        }

        /// <summary>
        /// Records a note-exit slip to an account. When GirisCekSenetId is positive, an existing
        /// portfolio customer note is endorsed over. Otherwise a new debt note with Tur 2 is
        /// created. Returns the slip ID.
        /// </summary>
        public IHttpActionResult PostSenetCikisAktar([FromBody] PostSenetCikisAktarRequest request)
        {
            // Chooses between the "added" and the "changed" log message at the end.
            var yeniBordro = false;
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (var db = authResult.Erp)
            using (var tx = db.Database.BeginTransaction())
            {
                // Unlike the entry action, the try sits inside the usings. The catch returns while
                // the transaction is still open, and the dispose that follows the return rolls it
                // back.
                try
                {
                    // Checked inside the try, so the rest of the action can read request freely.
                    if (request == null) return BadRequest("Geçersiz istek.");

                    var Cari = db.Cariler.Where(c => c.CariId == request.CariId && c.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    if (Cari == null) return BadRequest("Lütfen aktif bir cari giriniz.");

                    Senetler GirisCekSenet = null;
                    if (request.GirisCekSenetId > 0)
                    {
                        // The portfolio note must belong to the caller's company and have Tur 1;
                        // any other Id returns BadRequest.
                        GirisCekSenet = db.Senetler.Where(x => x.Id == request.GirisCekSenetId
                            && x.SirketKodu == authResult.Company.SirketKodu
                            && x.Tur == 1).FirstOrDefault();
                        if (GirisCekSenet == null) return BadRequest("Portföy senedi bulunamadı.");
                    }

                    CekSenetBordrolari bordro = null;
                    if (request.BordroId == 0)
                    {
                        bordro = new CekSenetBordrolari();
                        yeniBordro = true;
                        bordro.EklemeZamani = DateTime.Now;
                        bordro.EkleyenKullaniciId = authResult.User.ID;
                        bordro.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        db.CekSenetBordrolari.Add(bordro);
                    }
                    else
                    {
                        bordro = db.CekSenetBordrolari.Where(x => x.ID == request.BordroId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (bordro == null) return BadRequest("Çek senet bordrosu bulunamadı.");

                        bordro.DuzeltmeZamani = DateTime.Now;
                        bordro.DuzeltenKullaniciId = authResult.User.ID;
                        bordro.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        // Undoes an earlier save. A Tur 2 note was created by this action, so it
                        // is deleted. A Tur 1 note was only endorsed, so it gets back the status
                        // stored in the movement's OncekiDurum (0 when null) and its VerilenCariId
                        // is reset to 0.
                        var bordroControl = db.CekSenetHareketleri.Where(x => x.BordroId == request.BordroId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (bordroControl != null)
                        {
                            db.CekSenetHareketleri.Remove(bordroControl);
                            var senet = db.Senetler.Where(x => x.Id == bordroControl.CekSenetId).FirstOrDefault();
                            if (senet != null)
                            {
                                if ((int?)(senet.Tur) == 2)
                                    db.Senetler.Remove(senet);
                                else if ((int?)(senet.Tur) == 1)
                                {
                                    senet.Durumu = bordroControl.OncekiDurum ?? 0;
                                    senet.VerilenCariId = 0;
                                }
                            }
                        }
                        // Turu 66 is the value this action writes for its account row, so a
                        // re-save replaces it instead of adding a second one.
                        CariHareketleri BordroCariControl = db.CariHareketleri.Where(x => x.HareketBelgeId == bordro.ID
                        && x.Turu == 66
                        && x.SirketKodu == authResult.Company.SirketKodu
                        && x.HareketModul == 6).FirstOrDefault();
                        if (BordroCariControl != null)
                            db.CariHareketleri.Remove(BordroCariControl);

                        db.Entry(bordro).State = EntityState.Modified;
                    }

                    // IsNullOrWhiteSpace here means a number made only of spaces also triggers
                    // automatic numbering.
                    if (string.IsNullOrWhiteSpace(request.No))
                    {
                        bordro.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, (int)Erp.CekSenet_IslemTurleri.Musteri_Senedi_Cikis, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, (int)Erp.CekSenet_IslemTurleri.Musteri_Senedi_Cikis, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                    }
                    else
                        bordro.No = request.No;

                    bordro.GizliBelge = request.GizliBelge;
                    bordro.Turu = (short)Erp.CekSenet_IslemTurleri.Musteri_Senedi_Cikis;
                    bordro.IslemBordroTuru = 0;
                    bordro.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                    bordro.SirketKodu = authResult.Company.SirketKodu;
                    bordro.Tarih = request.Tarih;
                    // A BankaId that is not positive is stored as null on the slip.
                    bordro.BankaId = request.BankaId > 0 ? (int?)request.BankaId : null;
                    if (string.IsNullOrWhiteSpace(request.Aciklama))
                    {
                        try { bordro.Aciklama = "Api Senet Çıkışı " + Cari.Adi.Substring(0, 10); }
                        catch { bordro.Aciklama = "Api Senet Çıkışı"; }
                    }
                    else
                        bordro.Aciklama = request.Aciklama;

                    // A blank BelgeNo is replaced with "MobilApp".
                    bordro.BelgeNo = string.IsNullOrWhiteSpace(request.BelgeNo) ? "MobilApp" : request.BelgeNo;
                    bordro.Durumu = 0; //Portföyde
                    bordro.ProjeId = request.ProjeId;
                    bordro.CariId = request.CariId;
                    bordro.PlasiyerId = request.PlasiyerId;

                    // A positive request amount is used as is; otherwise the portfolio note's
                    // amount is used. Example: Tutar 0 with a note of 1500 makes the slip, the
                    // movement and the account row all carry 1500.
                    var ilgiliToplam = request.Tutar;
                    if (ilgiliToplam <= 0 && GirisCekSenet != null && GirisCekSenet.Tutar.HasValue) ilgiliToplam = GirisCekSenet.Tutar.Value;

                    bordro.Tutar = ilgiliToplam;
                    // Saving here assigns bordro.ID for the movement and the account row.
                    db.SaveChanges();

                    var Senet = new CekSenetHareketleri();
                    Senetler HareketSenet = null;
                    // Stays null for a new debt note. For an endorsed note it holds the status
                    // from before this action, which a later re-save restores.
                    short? oncekiDurum = null;

                    if (GirisCekSenet != null)
                    {
                        // The tracked entity is changed in place: it becomes Durumu 1, Ciro true,
                        // and VerilenCariId points to the target account.
                        oncekiDurum = GirisCekSenet.Durumu;
                        HareketSenet = GirisCekSenet;
                        HareketSenet.VerilenCariId = Cari.CariId;
                        HareketSenet.Durumu = 1;//Cirolu
                        HareketSenet.Ciro = true;
                        HareketSenet.GizliBelge = bordro.GizliBelge;
                        HareketSenet.ProjeId = request.ProjeId;
                        HareketSenet.DuzeltenKullaniciId = authResult.User.ID;
                        HareketSenet.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        HareketSenet.DuzeltmeZamani = DateTime.Now;
                        if (!string.IsNullOrWhiteSpace(request.Aciklama))
                            HareketSenet.Aciklama = request.Aciklama;
                        else
                            HareketSenet.Aciklama = request.Tarih.ToString("dd.MM.yyyy HH:mm:ss") + " Tarihinde  Ciro Edildi (Cari : " + Cari.Adi + ")";
                    }
                    else
                    {
                        // A new debt note names no giver (VerenCariId null) and names the target
                        // account as receiver.
                        HareketSenet = new Senetler();
                        HareketSenet.Aciklama = string.IsNullOrWhiteSpace(request.Aciklama) ? "Mobil Çıkış " + request.SeriNo : request.Aciklama;
                        HareketSenet.BorcluAdi = string.IsNullOrWhiteSpace(request.BorcluAdi) ? Cari.Adi : request.BorcluAdi;
                        HareketSenet.GizliBelge = bordro.GizliBelge;
                        HareketSenet.BorcluVergiNoTckNo = string.IsNullOrWhiteSpace(request.BorcluVkno) ? Cari.VergiNo : request.BorcluVkno;
                        HareketSenet.Ciro = !string.IsNullOrWhiteSpace(request.BorcluVkno);
                        HareketSenet.DovizTuru = request.DovizTuru;
                        HareketSenet.DovizTutari = request.DovizTutar;
                        // A rate of zero or less is stored as 1.
                        HareketSenet.DovizKuru = request.DovizKuru <= 0 ? 1 : request.DovizKuru;
                        HareketSenet.Tur = 2;//Borç Senedi
                        HareketSenet.Durumu = 1;//Cirolu

                        HareketSenet.VerenCariId = null;
                        HareketSenet.VerilenCariId = Cari.CariId;
                        // The counter type comes from Tur: with Tur 2, GizliBelge true gives 2 +
                        // 26 = 28 and otherwise 2 + 22 = 24. The same expression is advanced below
                        // only when the note is added.
                        if (bordro.GizliBelge == true)
                            HareketSenet.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, HareketSenet.Tur.Value + 26, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        else
                            HareketSenet.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, HareketSenet.Tur.Value + 22, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);

                        HareketSenet.ProjeId = request.ProjeId;
                        HareketSenet.OdemeYeri = request.OdemeYeri;
                        HareketSenet.Ozelkod = "Mobil";
                        HareketSenet.SeriNo = request.SeriNo;
                        HareketSenet.SirketKodu = authResult.Company.SirketKodu;
                        HareketSenet.Tutar = ilgiliToplam;
                        HareketSenet.Vade = request.Vade;
                        // As on entry, a debt note whose amount is not positive is neither added
                        // nor numbered.
                        if (HareketSenet.Tutar > 0)
                        {
                            db.Senetler.Add(HareketSenet);
                            if (bordro.GizliBelge == true)
                                Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, HareketSenet.Tur.Value + 26, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                            else
                                Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, HareketSenet.Tur.Value + 22, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        }
                    }

                    // Writes the endorsement changes or inserts the new note, giving HareketSenet
                    // an Id.
                    db.SaveChanges();

                    // Çek Senet Hareketi
                    Senet.Aciklama = "Mobilden Çıkış";
                    // OncekiDurum and SonrakiDurumu record the status before and after this exit.
                    // A later re-save reads OncekiDurum back.
                    Senet.CekSenetId = HareketSenet.Id;
                    Senet.OncekiDurum = oncekiDurum;
                    Senet.SonrakiDurumu = HareketSenet.Durumu;
                    Senet.Banka = string.IsNullOrWhiteSpace(request.Banka) ? "" : request.Banka;
                    Senet.BankaHesapNo = string.IsNullOrWhiteSpace(request.BankaHesap) ? "" : request.BankaHesap;
                    Senet.BankaIBAN = string.IsNullOrWhiteSpace(request.BankaIban) ? "" : request.BankaIban;
                    // A bank id that is not positive is stored as 0 here, where the slip stored
                    // null.
                    Senet.BankaId = request.BankaId > 0 ? request.BankaId : 0;
                    Senet.BorcluAdi = HareketSenet.BorcluAdi;
                    Senet.BorcluVergiNoTckNo = HareketSenet.BorcluVergiNoTckNo;
                    Senet.Tarih = bordro.Tarih;
                    Senet.CekSenetTuru = HareketSenet.Tur;
                    Senet.CariId = Cari.CariId;
                    Senet.PlasiyerId = bordro.PlasiyerId;
                    Senet.Senet = true;
                    Senet.Cek = false;

                    Senet.SirketKodu = bordro.SirketKodu;
                    Senet.BolumKodu = bordro.BolumKodu;
                    Senet.BordroId = bordro.ID;
                    Senet.ProjeId = request.ProjeId;
                    // The movement takes the slip total, while its currency fields are copied from
                    // the note.
                    Senet.Tutar = ilgiliToplam;
                    Senet.DovizTutari = HareketSenet.DovizTutari;
                    Senet.DovizTuru = HareketSenet.DovizTuru;

                    db.CekSenetHareketleri.Add(Senet);
                    db.SaveChanges();

                    // The debit-side account row puts the total in Borc and 0 in Alacak, with
                    // GirisCikisKodu -1. BelgeNo is always "MobilApp", whatever the slip's
                    // BelgeNo.
                    var erp = new CariHareketleri();
                    erp.Aciklama = Erp.CekSenetBordro_Turu_SozelGetir(bordro.Turu.Value) + " " + Erp.CekHareketIslemBordrosu_Turu_SozelGetir(bordro.Turu.Value, bordro.IslemBordroTuru.Value) + " " + bordro.Aciklama;
                    erp.BolumKodu = bordro.BolumKodu;
                    erp.CariId = Cari.CariId;
                    erp.HareketBelgeId = bordro.ID;
                    erp.HareketModul = (short)Erp.Modul.CekSenet;
                    erp.SirketKodu = authResult.Company.SirketKodu;
                    erp.Turu = 66;
                    erp.GizliBelge = bordro.GizliBelge;
                    erp.Vade = HareketSenet.Vade;
                    erp.ProjeId = request.ProjeId;
                    erp.Tutar = bordro.Tutar;
                    erp.DovizTutar = bordro.Tutar;
                    erp.DovizTuru = (short)Erp.DovizTuru.TL;
                    erp.Tarih = bordro.Tarih;
                    erp.KayitTarihi = DateTime.Now;
                    erp.No = bordro.No;
                    erp.PlasiyerId = bordro.PlasiyerId;
                    erp.BelgeOzelKodu = bordro.Ozelkod;
                    erp.BelgeNo = "MobilApp";
                    erp.AmbarId = -1;
                    erp.GirisCikisKodu = -1;
                    erp.Alacak = 0;
                    erp.Borc = bordro.Tutar;
                    erp.AcikTutar = erp.Borc;
                    // Added under the same Kapanmadi condition as in the entry action.
                    if ((int?)(bordro.Durumu) == (int)Erp.CekSenetBordro_Durumlari.Kapanmadi) db.CariHareketleri.Add(erp);

                    db.SaveChanges();

                    request.BordroId = bordro.ID;

                    // The message prefix shows whether a new debt note or an endorsed portfolio
                    // note went out.
                    if (yeniBordro) Erp.LogEkle((GirisCekSenet == null ? "Borç Senedi Çıkış Bordrosu Ekledi.Api. Fiş No " : "Portföy Senedi Çıkış Bordrosu Ekledi.Api. Fiş No ") + bordro.No + " Tutar: " + bordro.Tutar.Value.ToString("N2") + " Tarih " + bordro.Tarih.Value.ToShortDateString(), "", (int)Erp.Modul.CekSenet, (int)Erp.Tablo.CekSenetBordrolari, bordro.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, db);
                    else Erp.LogEkle((GirisCekSenet == null ? "Borç Senedi Çıkış Bordrosu Değiştirdi.Api. Fiş No " : "Portföy Senedi Çıkış Bordrosu Değiştirdi.Api. Fiş No ") + bordro.No + " Tutar: " + bordro.Tutar.Value.ToString("N2") + " Tarih " + bordro.Tarih.Value.ToShortDateString(), "", (int)Erp.Modul.CekSenet, (int)Erp.Tablo.CekSenetBordrolari, bordro.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, db);
                    // Commits everything above in one step; an earlier return or exception leaves
                    // it uncommitted.
                    tx.Commit();
                }
                catch (Exception ex)
                {
                    // Only the slip number is reported; the exception itself is not returned.
                    var ErrMesaj = (request == null ? "" : request.No) + " Nolu Fişde! Senet Çıkış Bordro Fişi Hata Var!";
                    return BadRequest(ErrMesaj);
                }
            }

            // request cannot be null here, because a null body already returned BadRequest.
            return Ok(request.BordroId);
        }
    }
}
