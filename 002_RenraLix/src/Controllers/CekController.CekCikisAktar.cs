/*
 * Records a cheque outflow voucher through a Web API POST. It either endorses an existing
 * portfolio cheque or creates a new payable cheque card, and in both cases it issues the cheque to
 * the given current account. One database transaction holds the voucher header, the cheque card, a
 * cheque movement row and a debit ledger row for the account. These are saved in that order
 * because each later row needs the IDs assigned by the earlier saves. Editing an existing voucher
 * first deletes its previous movement, its generated cheque and its ledger row, then rebuilds them
 * from the request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Web.Http;
using System.Data.Entity;
using System.Data.SqlClient;
using RenraLix.Utilities;
using ErpEntityLibrary;
using Cekler = ErpEntityLibrary.Cekler;
using CekSenetHareketleri = ErpEntityLibrary.CekSenetHareketleri;
using static RenraLix.Utilities.Erp;
using RenraLix.Controllers;
using Newtonsoft.Json;
using RenraLix.Models;
using System.Security.AccessControl;
using RenraLix.Helpers;
using System.Data.Entity.Core.Metadata.Edm;
using PdfSharp.Charting;
using RenraLix.Models.CekSenet;


namespace RenraLix.Controllers
{
    public partial class CekController : ApiController
    {
        /// <summary>
        /// Returns 200 with the voucher ID on success. It returns a 400 with a Turkish message on
        /// validation failure or on any exception, and an auth error response when authentication
        /// fails.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostCekCikisAktar([FromBody] PostCekCikisAktarRequest request)
        {
            // Set to true only on the create path. It picks the "added" or "changed" wording of
            // the audit log at the end.
            var yeni = false;
            // Authentication and database setup run before the request is inspected. The user,
            // company code, department list and both contexts used below all come from authResult.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // The transaction is disposed first, before the two contexts. If an early return or
            // the catch block leaves without reaching Commit, the transaction is disposed
            // uncommitted and every write made inside it is rolled back.
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            using (var tx = erp.Database.BeginTransaction())
            {
                // Every failure inside this block, including lookups and SaveChanges calls, falls
                // through to the generic catch. That catch returns BadRequest instead of throwing.
                try
                {
                    // The null check sits inside the transaction, after authentication. A null
                    // body therefore still needs valid credentials to get this message.
                    if (request == null)
                        return BadRequest("Geçersiz istek.");

                    // The account must belong to the caller's company. An ID from another company
                    // is treated the same as a missing one.
                    var cari = erp.Cariler.Where(c => c.CariId == request.CariId && c.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    if (cari == null)
                        return BadRequest("Lütfen aktif bir cari giriniz.");

                    var portfoyCek = (Cekler)null;
                    // An ID of 0 or below means there is no portfolio cheque, so a new cheque card
                    // is created later. A positive ID must match a cheque of this company.
                    if (request.GirisCekSenetId > 0)
                    {
                        portfoyCek = erp.Cekler.FirstOrDefault(x => x.Id == request.GirisCekSenetId && x.SirketKodu == authResult.Company.SirketKodu);
                        if (portfoyCek == null)
                            return BadRequest("Portföy çeki bulunamadı.");
                    }
                    // An amount of zero or less is accepted only with a portfolio cheque, whose
                    // own amount is used instead further down.
                    if (portfoyCek == null && request.Tutar <= 0)
                        return BadRequest("Tutar sıfırdan büyük olmalıdır.");


                    CekSenetBordrolari bordro = null;
                    // A BordroId of 0 means create. Any other value edits an existing voucher of
                    // the same company.
                    if (request.BordroId == 0)
                    {
                        bordro = new CekSenetBordrolari();
                        yeni = true;
                        bordro.EklemeZamani = DateTime.Now;
                        bordro.EkleyenKullaniciId = authResult.User.ID;
                        bordro.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        erp.CekSenetBordrolari.Add(bordro);


                    }
                    else
                    {
                        // For an edit, only the modifier audit fields are stamped here. The
                        // creator fields set on insert are left untouched.
                        bordro = erp.CekSenetBordrolari.Where(x => x.ID == request.BordroId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (bordro == null)
                            return BadRequest("Çek senet bordrosu bulunamadı.");
                        bordro.DuzeltmeZamani = DateTime.Now;
                        bordro.DuzeltenKullaniciId = authResult.User.ID;
                        bordro.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        // Only the first movement row linked to this voucher is looked up and
                        // removed. Any later rows remain.
                        var BordroControl = erp.CekSenetHareketleri.Where(x => x.BordroId == request.BordroId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (BordroControl != null)
                        {
                            erp.CekSenetHareketleri.Remove(BordroControl);
                            var BordroControlCek = erp.Cekler.FirstOrDefault(x => x.Id == BordroControl.CekSenetId && x.SirketKodu == authResult.Company.SirketKodu);
                            if (BordroControlCek != null)
                            {
                                // Only a cheque card whose Tur equals 2 is deleted with the old
                                // movement. Other cheque cards stay in the table even though their
                                // old movement is gone.
                                if ((int?)BordroControlCek?.Tur == 2)
                                {
                                    erp.Cekler.Remove(BordroControlCek);
                                }
                            }
                            // The old debit ledger row is matched on voucher ID, the BorcCeki
                            // type, the company and the cheque module. These are the same values
                            // the new ledger row is written with below, so a later edit finds and
                            // replaces it.
                            var CariHareketControl = erp.CariHareketleri.Where(x => x.HareketBelgeId == bordro.ID && x.Turu == ((short)CariHareket_Turleri.BorcCeki) && x.SirketKodu == authResult.Company.SirketKodu && x.HareketModul == (int)Modul.CekSenet).FirstOrDefault();
                            if (CariHareketControl != null)
                            {
                                erp.CariHareketleri.Remove(CariHareketControl);
                            }
                        }

                        // Marks the loaded voucher as modified so the field assignments below are
                        // written as an update.
                        erp.Entry(bordro).State = System.Data.Entity.EntityState.Modified;
                    }

                    // Fiş Numarası!
                    if (request.No == "" || request.No == null)
                    {
                        // Reads the next voucher number for sequence 2 of the cheque module and
                        // then advances the counter. The counter moves only when the client sends
                        // no number of its own.
                        bordro.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, 2, authResult.Company.SirketKodu, erp, erpSistem);
                        Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, 2, authResult.Company.SirketKodu, erp, erpSistem);
                    }
                    else
                    {
                        bordro.No = request.No;
                    }
                    bordro.GizliBelge = request.GizliBelge;

                    // Sabit
                    bordro.Turu = (int)CekSenet_Bordro_Turleri.Borc_CekCikisBordrosu;
                    bordro.IslemBordroTuru = (int)CekSenet_Bordro_IslemBordroTurleri.Normal;
                    // Takes the smallest of the user's department codes in sort order. If the user
                    // has none, the value is the default for the element type.
                    bordro.BolumKodu = authResult.Bolumler
    .OrderBy(x => x)
    .FirstOrDefault();
                    bordro.SirketKodu = authResult.Company.SirketKodu;

                    bordro.Tarih = request.Tarih;

                    // İsteğe bağlı
                    bordro.BankaId = request.BankaId > 0 ? request.BankaId : null;

                    // With no description supplied, the text is built from the first 10 characters
                    // of the account name.
                    if (string.IsNullOrWhiteSpace(request.Aciklama))
                    {
                        try
                        {
                            // Substring(0, 10) throws when the name is shorter than 10 characters
                            // or null. For example, a name of "ABC" (length 3) throws and the
                            // plain text in the catch is used instead.
                            bordro.Aciklama = "Api Çek Çıkışı " + cari.Adi.Substring(0, 10);

                        }
                        catch (Exception)
                        {

                            bordro.Aciklama = "Api Çek Çıkışı";
                        }
                    }
                    else
                    {
                        bordro.Aciklama = request.Aciklama;

                    }
                    bordro.BelgeNo = "MobilApp";
                    bordro.Durumu = (int)CekSenet_HareketDurumu.YeniKayit;

                    bordro.ProjeId = request.ProjeId;
                    bordro.CariId = request.CariId;
                    bordro.PlasiyerId = request.PlasiyerId;
                    // The request amount wins when it is positive. Otherwise the portfolio
                    // cheque's amount is used if it is set. Example: request 0 and cheque 1500
                    // give 1500 for the voucher, the movement and the ledger.
                    decimal Tutar = request.Tutar;
                    if (Tutar <= 0)
                    {
                        if (portfoyCek != null)
                        {
                            if (portfoyCek.Tutar != null)
                                Tutar = (decimal)portfoyCek.Tutar;
                        }
                    }
                    bordro.Tutar = Tutar;

                    // The voucher is saved before any row that refers to bordro.ID is built.
                    erp.SaveChanges();


                    CekSenetHareketleri CekPortfoyuHareket = new CekSenetHareketleri();
                    var yenicek = (Cekler)null;
                    short? oncekiDurum = null;
                    // Endorsing a portfolio cheque keeps its status from before the change, so the
                    // movement row can record both the old and the new status.
                    if (portfoyCek != null)
                    {
                        oncekiDurum = portfoyCek.Durumu;
                        yenicek = portfoyCek;
                        // Bank details are overwritten only by request values that are present.
                        // Missing values keep what the cheque already holds.
                        if (request.BankaId > 0)
                        {
                            yenicek.BankaId = request.BankaId;
                        }
                        if (!string.IsNullOrWhiteSpace(request.Banka))
                        {
                            yenicek.Banka = request.Banka;
                        }
                        if (!string.IsNullOrWhiteSpace(request.BankaHesap))
                        {
                            yenicek.BankaHesapNo = request.BankaHesap;
                        }
                        if (!string.IsNullOrWhiteSpace(request.BankaIban))
                        {
                            yenicek.BankaIBAN = request.BankaIban;
                        }
                        if (!string.IsNullOrWhiteSpace(request.OdemeYeri))
                        {
                            yenicek.OdemeYeri = request.OdemeYeri;
                        }

                        // The cheque is now marked as given to this account, moved to the
                        // voucher-bound status and flagged as endorsed.
                        yenicek.VerilenCariId = (int)cari.CariId;
                        yenicek.Durumu = (int)Erp.Cek_Durum.BordroluAlacakCeki;
                        yenicek.Ciro = true;

                        yenicek.GizliBelge = bordro.GizliBelge;
                        yenicek.ProjeId = request.ProjeId;
                        yenicek.DuzeltenKullaniciId = authResult.User.ID;
                        yenicek.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        yenicek.DuzeltmeZamani = DateTime.Now;

                        if (!string.IsNullOrWhiteSpace(request.Aciklama))
                        {
                            yenicek.Aciklama = request.Aciklama;

                        }
                        else
                        {
                            // The default note embeds the voucher date in "dd.MM.yyyy HH:mm:ss"
                            // form and the full account name.
                            yenicek.Aciklama = request.Tarih.ToString("dd.MM.yyyy HH:mm:ss") + " Tarihinde  Ciro Edildi (Cari : " + cari.Adi + ")";
                        }
                    }
                    else
                    {
                        // With no portfolio cheque, a new cheque card is created. It has no giving
                        // account and has this account as its receiver.
                        yenicek = new Cekler();
                        yenicek.Aciklama = string.IsNullOrWhiteSpace(request.Aciklama) ? "Mobil Çıkış " + request.SeriNo : request.Aciklama;
                        yenicek.Banka = request.Banka;
                        yenicek.BankaHesapNo = request.BankaHesap;
                        yenicek.BankaIBAN = request.BankaIban;
                        yenicek.BankaId = request.BankaId;
                        // The debtor name and tax number fall back to the account's own name and
                        // tax number when they are not supplied.
                        yenicek.BorcluAdi = string.IsNullOrWhiteSpace(request.BorcluAdi) ? cari.Adi : request.BorcluAdi;
                        yenicek.GizliBelge = bordro.GizliBelge;
                        yenicek.BorcluVergiNoTckNo = string.IsNullOrWhiteSpace(request.BorcluVkno) ? cari.VergiNo : request.BorcluVkno;
                        // Ciro is true only when the client sends a debtor tax number. Defaulting
                        // the number from the account leaves Ciro false.
                        yenicek.Ciro = !string.IsNullOrWhiteSpace(request.BorcluVkno);
                        yenicek.DovizTuru = request.DovizTuru;
                        yenicek.DovizTutari = request.DovizTutar;
                        // An exchange rate of zero or less is stored as 1.
                        yenicek.DovizKuru = request.DovizKuru > 0 ? request.DovizKuru : 1;
                        yenicek.Tur = (int)Cek_Senet_Kart_Turu.Cek;
                        yenicek.Durumu = (int)Cek_Durum.BordroluAlacakCeki;

                        yenicek.VerenCariId = null;
                        yenicek.VerilenCariId = (int)cari.CariId;

                        // Hidden and normal documents draw from separate number sequences. Their
                        // indexes are the card type value plus 24 and plus 20 respectively.
                        if ((bool)bordro.GizliBelge)
                            yenicek.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, (int)yenicek.Tur + 24, authResult.Company.SirketKodu, erp, erpSistem);
                        else
                            yenicek.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, (int)yenicek.Tur + 20, authResult.Company.SirketKodu, erp, erpSistem);

                        yenicek.ProjeId = request.ProjeId;


                        yenicek.OdemeYeri = request.OdemeYeri;
                        yenicek.SeriNo = request.SeriNo;
                        yenicek.SirketKodu = authResult.Company.SirketKodu;
                        yenicek.Tutar = Tutar;
                        yenicek.Vade = request.Vade;

                        // The card is added, and its number sequence advanced, only for a positive
                        // amount. With zero or less, the card is never inserted.
                        if (yenicek.Tutar > 0)
                        {
                            erp.Cekler.Add(yenicek);

                            if ((bool)bordro.GizliBelge)
                                Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, (int)yenicek.Tur + 24, authResult.Company.SirketKodu, erp, erpSistem);
                            else
                                Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, (int)yenicek.Tur + 20, authResult.Company.SirketKodu, erp, erpSistem);
                        }
                    }


                    // This second save gives an inserted card its Id, which the movement row
                    // copies next.
                    erp.SaveChanges();
                    CekPortfoyuHareket.Aciklama = "Mobilden Çıkış";
                    CekPortfoyuHareket.CekSenetId = yenicek.Id;
                    // For a new card, the previous status stays null. For a portfolio cheque, it
                    // holds the status read before the change.
                    CekPortfoyuHareket.OncekiDurum = oncekiDurum;
                    CekPortfoyuHareket.SonrakiDurumu = yenicek.Durumu;
                    CekPortfoyuHareket.Banka = yenicek.Banka;
                    CekPortfoyuHareket.BankaHesapNo = yenicek.BankaHesapNo;
                    CekPortfoyuHareket.BankaIBAN = yenicek.BankaIBAN;
                    CekPortfoyuHareket.BankaId = yenicek.BankaId;
                    CekPortfoyuHareket.BorcluAdi = yenicek.BorcluAdi;
                    CekPortfoyuHareket.BorcluVergiNoTckNo = yenicek.BorcluVergiNoTckNo;
                    CekPortfoyuHareket.Tarih = bordro.Tarih;
                    CekPortfoyuHareket.CariId = (int)cari.CariId;
                    CekPortfoyuHareket.PlasiyerId = bordro.PlasiyerId;
                    CekPortfoyuHareket.SirketKodu = bordro.SirketKodu;
                    CekPortfoyuHareket.BolumKodu = bordro.BolumKodu;
                    CekPortfoyuHareket.BordroId = bordro.ID;
                    CekPortfoyuHareket.CekSenetTuru = (int?)yenicek.Tur;
                    CekPortfoyuHareket.Senet = false;
                    CekPortfoyuHareket.Cek = true;
                    CekPortfoyuHareket.ProjeId = request.ProjeId;
                    CekPortfoyuHareket.Tutar = Tutar;
                    CekPortfoyuHareket.DovizTutari = yenicek.DovizTutari;
                    CekPortfoyuHareket.DovizTuru = yenicek.DovizTuru;


                    erp.CekSenetHareketleri.Add(CekPortfoyuHareket);
                    erp.SaveChanges();
                    //Cari Hareketler
                    var cariHareket = new CariHareketleri();
                    // The ledger description joins the display names of the voucher type and the
                    // processing type, then adds the voucher's own description.
                    cariHareket.Aciklama = CekSenetBordro_Turu_SozelGetir((short)bordro.Turu) + " " + CekHareketIslemBordrosu_Turu_SozelGetir((short)bordro.Turu, (int)bordro.IslemBordroTuru) + " " + bordro.Aciklama;
                    cariHareket.BolumKodu = bordro.BolumKodu;
                    cariHareket.CariId = (int)cari.CariId;
                    cariHareket.HareketBelgeId = bordro.ID;
                    cariHareket.HareketModul = (short)Modul.CekSenet;
                    cariHareket.SirketKodu = authResult.Company.SirketKodu;
                    cariHareket.Turu = (short)CariHareket_Turleri.BorcCeki;
                    cariHareket.GizliBelge = bordro.GizliBelge;
                    cariHareket.Vade = yenicek.Vade;
                    cariHareket.ProjeId = request.ProjeId;
                    // The account is debited with the voucher amount and credited nothing. The
                    // open amount starts equal to the full debit, and the currency is fixed to 1
                    // with the currency amount set to the same value.
                    cariHareket.Tutar = bordro.Tutar;
                    cariHareket.DovizTutar = bordro.Tutar;
                    cariHareket.DovizTuru = 1;
                    cariHareket.Tarih = bordro.Tarih;
                    cariHareket.KayitTarihi = DateTime.Now;
                    cariHareket.No = bordro.No;
                    cariHareket.PlasiyerId = (int?)bordro.PlasiyerId;
                    cariHareket.BelgeOzelKodu = bordro.Ozelkod;
                    cariHareket.BelgeNo = "MobilApp";
                    cariHareket.AmbarId = -1;
                    cariHareket.GirisCikisKodu = -1;
                    cariHareket.Alacak = 0;
                    cariHareket.Borc = bordro.Tutar;
                    cariHareket.AcikTutar = cariHareket.Borc;

                    // bordro.Durumu is set to YeniKayit earlier in this method. In this flow the
                    // ledger row is therefore always added.
                    if (bordro.Durumu == (int)CekSenet_HareketDurumu.YeniKayit)
                    {
                        erp.CariHareketleri.Add(cariHareket);
                    }

                    erp.SaveChanges();
                    // The request object carries the voucher ID back as the response value.
                    request.BordroId = bordro.ID;
                    //Log Kayıtları

                    if (yeni)
                    {
                        // The audit text differs between a payable cheque and a portfolio cheque,
                        // and between create and edit. The amount is formatted with "N2" and the
                        // date in the current culture's short form.
                        LogEkle(((portfoyCek == null ? "Borç Çeki Çıkış Bordrosu Ekledi.Api. Fiş No " : "Portföy Çeki Çıkış Bordrosu Ekledi.Api. Fiş No ")) + bordro.No + " Tutar: " + ((decimal)bordro.Tutar).ToString("N2") + " Tarih " + ((DateTime)bordro.Tarih).ToShortDateString(), "", (short)Erp.Modul.CekSenet, 1, bordro.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, erp);
                    }
                    else
                    {
                        LogEkle(((portfoyCek == null ? "Borç Çeki Çıkış Bordrosu Değiştirdi.Api. Fiş No " : "Portföy Çeki Çıkış Bordrosu Değiştirdi.Api. Fiş No ")) + bordro.No + " Tutar: " + ((decimal)bordro.Tutar).ToString("N2") + " Tarih " + ((DateTime)bordro.Tarih).ToShortDateString(), "", (short)Erp.Modul.CekSenet, 1, bordro.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, erp);
                    }
                    // Commit is reached only after every save and the log entry have succeeded.
                    // All rows become durable together.
                    tx.Commit();
                    return Ok(request.BordroId);
                }
                catch (Exception ex)
                {
                    // The error message carries only the voucher number sent by the client, or an
                    // empty prefix when the body is null. Exception details are not returned.
                    string hatamesaji = (request == null ? "" : request.No) + " Nolu Fişde! Çek Çıkış Bordro Fişi Hata Var!";
                    return BadRequest(hatamesaji);
                }
            }
        }



    }
}
