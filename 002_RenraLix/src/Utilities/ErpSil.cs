using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ErpEntityLibrary;
using System.Data.Entity;
using RenraLix.Helpers;
using Erp = RenraLix.Utilities.Erp;
namespace RenraLix.Utilities
{
    /// <summary>
    /// Holds only static deletion methods and no state, so every call works solely on the contexts
    /// and ids it is given.
    /// </summary>
    internal class ErpSil
    {
        /// <summary>
        /// Deletes one MuhasebeFisleri row together with its MuhasebeFisDetaylari and
        /// MuhasebeEnflasyonDuzeltmeTakibi rows. It also resets the source record that points at
        /// the voucher, so that record reads as not yet posted. The other deletion methods call it
        /// first for records whose Muhasebelesti flag is true and stop on its failure result. It
        /// saves the erp context itself, which also commits anything the caller had already marked
        /// in that context.
        /// </summary>
        public static IslemResult MuhasebeFisiSil(int FisId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {


                // A missing voucher is not an exception; it falls through to the else branch and
                // returns the "Belge Bulunamadı" failure.
                var cek = erp.MuhasebeFisleri.Where(p => p.Id == FisId).FirstOrDefault();
                if (cek != null)
                {


                    // This check comes before the permission check, so a voucher with
                    // DefterCekildi true is refused with its own message no matter who asks.
                    // Turu.Value in the message throws when Turu is null, and the catch then
                    // returns the exception text instead.
                    if (cek.DefterCekildi == true)
                    {
                        var hataM = "Defter Basılmış! " + cek.No + " Numaralı " + Erp.MuhasebeFisi_Turu_SozelGetir(cek.Turu.Value) + " Muhasebe Hareket Fişi Silinemez ! Edefter Çekimi Yapılmış!!!";
                        return new IslemResult() { hata = true, mesaj = hataM };
                    }

                    // The -1 argument and the form name are passed as they stand to
                    // Erp.MenuSilmeYetkileriniKontrolEt; a false result stops the deletion before
                    // anything has been marked.
                    if (!Erp.MenuSilmeYetkileriniKontrolEt("FormMuhasebeFisleri", -1, erpsistem, userId))
                    {

                        var hataM = "Yetki Sorunu.Yetkiniz Yok!";
                        return new IslemResult() { hata = true, mesaj = hataM };

                    }
                    // ToList runs the query once before any entity state changes, so the loop
                    // never enumerates a live query while rows are being marked Deleted. The rows
                    // leave the database only at a later SaveChanges.
                    var detaylar = erp.MuhasebeFisDetaylari.Where(det => det.FisId == FisId);
                    foreach (var deta in detaylar.ToList())
                    {
                        erp.Entry(deta).State = EntityState.Deleted;
                    }
                    // Rows of MuhasebeEnflasyonDuzeltmeTakibi are matched by IlgiliFisId rather
                    // than FisId, and are marked deleted the same way as the detail rows.
                    var detaylare = erp.MuhasebeEnflasyonDuzeltmeTakibi.Where(det => det.IlgiliFisId == FisId);
                    foreach (var deta in detaylare.ToList())
                    {
                        erp.Entry(deta).State = EntityState.Deleted;
                    }
                    // KaynakTuru picks the table whose row points back at this voucher: 3
                    // Belgeler, 4 KasaFisleri, 7 BankaFisleri, 6 CekSenetBordrolari, 2
                    // CariHareketFisleri, 1 MalzemeFisleri. The values are distinct, so at most
                    // one branch runs. Only the first row returned by FirstOrDefault is reset. The
                    // SaveChanges inside each branch also commits the detail deletions marked
                    // above, before the voucher itself is removed.
                    if (cek.KaynakTuru == 3)
                    {
                        var belge = erp.Belgeler.Where(b => b.MuhasebeFisId == FisId).FirstOrDefault();
                        if (belge != null)
                        {
                            // MuhasebeFisId is set to 0 rather than null and Muhasebelesti to
                            // false. Every branch below writes this same pair of values.
                            belge.MuhasebeFisId = 0;
                            belge.Muhasebelesti = false;
                            erp.SaveChanges();
                        }
                    }
                    if (cek.KaynakTuru == 4)
                    {
                        var kasafis = erp.KasaFisleri.Where(b => b.MuhasebeFisId == FisId).FirstOrDefault();
                        if (kasafis != null)
                        {
                            kasafis.MuhasebeFisId = 0;
                            kasafis.Muhasebelesti = false;
                            erp.SaveChanges();
                        }
                    }
                    if (cek.KaynakTuru == 7)
                    {
                        var fis = erp.BankaFisleri.Where(b => b.MuhasebeFisId == FisId).FirstOrDefault();
                        if (fis != null)
                        {
                            fis.MuhasebeFisId = 0;
                            fis.Muhasebelesti = false;
                            erp.SaveChanges();
                        }
                    }
                    if (cek.KaynakTuru == 6)
                    {
                        // For a bordro voucher this resets the CekSenetBordrolari row that points
                        // at it. CekSenetBordrosuSil relies on its own list of voucher ids because
                        // this step sets the bordro's MuhasebeFisId to 0.
                        var cek11 = erp.CekSenetBordrolari.Where(b => b.MuhasebeFisId == FisId).FirstOrDefault();
                        if (cek11 != null)
                        {
                            cek11.MuhasebeFisId = 0;
                            cek11.Muhasebelesti = false;
                            erp.SaveChanges();
                        }
                    }
                    if (cek.KaynakTuru == 2)
                    {
                        var fis = erp.CariHareketFisleri.Where(b => b.MuhasebeFisId == FisId).FirstOrDefault();
                        if (fis != null)
                        {
                            fis.MuhasebeFisId = 0;
                            fis.Muhasebelesti = false;
                            erp.SaveChanges();
                        }
                    }
                    if (cek.KaynakTuru == 1)
                    {
                        var fis = erp.MalzemeFisleri.Where(b => b.MuhasebeFisId == FisId).FirstOrDefault();
                        if (fis != null)
                        {
                            fis.MuhasebeFisId = 0;
                            fis.Muhasebelesti = false;
                            erp.SaveChanges();
                        }
                    }

                    // The user row is read from erpsistem; its AktifSirket value is what the log
                    // entry is filed under.
                    var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
                    // Tutar.Value and Tarih.Value throw when either is null. The catch then
                    // returns the exception text, after any branch above has already saved its
                    // changes. "N2" formats the amount with two decimals in the current culture,
                    // for example 1234.5 as 1,234.50 under an English culture.
                    Erp.LogEkle("Muhasebe Fişi Sildi. Fiş No " + cek.No + " Tutar: " + cek.Tutar.Value.ToString("N2") + " Tarih " + cek.Tarih.Value.ToShortDateString(), "", (short)Erp.LogTurleri.MuhasebeFisSilindi, 1, cek.Id, true, false, false, kulcek11, kulcek11.AktifSirket);
                    // Remove and the following SaveChanges commit the voucher deletion together
                    // with any detail rows still pending, which is every detail row when no
                    // KaynakTuru branch saved earlier.
                    erp.MuhasebeFisleri.Remove(cek);
                    erp.SaveChanges();
                    return new IslemResult() { hata = false, mesaj = "Muhasebe Fişi Silindi." };
                }
                else
                {
                    var hataM = "Belge Bulunamadı! İlgili Muhasebe Fişi Bulunamadı !";
                    return new IslemResult() { hata = true, mesaj = hataM };
                }
            }
            catch (Exception Ex)
            {
                // The whole exception, including its stack trace, is returned as the message;
                // callers pass this result on unchanged.
                return new IslemResult() { hata = true, mesaj = Ex.ToString() };
            }
        }
        /// <summary>
        /// Deletes every accounting voucher referenced by the BankaHareketleri rows of one bank
        /// voucher. It gathers failures instead of stopping at the first one. It checks neither
        /// permission nor the source link: each voucher loses only its detail rows, its enflasyon
        /// rows and itself. BankaFisiSil calls it before deleting the voucher linked to the bank
        /// voucher header.
        /// </summary>
        public static IslemResult MuhasebeFisiSilBankaDetay(int BankaFisId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {
                var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
                var sirket = erpsistem.Sirketler.Where(x => x.SirketKodu == sirketKodu).FirstOrDefault();
                var detay = erp.BankaHareketleri.Where(d => d.BankaFisId == BankaFisId);
                // sayac counts refused or missing vouchers. A non-zero count is what turns the
                // final result into a failure.
                var sayac = 0;

                List<string> hataMesajlari = new List<string>();
                // The movements are enumerated straight from the query, and each iteration runs
                // further queries on the same context.
                foreach (var detayim in detay)
                {
                    // Movements with a null MuhasebeFisId have no voucher to delete and are
                    // skipped without counting as errors.
                    if (detayim.MuhasebeFisId != null)
                    {
                        var FisId = Convert.ToInt32(detayim.MuhasebeFisId);
                        var cek1 = erp.MuhasebeFisleri.Where(p => p.Id == FisId).FirstOrDefault();
                        if (cek1 != null)
                        {
                            // A voucher with DefterCekildi true is skipped and recorded as an
                            // error, while the loop goes on with the remaining movements.
                            if (cek1.DefterCekildi == true)
                            {
                                var hataM = " Defter Basılmış!" + cek1.No + " Numaralı " + Erp.MuhasebeFisi_Turu_SozelGetir(cek1.Turu.Value) + " Muhasebe Hareket Fişi Silinemez ! Edefter Çekimi Yapılmış!!!";
                                hataMesajlari.Add(hataM);
                                sayac++;
                                continue;
                            }

                            var detaylar = erp.MuhasebeFisDetaylari.Where(det => det.FisId == FisId);
                            foreach (var deta in detaylar.ToList())
                            {
                                erp.Entry(deta).State = EntityState.Deleted;
                            }
                            var detaylare = erp.MuhasebeEnflasyonDuzeltmeTakibi.Where(det => det.IlgiliFisId == FisId);
                            foreach (var deta in detaylare.ToList())
                            {
                                erp.Entry(deta).State = EntityState.Deleted;
                            }

                            // The log entry is written per voucher, before its Remove, and before
                            // the single SaveChanges at the end. A log call that throws therefore
                            // ends the method with nothing from this call saved. cek1.Tutar.Value
                            // and cek1.Tarih.Value throw when null.
                            Erp.LogEkle("Muhasebe Fişi Sildi. Fiş No " + cek1.No + " Tutar: " + cek1.Tutar.Value.ToString("N2") + " Tarih " + cek1.Tarih.Value.ToShortDateString(), "", (short)Erp.LogTurleri.MuhasebeFisSilindi, 1, cek1.Id, true, false, false, kulcek11, kulcek11.AktifSirket);
                            erp.MuhasebeFisleri.Remove(cek1);

                        }
                        else
                        {
                            var hataM = "Belge Bulunamadı! İlgili Muhasebe Fişi Bulunamadı !";
                            hataMesajlari.Add(hataM);
                            sayac++;
                            continue;
                        }
                    }
                }


                // This single save commits every voucher that was removed, even when some
                // movements failed. A partial failure therefore still deletes the vouchers that
                // passed.
                erp.SaveChanges();
                if (sayac == 0)
                {
                    // On full success the message is null, unlike the other methods, which return
                    // a text.
                    return new IslemResult() { hata = false, mesaj = null };
                }


                // Messages are joined with " | ". For example, two missing vouchers give "Hatalar
                // :Belge Bulunamadı! ... | Belge Bulunamadı! ...", and hata is true although the
                // successful deletions were already saved.
                return new IslemResult() { hata = true, mesaj = "Hatalar :" + String.Join(" | ", hataMesajlari) };

            }
            catch (Exception Ex)
            {
                return new IslemResult() { hata = true, mesaj = Ex.ToString() };
            }
        }
        /// <summary>
        /// Deletes one KasaFisleri row. First it refuses on permission, on a locked date or on a
        /// SozlesmeOdemePlaniId link. Then it deletes the linked accounting voucher and, depending
        /// on Turu, undoes the cari, bank, credit card, cheque/note or partial-collection rows the
        /// voucher created. Finally it logs, removes and saves. The accounting voucher is removed
        /// and saved before the type-specific clean-up, so a failure after that point leaves the
        /// voucher already gone.
        /// </summary>
        public static IslemResult KasaFisiSil(int FisId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {
                // No null check follows. A missing id makes kasafis null, and the ModulKitlimi
                // call throws, which the catch reports as a failure. The permission check runs
                // before that.
                var kasafis = erp.KasaFisleri.Where(p => p.ID == FisId).FirstOrDefault();

                if (!Erp.MenuSilmeYetkileriniKontrolEt("FormKasaIslemleri", -1, erpsistem, userId))
                {

                    var hataM = "Yetki Sorunu.Yetkiniz Yok!";
                    return new IslemResult() { hata = true, mesaj = hataM };

                }

                // Tarih.Value is the date passed to Erp.ModulKitlimi. A true result means the
                // period is locked and stops the deletion.
                if (Erp.ModulKitlimi(Erp.Modul.KasaIslemleri, kasafis.Tarih.Value, erpsistem, userId))
                {
                    var hata = "İlgili Tarih Kitlenmiş!.İlgili Tarih Kitlenmiş İşlem Yapılamaz!";
                    return new IslemResult() { hata = true, mesaj = hata };
                }

                // Any SozlesmeOdemePlaniId above 0 refuses the deletion and sends the user to the
                // payment plan screen instead. Null or 0 lets it continue.
                if (kasafis.SozlesmeOdemePlaniId != null)
                {
                    if (kasafis.SozlesmeOdemePlaniId > 0 && kasafis.SozlesmeOdemePlaniId != null)
                    {
                        var hata = "Sözleşme Modülünden!.İlgili Fiş Sözleşme Modülünden İşlenmiş! Sözleşme Modülünden siliniz ÖdemePlanlarından.";
                        return new IslemResult() { hata = true, mesaj = hata };
                    }
                }
                // MuhasebeFisId.Value throws when the flag is true but the id is null. If
                // MuhasebeFisiSil refuses, its result is returned as it is and nothing else has
                // been changed yet.
                if (kasafis.Muhasebelesti == true)
                {
                    var islemsonuc = MuhasebeFisiSil(kasafis.MuhasebeFisId.Value, sirketKodu, erpsistem, erp, userId);
                    if (islemsonuc.hata)
                    {
                        return islemsonuc;
                    }
                }



                // For this type, child KasaFisleri rows carry this voucher's id in KasaFisId and
                // are deleted with it.
                if (kasafis.Turu == (short)Erp.KasaFisi_Turu.KendiCaridenNakitOdeme)
                {
                    var detaylar = erp.KasaFisleri.Where(det => det.KasaFisId == FisId);
                    foreach (var deta in detaylar.ToList())
                    {
                        erp.Entry(deta).State = EntityState.Deleted;
                    }
                }

                // For these two types the cari movement is found by the voucher id, the Kasa
                // module and the same CariId. Only the first match is handled.
                // Erp.OzelHesapBaglantiSil must succeed before the movement is removed; on failure
                // its result is returned and the deletion stops.
                if (kasafis.Turu == (short)Erp.KasaFisi_Turu.KasadanKasaya || kasafis.Turu == (short)Erp.KasaFisi_Turu.KasaToplamaFisi)
                {
                    var heshar = erp.CariHareketleri.Where(p => p.HareketBelgeId == kasafis.ID && p.HareketModul == (short)Erp.HareketModul.Kasa && p.CariId == kasafis.CariId).FirstOrDefault();
                    if (heshar != null)
                    {
                        var iliskililerhesap = Erp.OzelHesapBaglantiSil(heshar.ID, erpsistem, userId);
                        if (iliskililerhesap.hata)
                        {
                            return iliskililerhesap;
                        }

                        erp.CariHareketleri.Remove(heshar);
                    }
                    // Reverses the instalment payment this voucher closed. For example,
                    // KapananTutar 1000 minus Toplam 250 leaves 750, and the foreign-currency
                    // amount is reduced by DovizToplami the same way. Both links are reset to 0.
                    // The SaveChanges here also commits the cari movement removal above.
                    if (kasafis.TaksitOdemeId > 0)
                    {
                        var det = erp.OdemeHareketleri.Where(h => h.Id == kasafis.TaksitOdemeId).FirstOrDefault();
                        if (det != null)
                        {
                            det.KapananTutar = det.KapananTutar - kasafis.Toplam;
                            det.KapananDovizTutar = det.KapananDovizTutar - kasafis.DovizToplami;
                            det.TaksitOdemeKasaFisId = 0;
                        }
                        kasafis.TaksitOdemeId = 0;
                        erp.SaveChanges();
                    }
                }


                // Both types remove the first bank movement that came from this voucher, matched
                // on its id, the Kasa module and BankaHesapId.
                if (kasafis.Turu == (short)Erp.KasaFisi_Turu.BankaYatirma || kasafis.Turu == (short)Erp.KasaFisi_Turu.BankaCekme)
                {
                    var banhar = erp.BankaHareketleri.Where(p => p.HareketBelgeId == kasafis.ID && p.HareketModul == (short)Erp.HareketModul.Kasa && p.BankaId == kasafis.BankaHesapId).FirstOrDefault();
                    if (banhar != null)
                    {
                        erp.BankaHareketleri.Remove(banhar);
                    }
                }
                // The bank movement must also have type KrediKartiHarcamaOdemesi. Every
                // KrediKartHarcamaDetay row paid by this voucher (OdemeKasaId) is set back to
                // unpaid with OdenenTutar 0, and the save commits that together with the bank
                // movement removal.
                if (kasafis.Turu == (short)Erp.KasaFisi_Turu.KrediKartiHarcama)
                {
                    var banhar = erp.BankaHareketleri.Where(p => p.HareketBelgeId == kasafis.ID && p.HareketModul == (short)Erp.HareketModul.Kasa && p.BankaId == kasafis.BankaHesapId && p.Turu == (short)Erp.BankaHareketTuru.KrediKartiHarcamaOdemesi).FirstOrDefault();
                    if (banhar != null)
                    {
                        erp.BankaHareketleri.Remove(banhar);
                    }

                    var kredikartlarihcr = erp.KrediKartHarcamaDetay.Where(p => p.OdemeKasaId == kasafis.ID);
                    foreach (var kredikartha in kredikartlarihcr)
                    {
                        kredikartha.Odendi = false;
                        kredikartha.OdenenTutar = 0;
                    }
                    erp.SaveChanges();
                }
                // Cheque movements of Tur 13 for this voucher are deleted. Each one first copies
                // its OncekiDurum back onto the Cekler row given by CekSenId; a null OncekiDurum
                // leaves the cheque status unchanged. A movement with OncekiDurum 2, for instance,
                // sets the cheque's Durumu back to 2.
                if (kasafis.Turu == (short)Erp.KasaFisi_Turu.EldenGelenCekSenet)
                {
                    var detaylar = erp.CekSenetHareketleri.Where(det => det.KasaFisId == kasafis.ID && det.Tur == 13);
                    foreach (var detayim in detaylar.ToList())
                    {
                        var mecek = erp.Cekler.Where(x => x.Id == kasafis.CekSenId.Value).FirstOrDefault();
                        if (detayim.OncekiDurum != null)
                        {
                            mecek.Durumu = detayim.OncekiDurum;
                        }
                        erp.Entry(detayim).State = EntityState.Deleted;
                    }
                }
                // Same restore-and-delete as the previous block, for Tur 14 movements.
                if (kasafis.Turu == (short)Erp.KasaFisi_Turu.KendiCekSenedimiVerme)
                {
                    var detaylar = erp.CekSenetHareketleri.Where(det => det.KasaFisId == kasafis.ID && det.Tur == 14);
                    foreach (var detayim in detaylar.ToList())
                    {
                        var mecek = erp.Cekler.Where(x => x.Id == kasafis.CekSenId.Value).FirstOrDefault();
                        if (detayim.OncekiDurum != null)
                        {
                            mecek.Durumu = detayim.OncekiDurum;
                        }

                        erp.Entry(detayim).State = EntityState.Deleted;
                    }
                }
                // Same restore-and-delete pattern, but the status is restored on a Senetler row
                // and the movements have Tur 15.
                if (kasafis.Turu == (short)Erp.KasaFisi_Turu.EldenGelenSenet)
                {
                    var detaylar = erp.CekSenetHareketleri.Where(det => det.KasaFisId == kasafis.ID && det.Tur == 15);
                    foreach (var detayim in detaylar.ToList())
                    {
                        var mesenet = erp.Senetler.Where(x => x.Id == kasafis.CekSenId.Value).FirstOrDefault();
                        if (detayim.OncekiDurum != null)
                        {
                            mesenet.Durumu = detayim.OncekiDurum;
                        }

                        erp.Entry(detayim).State = EntityState.Deleted;
                    }
                }
                // eklenen starts at 0 on every pass, so each ParcaliSenetTahsilati row subtracts
                // only its own TahsilatTutari. For example, ParcaliTahsilati 900 with rows of 300
                // and 200 ends at 400. TahsilatTutari.Value throws when null.
                if (kasafis.Turu == (short)Erp.KasaFisi_Turu.SenetParcaliTahsilatiEklemeVeya_TahsilatGirisi)
                {
                    var detaylar = erp.ParcaliSenetTahsilati.Where(det => det.KasaFisId == kasafis.ID);
                    foreach (var detayim in detaylar.ToList())
                    {
                        decimal eklenen = 0;
                        eklenen = (eklenen + detayim.TahsilatTutari.Value);
                        var senet = erp.Senetler.Where(x => x.Id == kasafis.CekSenId.Value).FirstOrDefault();
                        senet.ParcaliTahsilati = senet.ParcaliTahsilati - eklenen;
                        erp.Entry(detayim).State = EntityState.Deleted;
                    }

                    // After the partial collections, the matching CekSenetHareketleri rows of type
                    // SenetParcaliTahsilati are undone with the usual status restore.
                    var detaylarr = erp.CekSenetHareketleri.Where(det => det.KasaFisId == kasafis.ID && det.Tur == (int)Erp.CekSenetHareketleri.CekSenetHareketTuru.SenetParcaliTahsilati);
                    foreach (var detayim in detaylarr.ToList())
                    {
                        var mesenet = erp.Senetler.Where(x => x.Id == kasafis.CekSenId.Value).FirstOrDefault();
                        if (detayim.OncekiDurum != null)
                        {
                            mesenet.Durumu = detayim.OncekiDurum;
                        }

                        erp.Entry(detayim).State = EntityState.Deleted;
                    }
                }
                // A KasaDevir voucher undoes its Devir movements the same way, restoring the
                // Senetler row given by CekSenId.
                if (kasafis.Turu == (short)Erp.KasaFisi_Turu.KasaDevir)
                {
                    var detaylar = erp.CekSenetHareketleri.Where(det => det.KasaFisId == kasafis.ID && det.Tur == (int)Erp.CekSenetHareketleri.CekSenetHareketTuru.Devir);
                    foreach (var detayim in detaylar.ToList())
                    {
                        var mesenet = erp.Senetler.Where(x => x.Id == kasafis.CekSenId.Value).FirstOrDefault();
                        if (detayim.OncekiDurum != null)
                        {
                            mesenet.Durumu = detayim.OncekiDurum;
                        }

                        erp.Entry(detayim).State = EntityState.Deleted;
                    }
                }
                if (kasafis.SozlesmeOdemePlaniId != null)
                {
                    if (kasafis.SozlesmeOdemePlaniId > 0)
                    {
                        var odemeesplani = erp.SozlesmeOdemePlani.Where(o => o.Id == kasafis.SozlesmeOdemePlaniId).FirstOrDefault();
                        try
                        {
                            odemeesplani.OdenenTutar = odemeesplani.OdenenTutar - kasafis.DovizToplami;
                        }
                        catch
                        {
                            odemeesplani.OdenenTutar = 0;
                        }
                        // Both links from the payment plan to this voucher are cleared by writing
                        // 0.
                        odemeesplani.OdemeKasaHareketId = 0;
                        odemeesplani.OdemeCariFisHareketId = 0;
                    }
                }

                // The log entry is written before Remove and SaveChanges. Toplam.Value and
                // Tarih.Value throw when null, and the catch returns the exception text instead of
                // a success.
                var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
                Erp.LogEkle("Kasa Fişi Sildi. Fiş No " + kasafis.No + " Tutar: " + kasafis.Toplam.Value.ToString("N2") + " Tarih " + kasafis.Tarih.Value.ToShortDateString(), "", (short)Erp.LogTurleri.KasaFisiSilindi, 1, kasafis.ID, true, false, false, kulcek11, kulcek11.AktifSirket);
                erp.KasaFisleri.Remove(kasafis);
                erp.SaveChanges();
                // The message is built from the in-memory entity, which still holds its values
                // after the row has been deleted from the database.
                return new IslemResult() { mesaj = "Kasa Fişi Sildi. Fiş No " + kasafis.No + " Tutar: " + kasafis.Toplam.Value.ToString("N2") + " Tarih " + kasafis.Tarih.Value.ToShortDateString(), hata = false };

            }
            catch (Exception Ex)
            {
                return new IslemResult() { mesaj = Ex.ToString(), hata = true };

            }
        }


