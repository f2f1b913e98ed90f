/*
 * Records a customer cheque collection sent by a mobile client as a cheque/note voucher in the ERP
 * database. After authentication, one database transaction creates or reopens the voucher, fills
 * its header, saves one cheque, saves a cheque movement linked to the voucher and cheque, and then
 * adds a current-account credit entry for the customer. Updating an existing voucher first deletes
 * the first stored movement for it, that movement's cheque and the matching account entry, and
 * then writes fresh rows. Several SaveChanges calls run inside the transaction so that generated
 * keys exist before later rows use them, and only the final Commit makes the work permanent.
 */
using ErpEntityLibrary;
using Cekler = ErpEntityLibrary.Cekler;
using RenraLix.Helpers;
using RenraLix.Models.CekSenet;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;



namespace RenraLix.Controllers
{
    public partial class CekController : ApiController
    {
        #region Çek Senet Tahsilati Çek Giriş Aktar
        /// <summary>
        /// Returns the voucher ID on success. Returns 400 if the customer or voucher is not in the
        /// caller's company, or if any step throws. A BordroId of 0 in the request means create a
        /// new voucher, and any other value means rebuild that voucher.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostCekTahsilatiCekGirisAktar([FromBody] PostCekTahsilatiCekGirisAktarRequest request)
        {
            // 1 is written to cek.DovizKuru before the request's rate replaces it at the next
            // statement.
            int dvKuru = 1;
            // Selects the log text at the end: "Ekledi" for a new voucher, "Değiştirdi" for an
            // update.
            bool bAdd = false;

            // Tek satır ile tüm authentication ve Firma/Donem kontrolü
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // Returns before any database work, so a failed login never opens a transaction.
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts are disposed when the request ends. `erp` holds the entities, and
            // `sistem` is passed only to the record-numbering helpers.
            using (var sistem = authResult.ErpSistem)
            {
                using (var erp = authResult.Erp)
                {
                    #region Çek Senet Fişi Ekleme veya Güncelleme
                    // Every SaveChanges below writes inside this transaction. Leaving the block
                    // through a return or an exception without reaching Commit disposes it
                    // uncommitted, so none of the inserts or deletes persist.
                    using (var transaction = erp.Database.BeginTransaction())
                    {
                    try
                    {
                        // The customer lookup is filtered by the caller's company code, so an ID
                        // that belongs to another company is treated as missing.
                        Cari cariMusteri = erp.Cariler.Where(c => c.CariId == request.CariId && c.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (cariMusteri == null)
                        {
                            // This return happens inside the transaction before any write, so
                            // nothing is changed.
                            return BadRequest("Lütfen aktif bir cari giriniz.");
                        }
                        CekSenetBordrolari bordro = null;
                        //yeni bordro oluştur
                        if (request.BordroId == 0)
                        {
                            // Yeni çek senet bordrosu oluştur
                            bordro = new CekSenetBordrolari();
                            // Set only on this branch, so the later log call can tell a creation
                            // from an edit.
                            bAdd = true;

                            bordro.EklemeZamani = DateTime.Now;
                            bordro.EkleyenKullaniciId = authResult.User.ID;
                            bordro.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;

                            // The new voucher is tracked before its fields are filled. The
                            // assignments below are still saved by the SaveChanges after the
                            // header block.
                            erp.CekSenetBordrolari.Add(bordro);
                        }
                        // var olan bordroyu güncelle
                        else
                        {
                            // Company-scoped like the customer lookup. An ID from another company
                            // returns 400 here.
                            bordro = erp.CekSenetBordrolari.Where(x => x.ID == request.BordroId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                            if (bordro == null)
                            {
                                return BadRequest("Çek senet bordrosu bulunamadı.");
                            }
                            bordro.DuzeltmeZamani = DateTime.Now;
                            bordro.DuzeltenKullaniciId = authResult.User.ID;
                            bordro.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;


                            // Uses FirstOrDefault, so only one movement for this voucher is
                            // removed per call. The cheque and account entry removed next are
                            // those tied to this one movement and this voucher.
                            CekSenetHareketleri BordroControl = erp.CekSenetHareketleri.Where(x => x.BordroId == request.BordroId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                            if (BordroControl != null)
                            {
                                erp.CekSenetHareketleri.Remove(BordroControl);

                                // Deletes the cheque referenced by the movement. A replacement
                                // cheque with a new number is created further down.
                                List<Cekler> CekControlList = erp.Cekler.Where(x => x.Id == BordroControl.CekSenetId && x.SirketKodu == authResult.Company.SirketKodu).ToList();
                                if (CekControlList.Count > 0)
                                {
                                    erp.Cekler.RemoveRange(CekControlList);
                                }

                                // The constants Turu 61 and HareketModul 6, together with
                                // HareketBelgeId = voucher ID, are the same values written to the
                                // account entry below. This is how the entry from an earlier call
                                // is found again.
                                CariHareketleri CariHarektler = erp.CariHareketleri.Where(x => x.HareketBelgeId == bordro.ID && x.Turu == 61 && x.SirketKodu == authResult.Company.SirketKodu && x.HareketModul == 6).FirstOrDefault();
                                if (CariHarektler != null)
                                {
                                    erp.CariHareketleri.Remove(CariHarektler);
                                }
                            }
                            // Marks the voucher as modified so that all its columns are written,
                            // not only the ones changed in this request.
                            erp.Entry(bordro).State = System.Data.Entity.EntityState.Modified;
                        }


                        #region Bordrolara Ait Bilgilerin Set Edilmesi Ve Eklenmesi
                        // If the client sends no number, the next voucher number is read from the
                        // numbering helper for module CekSenet, series 1, and the counter is
                        // advanced at once. A client-supplied number is stored as given, and the
                        // counter is not advanced.
                        if (request.No == "" || request.No == null)
                        {
                            bordro.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, 1, authResult.Company.SirketKodu, erp, sistem);
                            Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, 1, authResult.Company.SirketKodu, erp, sistem);
                        }
                        else
                        {
                            bordro.No = request.No;
                        }
                        bordro.GizliBelge = request.GizliBelge;
                        bordro.Turu = 1;
                        bordro.IslemBordroTuru = 0;
                        // Takes the lowest-sorting department code the user has. If the user has
                        // none, it falls back to the default value of that type.
                        bordro.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                        bordro.SirketKodu = authResult.Company.SirketKodu;
                        bordro.Tarih = request.Tarih;
                        try
                        {
                            // Substring(0, 10) throws when the customer name is shorter than 10
                            // characters or is null. For a name such as "ABC", the catch stores
                            // the text without a name.
                            bordro.Aciklama = "Api Çek Tahsilatı " + cariMusteri.Adi.Substring(0, 10);
                        }
                        catch
                        {
                            bordro.Aciklama = "Api Çek Tahsilatı ";
                        }

                        bordro.BelgeNo = "MobilApp";
                        // Status 0 is also the condition for adding the account entry further
                        // down.
                        bordro.Durumu = 0;
                        bordro.ProjeId = request.ProjeId;
                        bordro.CariId = request.CariId;
                        bordro.PlasiyerId = request.PlasiyerId;
                        bordro.Tutar = request.Tutar;


                        // This first save gives a new voucher its ID, which the movement and
                        // account entry reference below.
                        erp.SaveChanges();
                        #endregion

                        #region Çek & Senet Hareketleri ile Çek Senet İşlemesi
                        CekSenetHareketleri cekhareket = new CekSenetHareketleri();
                        Cekler cek = new Cekler();
                        try
                        {
                            cek.Aciklama = "Mobil Giriş " + request.SeriNo;
                        }
                        catch { }
                        try
                        {
                            cek.Banka = request.Banka;
                        }
                        catch { }
                        try
                        {
                            cek.BankaHesapNo = request.BankaHesap;
                        }
                        catch { }
                        try
                        {
                            cek.BankaIBAN = request.BankaIban;
                        }
                        catch { }
                        try
                        {
                            cek.BankaId = 0;
                        }
                        catch
                        {
                        }
                        try
                        {
                            // When the request has no debtor name, the customer's own name is
                            // used.
                            if (string.IsNullOrEmpty(request.BorcluAdi))
                            {
                                cek.BorcluAdi = cariMusteri.Adi;
                            }
                            else
                            {
                                cek.BorcluAdi = request.BorcluAdi;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            cek.GizliBelge = bordro.GizliBelge;
                        }
                        catch
                        {
                        }
                        try
                        {
                            // When the request has no debtor tax or ID number, the customer's tax
                            // number is used.
                            if (string.IsNullOrEmpty(request.BorcluVkno))
                            {
                                cek.BorcluVergiNoTckNo = cariMusteri.VergiNo;
                            }
                            else
                            {
                                cek.BorcluVergiNoTckNo = request.BorcluVkno;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            // Endorsement (Ciro) depends on the debtor tax number: it is true only
                            // when the request supplies one.
                            if (string.IsNullOrEmpty(request.BorcluVkno))
                            {
                                cek.Ciro = false;
                            }
                            else
                            {
                                cek.Ciro = true;
                            }
                        }
                        catch
                        { }
                        cek.DovizTuru = request.DovizTuru;
                        cek.DovizTutari = request.DovizTutar;
                        try
                        {
                            cek.DovizKuru = dvKuru;
                            cek.DovizKuru = request.DovizKuru;
                        }
                        catch { }
                        cek.Tur = 1;
                        cek.Durumu = 0;
                        cek.VerenCariId = cariMusteri.CariId;
                        // The cheque number series depends on Tur (1 here) and the hidden-document
                        // flag. A hidden voucher reads series 1 + 24 = 25, and any other voucher
                        // reads series 1 + 20 = 21.
                        if (bordro.GizliBelge == true)
                        {
                            // This line only reads the next number. The counter is advanced below,
                            // and only when the cheque is actually added.
                            cek.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, cek.Tur.Value + 24, authResult.Company.SirketKodu, erp, sistem);
                        }
                        else
                        {
                            cek.No = Erp.YeniKayitNumarasiGetir(Erp.Modul.CekSenet, cek.Tur.Value + 20, authResult.Company.SirketKodu, erp, sistem);
                        }
                        cek.ProjeId = request.ProjeId;
                        cek.OdemeYeri = request.OdemeYeri;
                        cek.Ozelkod = "Api";
                        cek.SeriNo = request.SeriNo;
                        cek.SirketKodu = authResult.Company.SirketKodu;
                        cek.Tutar = request.Tutar;
                        cek.Vade = request.Vade;

                        //Tutarı 0 Olanların Çek Tablosuna Kaydını Engelleme
                        if (cek.Tutar > 0)
                        {
                            // A cheque with an amount of zero or less is never added, and its
                            // series counter is not advanced. The movement below still takes
                            // whatever Id the unsaved cheque object holds.
                            erp.Cekler.Add(cek);
                            if (bordro.GizliBelge == true)
                            {
                                Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, cek.Tur.Value + 24, authResult.Company.SirketKodu, erp, sistem);
                            }
                            else
                            {
                                Erp.YeniKayitNumaraArtir(Erp.Modul.CekSenet, cek.Tur.Value + 20, authResult.Company.SirketKodu, erp, sistem);
                            }
                        }
                        // Saving here assigns cek.Id to an added cheque before the movement links
                        // to it.
                        erp.SaveChanges();


                        #region Çek Senet Hareketi
                        try
                        {
                            cekhareket.Aciklama = "Mobilden Giriş";
                        }
                        catch
                        { }
                        // The movement points at the cheque. This link is what a later update
                        // follows to delete the cheque.
                        cekhareket.CekSenetId = cek.Id;
                        // The state after the movement is the cheque's current status, which is 0
                        // for a new entry.
                        cekhareket.SonrakiDurumu = cek.Durumu;
                        try
                        {
                            cekhareket.Banka = request.Banka;
                        }
                        catch { }
                        try
                        {
                            cekhareket.BankaHesapNo = request.BankaHesap;
                        }
                        catch { }
                        try
                        {
                            cekhareket.BankaIBAN = request.BankaIban;
                        }
                        catch { }
                        cekhareket.BankaId = 0;
                        try
                        {
                            cekhareket.BorcluAdi = cek.BorcluAdi;
                        }
                        catch
                        {
                        }
                        try
                        {
                            cekhareket.BorcluVergiNoTckNo = cek.BorcluVergiNoTckNo;
                        }
                        catch
                        {
                        }
                        // Date, salesperson, company, department and voucher ID come from the
                        // saved voucher header, so the movement matches it even when the voucher
                        // number was generated.
                        cekhareket.Tarih = bordro.Tarih;
                        cekhareket.CariId = cariMusteri.CariId;
                        cekhareket.PlasiyerId = bordro.PlasiyerId;
                        cekhareket.SirketKodu = bordro.SirketKodu;
                        cekhareket.BolumKodu = bordro.BolumKodu;
                        // A later update finds this row by this voucher ID.
                        cekhareket.BordroId = bordro.ID;
                        cekhareket.CekSenetTuru = cek.Tur;
                        cekhareket.Senet = false;
                        cekhareket.Cek = true;
                        cekhareket.ProjeId = request.ProjeId;
                        erp.CekSenetHareketleri.Add(cekhareket);
                        // The movement is saved before the account entry, so a failure in that
                        // later block still happens before Commit.
                        erp.SaveChanges();
                        #endregion
                        #endregion


                        #region  Cari Hareketi
                        CariHareketleri cariHareket = new CariHareketleri();
                        // The description joins the helper texts for voucher type 1 and operation
                        // type 0 with the voucher's own description.
                        cariHareket.Aciklama = "" + Erp.CekSenetBordro_Turu_SozelGetir(bordro.Turu.Value) + " " + Erp.CekHareketIslemBordrosu_Turu_SozelGetir(bordro.Turu.Value, bordro.IslemBordroTuru.Value) + " " + bordro.Aciklama;
                        cariHareket.BolumKodu = bordro.BolumKodu;
                        cariHareket.CariId = cariMusteri.CariId;
                        // These three values match the filter used to delete this row when the
                        // voucher is updated again.
                        cariHareket.HareketBelgeId = bordro.ID;
                        cariHareket.HareketModul = 6;
                        cariHareket.SirketKodu = authResult.Company.SirketKodu;
                        cariHareket.Turu = 61;
                        cariHareket.GizliBelge = bordro.GizliBelge;
                        try
                        {
                            cariHareket.Vade = cek.Vade;
                        }
                        catch
                        {
                        }
                        cariHareket.ProjeId = request.ProjeId;
                        // The voucher total is written as both the local amount and the currency
                        // amount, with currency type 1.
                        cariHareket.Tutar = bordro.Tutar;
                        cariHareket.DovizTutar = bordro.Tutar;
                        cariHareket.DovizTuru = 1;
                        cariHareket.Tarih = bordro.Tarih;
                        cariHareket.KayitTarihi = DateTime.Now;
                        cariHareket.No = bordro.No;
                        cariHareket.PlasiyerId = bordro.PlasiyerId;
                        cariHareket.BelgeOzelKodu = bordro.Ozelkod;
                        cariHareket.BelgeNo = "MobilApp";
                        cariHareket.AmbarId = -1;
                        cariHareket.GirisCikisKodu = 1;
                        // The customer is credited (Alacak) with the voucher total, and the whole
                        // amount starts open. For example, a 1,500.00 voucher gives Alacak 1500,
                        // Borc 0 and AcikTutar 1500.
                        cariHareket.Alacak = bordro.Tutar;
                        cariHareket.Borc = 0;
                        cariHareket.AcikTutar = cariHareket.Alacak;
                        // Durumu was set to 0 in the header block, so on this path the entry is
                        // always added.
                        if (bordro.Durumu == 0)
                        {
                            erp.CariHareketleri.Add(cariHareket);
                        }
                        erp.SaveChanges();
                        #endregion

                        // The request object carries the ID out to the Ok response after the
                        // transaction ends.
                        request.BordroId = bordro.ID;
                        if (bAdd == true)
                        {
                            // Tutar.Value and Tarih.Value throw when the request left these values
                            // empty. The catch then turns that into a 400 response with the
                            // transaction uncommitted. N2 formats the amount with two decimals.
                            Erp.LogEkle("Müşteri Çeki Giriş Bordrosu Ekledi.Api. Fiş No " + bordro.No + " Tutar: " + bordro.Tutar.Value.ToString("N2") + " Tarih " + bordro.Tarih.Value.ToShortDateString(), "", (int)Erp.Modul.CekSenet, 1, bordro.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, erp);
                        }
                        else
                        {
                            Erp.LogEkle("Müşteri Çeki Giriş Bordrosu Değiştirdi.Api. Fiş No " + bordro.No + " Tutar: " + bordro.Tutar.Value.ToString("N2") + " Tarih " + bordro.Tarih.Value.ToShortDateString(), "", (int)Erp.Modul.CekSenet, 1, bordro.ID, false, false, true, authResult.User, authResult.Company.SirketKodu, erp);
                        }
                        // Every save and delete above becomes permanent only at this point.
                        transaction.Commit();
                    }
                    catch (Exception hata)
                    {

                        // The exception details are not returned. When the voucher number was
                        // generated, request.No is empty, so the message starts without a number.
                        string mesaj = request.No + " Nolu Fişde! Çek Senet Bordro Fişi Hata Var!";
                        return BadRequest(mesaj);
                    }
                    }

                    // Reached only after a successful Commit, because every failure path inside
                    // the transaction returns earlier.
                    return Ok(request.BordroId);
                    #endregion

                }
            }


        }
        #endregion

    }

}
