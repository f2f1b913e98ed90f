/*
 * Creates or edits a despatch note (a MalzemeFisleri header with BelgeDetaylari lines) from a
 * mobile request, inside one database transaction on the ERP context. An update first reverses the
 * order-fulfilment amounts the old lines had added, then deletes those lines. A create checks that
 * the number is unique and, when the client used the predicted next number, advances the matching
 * number series. Header fields are then filled, and the first save assigns the Id that every new
 * line points to. Each line gets cascaded discounts, KDV and an order-fulfilment update, and its
 * totals are summed back into the header. A second save, a log entry and the commit follow, and
 * any exception rolls everything back.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using ErpEntityLibrary;
using RenraLix.Utilities;
using RenraLix.Helpers;
using static RenraLix.Utilities.Erp;
using System.Data.Entity.Core.Objects;
using RenraLix.Models.Irsaliye;

namespace RenraLix.Controllers
{
    public partial class IrsaliyeController : ApiController
    {
        public IHttpActionResult CreateOrUpdateIrsaliye([FromBody] CreateOrUpdateIrsaliyeRequest request)
        {
            // DOVIZCARPAN is the divisor that turns the discount and KDV rates into fractions, so
            // a rate of 10 takes 10/100 of the base. DOVIZKURU is written as the exchange rate on
            // every line, which makes the currency amounts equal the local ones.
            int DOVIZCARPAN = 100;
            int DOVIZKURU = 1;

            // Authentication resolves the user, the company and both database contexts. On failure
            // the method returns before any database work starts.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Stays 0 unless both saves succeed, and it is the value returned by Ok at the end.
            int olusanIrsaliyeId = 0;

            // Both saves below run inside this transaction, so the header, its lines and the order
            // updates are committed together or rolled back together. Returning early without
            // Commit disposes the transaction uncommitted.
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            using (var erpTransaction = erp.Database.BeginTransaction())
            {
                try
                {
                    var kullanici = authResult.User;
                    // Looked up by id alone. When no payment type matches, the Vade parsed from
                    // the request is kept at 181 and the override at 188 is skipped.
                    var odemeTipi = erp.OdemeTipleri.Where(a => a.ID == request.OdemeTuru).FirstOrDefault();
                    // This placeholder is replaced in both branches below: by the loaded entity on
                    // update, or by a fresh one on create.
                    MalzemeFisleri irsaliye = new MalzemeFisleri();

                    // --- CREATE / UPDATE LOGIC ---

                    if (request.Id != 0)
                    {
                        // --- UPDATE EXISTING IRSALIYE ---
                        irsaliye = erp.MalzemeFisleri.FirstOrDefault(x => x.Id == request.Id && x.SirketKodu == authResult.Company.SirketKodu);
                        // The guards that follow reject missing, accounted, GIB-sent or invoiced
                        // notes before anything in the context is changed.
                        if (irsaliye == null)
                            return BadRequest("Seçilen irsaliye bulunamadı. Lütfen geçerli bir irsaliye seçin.");

                        if (irsaliye.Muhasebelesti == true)
                            return BadRequest("Bu irsaliye muhasebeleştirildiği için işlem yapılamaz.");

                        if (irsaliye.GibeGonderildi == true)
                            return BadRequest("Bu irsaliye gibe gönderildiği için işlem yapılamaz.");

                        if (irsaliye.FaturaId > 0)
                            return BadRequest("Bu irsaliye faturalaştığı için düzenlenemez.");

                        // Delete old details
                        var oldDetails = erp.BelgeDetaylari
                            .Where(x => x.BelgeId == request.Id &&
                                        x.SirketKodu == authResult.Company.SirketKodu &&
                                        x.Turu == irsaliye.Turu)
                            .ToList();
                        // Only old lines that came from an order are undone. This keeps fulfilment
                        // from being counted twice when the new lines add theirs again at 421.
                        // Example: an order line fulfilled 10 with an old detail of 4 drops to 6,
                        // and a new detail of 5 brings it to 11.
                        foreach (var eski in oldDetails.Where(x => x.SiparisId != null && x.SiparisId != 0))
                        {
                            var eskiSiparisId = eski.SiparisId;
                            var eskiSiparisDetay = erp.SiparisDetaylari.FirstOrDefault(p => p.ID == eskiSiparisId && p.SirketKodu == authResult.Company.SirketKodu);
                            if (eskiSiparisDetay != null)
                            {
                                // Null amounts count as 0 on both sides, so a null fulfilment
                                // minus 4 stores -4.
                                eskiSiparisDetay.GerceklesenMiktar = (eskiSiparisDetay.GerceklesenMiktar ?? 0) - (eski.Miktar ?? 0);
                                eskiSiparisDetay.GerceklesenAnaMiktar = (eskiSiparisDetay.GerceklesenAnaMiktar ?? 0) - (eski.AnaMiktari ?? 0);
                            }
                        }
                        // Removal is only tracked here. The rows are deleted by the SaveChanges at
                        // 198, and an early return before that discards the removal with the
                        // context.
                        oldDetails.ForEach(x => erp.BelgeDetaylari.Remove(x));

                        // Only the editor stamps change on update. The creator fields keep the
                        // loaded values and are copied onto every new line at 214.
                        irsaliye.DuzeltmeZamani = DateTime.Now;
                        irsaliye.DuzeltenKullaniciAdiSoyadi = kullanici.AdiSoyadi;
                        irsaliye.DuzeltenKullaniciId = kullanici.ID;
                    }
                    else
                    {
                        // --- CREATE NEW IRSALIYE ---
                        if (erp.MalzemeFisleri.Any(x => x.No == request.No && x.SirketKodu == authResult.Company.SirketKodu))
                            return BadRequest("Bu numaraya sahip bir irsaliye zaten mevcut. Lütfen farklı bir numara kullanın.");

                        // A new entity has Id 0, which decides the Add branch at 193.
                        irsaliye = new MalzemeFisleri();

                        // Hidden documents are numbered in a separate type, 30 above the real one:
                        // a hidden 18 uses series 48. This value feeds numbering only, and the
                        // stored Turu is set unshifted at 118.
                        int belgeTuru = request.GizliBelge ? request.Turu + 30 : request.Turu;
                        // GetIrsaliyeNumaraGetir gives the number from the despatch series, or for
                        // types 16 and 18 with a known customer from the e-invoice one (type 10
                        // unless hidden): the series whose next number it is advances.
                        var modul = Modul.FaturaIrsaliye;
                        // Takes the next number of the despatch series, before any fallback.
                        var turnoNumara = YeniKayitNumarasiGetir(modul, belgeTuru, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        // For types 16 and 18 a mismatch switches to the e-invoice series and
                        // checks that prediction instead.
                        if ((request.Turu == 16 || request.Turu == 18) && turnoNumara != request.No.Trim())
                        {
                            modul = Modul.Efatura;
                            belgeTuru = request.GizliBelge ? belgeTuru : 10;
                            turnoNumara = YeniKayitNumarasiGetir(modul, belgeTuru, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        }
                        if (turnoNumara == request.No.Trim())
                        {
                            YeniKayitNumaraArtir(modul, belgeTuru, authResult.Company.SirketKodu, erp, erpSistem);
                        }

                        // Creation stamps. On create the editor fields stay unset, and those null
                        // values are copied onto the lines.
                        irsaliye.EklemeZamani = DateTime.Now;
                        irsaliye.EkleyenKullaniciAdiSoyadi = kullanici.AdiSoyadi;
                        irsaliye.EkleyenKullaniciId = kullanici.ID;
                    }

                    // Ortak Alanlar
                    irsaliye.Muhasebelesti = false;
                    // The fields from here on apply to both new and loaded notes. Muhasebelesti
                    // and Eirsaliye are reset to false each time, and Eirsaliye is recomputed from
                    // the company and the cari at 144.
                    irsaliye.BelgeNo = "MobilApp";
                    irsaliye.No = request.No;
                    irsaliye.Eirsaliye = false;
                    irsaliye.GizliBelge = request.GizliBelge;
                    irsaliye.Maliyet = 0;
                    irsaliye.Turu = request.Turu;

                    // The cari is matched within the company. CariId is assigned before the null
                    // check, but a return discards the change along with the context.
                    var cari = erp.Cariler.Where(c => c.CariId == request.CariId && c.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    irsaliye.CariId = request.CariId;
                    if (cari == null) return BadRequest("Cari bulunamadı. Lütfen geçerli bir cari seçiniz.");

                    // Carrier staff and carrier company are looked up by id only. If either is
                    // missing the request is rejected.
                    var tasiyiciPersonel = erp.TasiyiciPersoneller.Where(x => x.Id == request.TasiyiciPersonelId).FirstOrDefault();
                    if (tasiyiciPersonel == null) return BadRequest("Tasiyici Personel bulunamadı. Lütfen geçerli bir tasiyici personel seçiniz.");

                    var tasiyiciFirma = erp.TasiyiciFirma.Where(x => x.Id == request.TasiyiciFirmaId).FirstOrDefault();
                    if (tasiyiciFirma == null) return BadRequest("Tasiyici Firma bulunamadı. Lütfen geçerli bir tasiyici firma seçiniz.");

                    irsaliye.TasiciPersonelId = tasiyiciPersonel.Id;
                    irsaliye.TasiyiciFirmaId = tasiyiciFirma.Id;
                    // Null carrier names, plates and tax numbers are stored as empty strings.
                    irsaliye.TasiyiciAdi = tasiyiciFirma.Adi ?? "";
                    irsaliye.TasiyiciPlaka = tasiyiciPersonel.Plaka ?? "";
                    irsaliye.TasiyiciVkno = tasiyiciFirma.VergiNo ?? "";

                    // Index 0 of a one-element array, so the text is always TEMELIRSALIYE. It is
                    // used only when the block at 158 assigns a scenario.
                    int senaryo = 0;
                    string[] senaryoTanimlari = { "TEMELIRSALIYE" };
                    var sonrSenaryoTanimi = "TEMELIRSALIYE";//programdaki ayara göre hep temelirsaliye
                    sonrSenaryoTanimi = senaryoTanimlari[senaryo];
                    // Senaryo ve e-irsaliye kontrolü: Eğer işlem bir cari hareketi ise,
                    // cari kaydında tanımlı e-irsaliye durumu dikkate alınır
                    if (request.CariId > 0)
                    {
                        // Eirsaliye becomes true only when the company is an e-invoice user and
                        // the cari is flagged. Otherwise it stays false from 115.
                        if (authResult.Company.EfaturaKullanicisi == true)
                        {
                            if (cari.EIrsaliye == true)
                                irsaliye.Eirsaliye = cari.EIrsaliye;
                        }
                        // When the company is an e-archive user and the note is not an e-irsaliye,
                        // both scenario fields are cleared. This makes the block below refill them
                        // from the request.
                        if (authResult.Company.EarsivKullanicisi == true && irsaliye.Eirsaliye == false)
                        {
                            irsaliye.Eirsaliye = false;
                            irsaliye.EirsaliyeSenaryo = null;
                            irsaliye.EirsaliyeSenaryoText = null;
                        }
                    }

                    /// Senaryo atama sadece yeni kayıt için
                    if (!irsaliye.EirsaliyeSenaryo.HasValue || string.IsNullOrWhiteSpace(irsaliye.EirsaliyeSenaryoText))
                    {
                        // Reached for every new note, and for an update whose stored scenario
                        // number is null or whose text is blank. A loaded note that has both
                        // values keeps them, and request.EIrsaliyeSenaryo is not used.
                        irsaliye.EirsaliyeSenaryo = (int)request.EIrsaliyeSenaryo;
                        irsaliye.EirsaliyeSenaryoText = sonrSenaryoTanimi;
                    }

                    // The e-irsaliye type is fixed to SEVK whatever the request holds.
                    irsaliye.EirsaliyeTipi = (int)EIrsaliyeTipiTypes.SEVK;
                    irsaliye.EirsaliyeTipiText = "SEVK";
                    irsaliye.PersonelId = 0;
                    // Durumu is always 0 here, so the direction test at 268 always takes its first
                    // branch.
                    irsaliye.Durumu = (short)0;
                    irsaliye.EkKdv = 0;
                    irsaliye.Aciklama = request.Aciklama;
                    irsaliye.GenelIskTutar1 = 0;
                    irsaliye.GenelIsk1 = 0;
                    irsaliye.TevfikatTutar = 0;
                    irsaliye.Masraf = 0;
                    irsaliye.Ozelkod = "Aktarım";
                    irsaliye.SirketKodu = authResult.Company.SirketKodu;
                    // Parsed with DateTime.Parse in the current culture. A malformed string
                    // throws, is caught at the bottom, and the client sees the generic error after
                    // rollback.
                    irsaliye.Tarih = DateTime.Parse(request.Tarih);
                    irsaliye.MiktarBrutKg = 0;
                    irsaliye.MiktarNetKg = 0;
                    irsaliye.MiktarHacimDs = 0;
                    irsaliye.CariSubeId = 0;
                    // The request's Vade stands only when no payment type was found at 38.
                    irsaliye.Vade = DateTime.Parse(request.Vade);
                    // The alphabetically first department code of the user. An empty list gives
                    // null.
                    irsaliye.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();// bolumlerin ilki seçilecek
                    irsaliye.PersonelId = 0;
                    irsaliye.PlasiyerId = request.PlasiyerId;

                    if (odemeTipi != null)
                    {
                        // Vade is Tarih plus the payment type's days, so Gun 30 puts it 30 days
                        // after Tarih. A null Gun throws and ends in the rollback.
                        irsaliye.Vade = irsaliye.Tarih.Value.AddDays(odemeTipi.Gun.Value);
                        irsaliye.OdemeGun = odemeTipi.Gun.Value;
                    }


                    // An Id of 0 means a new note that has not been saved yet. A loaded one is
                    // marked Modified instead.
                    if (irsaliye.Id == 0)
                        erp.MalzemeFisleri.Add(irsaliye);
                    else
                        erp.Entry(irsaliye).State = System.Data.Entity.EntityState.Modified;

                    erp.SaveChanges(); // Save to get ID for new record




                    /////////////detaylar kaydediliyor///////////////////////////////
                    decimal brutToplam = 0;
                    // These running totals are summed over all lines and written onto the header
                    // at 469. With an empty Detay they stay 0.
                    decimal iskontoToplam = 0;
                    decimal netToplam = 0;
                    decimal kdvToplam = 0;
                    decimal tevfikatToplam = 0;

                    // Every request line becomes a new row. On update nothing is matched against
                    // the old rows, which were deleted above.
                    foreach (var kalem in request.Detay)
                    {
                        var belgedetay = new BelgeDetaylari();
                        belgedetay.TeknikServisMalzemeId = 0;
                        // Audit fields are copied from the header, so on update the lines carry
                        // the original creator and the new editor.
                        belgedetay.EkleyenKullaniciAdiSoyadi = irsaliye.EkleyenKullaniciAdiSoyadi;
                        belgedetay.EkleyenKullaniciId = irsaliye.EkleyenKullaniciId;
                        belgedetay.EklemeZamani = irsaliye.EklemeZamani;
                        belgedetay.DuzeltenKullaniciId = irsaliye.DuzeltenKullaniciId;
                        belgedetay.DuzeltenKullaniciAdiSoyadi = irsaliye.DuzeltenKullaniciAdiSoyadi;
                        belgedetay.DuzeltmeZamani = irsaliye.DuzeltmeZamani;
                        Malzeme m = erp.Malzemeler.Where(x => x.MalzemeId == kalem.MalzemeId).FirstOrDefault();
                        decimal isk1 = kalem.Isk1;
                        decimal isk2 = 0; try { isk2 = kalem.Isk2; } catch { }
                        decimal isk3 = 0; try { isk3 = kalem.Isk3; } catch { }
                        decimal isk4 = 0; try { isk4 = kalem.Isk4; } catch { }
                        // The fifth discount stage always uses 0, so Isk5Tutar is 0 whatever the
                        // remainder.
                        decimal isk5 = 0;

                        // Warehouse fallback order: the requested code, then the company's
                        // warehouse with RehberSira 1, then any company warehouse. With none
                        // found, the line gets "0" and the header gets AmbarId 1.
                        var ambar = erp.MalzemeAmbarlari.Where(a => a.AmbarKodu == kalem.AmbarKodu && a.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (ambar == null)
                        {
                            ambar = erp.MalzemeAmbarlari.Where(a => a.RehberSira == 1 && a.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        }
                        if (ambar == null)
                        {
                            ambar = erp.MalzemeAmbarlari.Where(a => a.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        }
                        if (ambar != null)
                        {
                            belgedetay.AmbarKodu = ambar.AmbarKodu;
                            // The header's AmbarId is overwritten by each line, so after the loop
                            // it holds the last line's warehouse, which is saved at 479.
                            irsaliye.AmbarId = ambar.ID;
                        }
                        else
                        {
                            belgedetay.AmbarKodu = "0";
                            irsaliye.AmbarId = 1;
                        }
                        belgedetay.MalzemeId = kalem.MalzemeId;
                        belgedetay.Tarih = irsaliye.Tarih;
                        belgedetay.No = irsaliye.No;
                        belgedetay.GizliBelge = irsaliye.GizliBelge;
                        // This is the Id assigned by the first save. The lines depend on that save
                        // having run first.
                        belgedetay.BelgeId = irsaliye.Id;
                        belgedetay.BolumKodu = irsaliye.BolumKodu;
                        belgedetay.Miktar = kalem.Miktar;
                        belgedetay.Brm = kalem.Brm;
                        belgedetay.BrmCarpani = kalem.BrmCarpan;
                        belgedetay.BrmFiyati = kalem.Fiyat;
                        // AnaMiktari is the quantity in the base unit: 3 boxes with a multiplier
                        // of 12 give 36. This is the figure used for order fulfilment at 422 and
                        // for the status check at 429.
                        belgedetay.AnaMiktari = belgedetay.Miktar * kalem.BrmCarpan;
                        belgedetay.KdvOran = kalem.KdvOrani;
                        belgedetay.BrmSira = kalem.BrmSira;
                        belgedetay.Aciklama = kalem.SatirAciklama;
                        // Brut is quantity times unit price: 3 times 50 gives 150. A null quantity
                        // leaves Brut null, and later arithmetic on it then gives null.
                        belgedetay.Brut = belgedetay.Miktar * belgedetay.BrmFiyati;
                        ///////
                        belgedetay.EkKdv = 0;
                        belgedetay.PlasiyerId = irsaliye.PlasiyerId;
                        belgedetay.PersonelId = irsaliye.PersonelId;
                        belgedetay.CariHesapId = irsaliye.CariId;
                        belgedetay.CariHesapSubeId = irsaliye.CariSubeId;
                        short belgeDurumu = irsaliye.Durumu ?? 0;
                        // Since Durumu is 0, types 16 and 18 give -1 and every other type gives 1.
                        belgedetay.GirisCikisKodu = (belgeDurumu == 0) ? (irsaliye.Turu == 18 || irsaliye.Turu == 16 ? (short)-1 : (short)1) : (short)0; //16=alım iade irsaliyesi, 18 satış irsaliyesi
                        belgedetay.Isk1 = isk1;
                        try
                        {
                            // The discounts cascade, each stage applying to what the previous
                            // stages left. Example: Brut 1000 with Isk1 10 gives 1000/100*10 =
                            // 100.
                            belgedetay.Isk1Tutar = ((belgedetay.Brut / DOVIZCARPAN) * isk1);
                        }
                        catch
                        {
                            belgedetay.Isk1Tutar = 0;
                        }

                        belgedetay.Isk2 = isk2;
                        try
                        {
                            // Once the remainder reaches 0 or below, this stage and each later one
                            // store 0 instead of a negative amount.
                            if (belgedetay.Brut - belgedetay.Isk1Tutar > 0)
                            {
                                // Continuing the example, Isk2 5 applies to 1000-100 = 900, giving
                                // 45.
                                belgedetay.Isk2Tutar = (((belgedetay.Brut - belgedetay.Isk1Tutar) / DOVIZCARPAN) * isk2);
                            }
                            else
                            {
                                belgedetay.Isk2Tutar = 0;
                            }
                        }
                        catch
                        {
                            belgedetay.Isk2Tutar = 0;
                        }

                        belgedetay.Isk3 = isk3;
                        try
                        {
                            if (belgedetay.Brut - belgedetay.Isk1Tutar - belgedetay.Isk2Tutar > 0)
                            {
                                // With Isk3 0 the remainder 855 yields 0 here, and the same holds
                                // at the fourth stage.
                                belgedetay.Isk3Tutar = (((belgedetay.Brut - belgedetay.Isk1Tutar - belgedetay.Isk2Tutar) / DOVIZCARPAN) * isk3);
                            }
                            else
                            {
                                belgedetay.Isk3Tutar = 0;
                            }
                        }
                        catch
                        {
                            belgedetay.Isk3Tutar = 0;
                        }

                        belgedetay.Isk4 = isk4;
                        try
                        {
                            if (belgedetay.Brut - belgedetay.Isk1Tutar - belgedetay.Isk2Tutar - belgedetay.Isk3Tutar > 0)
                            {
                                // The fourth stage works on the remainder after the first three,
                                // with the same guard against a remainder of 0 or below.
                                belgedetay.Isk4Tutar = (((belgedetay.Brut - belgedetay.Isk1Tutar - belgedetay.Isk2Tutar - belgedetay.Isk3Tutar) / DOVIZCARPAN) * isk4);
                            }
                            else
                            {
                                belgedetay.Isk4Tutar = 0;
                            }
                        }
                        catch
                        {
                            belgedetay.Isk4Tutar = 0;
                        }

                        belgedetay.Isk5 = isk5;
                        try
                        {
                            if (belgedetay.Brut - belgedetay.Isk1Tutar - belgedetay.Isk2Tutar - belgedetay.Isk3Tutar - belgedetay.Isk4Tutar > 0)
                            {
                                belgedetay.Isk5Tutar = (((belgedetay.Brut - belgedetay.Isk1Tutar - belgedetay.Isk2Tutar - belgedetay.Isk3Tutar - belgedetay.Isk4Tutar) / DOVIZCARPAN) * isk5);
                            }
                            else
                            {
                                belgedetay.Isk5Tutar = 0;
                            }
                        }
                        catch
                        {
                            belgedetay.Isk5Tutar = 0;
                        }

                        belgedetay.Isk6 = 0;
                        belgedetay.Isk6Tutar = 0;

                        // In the example the stages sum to 100+45+0+0+0 = 145.
                        belgedetay.IskTutari = belgedetay.Isk1Tutar + belgedetay.Isk2Tutar + belgedetay.Isk3Tutar + belgedetay.Isk4Tutar + belgedetay.Isk5Tutar;
                        // The example line's Net is 1000-145 = 855.
                        belgedetay.Net = belgedetay.Brut - belgedetay.IskTutari;
                        belgedetay.Masraf = 0;
                        belgedetay.TeklifId = 0;
                        belgedetay.DetayAciklama = "";
                        // 0 marks a line that did not come from an order, and the fulfilment block
                        // at 416 skips it.
                        belgedetay.SiparisId = kalem.SiparisRef > 0 ? kalem.SiparisRef : 0; // 👈 siparişten geldiğini belirt
                        belgedetay.KdvMuafiyetKodu = "";
                        belgedetay.TevkifatKodu = "";
                        belgedetay.EkVergiKodu = "";
                        belgedetay.KapCinsi = "";
                        // KDV is taken on Net: 855 at rate 20 gives 171. GenelTutar at 370 is then
                        // 1026.
                        belgedetay.Kdv = (belgedetay.Net / DOVIZCARPAN) * belgedetay.KdvOran;
                        // A discount of exactly 100 on any of the first four stages sets 250.
                        if (kalem.Isk1 == 100 || kalem.Isk2 == 100 || kalem.Isk3 == 100 || kalem.Isk4 == 100)
                        {
                            belgedetay.KdvMuafiyetKodu = "250";
                        }
                        belgedetay.BorsaTescilUcretOrani = 0;
                        belgedetay.SgkPrimKesintisiOrani = 0;
                        belgedetay.GvStopajOrani = 0;
                        belgedetay.GenelIsk1 = 0;
                        belgedetay.GenelIskTutar1 = 0;
                        belgedetay.GenelTutar = belgedetay.Kdv + belgedetay.Net;
                        belgedetay.IsTanimId = 0;
                        belgedetay.IsTanimKalemDetayId = 0;

                        belgedetay.SirketKodu = authResult.Company.SirketKodu;
                        belgedetay.Turu = irsaliye.Turu;
                        belgedetay.TevfikatPay = 0;
                        belgedetay.TevfikatPayda = 0;
                        belgedetay.TevfikatTutar = 0;

                        // These checks set 351 only when the code is still empty. That is the case
                        // when some stage is 100 or more but none is exactly 100, for example 120.
                        if (belgedetay.Isk1 >= 100)
                        {
                            if ((belgedetay.KdvMuafiyetKodu == "" || belgedetay.KdvMuafiyetKodu == null))
                                belgedetay.KdvMuafiyetKodu = "351";
                        }
                        if (belgedetay.Isk2 >= 100)
                        {
                            if ((belgedetay.KdvMuafiyetKodu == "" || belgedetay.KdvMuafiyetKodu == null))
                                belgedetay.KdvMuafiyetKodu = "351";
                        }
                        if (belgedetay.Isk3 >= 100)
                        {
                            if ((belgedetay.KdvMuafiyetKodu == "" || belgedetay.KdvMuafiyetKodu == null))
                                belgedetay.KdvMuafiyetKodu = "351";
                        }
                        if (belgedetay.Isk4 >= 100)
                        {
                            if ((belgedetay.KdvMuafiyetKodu == "" || belgedetay.KdvMuafiyetKodu == null))
                                belgedetay.KdvMuafiyetKodu = "351";
                        }
                        try
                        {
                            // With a rate of 1 the currency unit price and total equal BrmFiyati
                            // and GenelTutar.
                            belgedetay.DovizKuru = DOVIZKURU;
                            belgedetay.DovizTuru = 1;
                            belgedetay.DovizBirimFiyat = belgedetay.BrmFiyati / belgedetay.DovizKuru;
                            belgedetay.DovizGenelTutar = belgedetay.GenelTutar / belgedetay.DovizKuru;
                        }
                        catch { }
                        try
                        {
                            belgedetay.OdemeId = 0;
                        }
                        catch { }
                        // The line is only tracked here. It is written by the save at 479.
                        erp.BelgeDetaylari.Add(belgedetay);
                        if (belgedetay.SiparisId != null)
                        {
                            if (belgedetay.SiparisId != 0)
                            {
                                // The line's fulfilled amounts are added to the order line within
                                // the company. If no such order line exists, nothing changes and
                                // the status is left alone.
                                var siparisDetay = erp.SiparisDetaylari.FirstOrDefault(p => p.ID == belgedetay.SiparisId && p.SirketKodu == authResult.Company.SirketKodu);
                                if (siparisDetay != null)
                                {
                                    siparisDetay.GerceklesenMiktar = (siparisDetay.GerceklesenMiktar ?? 0) + (belgedetay.Miktar ?? 0);
                                    siparisDetay.GerceklesenAnaMiktar = (siparisDetay.GerceklesenAnaMiktar ?? 0) + (belgedetay.AnaMiktari ?? 0);
                                    // ✅ Sipariş durumu güncelle
                                    var ilgiliDetaylar = erp.SiparisDetaylari.Where(x => x.SiparisId == siparisDetay.SiparisId).ToList();
                                    // The status is rebuilt from all lines of the same order.
                                    // "Complete" starts false for an order with no lines. Any line
                                    // short of its ordered base quantity, or with an ordered
                                    // quantity of 0 or less, makes it false.
                                    bool tumDetaylarTamam = ilgiliDetaylar.Count > 0;
                                    bool gercekLestirmeYok = true;
                                    foreach (var detay in ilgiliDetaylar)
                                    {
                                        decimal gerceklesen = detay.GerceklesenAnaMiktar ?? 0;
                                        decimal siparis = detay.AnaMiktari ?? 0;
                                        if (gerceklesen > 0)
                                        {
                                            // This flag stays true only when no line of the order
                                            // has any fulfilled base quantity.
                                            gercekLestirmeYok = false;
                                        }

                                        if (gerceklesen < siparis || siparis <= 0)
                                        {
                                            tumDetaylarTamam = false;
                                        }
                                    }

                                    // Ana sipariş kaydını al
                                    var ana = erp.Siparisler.FirstOrDefault(p => p.SiparisId == siparisDetay.SiparisId && p.SirketKodu == authResult.Company.SirketKodu);

                                    if (ana != null)
                                    {
                                        // None fulfilled gives GERCEKLESMEDI, every line met gives
                                        // GERCEKLESTI, and anything else gives KISMENGERCEKLESTI.
                                        // Example: lines ordered 10 and 5 and fulfilled 10 and 0
                                        // are partial.
                                        if (gercekLestirmeYok)
                                        {
                                            ana.GerceklesmeDurumu = (int)SiparisGerceklesmeDurumTypes.GERCEKLESMEDI;
                                        }
                                        else if (tumDetaylarTamam)
                                        {
                                            ana.GerceklesmeDurumu = (int)SiparisGerceklesmeDurumTypes.GERCEKLESTI;
                                        }
                                        else
                                        {
                                            ana.GerceklesmeDurumu = (int)SiparisGerceklesmeDurumTypes.KISMENGERCEKLESTI;
                                        }
                                    }
                                }
                            }
                        }
                        // A null value makes .Value throw, and the catch leaves that term out of
                        // the total.
                        try { brutToplam += belgedetay.Brut.Value; } catch { }
                        try { iskontoToplam += belgedetay.IskTutari.Value; } catch { }
                        try { netToplam += belgedetay.Net.Value; } catch { }
                        try { kdvToplam += belgedetay.Kdv.Value; } catch { }
                        try { tevfikatToplam += belgedetay.TevfikatTutar.Value; } catch { }
                    }
                    // The header totals are rebuilt from the new lines only. GenelToplam is KDV
                    // plus net, so the example line alone gives 171+855 = 1026.
                    irsaliye.Brut = brutToplam;
                    irsaliye.Isk = iskontoToplam;
                    irsaliye.Net = netToplam;
                    irsaliye.Kdv = kdvToplam;
                    irsaliye.GenelToplam = kdvToplam + netToplam;
                    irsaliye.TevfikatTutar = tevfikatToplam;
                    // DovizKuru is not set in this method, so a new note or a loaded one without a
                    // positive rate copies GenelToplam unchanged.
                    if (irsaliye.DovizKuru > 0)
                        irsaliye.DovizGenelToplam = irsaliye.GenelToplam / irsaliye.DovizKuru;
                    else
                        irsaliye.DovizGenelToplam = irsaliye.GenelToplam;
                    // This save writes the lines, the order-line and order status changes, and the
                    // header totals.
                    erp.SaveChanges();
                    olusanIrsaliyeId = irsaliye.Id;
                    // Log Ekleme
                    string temelIrsaliyeTanimi;
                    // The type label appears only in the log messages.
                    switch (irsaliye.Turu)
                    {
                        case 11: temelIrsaliyeTanimi = "Alım İrsaliyesi"; break;
                        case 13: temelIrsaliyeTanimi = "Toptan Satış İade İrsaliyesi"; break;
                        case 16: temelIrsaliyeTanimi = "Alım İade İrsaliyesi"; break;
                        case 18: temelIrsaliyeTanimi = "Satış İrsaliyesi"; break;
                        default: temelIrsaliyeTanimi = "Bilinmeyen İrsaliye Türü"; break;
                    }

                    if (request.Id == 0) // Yeni Kayıt
                    {
                        // The create and update log calls pass the same record type. They differ
                        // in the message text and the three boolean flags.
                        Erp.LogEkle("İrsaliye Ekledi." + temelIrsaliyeTanimi + " İrsaliye No : " + irsaliye.No, "İrsaliye Ekledi." + temelIrsaliyeTanimi + " İrsaliye No : " + irsaliye.No + " Tarihi: " + irsaliye.Tarih.Value.ToString("dd.MM.yyyy"), (int)hedef.MalzemeFisi, (int)LogIslemKayitTipleri.EKLEME, irsaliye.Id, false, false, true, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                    }
                    else // Update Existing
                    {
                        Erp.LogEkle("İrsaliye Değiştirdi." + temelIrsaliyeTanimi + " İrsaliye No : " + irsaliye.No, "İrsaliye Değiştirdi." + temelIrsaliyeTanimi + " İrsaliye No : " + irsaliye.No + " Tarihi: " + irsaliye.Tarih.Value.ToString("dd.MM.yyyy"), (int)hedef.MalzemeFisi, (int)LogIslemKayitTipleri.EKLEME, irsaliye.Id, false, true, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                    }
                    // The commit comes only after the log call. An exception in any earlier step
                    // lands in the catch, and nothing is committed.
                    erpTransaction.Commit();
                    return Ok(olusanIrsaliyeId);
                }
                catch (Exception ex)
                {
                    // Rollback undoes both saves. The client receives only a generic message, and
                    // the exception is not returned.
                    erpTransaction.Rollback();
                    return BadRequest("İşlem sırasında hata oluştu.");
                }
            }
        }
    }
}