        /// <summary>
        /// Deletes one BankaFisleri row. After permission and date checks it deletes accounting
        /// vouchers in two steps: first those of each movement through MuhasebeFisiSilBankaDetay,
        /// then the header's voucher through MuhasebeFisiSil. It then refuses payment-plan
        /// vouchers, deletes every BankaHareketleri row of the voucher with the cari and DBS
        /// clean-up its type needs, and releases credit card expenses and integration rows. Finally
        /// it logs, removes and saves.
        /// </summary>
        public static IslemResult BankaFisiSil(int FisId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {
                // No null check follows. A missing id makes bankafis null and the next access
                // throws, which the catch reports. The permission check runs before that.
                var bankafis = erp.BankaFisleri.Where(p => p.ID == FisId).FirstOrDefault();

                if (!Erp.MenuSilmeYetkileriniKontrolEt("FormBankaFisleri", -1, erpsistem, userId))
                {

                    var hataM = "Yetki Sorunu.Yetkiniz Yok!";
                    return new IslemResult() { hata = true, mesaj = hataM };

                }
                if (Erp.ModulKitlimi(Erp.Modul.BankaIslemleri, bankafis.Tarih.Value, erpsistem, userId))
                {
                    var hata = "İlgili Tarih Kitlenmiş!.İlgili Tarih Kitlenmiş İşlem Yapılamaz!";
                    return new IslemResult() { hata = true, mesaj = hata };
                }

                // The movement vouchers are deleted before the header voucher. If either step
                // fails, its result is returned, but vouchers deleted by then are already saved.
                if (bankafis.Muhasebelesti == true)
                {
                    var islemsonS = MuhasebeFisiSilBankaDetay(bankafis.ID, sirketKodu, erpsistem, erp, userId);
                    if (islemsonS.hata)
                    {
                        return islemsonS;
                    }


                    var islemsonuc = MuhasebeFisiSil(bankafis.MuhasebeFisId.Value, sirketKodu, erpsistem, erp, userId);
                    if (islemsonuc.hata)
                    {
                        return islemsonuc;
                    }
                }
                // This refusal runs after the accounting deletions above, so those vouchers are
                // already saved when a payment-plan voucher is refused.
                if (bankafis.SozlesmeOdemePlaniId != null)
                {
                    if (bankafis.SozlesmeOdemePlaniId > 0 && bankafis.SozlesmeOdemePlaniId != null)
                    {
                        var hata = "Sözleşme Modülünden!. İlgili Fiş Sözleşme Modülünden İşlenmiş! Sözleşme Modülünden siliniz ÖdemePlanlarından.";
                        return new IslemResult() { mesaj = hata, hata = true };
                    }
                }

                var detay = erp.BankaHareketleri.Where(det => det.BankaFisId == bankafis.ID);
                // ToList is needed because each movement is marked Deleted inside the loop. The
                // type test depends only on the header, so it gives the same result for every
                // movement.
                foreach (var detayim in detay.ToList())
                {
                    //bankaya nakit yatırma yada ödeme yada virmana sebepten bunlrın cari hareketi yokken o silinmesin diye yaptım
                    if (bankafis.Turu == (short)Erp.BankaFisi_Turu.EldenNakitYatirma || bankafis.Turu == (short)Erp.BankaFisi_Turu.EldenNakitCekme || bankafis.Turu == (short)Erp.BankaFisi_Turu.Virman || bankafis.Turu == (short)Erp.BankaFisi_Turu.VirmanGideri)
                    {
                        // Here a failed Erp.OzelHesapBaglantiSil does not stop the deletion: the
                        // cari movement stays and the bank movement is still deleted. KasaFisiSil
                        // returns on the same failure instead.
                        var carihar = erp.CariHareketleri.Where(p => p.HareketBelgeId == detayim.ID && p.HareketModul == (short)Erp.HareketModul.Banka && p.CariId == detayim.CariId).FirstOrDefault();
                        if (carihar != null)
                        {
                            var iliskililerhesap = Erp.OzelHesapBaglantiSil(carihar.ID, erpsistem, userId);
                            if (iliskililerhesap.hata == false)
                            {
                                erp.CariHareketleri.Remove(carihar);
                            }

                        }
                    }
                    if (bankafis.Turu == (short)Erp.BankaFisi_Turu.BelgeTahsilat || bankafis.Turu == (short)Erp.BankaFisi_Turu.BelgeOdeme)
                    {
                        var carihar = erp.CariHareketleri.Where(p => p.HareketBelgeId == detayim.ID && p.HareketModul == (short)Erp.HareketModul.Banka && p.CariId == detayim.CariId).FirstOrDefault();
                        if (carihar != null)
                        {
                            var iliskililerhesap = Erp.OzelHesapBaglantiSil(carihar.ID, erpsistem, userId);
                            if (iliskililerhesap.hata == false)
                            {
                                erp.CariHareketleri.Remove(carihar);
                            }
                        }

                        // Besides the cari movement, document collections and payments reopen the
                        // DBS record they closed by setting Kapandi back to false. A movement
                        // whose DbsKayitId matches no row is left as it is.
                        var dbs = erp.BankaDbsKayitlari.Where(d => d.Id == detayim.DbsKayitId).FirstOrDefault();
                        if (dbs != null)
                        {
                            dbs.Kapandi = false;
                        }



                    }
                    // Every movement is deleted whatever the voucher type; only the cari and DBS
                    // clean-up above depends on the type.
                    erp.Entry(detayim).State = EntityState.Deleted;
                }

                // KrediKartHarcamaDetay rows paid by this bank voucher (OdemeBankaFisId) go back
                // to unpaid with OdenenTutar 0. The save here also commits the movement deletions
                // marked in the loop.
                if (bankafis.Turu == (short)Erp.BankaFisi_Turu.KrediKartiHarcamaOdemesi)
                {
                    var kredikartlarihcr = erp.KrediKartHarcamaDetay.Where(det => det.OdemeBankaFisId == bankafis.ID);
                    foreach (var kredikartha in kredikartlarihcr.ToList())
                    {
                        kredikartha.Odendi = false;
                        kredikartha.OdenenTutar = 0;
                    }
                    erp.SaveChanges();
                }

                // Tutar.Value throws when Tutar is null. The empty catch keeps the 0 default, so
                // the log and the message show 0.00 instead of failing.
                decimal yenitutar = 0;
                try
                {
                    yenitutar = bankafis.Tutar.Value;
                }
                catch
                {
                }


                var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
                Erp.LogEkle("Banka Fişi Sildi. Fiş No " + bankafis.No + " Tutar: " + yenitutar.ToString("N2") + " Tarih " + bankafis.Tarih.Value.ToShortDateString(), "", (short)Erp.LogTurleri.BankaFisSilindi, 1, bankafis.ID, true, false, false, kulcek11, kulcek11.AktifSirket);
                erp.BankaFisleri.Remove(bankafis);

                // Integration rows matched to this voucher are released so they can be matched
                // again. Only the first row with EslemeTuru below 15 is reset; rows at 15 or above
                // keep their match.
                if (bankafis.EntegrasyonKaydi == true)
                {
                    var Post = erp.BankaHareketCanliTempOb.Where(p => p.EslenenBankaFisId == FisId && p.EslemeTuru < 15).FirstOrDefault(); //çünkü 15 16 dan beri bizzat muhasebe ataması geliyor
                    if (Post != null)
                    {
                        Post.Eslendi = false;
                        Post.EslenenBankaFisId = 0;
                        Post.EslenenBankaHareketId = 0;
                    }
                }

                erp.SaveChanges();
                var hata1 = "Banka Fişi Sildi. Fiş No " + bankafis.No + " Tutar: " + yenitutar.ToString("N2") + " Tarih " + bankafis.Tarih.Value.ToShortDateString();
                return new IslemResult() { hata = false, mesaj = hata1 };
            }
            catch (Exception Ex)
            {
                return new IslemResult() { hata = true, mesaj = Ex.ToString() };

            }

        }


        /// <summary>
        /// Deletes one CariHareketFisleri row and the cari movements that carry its id and type.
        /// For Pos vouchers it first refuses when a related pos block has been resolved, then
        /// reverses partial note collections and note movements. A linked accounting voucher is
        /// deleted and saved before any of this.
        /// </summary>
        public static IslemResult CariFisSil(int FisId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {

                var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
                var sirket = erpsistem.Sirketler.Where(x => x.SirketKodu == sirketKodu).FirstOrDefault();
                // No null check follows. A missing id makes fis null and the Tarih access throws,
                // which the catch reports. The company row read above supplies the SirketKodu for
                // the log.
                var fis = erp.CariHareketFisleri.Where(p => p.ID == FisId).FirstOrDefault();

                if (!Erp.MenuSilmeYetkileriniKontrolEt("FormCariHareketFisleri", -1, erpsistem, userId))
                {
                    var hata = "Yetki Sorunu.Yetkiniz Yok!";
                    return new IslemResult() { hata = true, mesaj = hata };
                }
                if (Erp.ModulKitlimi(Erp.Modul.Cari, fis.Tarih.Value, erpsistem, userId))
                {
                    var hata = "İlgili Tarih Kitlenmiş!.İlgili Tarih Kitlenmiş İşlem Yapılamaz!";
                    return new IslemResult() { hata = true, mesaj = hata };
                }

                if (fis.Muhasebelesti == true)
                {
                    var islemsonuc = MuhasebeFisiSil(fis.MuhasebeFisId.Value, sirketKodu, erpsistem, erp, userId);
                    if (islemsonuc.hata)
                    {
                        return islemsonuc;
                    }
                }

                if (fis.Turu == (short)Erp.CariFisi_Turu.Pos)
                {
                    // Any VisaPosIlePos bank movement of this voucher with VisaPosCozuldu true
                    // blocks the deletion. The accounting voucher has already been deleted and
                    // saved when this refusal is returned.
                    var hares = erp.BankaHareketleri.Where(c => c.Turu == (short)Erp.BankaHareketTuru.VisaPosIlePos && c.HareketBelgeId == fis.ID && c.VisaPosCozuldu == true);
                    if (hares.Count() > 0)
                    {
                        var hata = "Pos Blokeleri Çözülmüş!. İlgili Fişde Pos Blokeleri Çözülmüş Kayıtlar var!\nLütfen Çözüm İşlemlerini Geri Alıp Yeniden Deneyiniz.\nİşlem Yapılamaz!";
                        return new IslemResult() { hata = true, mesaj = hata };
                    }
                }

                if (fis.Turu == (short)Erp.CariFisi_Turu.Pos)
                {
                    // Here the note is found through each row's own SenetId, while KasaFisiSil
                    // uses the voucher's CekSenId. Each row's TahsilatTutari is taken off
                    // ParcaliTahsilati; for example, 500 minus a 200 row leaves 300.
                    var detaylar = erp.ParcaliSenetTahsilati.Where(det => det.CariFisId == fis.ID);
                    foreach (var detayim in detaylar.ToList())
                    {
                        decimal eklenen = 0;
                        eklenen = (eklenen + detayim.TahsilatTutari.Value);
                        var senet = erp.Senetler.Where(s => s.Id == detayim.SenetId).FirstOrDefault();
                        senet.ParcaliTahsilati = senet.ParcaliTahsilati - eklenen;
                        erp.Entry(detayim).State = EntityState.Deleted;
                    }
                    //senetler hareket temizleme
                    var dethar = erp.CekSenetHareketleri.Where(det => det.CariHesapFisId == fis.ID && det.Tur == 16);
                    foreach (var detayim in dethar.ToList())
                    {
                        var senet = erp.Senetler.Where(s => s.Id == detayim.CekSenetId).FirstOrDefault();
                        if (detayim.OncekiDurum != null)
                        {
                            senet.Durumu = detayim.OncekiDurum;
                        }

                        erp.Entry(detayim).State = EntityState.Deleted;
                    }
                }


                // Cari movements are matched on both HareketBelgeId and Turu equal to the
                // voucher's type, so movements of other types that happen to share the id are not
                // touched.
                var dets = erp.CariHareketleri.Where(det => det.HareketBelgeId == FisId && det.Turu == fis.Turu);
                foreach (var item in dets.ToList())
                {

                    // The pos bank movements do not depend on the current cari row. They are
                    // marked deleted inside this loop, so they go only when the voucher has at
                    // least one cari movement, and the same query repeats once per row.
                    if (fis.Turu == (short)Erp.CariFisi_Turu.Pos)
                    {
                        var hares = erp.BankaHareketleri.Where(heshar => heshar.Turu == (short)Erp.BankaHareketTuru.VisaPosIlePos && heshar.HareketBelgeId == fis.ID && heshar.HareketModul == (short)Erp.HareketModul.Cari);
                        foreach (var det in hares.ToList())
                        {
                            erp.Entry(det).State = EntityState.Deleted;

                        }
                    }
                    erp.Entry(item).State = EntityState.Deleted;
                }
                // The type description is read before Remove, and both log texts and the returned
                // message use it. Turu.Value throws when Turu is null.
                var eskifisAciklama = Erp.CariFisi_Turu_SozelGetir(fis.Turu.Value);
                Erp.LogEkle("Cari Hesap Fişi Sildi.Türü:" + eskifisAciklama + "  Fiş No : " + fis.No, "Cari Hesap Fişi Sildi.Türü:" + eskifisAciklama + "  Fiş No : " + fis.No + " Tarihi :" + fis.Tarih.Value.ToShortDateString() + " Açıklaması:" + fis.Aciklama, (short)Erp.LogTurleri.CariFisiSilme, 1, fis.ID, true, false, false, kulcek11, sirket.SirketKodu);
                erp.CariHareketFisleri.Remove(fis);
                erp.SaveChanges();
                var mesaj = "Cari Hesap Fişi Sildi.Türü:" + eskifisAciklama + "  Fiş No : " + fis.No;
                return new IslemResult() { mesaj = mesaj, hata = false };

            }
            catch (Exception Ex)
            {
                return new IslemResult() { mesaj = Ex.ToString(), hata = true };
            }
        }

        /// <summary>
        /// Deletes a company credit card expense (KrediKartHarcama found by HarcamaId) with its
        /// linked cari movement, its bank movement and its detail rows. The date lock is checked
        /// before permission, the reverse of the other methods. Everything is saved before the log
        /// entry is written.
        /// </summary>
        public static IslemResult FirmaKrediKartiFisSil(int FisId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {
                var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
                var sirket = erpsistem.Sirketler.Where(x => x.SirketKodu == sirketKodu).FirstOrDefault();

                // No null check follows. A missing HarcamaId makes kredikart null, and the Tarih
                // access in the lock check throws, which the catch reports.
                var kredikart = erp.KrediKartHarcama.Where(p => p.HarcamaId == FisId).FirstOrDefault();




                if (Erp.ModulKitlimi(Erp.Modul.Cari, kredikart.Tarih.Value, erpsistem, userId))
                {
                    var hata = "İlgili Tarih Kitlenmiş!.İlgili Tarih Kitlenmiş İşlem Yapılamaz!";
                    return new IslemResult() { mesaj = hata, hata = true };
                }

                if (!Erp.MenuSilmeYetkileriniKontrolEt("FormFirmaKrediKartiFisleri", -1, erpsistem, userId))
                {
                    var hata = "Yetki Sorunu.Yetkiniz Yok!";
                    return new IslemResult() { mesaj = hata, hata = true };
                }




                // GetValueOrDefault treats a null Muhasebelesti as false, so only an explicit true
                // deletes the accounting voucher.
                if (kredikart.Muhasebelesti.GetValueOrDefault() == true)
                {
                    var islemsonuc = MuhasebeFisiSil(kredikart.MuhasebeFisId.Value, sirketKodu, erpsistem, erp, userId);
                    if (islemsonuc.hata)
                    {
                        return islemsonuc;
                    }
                }


                // The cari movement is found by its own ID, stored in the expense's CariFisId.
                // Erp.OzelHesapBaglantiSil must succeed first; on failure the result is returned
                // and only the accounting deletion has been saved.
                var carihar = erp.CariHareketleri.Where(p => p.ID == kredikart.CariFisId).FirstOrDefault();
                if (carihar != null)
                {

                    var iliskililerhesap = Erp.OzelHesapBaglantiSil(carihar.ID, erpsistem, userId);
                    if (iliskililerhesap.hata == true)
                    {
                        return iliskililerhesap;
                    }

                    erp.CariHareketleri.Remove(carihar);
                }
                // The bank movement is likewise found by its ID in BankaHareketId. A null or
                // unknown id matches nothing and nothing is removed.
                var banhar = erp.BankaHareketleri.Where(p => p.ID == kredikart.BankaHareketId).FirstOrDefault();
                if (banhar != null)
                {
                    erp.BankaHareketleri.Remove(banhar);
                }

                var detaylar = erp.KrediKartHarcamaDetay.Where(det => det.HarcamaId == FisId);

                foreach (var detayim in detaylar.ToList())
                {

                    erp.Entry(detayim).State = EntityState.Deleted;
                }

                erp.KrediKartHarcama.Remove(kredikart);
                // The save comes before the log entry, so a failure in the logging lines below is
                // reported as a failed result although the expense is already deleted.
                erp.SaveChanges();



                // The log text always uses the description of CariFisi_Turu.EldenAlisFaturasi,
                // whatever the expense row holds.
                var fisAciklama = Erp.CariFisi_Turu_SozelGetir((int)Erp.CariFisi_Turu.EldenAlisFaturasi);
                Erp.LogEkle("Cari Hesap Fişi Sildi.Türü:" + fisAciklama + "  Fiş No : " + kredikart.No, "Cari Hesap Fişi Sildi.Türü:" + fisAciklama + "  Fiş No : " + kredikart.No + " Tarihi :" + kredikart.Tarih.Value.ToShortDateString() + " Açıklaması:" + kredikart.Aciklama, (short)Erp.LogTurleri.CariFisiSilme, 1, kredikart.HarcamaId, true, false, false, kulcek11, sirket.SirketKodu);




                return new IslemResult() { hata = false, mesaj = "Cari Hesap Fişi Sildi.Türü:" + fisAciklama + "  Fiş No : " + kredikart.No };

            }
            catch (Exception Ex)
            {
                return new IslemResult() { hata = true, mesaj = Ex.ToString() };

            }
        }

        /// <summary>
        /// Deletes one cari movement (HareketId) of a CariHareketFisleri voucher instead of the
        /// whole voucher. If the voucher has Muhasebelesti true, the voucher's entire accounting
        /// voucher is deleted and saved first. The voucher itself and its other movements stay.
        /// </summary>
        public static IslemResult CariFisHareketiSil(int FisId, string sirketKodu, int HareketId, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {
                var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
                var sirket = erpsistem.Sirketler.Where(x => x.SirketKodu == sirketKodu).FirstOrDefault();

                var fis = erp.CariHareketFisleri.Where(p => p.ID == FisId).FirstOrDefault();

                if (!Erp.MenuSilmeYetkileriniKontrolEt("FormCariHareketFisleri", -1, erpsistem, userId))
                {

                    var hata = "Yetki Sorunu.Yetkiniz Yok!";
                    return new IslemResult() { hata = true, mesaj = hata };
                }
                if (Erp.ModulKitlimi(Erp.Modul.Cari, fis.Tarih.Value, erpsistem, userId))
                {
                    var hata = "İlgili Tarih Kitlenmiş!.İlgili Tarih Kitlenmiş İşlem Yapılamaz!";
                    return new IslemResult() { hata = true, mesaj = hata };
                }


                if (fis.Muhasebelesti == true)
                {
                    var islemsonuc = MuhasebeFisiSil(fis.MuhasebeFisId.Value, sirketKodu, erpsistem, erp, userId);
                    if (islemsonuc.hata)
                    {
                        return islemsonuc;
                    }
                }
                // All three conditions must hold, so a HareketId belonging to another voucher or
                // type yields null here rather than deleting a foreign row.
                var detay = erp.CariHareketleri.Where(det => det.HareketBelgeId == FisId && det.Turu == fis.Turu && det.ID == HareketId).FirstOrDefault();

                var fisAciklama = Erp.CariFisi_Turu_SozelGetir(fis.Turu.Value);
                // The log entry is written before Remove and SaveChanges, so it exists even if the
                // save below then throws.
                Erp.LogEkle("Cari Hesap Fişi Hareketi Sildi.Türü:" + fisAciklama + "  Fiş No : " + fis.No, "Cari Hesap Fişi Hareketi Sildi.Türü:" + fisAciklama + "  Fiş No : " + fis.No + " Tarihi :" + fis.Tarih.Value.ToShortDateString() + " Açıklaması:" + fis.Aciklama, (short)Erp.LogTurleri.CariFisiSilme, 1, fis.ID, true, false, false, kulcek11, kulcek11.AktifSirket);



                erp.CariHareketleri.Remove(detay);
                erp.SaveChanges();

                return new IslemResult() { hata = false, mesaj = "Cari Hesap Fişi Hareketi Sildi.Türü:" + fisAciklama + "  Fiş No : " + fis.No };

            }
            catch (Exception Ex)
            {
                return new IslemResult() { hata = true, mesaj = Ex.ToString() };

            }
        }
        /// <summary>
        /// Deletes a DekontFisleri row and its DekontHareketleri, along with bank, cari, kasa,
        /// belge-detail and personnel rows tied to the voucher through the Dekont module. Unlike
        /// the other methods, it checks the id and the existence of the row up front and returns
        /// short messages. On an exception it reports only Ex.Message.
        /// </summary>
        public static IslemResult DekontFisSil(int fisId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {
                var kulcek11 = erpsistem.Kullanicilar.FirstOrDefault(x => x.ID == userId);
                var sirket = erpsistem.Sirketler.FirstOrDefault(x => x.SirketKodu == sirketKodu);

                // Ids of 0 or below are refused before any query on erp, although the user and
                // company rows have already been read.
                if (fisId <= 0)
                {
                    return new IslemResult() { hata = true, mesaj = "Geçersiz fiş ID." };
                }

                var fis = erp.DekontFisleri.FirstOrDefault(p => p.Id == fisId);
                if (fis == null)
                {
                    return new IslemResult() { hata = true, mesaj = "Fiş bulunamadı." };
                }

                if (!Erp.MenuSilmeYetkileriniKontrolEt("FormDekontFisleri", -1, erpsistem, userId))
                {
                    return new IslemResult() { hata = true, mesaj = "Yetki Sorunu. Yetkiniz yok!" };
                }

                // Tarih.Value throws when Tarih is null; the catch then returns "Hata: " plus the
                // message.
                if (Erp.ModulKitlimi(Erp.Modul.Dekont, fis.Tarih.Value, erpsistem, userId))
                {
                    return new IslemResult() { hata = true, mesaj = "İlgili tarih kilitli, işlem yapılamaz!" };
                }

                if (fis.Muhasebelesti == true)
                {
                    var muhasebeSonuc = MuhasebeFisiSil(fis.MuhasebeFisId.Value, sirketKodu, erpsistem, erp, userId);
                    if (muhasebeSonuc.hata)
                    {
                        return muhasebeSonuc;
                    }
                }

                // Only detail rows whose Turu equals the voucher's type are deleted. ToList fixes
                // the set before the loop changes entity states.
                var detaylar = erp.DekontHareketleri
                    .Where(det => det.DekontId == fisId && det.Turu == fis.Turu)
                    .ToList();

                foreach (var detayim in detaylar)
                {
                    // These lookups use the voucher id and not the current detail row. They return
                    // the same rows on every pass, and run not at all when the voucher has no
                    // matching detail rows.
                    var banhars = erp.BankaHareketleri.Where(h => h.Turu == (short)Erp.BankaHareketTuru.DekontHareketi && h.HareketBelgeId == fis.Id && h.HareketModul == (short)Erp.HareketModul.Dekont).ToList();
                    foreach (var banhar in banhars)
                    {
                        erp.Entry(banhar).State = EntityState.Deleted;
                    }

                    // Cari rows are matched with the bank movement type constant DekontHareketi as
                    // their Turu.
                    var carihars = erp.CariHareketleri.Where(h => h.Turu == (short)Erp.BankaHareketTuru.DekontHareketi && h.HareketBelgeId == fis.Id && h.HareketModul == (short)Erp.HareketModul.Dekont).ToList();
                    foreach (var carihar in carihars)
                    {
                        erp.Entry(carihar).State = EntityState.Deleted;
                    }

                    // Kasa vouchers and belge detail rows are matched on Turu equal to the Dekont
                    // module value and on DekontId.
                    var kasafis = erp.KasaFisleri.Where(h => h.Turu == (short)Erp.HareketModul.Dekont && h.DekontId == fis.Id).ToList();
                    foreach (var kasa in kasafis)
                    {
                        erp.Entry(kasa).State = EntityState.Deleted;
                    }

                    var belgedetaylar = erp.BelgeDetaylari.Where(h => h.Turu == (short)Erp.HareketModul.Dekont && h.DekontId == fis.Id).ToList();
                    foreach (var belgedetay in belgedetaylar)
                    {
                        erp.Entry(belgedetay).State = EntityState.Deleted;
                    }

                    var personelharlar = erp.PersonelHareketleri.Where(h => h.Turu == (short)Erp.HareketModul.Dekont && h.HareketBelgeId == fis.Id).ToList();
                    foreach (var personelhar in personelharlar)
                    {
                        erp.Entry(personelhar).State = EntityState.Deleted;
                    }

                    erp.Entry(detayim).State = EntityState.Deleted;
                }

                // The detail text formats the date as dd.MM.yyyy, for example 05.03.2024, while
                // the other methods use ToShortDateString. kulcek11.AktifSirket throws when the
                // user row is missing, and the catch returns that failure.
                Erp.LogEkle(
                    "Dekont Fişi Sildi. Türü: Fiş No: " + fis.No,
                    string.Format("Dekont Fişi Sildi. Türü: Fiş No: {0}, Tarih: {1:dd.MM.yyyy}, Açıklama: {2}",
                        fis.No, fis.Tarih, fis.Aciklama),
                    (short)Erp.LogTurleri.DekontSilindi,
                    1,
                    fis.Id,
                    true,
                    false,
                    false,
                    kulcek11,
                    kulcek11.AktifSirket
                );

                erp.DekontFisleri.Remove(fis);
                erp.SaveChanges();

                return new IslemResult() { hata = false, mesaj = "Dekont fişi silindi. Fiş No: " + fis.No };
            }
            catch (Exception Ex)
            {
                return new IslemResult() { hata = true, mesaj = "Hata: " + Ex.Message };
            }
        }
        /// <summary>
        /// Deletes a CekSenetBordrolari row. For the four trade types it first refuses when any
        /// cheque or note on it has moved on from the state the bordro left it in. It then deletes
        /// every accounting voucher tied to the bordro and undoes each movement: restores the
        /// previous status, deletes bank movements and deletes the cards this bordro created. Last
        /// it removes the cari movements and the bordro.
        /// </summary>
        public static IslemResult CekSenetBordrosuSil(int FisId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {
                var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
                var sirket = erpsistem.Sirketler.Where(x => x.SirketKodu == sirketKodu).FirstOrDefault();

                // No null check follows. A missing id makes bordrofis null and the Tarih access in
                // the lock check throws, which the catch reports.
                var bordrofis = erp.CekSenetBordrolari.Where(p => p.ID == FisId).FirstOrDefault();

                if (!Erp.MenuSilmeYetkileriniKontrolEt("FormCekSenetBordrolari", -1, erpsistem, userId))
                {
                    var hataM = "Yetki Sorunu.Yetkiniz Yok!";
                    return new IslemResult() { hata = true, mesaj = hataM };
                }




                if (Erp.ModulKitlimi(Erp.Modul.CekSenetIslemleri, bordrofis.Tarih.Value, erpsistem, userId))
                {
                    var hata = "İlgili Tarih Kitlenmiş!.İlgili Tarih Kitlenmiş İşlem Yapılamaz!";
                    return new IslemResult() { hata = true, mesaj = hata };
                }

                // The scan only sets flags and changes nothing, so a refusal leaves the database
                // untouched. kapisiki collects cheque problems and deglimi note problems, and each
                // flag gets its own message.
                if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekAlisBordrosu || bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekSatisBordrosu || bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetAlindiBordrosu || bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetVerildiBordrosu)
                {
                    var kapisiki = false;
                    var deglimi = false;
                    var detaylarr = erp.CekSenetHareketleri.Where(h => h.BordroId == bordrofis.ID);
                    foreach (var har in detaylarr)
                    {
                        if (har.Cek == true)
                        {
                            var cek = erp.Cekler.Where(c => c.Id == har.CekSenetId).FirstOrDefault();
                            if (cek != null)
                            {
                                if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekAlisBordrosu)
                                {
                                    // A cheque on a CekAlisBordrosu must still be Portfoyde and
                                    // one on a CekSatisBordrosu must still be Ciro. Any other
                                    // Durumu sets the flag. A cheque id with no row is skipped.
                                    if (cek.Durumu != (short)Erp.CekSenetDurumu.Portfoyde)
                                    {
                                        kapisiki = true;
                                    }
                                }
                                if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekSatisBordrosu)
                                {
                                    if (cek.Durumu != (short)Erp.CekSenetDurumu.Ciro)
                                    {
                                        kapisiki = true;
                                    }
                                }
                            }
                        }
                        if (har.Senet == true)
                        {
                            var senet = erp.Senetler.Where(s => s.Id == har.CekSenetId).FirstOrDefault();
                            if (senet != null)
                            {
                                if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetAlindiBordrosu)
                                {
                                    if (senet.Durumu != (short)Erp.CekSenetDurumu.Portfoyde)
                                    {
                                        deglimi = true;
                                    }
                                }
                                if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetVerildiBordrosu)
                                {
                                    if (senet.Durumu != (short)Erp.CekSenetDurumu.Ciro)
                                    {
                                        deglimi = true;
                                    }
                                }
                            }
                        }
                    }
                    if (kapisiki == true)
                    {
                        return new IslemResult() { hata = true, mesaj = "Çek Bordrosundaki Çek Kartları İşlem Görmüş!!\nSonraki İşlemleri Geri Alıp Yeniden Silme Yapınız!" };
                    }

                    if (deglimi == true)
                    {
                        return new IslemResult() { hata = true, mesaj = "Senet Bordrosundaki Senet Kartları İşlem Görmüş!!\nSonraki İşlemleri Geri Alıp Yeniden Silme Yapınız!" };
                    }
                }




                // Voucher ids are gathered without duplicates from detail rows whose source is
                // this bordro, plus the header's MuhasebeFisId. For example, details pointing at
                // 41, 41 and 57 with header 57 give [41, 57]. The list is filled before any
                // deletion because MuhasebeFisiSil sets MuhasebeFisId to 0 on the bordro row it
                // unlinks.
                if (bordrofis.Muhasebelesti == true)
                {
                    var muhfisler = new List<int>();
                    var detaylarmuhk = erp.MuhasebeFisDetaylari.Where(v => v.KaynakBelgeTuru == (int)Erp.MuhasebeFisi_KaynakBelgeTuru.CekSenetBordrolari && v.KaynakBelgeReferans == bordrofis.ID);
                    foreach (var detaymuhk in detaylarmuhk)
                    {
                        if (!muhfisler.Contains(detaymuhk.FisId.Value))
                        {
                            muhfisler.Add(detaymuhk.FisId.Value);
                        }
                    }
                    if (!muhfisler.Contains(bordrofis.MuhasebeFisId.Value))
                    {
                        muhfisler.Add(bordrofis.MuhasebeFisId.Value);
                    }
                    // Each MuhasebeFisiSil call saves on its own. On the first failure the loop
                    // returns, and vouchers deleted before it stay deleted.
                    foreach (var muhfisbul in muhfisler)
                    {
                        var islemsonuc = MuhasebeFisiSil(muhfisbul, sirketKodu, erpsistem, erp, userId);
                        if (islemsonuc.hata)
                        {
                            return islemsonuc;
                        }
                    }
                }



                var detaylar = erp.CekSenetHareketleri.Where(det => det.BordroId == bordrofis.ID);
                foreach (var detayim in detaylar.ToList())
                {
                    // A movement that created a bank movement (BankHarId) removes that row along
                    // with it.
                    if (detayim.BankHarId != null)
                    {
                        var bankadet = erp.BankaHareketleri.Where(bnk => bnk.ID == detayim.BankHarId).FirstOrDefault();
                        erp.BankaHareketleri.Remove(bankadet);
                    }
                    if (detayim.Cek == true)
                    {
                        var cek = erp.Cekler.Where(c => c.Id == detayim.CekSenetId).FirstOrDefault();
                        if (cek != null)
                        {
                            // The previous status is restored before the card is possibly removed,
                            // so a card that stays is back in the state it had before this bordro.
                            if (detayim.OncekiDurum != null)
                            {
                                cek.Durumu = detayim.OncekiDurum;
                            }

                            // A bordro deletes only the cards of its own kind: a CekAlisBordrosu
                            // removes cheques with Tur TahsilEdilecekCek and a CekSatisBordrosu
                            // removes cheques with Tur KendiCekimiz. Other cheques keep their
                            // restored status.
                            if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekAlisBordrosu)
                            {
                                if (cek.Tur == (short)Erp.TahsilEdilenCekler.TahsilEdilecekCek)
                                {
                                    erp.Cekler.Remove(cek);
                                }
                            }
                            if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekSatisBordrosu)
                            {

                                if (cek.Tur == (short)Erp.TahsilEdilenCekler.KendiCekimiz)
                                {
                                    erp.Cekler.Remove(cek);
                                }
                            }
                        }

                    }
                    else if (detayim.Cek != null && detayim.Senet.Value)
                    {
                        var senet = erp.Senetler.Where(s => s.Id == detayim.CekSenetId).FirstOrDefault();
                        if (senet != null)
                        {
                            if (detayim.OncekiDurum != null)
                            {
                                senet.Durumu = detayim.OncekiDurum;
                            }


                            if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetAlindiBordrosu)
                            {
                                if (senet.Tur == (short)Erp.TahsilEdilenCekler.TahsilEdilecekCek)
                                {
                                    erp.Senetler.Remove(senet);
                                }
                            }
                            if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetVerildiBordrosu)
                            {
                                if (senet.Tur == (short)Erp.TahsilEdilenCekler.KendiCekimiz)
                                {
                                    erp.Senetler.Remove(senet);
                                }
                            }
                        }



                    }
                    erp.Entry(detayim).State = EntityState.Deleted;

                }

                // For trade bordros, every cari movement created from this bordro in the CekSenet
                // module is deleted.
                if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekAlisBordrosu || bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekSatisBordrosu || bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetAlindiBordrosu || bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetVerildiBordrosu)
                {
                    var detaylarsilme = erp.CariHareketleri.Where(det => det.HareketBelgeId == bordrofis.ID && det.HareketModul == (short)Erp.HareketModul.CekSenet);
                    foreach (var detayim in detaylarsilme.ToList())
                    {

                        erp.Entry(detayim).State = EntityState.Deleted;

                    }
                }
                else if (bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekTeminatGirisBordrosu || bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.CekTeminatCikisBordrosu || bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetTeminatGirisBordrosu || bordrofis.Turu == (short)Erp.CekSenetBordro_Turu.SenetTeminatCikisBordrosu)
                {
                    if (bordrofis.IslemBordroTuru != null)
                    {
                        if (bordrofis.IslemBordroTuru == (short)Erp.CekSenetBordro_Turu.CekSatisBordrosu)
                        {
                            var detaylarsilme = erp.CariHareketleri.Where(det => det.HareketBelgeId == bordrofis.ID && det.HareketModul == (short)Erp.HareketModul.CekSenet);
                            foreach (var detayim in detaylarsilme.ToList())
                            {

                                erp.Entry(detayim).State = EntityState.Deleted;

                            }
                        }
                    }
                }

                var fisAciklama = Erp.CekSenetBordro_Turu_SozelGetir(bordrofis.Turu.Value);
                // The fourth argument here is 2, where the other deletions pass 1 or 0; it goes to
                // Erp.LogEkle unchanged.
                Erp.LogEkle("Çek Senet Bordrosu Sildi.Türü:" + fisAciklama + "  Fiş No : " + bordrofis.No, "Çek Senet Bordrosu Sildi.Türü:" + fisAciklama + "  Fiş No : " + bordrofis.No + " Tarihi :" + bordrofis.Tarih.Value.ToShortDateString() + " Açıklaması:" + bordrofis.Aciklama, (short)Erp.LogTurleri.CekSenetBordrosuSilindi, 2, bordrofis.ID, true, false, false, kulcek11, kulcek11.AktifSirket);




                erp.CekSenetBordrolari.Remove(bordrofis);
                erp.SaveChanges();
                return new IslemResult() { hata = false, mesaj = "Çek Senet Bordrosu Sildi.Türü:" + fisAciklama + "  Fiş No : " + bordrofis.No };
            }
            catch (Exception Ex)
            {
                return new IslemResult() { hata = true, mesaj = Ex.ToString() };

            }


        }

        /// <summary>
        /// Deletes a Belgeler document through erpsistem alone. First it refuses on permission, on
        /// a locked date, on a closed DBS record, and on any of GibeGonderildi, Arsivlendi,
        /// KontrolEdildi, Taksitlendirildi or Muhasebelesti. It then restores contract, waybill,
        /// order, job and service records and deletes the detail, cari, kasa, bank, personnel and
        /// document rows. Several steps save in between, so an exception part-way leaves the
        /// earlier saves in place. With no outer try/catch, exceptions reach the caller.
        /// </summary>
        public static IslemResult FaturaSil(int FisId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
            var sirket = erpsistem.Sirketler.Where(x => x.SirketKodu == sirketKodu).FirstOrDefault();
            // No null check follows. A missing BelgeId makes belge null and the type test below
            // throws to the caller.
            var belge = erpsistem.Belgeler.Where(p => p.BelgeId == FisId).FirstOrDefault();


            // Hizmet appears in both type lists, so a Hizmet document must pass both permission
            // checks. A type in neither list is not checked at all.
            if (belge.Turu == (short)Erp.Belge_Turu.AlisFatura || belge.Turu == (short)Erp.Belge_Turu.SarfFatura || belge.Turu == (short)Erp.Belge_Turu.AlisFaturaIade || belge.Turu == (short)Erp.Belge_Turu.Hizmet)
            {
                if (!Erp.MenuSilmeYetkileriniKontrolEt("FormBelgelerSatisFaturalari", -1, erpsistem, userId))
                {
                    var hata = "Yetkiniz Yok! Yetki Sorunu.";
                    return new IslemResult() { hata = true, mesaj = hata };
                }
            }
            if (belge.Turu == (short)Erp.Belge_Turu.SatisFatura || belge.Turu == (short)Erp.Belge_Turu.GiderPusulasi || belge.Turu == (short)Erp.Belge_Turu.SatisFaturaIade || belge.Turu == (short)Erp.Belge_Turu.Hizmet)
            {
                if (!Erp.MenuSilmeYetkileriniKontrolEt("FormBelgelerAlisFaturalari", -1, erpsistem, userId))
                {
                    var hata = "Yetkiniz Yok! Yetki Sorunu.";
                    return new IslemResult() { hata = true, mesaj = hata };
                }
            }

            if (Erp.ModulKitlimi(Erp.Modul.Belgeler, belge.Tarih.Value, erpsistem, userId))
            {
                var hata = "İlgili Tarih Kitlenmiş!. İlgili Tarih Kitlenmiş İşlem Yapılamaz!";
                return new IslemResult() { hata = true, mesaj = hata };
            }
            if (belge.GibeGonderildi == true)
            {
                var hata = "Fatura Gib E Gönderilmiş!!!!. İlgili Faturada İşlem Yapılamaz!";
                return new IslemResult() { hata = true, mesaj = hata };
            }
            if (belge.Arsivlendi == true)
            {
                var hata = "Fatura Arşivlenmiş!!!!. İlgili Faturada İşlem Yapılamaz!";
                return new IslemResult() { hata = true, mesaj = hata };
            }
            if (belge.KontrolEdildi == true)
            {
                var hata = "Fatura Kontrol Edilmiş!!!!. İlgili Faturada İşlem Yapılamaz!";
                return new IslemResult() { hata = true, mesaj = hata };
            }
            if (belge.Taksitlendirildi == true)
            {
                var hata = "Belge Taksitlendirilmiş Silmek için Taksitleri İptal Ediniz. !!!!. İlgili Faturada İşlem Yapılamaz!";
                return new IslemResult() { hata = true, mesaj = hata };
            }
            // Unlike the other methods, a posted document is refused here; its accounting voucher
            // must be deleted first.
            if (belge.Muhasebelesti == true)
            {
                var hata = "Kayıt Muhasebe Kayıtlarına Geçmiş.!!! Muhasebe Kaydı Silinecek!. İlgili Faturada İşlem Yapılamaz!";
                return new IslemResult() { hata = true, mesaj = hata };
            }
            // One closed DBS record refuses the whole deletion. Records seen before it in the loop
            // are already marked deleted in erpsistem, but nothing is saved on that return path.
            var detayodemeler = erpsistem.BankaDbsKayitlari.Where(det => det.BelgeId == FisId);
            foreach (var detayodeme in detayodemeler.ToList())
            {
                if (detayodeme.Kapandi == true)
                {
                    var hata = "İlgili Belgenin Bağlantılı Dbs Kaydı Var Dbs Ödenmiş. İlgili Faturada İşlem Yapılamaz!";
                    return new IslemResult() { hata = true, mesaj = hata };
                }
                erpsistem.Entry(detayodeme).State = EntityState.Deleted;
            }

            // The document total is added back to the contract's first cari row with Turu 261 and
            // Borc above 0. For example, Borc 5000 plus GenelToplam 1200 gives 6200, which also
            // becomes Tutar. The change is saved at once.
            if (belge.SozlesmeId > 0)
            {
                //PM_HAKEDIS 261
                var cari = erpsistem.CariHareketleri.Where(f => f.SozlesmeId == belge.SozlesmeId && f.Turu == 261 && f.Borc > Convert.ToDecimal(0)).FirstOrDefault();
                if (cari != null)
                {
                    cari.Borc = cari.Borc + belge.GenelToplam;
                    cari.Tutar = cari.Borc;
                    cari.DovizTutar = cari.DovizTutar + belge.DovizGenelToplam;
                    erpsistem.SaveChanges();

                }
            }

            // Waybill lines that were folded into this invoice (IrsaliyeId) are moved back:
            // BelgeId becomes the waybill id and Turu rises by 10, for example 3 to 13. The
            // waybill's FaturaId is reset to 0. The save runs before the line deletion below,
            // whose filter on BelgeId == FisId then no longer matches these lines, so they
            // survive.
            var depo = erpsistem.MalzemeFisleri.Where(det => det.FaturaId == FisId);
            if (depo.Count() > 0)
            {
                foreach (var irsaliye in depo.ToList())
                {
                    var detaylar = erpsistem.BelgeDetaylari.Where(det => det.IrsaliyeId == irsaliye.Id);
                    foreach (var det in detaylar.ToList())
                    {
                        det.BelgeId = irsaliye.Id;
                        det.Turu = (short)(det.Turu + 10);
                    }
                    irsaliye.FaturaId = 0;
                }

                erpsistem.SaveChanges();
            }

            var detaylardemirbas = erpsistem.BelgeDetaylari.Where(det => det.BelgeId == FisId && det.Turu == belge.Turu);
            foreach (var detayim in detaylardemirbas.ToList())
            {
                // A new-serial service item is removed only when no TeknikServisFisi refers to it;
                // otherwise the whole method returns a failure. Any exception here, such as a
                // missing item, is swallowed and the line is processed further.
                try
                {
                    if (detayim.TeknikServisMalzemeId != 0)
                    {
                        if (detayim.SeriYeniOlustu == true)
                        {
                            var malzeme = erpsistem.TeknikServisMalzemeler.Where(ma => ma.Id == detayim.TeknikServisMalzemeId).FirstOrDefault();

                            var teknikhareketleri = erpsistem.TeknikServisFisi.Where(h => h.BakimTsMalzemeId == malzeme.Id);
                            if (teknikhareketleri.Count() == 0)
                            {
                                erpsistem.TeknikServisMalzemeler.Remove(malzeme);
                            }
                            else
                            {
                                return new IslemResult() { hata = true, mesaj = "Teknik Servis Malzemesi Hareket Görmüş Silinemedi! Malzeme : " + malzeme.SeriNo + " Serili " + malzeme.Marka + " Markalı" };
                            }

                        }
                    }
                }
                catch
                {
                }

                // The line's quantities are taken off the order line. For example,
                // GerceklesenMiktar 10 minus Miktar 4 gives 6, and the same happens for the
                // AnaMiktari pair. The change is saved immediately.
                if (detayim.SiparisId != null && detayim.SiparisId != 0)
                {
                    var siparisdetay = erpsistem.SiparisDetaylari.Where(p => p.ID == detayim.SiparisId).FirstOrDefault();
                    if (siparisdetay != null)
                    {
                        siparisdetay.GerceklesenMiktar = siparisdetay.GerceklesenMiktar - detayim.Miktar;
                        siparisdetay.GerceklesenAnaMiktar = siparisdetay.GerceklesenAnaMiktar - detayim.AnaMiktari;
                        erpsistem.SaveChanges();
                        var detaylar1 = erpsistem.SiparisDetaylari.Where(x => x.SiparisId == siparisdetay.SiparisId);
                        // tamamlandi stays true only if no line of the order still has
                        // GerceklesenAnaMiktar above 0. True sets the order to Bekliyor and false
                        // to TamamlandıKapandı. An order whose lines all fall to 0 becomes
                        // Bekliyor, while one line still at 2 gives TamamlandıKapandı.
                        var tamamlandi = true;
                        if (detaylar1.Count() > 0)
                        {
                            foreach (var detay in detaylar1.ToList())
                            {
                                if (detay.GerceklesenAnaMiktar > 0)
                                {
                                    tamamlandi = false;
                                }
                            }
                        }

                        var sparr = erpsistem.Siparisler.Where(p => p.SiparisId == siparisdetay.SiparisId).FirstOrDefault();
                        if (sparr != null)
                        {
                            if (tamamlandi)
                            {
                                sparr.GerceklesmeDurumu = (int)Siparisler.GerceklesmeDurumuTuru.Bekliyor;
                            }
                            else
                            {
                                sparr.GerceklesmeDurumu = (int)Siparisler.GerceklesmeDurumuTuru.TamamlandıKapandı;
                            }
                            erpsistem.SaveChanges();
                        }
                    }
                }

                // Job definition lines and job definitions billed by this line are marked not
                // billed again, with FaturaId 0, and each is saved immediately.
                if (detayim.IsTanimKalemDetayId != null && detayim.IsTanimKalemDetayId != 0)
                {
                    var istanimkalemi = erpsistem.IsTanimDetaylari.Where(p => p.Id == detayim.IsTanimKalemDetayId).FirstOrDefault();
                    if (istanimkalemi != null)
                    {
                        istanimkalemi.Faturalandi = false;
                        istanimkalemi.FaturaId = 0;
                        erpsistem.SaveChanges();
                    }
                }
                if (detayim.IsTanimId != null && detayim.IsTanimId != 0)
                {
                    var istanim = erpsistem.IsTanimlari.Where(p => p.Id == detayim.IsTanimId).FirstOrDefault();
                    if (istanim != null)
                    {
                        istanim.Faturalandi = false;
                        istanim.FaturaId = 0;
                        erpsistem.SaveChanges();
                    }
                }

                // Variant rows must match both the line id and its MalzemeId. They are enumerated
                // without ToList while their state changes.
                var detaylar = erpsistem.BelgeDetayVaryantlar.Where(v => v.BelgeDetayId == detayim.ID && v.MalzemeId == detayim.MalzemeId);
                foreach (var detay in detaylar)
                {
                    erpsistem.Entry(detay).State = EntityState.Deleted;
                }
                erpsistem.Entry(detayim).State = EntityState.Deleted;
            }

            var detayhizmet = erpsistem.BelgeDetayDepozito.Where(det => det.BelgeId == FisId);
            foreach (var detayim in detayhizmet.ToList())
            {
                erpsistem.Entry(detayim).State = EntityState.Deleted;

            }
            // The kasa voucher linked by KasaHareketId is removed with the first cari movement it
            // created. The result of Erp.OzelHesapBaglantiSil is not checked before that movement
            // is removed.
            if (belge.KasaHareketId != null)
            {
                var kasafis = erpsistem.KasaFisleri.Where(p => p.ID == belge.KasaHareketId).FirstOrDefault();
                if (kasafis != null)
                {
                    var hahareketi = erpsistem.CariHareketleri.Where(p => p.HareketBelgeId == kasafis.ID && p.HareketModul == (short)Erp.HareketModul.Kasa).FirstOrDefault();

                    if (hahareketi != null)
                    {
                        var iliskilizhesaparrr = Erp.OzelHesapBaglantiSil(hahareketi.ID, erpsistem, userId);
                        erpsistem.CariHareketleri.Remove(hahareketi);
                    }


                    erpsistem.KasaFisleri.Remove(kasafis);
                }
            }
            // The document's own cari movements carry Turu equal to the document type plus 20, for
            // example 2 gives 22. Each one is deleted after its OdemeHareketleri rows.
            var detaycari = erpsistem.CariHareketleri.Where(p => p.HareketBelgeId == FisId && p.HareketModul == (short)Erp.HareketModul.Belgeler && p.Turu == (belge.Turu + 20));
            foreach (var te in detaycari.ToList())
            {
                var odemehareketleri = erpsistem.OdemeHareketleri.Where(p => p.CariHareketId == te.ID);
                foreach (var odm in odemehareketleri.ToList())
                {
                    if (odemehareketleri != null)
                    {
                        erpsistem.Entry(odm).State = EntityState.Deleted;
                    }
                }
                erpsistem.Entry(te).State = EntityState.Deleted;
            }
            // Only the first bank voucher created from this document in the invoice module is
            // removed; its movements are not touched here.
            var bankafis = erpsistem.BankaFisleri.Where(p => p.BagliBelgeFaturaId == belge.BelgeId && p.FaturaModulu == true).FirstOrDefault();
            if (bankafis != null)
            {
                erpsistem.BankaFisleri.Remove(bankafis);
            }
            // The bank movement is removed only when the first row found from this document is
            // exactly the one stored in BankaHareketId. Otherwise it stays.
            if (belge.Banka == true)
            {
                var detayhevar = erpsistem.BankaHareketleri.Where(p => p.HareketBelgeId == FisId && p.HareketModul == (short)Erp.HareketModul.Belgeler).FirstOrDefault();
                if (detayhevar != null)
                {


                    if (detayhevar.ID == belge.BankaHareketId)
                    {
                        erpsistem.BankaHareketleri.Remove(detayhevar);
                    }
                }
            }

            // Same rule for the personnel movement: it must be the row whose ID is stored in
            // PersonelHareketId.
            if (belge.Personel == true)
            {
                var detayhevar = erpsistem.PersonelHareketleri.Where(p => p.HareketBelgeId == FisId && p.HareketModul == (short)Erp.HareketModul.Belgeler).FirstOrDefault();
                if (detayhevar != null)
                {
                    if (detayhevar.ID == belge.PersonelHareketId)
                    {
                        erpsistem.PersonelHareketleri.Remove(detayhevar);
                    }
                }
            }



            var belgedokuman = erpsistem.BelgeDokuman.Where(bl => bl.BelgeId == belge.BelgeId);
            foreach (var bel in belgedokuman)
            {
                erpsistem.Entry(bel).State = EntityState.Deleted;
            }





            var eskifisAciklama = Erp.Fatura_Turu_SozelGetir(belge.Turu.Value);
            // Logging sits in its own try, so a failure while logging never stops the deletion. A
            // null GenelToplam logs 0.00.
            try
            {
                decimal yenitutar = 0;

                try
                {
                    yenitutar = belge.GenelToplam.Value;
                }
                catch
                {

                }
                Erp.LogEkle("Fatura Sildi.Türü:" + eskifisAciklama + "  Fatura No : " + belge.No, "Fatura Sildi. Türü:" + eskifisAciklama + "  Fatura No : " + belge.No + " Tarihi :" + belge.Tarih.Value.ToShortDateString() + "  Tutar : " + yenitutar.ToString("N2"), (short)Erp.LogTurleri.FaturaSilindi, 0, belge.BelgeId, true, false, false, kulcek11, kulcek11.AktifSirket);
            }
            catch
            {
            }



            erpsistem.Belgeler.Remove(belge);
            erpsistem.SaveChanges();
            // Success carries no message, unlike most other methods here.
            return new IslemResult() { hata = false };
        }


        /// <summary>
        /// Deletes a MalzemeFisleri row (IrsaliyeId) with its detail lines, deposit rows, documents
        /// and the KantarTartim rows created from it. It reverses order quantities and, for the two
        /// invoice-waybill types, deletes their cari movements and payment rows. A waybill already
        /// tied to an invoice is refused unless EmanetSevki is true. Results use IslemResult.Fail
        /// and IslemResult.Success.
        /// </summary>
        public static IslemResult IrsaliyeSil(int IrsaliyeId, string sirketKodu, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, int userId)
        {
            try
            {
                // No null check follows. A missing id makes irsaliye null, and the type test
                // throws, which the catch reports as a failure.
                var irsaliye = erp.MalzemeFisleri.Where(p => p.Id == IrsaliyeId).FirstOrDefault();
                // These three types are checked against one form name and every other type against
                // the second one. Exactly one permission check therefore runs.
                if (irsaliye.Turu == (short)Erp.Irsaliye_Turu.AlisIrsaliyesi || irsaliye.Turu == (short)Erp.Irsaliye_Turu.SarfIrsaliyesi || irsaliye.Turu == (short)Erp.Irsaliye_Turu.AlisFaturasiIrsaliyesi)
                {
                    if (!Erp.MenuSilmeYetkileriniKontrolEt("FormBelgelerSatisIrsaliyeleri", -1, erpsistem, userId))
                    {

                        return IslemResult.Fail("Yetkiniz Yok!Yetki Sorunu.");
                    }
                }
                else
                {
                    if (!Erp.MenuSilmeYetkileriniKontrolEt("FormBelgelerAlisIrsaliyeleri", -1, erpsistem, userId))
                    {

                        return IslemResult.Fail("Yetkiniz Yok!Yetki Sorunu.");
                    }
                }

                if (Erp.ModulKitlimi(Erp.Modul.Belgeler, irsaliye.Tarih.Value, erpsistem, userId))
                {
                    return IslemResult.Fail("İlgili Tarih Kitlenmiş İşlem Yapılamaz!İlgili Tarih Kitlenmiş!.");
                }
                if (irsaliye.GibeGonderildi == true)
                {
                    return IslemResult.Fail("İrsaliye Gib E Gönderilmiş!!!!. İlgili İrsaliyede İşlem Yapılamaz!");
                }
                // A positive FaturaId refuses the deletion unless EmanetSevki is true. For
                // example, FaturaId 15 with EmanetSevki null is refused, and with EmanetSevki true
                // the deletion goes on. FaturaSil resets FaturaId to 0, which allows the waybill
                // to be deleted afterwards.
                if (irsaliye.FaturaId > 0 && irsaliye.FaturaId != null && irsaliye.EmanetSevki != true)
                {

                    return IslemResult.Fail("Dikkat İrsaliye Faturalanmış.Faturalanmış İrsaliye Silinemez! Silmek İçin Faturayı Silmeniz Gerekli!");
                }


                // Lines are matched on both BelgeId and the waybill's Turu, which selects the
                // lines FaturaSil moves back with their type raised by 10.
                var detaylar = erp.BelgeDetaylari.Where(det => det.BelgeId == irsaliye.Id && det.Turu == irsaliye.Turu);
                foreach (var detayim in detaylar.ToList())
                {
                    if (detayim.TeknikServisMalzemeId != null)
                    {
                        if (detayim.TeknikServisMalzemeId != 0)
                        {
                            // Same service item rule as in FaturaSil: the item is removed only
                            // when no TeknikServisFisi refers to it, and otherwise the method
                            // fails. Exceptions in this block are swallowed.
                            try
                            {
                                var malzeme = erp.TeknikServisMalzemeler.Where(ma => ma.Id == detayim.TeknikServisMalzemeId).FirstOrDefault();

                                var teknikhareketleri = erp.TeknikServisFisi.Where(h => h.BakimTsMalzemeId == malzeme.Id);
                                if (teknikhareketleri.Count() == 0)
                                {
                                    erp.TeknikServisMalzemeler.Remove(malzeme);
                                }
                                else
                                {
                                    return IslemResult.Fail("Teknik Servis Malzemesi Hareket Görmüş Silinemedi! Malzeme : " + malzeme.SeriNo + " Serili " + malzeme.Marka + " Markalı");
                                }
                            }
                            catch
                            {
                            }

                        }
                    }
                    if (detayim.SiparisId != null && detayim.SiparisId != 0)
                    {
                        var siparisdetay = erp.SiparisDetaylari.Where(p => p.ID == detayim.SiparisId).FirstOrDefault();
                        if (siparisdetay != null)
                        {
                            // Each subtraction has its own try, so a failure in one still lets the
                            // other run. For example, GerceklesenMiktar 8 minus Miktar 3 gives 5.
                            try
                            {
                                siparisdetay.GerceklesenMiktar = siparisdetay.GerceklesenMiktar - detayim.Miktar;
                            }
                            catch
                            {
                            }
                            try
                            {
                                siparisdetay.GerceklesenAnaMiktar = siparisdetay.GerceklesenAnaMiktar - detayim.AnaMiktari;
                            }
                            catch
                            {
                            }
                            // This save also commits everything already marked, including lines
                            // marked deleted in earlier passes of this loop.
                            erp.SaveChanges();
                            var detaylar1 = erp.SiparisDetaylari.Where(x => x.SiparisId == siparisdetay.SiparisId);
                            // The same status rule as in FaturaSil: Bekliyor when no order line
                            // still has GerceklesenAnaMiktar above 0, otherwise TamamlandıKapandı.
                            var tamamlandi = true;
                            if (detaylar1.Count() > 0)
                            {
                                foreach (var detay in detaylar1.ToList())
                                {
                                    if (detay.GerceklesenAnaMiktar > 0)
                                    {
                                        tamamlandi = false;
                                    }
                                }
                            }
                            var sparr = erp.Siparisler.Where(p => p.SiparisId == siparisdetay.SiparisId).FirstOrDefault();
                            if (sparr != null)
                            {
                                if (tamamlandi)
                                {
                                    sparr.GerceklesmeDurumu = (int)Siparisler.GerceklesmeDurumuTuru.Bekliyor;
                                }
                                else
                                {
                                    sparr.GerceklesmeDurumu = (int)Siparisler.GerceklesmeDurumuTuru.TamamlandıKapandı;
                                }
                                erp.SaveChanges();
                            }
                        }

                    }
                    erp.Entry(detayim).State = EntityState.Deleted;
                    // Deposit rows must match both this waybill and the current line.
                    var detayidh = erp.BelgeDetayDepozito.Where(det => det.IrsaliyeId == IrsaliyeId && det.BelgeDetayId == detayim.ID);
                    foreach (var detayim1 in detayidh.ToList())
                    {
                        erp.Entry(detayim1).State = EntityState.Deleted;

                    }
                }

                var docs = erp.MalzemeFisiDokuman.Where(bl => bl.FisId == irsaliye.Id);
                foreach (var bel in docs)
                {
                    erp.Entry(bel).State = EntityState.Deleted;
                }

                // Only weighings with IrsaliyedenOlustu true are deleted; other weighings linked
                // to the waybill stay.
                var docsk = erp.KantarTartim.Where(k => k.IrsaliyedenOlustu == true && k.IrsaliyeId == irsaliye.Id);
                foreach (var bel in docsk)
                {
                    erp.Entry(bel).State = EntityState.Deleted;
                }

                // For the two invoice-waybill types, cari movements carry Turu equal to the
                // waybill type plus 30, for example 5 gives 35. Each one is deleted after its
                // OdemeHareketleri rows. An exception while loading those rows returns a failure,
                // and nothing marked after the last save is then committed.
                if (irsaliye.Turu == (short)Erp.Irsaliye_Turu.AlisFaturasiIrsaliyesi || irsaliye.Turu == (short)Erp.Irsaliye_Turu.SatisfaturasıIrsaliyesi)
                {
                    var cariharekeler = erp.CariHareketleri.Where(p => p.HareketBelgeId == irsaliye.Id && p.HareketModul == (short)Erp.HareketModul.Belgeler && p.Turu == (irsaliye.Turu + 30));
                    foreach (var carihar in cariharekeler.ToList())
                    {
                        try
                        {
                            var odemehareketleri = erp.OdemeHareketleri.Where(p => p.CariHareketId == carihar.ID);
                            foreach (var odm in odemehareketleri.ToList())
                            {
                                if (odemehareketleri != null)
                                {
                                    erp.Entry(odm).State = EntityState.Deleted;
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            return IslemResult.Fail("Eski Ödeme Hareketlerini Silmede Hata : " + Ex.ToString());

                        }
                        erp.Entry(carihar).State = EntityState.Deleted;
                    }
                }



                erp.MalzemeFisleri.Remove(irsaliye);


                // The description comes from Erp.Fatura_Turu_SozelGetir with the waybill's type.
                // It is read after Remove, which only marks the entity.
                var eskifisAciklama = Erp.Fatura_Turu_SozelGetir(irsaliye.Turu.Value);
                // The user lookup and the log entry sit in a try of their own, so a failure there
                // never blocks the final save. Tutar.Value throws when Tutar is null, and the
                // empty catch skips the log in that case.
                try
                {
                    var kulcek11 = erpsistem.Kullanicilar.Where(x => x.ID == userId).FirstOrDefault();
                    Erp.LogEkle("İrsaliye Sildi.Türü:" + eskifisAciklama + "  İrsaliye No : " + irsaliye.No, "İrsaliye Sildi. Türü:" + eskifisAciklama + "  İrsaliye No : " + irsaliye.No + " Tarihi :" + irsaliye.Tarih.Value.ToShortDateString() + "  Tutar : " + irsaliye.Tutar.Value.ToString("N2"), (short)Erp.LogTurleri.FaturaSilindi, 0, irsaliye.Id, true, false, false, kulcek11, kulcek11.AktifSirket);
                }
                catch
                {
                }
                // This single save commits the waybill, its lines, documents, weighings and cari
                // rows, apart from whatever the order-quantity saves inside the loop already
                // committed.
                erp.SaveChanges();
                return IslemResult.Success("İrsaliye Silindi Başarıyla");
            }
            catch (Exception Ex)
            {
                return IslemResult.Fail("İrsaliye Silmede Hata : " + Ex.ToString());

            }
        }
    }
}
