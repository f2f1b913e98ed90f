/*
 * Saves an invoice sent by a client: it creates a new document when request.BelgeId is 0 and
 * otherwise rebuilds an existing one, all inside one database transaction. After authentication it
 * normalizes the invoice type, checks the number and the customer, and on edit rejects locked
 * documents and removes the old line items and their serial-number records. It then writes the
 * header, saves it to obtain its key, rebuilds every line with cascading discounts, VAT, exemption
 * and withholding rules and optional feature-based serial records, and sums the lines into the
 * header. Finally it posts one customer account movement, writes a log entry, calls a numbering
 * helper and commits. Any exception rolls everything back and returns a generic BadRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using System.Data.Entity;
using RenraLix.Utilities;
using RenraLix.Models.Invoice;

namespace RenraLix.Controllers
{
    /// <summary>Fatura ekle / düzenle (Invoice).</summary>
    public partial class InvoiceController : ApiController
    {
        /// <summary>
        /// Returns Ok with the saved document's BelgeId, or BadRequest with a Turkish message.
        /// Every early return happens before the commit, so nothing written through the transaction
        /// is kept.
        /// </summary>
        public IHttpActionResult PostFaturaEkleVeyaDuzenle([System.Web.Http.FromBody] PostFaturaEkleVeyaGuncelleRequest request)
        {
            // Fixed exchange rate of 1, written to the header and to every line. As a result the
            // foreign-currency amounts below always equal the local amounts.
            int varsayilanDovizKuru = 1;
            // Divisor of 100 that turns percentages into fractions in every discount tier and in
            // the VAT amount. It also serves as the threshold for the 100%-or-more discount checks
            // near the end of the line loop.
            int varsayilanIskontoKatsayiYuzde = 100;

            // On success the result carries the ERP context, the system context, the company, the
            // user and the user's section codes, all used below. On failure the result is turned
            // straight into the error response.
            var authResult = Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);
            // Stores the authenticated context in the class-level erp field before any other
            // member of this partial class is called below.
            erp = authResult.Erp;

            // Stays 0 until the document is saved. It is the value returned by Ok at the end.
            int belgeId = 0;

            // Disposal runs in reverse order: the transaction first, then the two contexts.
            // Disposing an EF transaction that was never committed rolls it back, which is what
            // makes the early BadRequest returns discard their work.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            using (var trans = authResult.Erp.Database.BeginTransaction())
            {
                // Any exception inside this block, including parse errors and out-of-range
                // indexes, ends in the catch at the bottom, which rolls back and returns a single
                // generic message.
                try
                {
                    // The customer is looked up only within the caller's company. A miss leaves
                    // cari null, which is rejected further down after the edit checks have run.
                    Cari cari = authResult.Erp.Cariler.Where(c => c.CariId == request.CariId && c.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    // The payment type is optional. When it is found, its day count later
                    // overrides the due date taken from the request.
                    OdemeTipleri odemeTipi = authResult.Erp.OdemeTipleri.Where(a => a.ID == request.OdemeTuru).FirstOrDefault();
                    // The requested type is kept only if it is one of the seven accepted invoice
                    // types; any other value falls back to wholesale sale. For example, a request
                    // with FT_MUSTAHSIL_ALIM_FATURASI is stored and checked as FT_TOPTAN_SATIS.
                    short turu = EN_FaturaTuru.FT_TOPTAN_SATIS;
                    if (request.Turu == EN_FaturaTuru.FT_TOPTAN_SATIS ||
                        request.Turu == EN_FaturaTuru.FT_ALINAN_HIZMET_FATURASI ||
                        request.Turu == EN_FaturaTuru.FT_PERAKENDE_SATIS_FISI ||
                        request.Turu == EN_FaturaTuru.FT_ALIM_FATURASI ||
                        request.Turu == EN_FaturaTuru.FT_ALIM_IADE_FATURASI ||
                        request.Turu == EN_FaturaTuru.FT_TOPTAN_SATIS_IADE ||
                        request.Turu == EN_FaturaTuru.FT_VERILEN_HIZMET_FATURASI)
                    {
                        turu = request.Turu;
                    }

                    // The duplicate-number check uses the normalized type and the company, and it
                    // is also passed the request's BelgeId. A true result stops the request before
                    // anything is written.
                    if (IsInvoiceNumberAlreadyUsed(authResult.Erp, request.No, turu, authResult.Company.SirketKodu, request.BelgeId))
                        return BadRequest( "Bu fatura numarası zaten kullanılıyor. Lütfen farklı bir numara giriniz.");

                    Belgeler belge;
                    List<BelgeDetaylari> belgeDetaylar;
                    List<CariHareketleri> cariHareketleri;
                    // Keeps the document's type from before the edit, because belge.Turu is
                    // overwritten below while the old lines still have to be found by their old
                    // type.
                    int? eskiBelgeTuru = null;

                    // Edit path: the document must belong to the company and carry none of the
                    // lock flags. Any set flag rejects the request before any change is made.
                    if (request.BelgeId != 0)
                    {
                        belge = authResult.Erp.Belgeler.FirstOrDefault(x => x.BelgeId == request.BelgeId && x.SirketKodu == authResult.Company.SirketKodu);
                        if (belge == null)
                            return BadRequest( "Seçilen fatura bulunamadı. Lütfen geçerli bir fatura seçin.");
                        if (belge.Muhasebelesti == true)
                            return BadRequest( "Bu fatura muhasebeleştirildiği için işlem yapılamaz.");
                        if (belge.Arsivlendi == true)
                            return BadRequest( "Bu fatura arşivlendiği için işlem yapılamaz.");
                        if (belge.GibeGonderildi == true)
                            return BadRequest( "Bu fatura gibe gönderildiği için işlem yapılamaz.");
                        if (belge.Taksitlendirildi==true)
                            return BadRequest( "Bu fatura gibe gönderildiği için işlem yapılamaz.");

                        eskiBelgeTuru = belge.Turu;
                        // Loads the existing lines that match both the document and its current
                        // type, and passes each one to EskiTeknikServisHareketiteriniSil before
                        // the lines themselves are removed further down.
                        belgeDetaylar = authResult.Erp.BelgeDetaylari.Where(x => x.BelgeId == request.BelgeId && x.SirketKodu == authResult.Company.SirketKodu && x.Turu == (int?)belge.Turu).ToList();
                        belgeDetaylar.ForEach(EskiTeknikServisHareketiteriniSil);

                        // The account movement type is the document type plus 20, the same rule
                        // used when the movement is written below. For example, document type 5
                        // gives movement type 25. Together with module 3, this is how the movement
                        // belonging to this invoice is found.
                        int hareketTuru = (short)((int)belge.Turu + 20);
                        cariHareketleri = authResult.Erp.CariHareketleri.Where(x => x.HareketBelgeId == request.BelgeId && x.SirketKodu == authResult.Company.SirketKodu && x.Turu == (short)hareketTuru && x.HareketModul == 3).ToList();

                        // Each old movement is handed to EskiCariHareketlerisini. A fresh movement
                        // is added near the end from the recomputed totals.
                        cariHareketleri.ForEach(EskiCariHareketlerisini);

                        // Only the editor audit fields change on edit, while the creator fields
                        // keep their loaded values. New documents get only the creator fields.
                        belge.DuzeltmeZamani = DateTime.Now;
                        belge.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        belge.DuzeltenKullaniciId = authResult.User.ID;
                    }
                    else
                    {
                        // A new entity keeps BelgeId 0 until its first SaveChanges. The
                        // Add-or-Modify branch below relies on that.
                        belge = new Belgeler();
                        belge.EklemeZamani = DateTime.Now;
                        belge.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        belge.EkleyenKullaniciId = authResult.User.ID;
                    }

                    // These header fields are reset on every save, for both add and edit. Any
                    // previous values of them on an edited document are overwritten with these
                    // fixed defaults or with request values.
                    belge.Muhasebelesti = false;
                    belge.BelgeNo = "MobilApp";
                    belge.No = request.No;
                    belge.Efatura = false;
                    belge.Eirsaliye = false;
                    belge.Earsivfatura = false;
                    belge.GizliBelge = request.GizliBelge;
                    belge.ResmiFaturaCariId = 0;
                    belge.ResmiFaturaFarkli = false;
                    belge.PerakendeCariAdi = "";
                    belge.PerakendeCariAdres = "";
                    belge.PerakendeCariIl = "";
                    belge.PerakendeCariIlce = "";
                    belge.PerakendeCariVergiDairesi = "";
                    belge.PerakendeCariVknoTck = "";
                    belge.PerakendeSahisAdi = "";
                    belge.PerakendeSahisSoyadi = "";
                    belge.YuvarlamaTutari = 0;
                    belge.TuccarPlasiyerFaturasiCariEtkisiz = false;
                    belge.Maliyet = 0;
                    belge.IadeFaturaNo = request.IadeFaturaNo;
                    belge.IadeFaturaTarihi = request.IadeFaturaTarihi;
                    belge.OdemeNotu = request.OdemeNotu;
                    belge.OdemeIban = request.OdemeIban;

                    // Repeats the same seven-type normalization as above, so belgeTuru always
                    // equals turu.
                    short belgeTuru = EN_FaturaTuru.FT_TOPTAN_SATIS;
                    if (request.Turu == EN_FaturaTuru.FT_TOPTAN_SATIS ||
                        request.Turu == EN_FaturaTuru.FT_ALINAN_HIZMET_FATURASI ||
                        request.Turu == EN_FaturaTuru.FT_PERAKENDE_SATIS_FISI ||
                        request.Turu == EN_FaturaTuru.FT_ALIM_FATURASI ||
                        request.Turu == EN_FaturaTuru.FT_ALIM_IADE_FATURASI ||
                        request.Turu == EN_FaturaTuru.FT_TOPTAN_SATIS_IADE ||
                        request.Turu == EN_FaturaTuru.FT_VERILEN_HIZMET_FATURASI)
                    {
                        belgeTuru = request.Turu;
                    }
                    belge.Turu = belgeTuru;
                    belge.CariId = request.CariId;
                    // Rejects a customer that is unknown or belongs to another company. This check
                    // comes after the edit path has already loaded and processed the old rows, but
                    // returning here skips the commit.
                    if (cari == null) return BadRequest( "Cari bulunamadı. Lütfen geçerli bir cari seçiniz.");

                    // The scenario number indexes an eight-entry array of scenario names. A value
                    // outside 0 to 7 throws IndexOutOfRangeException, which the outer catch turns
                    // into the generic error.
                    int eFaturaSenaryo = request.EFaturaSenaryo;
                    string[] eFaturaSenaryoMappings = { "TEMELFATURA", "TICARIFATURA", "IHRACAT", "YOLCUBERABERFATURA", "HKS", "ETSATIS", "KAMU", "DIGER" };
                    string varsayılanEFaturaSenaryo = "TEMELFATURA";
                    varsayılanEFaturaSenaryo = eFaturaSenaryoMappings[eFaturaSenaryo];

                    // Chooses between e-invoice and e-archive. Example: if the company is an
                    // e-invoice user and the customer has Efatura set, the document becomes an
                    // e-invoice and the e-archive branch is skipped. If the company is an
                    // e-archive user and the document is not an e-invoice, it becomes e-archive
                    // with scenario 0 and the text EARSIVFATURA.
                    if (request.CariId > 0)
                    {
                        if (authResult.Company.EfaturaKullanicisi == true)
                        {
                            if (cari.Efatura == true)
                            {
                                belge.Efatura = cari.Efatura;
                            }
                        }
                        if (authResult.Company.EarsivKullanicisi == true)
                        {
                            if (belge.Efatura == false)
                            {
                                belge.Earsivfatura = true;
                                belge.EfaturaSenaryo = 0;
                                belge.EfaturaSenaryoText = "EARSIVFATURA";
                            }
                        }
                    }
                    // Only documents that did not become e-archive take the requested scenario
                    // number and its mapped name.
                    if (belge.Earsivfatura != true)
                    {
                        belge.EfaturaSenaryo = (int)request.EFaturaSenaryo;
                        belge.EfaturaSenaryoText = varsayılanEFaturaSenaryo;
                    }
                    // A purchase return is always tagged with the return e-invoice type, whatever
                    // the request sent. Every other type uses the requested value.
                    if (belge.Turu == EN_FaturaTuru.FT_ALIM_IADE_FATURASI)
                    {
                        belge.EFaturaTipi = (int)FaturaTipi.Iade;
                    }
                    else
                    {
                        belge.EFaturaTipi = (int)request.EFaturaTipi;
                    }
                    // Maps the numeric e-invoice type to the text stored beside it on the header.
                    switch (belge.EFaturaTipi)
                    {
                        case (int)FaturaTipi.Satis:
                            belge.EfaturaTipiText = "SATIS";
                            break;
                        case (int)FaturaTipi.Iade:
                            belge.EfaturaTipiText = "IADE";
                            break;
                        case (int)FaturaTipi.Tevfikat:
                            belge.EfaturaTipiText = "TEVFİKAT";
                            break;
                        case (int)FaturaTipi.OzelMatrah:
                            belge.EfaturaTipiText = "OZELMATRAH";
                            break;
                        case (int)FaturaTipi.Istisna:
                            belge.EfaturaTipiText = "ISTISNA";
                            break;
                        case (int)FaturaTipi.IhracKayitli:
                            belge.EfaturaTipiText = "IHRACKAYITLI";
                            break;
                        case (int)FaturaTipi.SGK:
                            belge.EfaturaTipiText = "SGK";
                            break;
                        case (int)FaturaTipi.Komisyonculuk:
                            belge.EfaturaTipiText = "KOMISYONCU";
                            break;
                        case (int)FaturaTipi.Tevfikat_Iade:
                            belge.EfaturaTipiText = "TEVFİKATIADE";
                            break;
                        default:
                            belge.EfaturaTipiText = "SATIS";
                            belge.EfaturaTipiText = "0";
                            break;
                    }
                    try
                    {
                        belge.DovizKuru = varsayilanDovizKuru;
                    }
                    catch
                    {
                    }

                    // The bank flag is derived from the id: any positive BankaId marks the
                    // document as bank-related.
                    belge.BankaId = request.BankaId;
                    if (request.BankaId > 0)
                    {
                        belge.Banka = true;
                    }
                    else
                    {
                        belge.Banka = false;
                    }
                    belge.PersonelId = 0;
                    belge.Durumu = 0;
                    belge.EkKdv = 0;
                    belge.Aciklama = request.Aciklama;
                    belge.GenelIskTutar1 = 0;
                    belge.GenelIsk1 = 0;
                    belge.IhracKayitli = false;
                    belge.IhracKayitliKdv = 0;
                    belge.TevfikatTutar = 0;
                    belge.Masraf = 0;
                    belge.Ozelkod = "Aktarım";
                    belge.SirketKodu = authResult.Company.SirketKodu;
                    // Tarih and Vade are parsed with the current culture. An empty or unparseable
                    // string throws, which the outer catch reports as the generic error.
                    belge.Tarih = DateTime.Parse(request.Tarih);
                    belge.MiktarBrutKg = 0;
                    belge.MiktarNetKg = 0;
                    belge.MiktarHacimDs = 0;
                    belge.CariSubeId = 0;
                    belge.Pesin = false;
                    belge.Vade = DateTime.Parse(request.Vade);
                    // Takes the smallest of the user's section codes. An empty list gives the
                    // default value of the element type.
                    belge.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                    belge.BankaHareketId = 0;
                    belge.Personel = false;
                    belge.PersonelFisId = 0;
                    belge.PersonelHareketId = 0;
                    belge.PersonelId = 0;
                    belge.GvStopajTutari = 0;
                    belge.SgkPrimKesintisiTutari = 0;
                    belge.BorsaTescilUcretTutari = 0;
                    belge.PlasiyerId = request.PlasiyerId;
                    // When no sales representative is given and the user is not an admin, the
                    // user's mobile representative is used. This happens only if that id is
                    // non-zero and its use is enabled.
                    if ((belge.PlasiyerId == null || belge.PlasiyerId == 0) && authResult.User.AdminYetki == false)
                    {
                        if (authResult.User.MobilTemsilciId != 0 && authResult.User.MobilTemsilciKullanimi == true)
                        {
                            belge.PlasiyerId = authResult.User.MobilTemsilciId;
                        }
                    }
                    // A known payment type replaces the requested due date with Tarih plus the
                    // type's day count. For example, Tarih on the 1st with Gun 30 gives a due date
                    // on the 31st.
                    if (odemeTipi!=null)
                    {
                        belge.Vade = belge.Tarih.Value.AddDays((double)odemeTipi.Gun);
                        belge.OdemeGun = (int)odemeTipi.Gun;
                    }

                    // New documents are added to the context. Existing ones are marked Modified so
                    // that all of the header assignments above are written.
                    if (belge.BelgeId == 0)
                    {
                        authResult.Erp.Belgeler.Add(belge);
                    }
                    else
                    {
                        authResult.Erp.Entry(belge).State = EntityState.Modified;
                        // Reloads the old lines by the pre-edit type. For each line that carries a
                        // serial number, it deletes that serial's option rows and the serial
                        // record, then deletes the lines themselves. All of these deletions go out
                        // with the next SaveChanges.
                        belgeDetaylar = authResult.Erp.BelgeDetaylari.Where(x => x.BelgeId == belge.BelgeId && x.SirketKodu == authResult.Company.SirketKodu && x.Turu == eskiBelgeTuru).ToList();
                        foreach (var eskiDetay in belgeDetaylar)
                        {
                            if (eskiDetay.MalzemeSeriNoId != null && eskiDetay.MalzemeSeriNoId.Value > 0)
                            {
                                var eskiOzellikler = authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon.Where(x => x.MalzemeSeriNoId == eskiDetay.MalzemeSeriNoId.Value).ToList();
                                authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon.RemoveRange(eskiOzellikler);
                                var eskiSeriNumara = authResult.Erp.MalzemeSeriNumaralari.FirstOrDefault(x => x.Id == eskiDetay.MalzemeSeriNoId.Value);
                                if (eskiSeriNumara != null)
                                {
                                    authResult.Erp.MalzemeSeriNumaralari.Remove(eskiSeriNumara);
                                }
                            }
                        }
                        authResult.Erp.BelgeDetaylari.RemoveRange(belgeDetaylar);
                    }

                    // Saves the header before any line is built. For a new document this assigns
                    // the BelgeId that every line and the account movement need.
                    authResult.Erp.SaveChanges();

                    // Running totals filled from each line and copied onto the header after the
                    // loop.
                    decimal brut = 0;
                    decimal iskontoTutari = 0;
                    decimal net = 0;
                    decimal kdv = 0;
                    decimal tevfikatTutar = 0;

                    // Loaded once before the loop. For each currency type it takes the company's
                    // most recent selling and buying rate by Tarih, using 1 when no rate row
                    // exists. The feature extra-price conversion uses these values.
                    var dovizSorgulamaGroups = authResult.Erp.Dovizturleri.Select(doviz => new
                    {
                        Tip = doviz.DovizTuru,
                        Satis = authResult.Erp.DovizKurlari.Where(kur => kur.DovizTuru == doviz.DovizTuru && kur.SirketKodu == authResult.Company.SirketKodu).OrderByDescending(k => k.Tarih).Select(k => k.SatisKuru).FirstOrDefault() ?? 1,
                        Alis = authResult.Erp.DovizKurlari.Where(kur => kur.DovizTuru == doviz.DovizTuru && kur.SirketKodu == authResult.Company.SirketKodu).OrderByDescending(k => k.Tarih).Select(k => k.AlisKuru).FirstOrDefault() ?? 1
                    }).ToList();

                    // Builds one new detail row per requested line. The old rows were deleted
                    // above, so an edit fully replaces the document's lines.
                    foreach (var kalem in request.Detay)
                    {
                        var detay = new BelgeDetaylari();
                        detay.TeknikServisMalzemeId = 0;
                        // Audit fields are copied from the header. On edit the creator fields are
                        // the loaded originals and the editor fields are the new ones.
                        detay.EkleyenKullaniciAdiSoyadi = belge.EkleyenKullaniciAdiSoyadi;
                        detay.EkleyenKullaniciId = belge.EkleyenKullaniciId;
                        detay.EklemeZamani = belge.EklemeZamani;
                        detay.DuzeltenKullaniciId = belge.DuzeltenKullaniciId;
                        detay.DuzeltenKullaniciAdiSoyadi = belge.DuzeltenKullaniciAdiSoyadi;
                        detay.DuzeltmeZamani = belge.DuzeltmeZamani;
                        var malzeme = authResult.Erp.Malzemeler.FirstOrDefault(x => x.MalzemeId == kalem.MalzemeId);

                        // The four line discount percentages. The variable car is 0, so the fifth
                        // discount tier below always produces a zero amount.
                        decimal adi = kalem.Isk1;
                        decimal  iskonto2 = 0;
                        try { iskonto2 = kalem.Isk2; } catch { }

                        decimal iskonto3 = 0;
                        try { iskonto3 = kalem.Isk3; } catch { }

                        decimal iskonto4 = 0;
                        try { iskonto4 = kalem.Isk4; } catch { }
                        decimal car = 0;
                        //Ambar burada bulunuyor. Eger ui tarafından gonderilen ambar kodu sirkette bulunamazsa rehber sırası 1 olan ambarı getiriyor
                        //o da yoksa sirketteki ilk ambarı getiriyor
                        var ambar = authResult.Erp.MalzemeAmbarlari.Where(a => a.AmbarKodu == kalem.AmbarKodu && a.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (ambar == null)
                        {
                            ambar = authResult.Erp.MalzemeAmbarlari.Where(a => a.RehberSira == 1 && a.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        }
                        if (ambar == null)
                        {
                            ambar = authResult.Erp.MalzemeAmbarlari.Where(a => a.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        }


                        // The header's AmbarId is set on every line, so after the loop it holds
                        // the warehouse of the last line. If the company has no warehouse at all,
                        // the line gets code "0" and the header gets id 1.
                        if (ambar != null)
                        {
                            detay.AmbarKodu = ambar.AmbarKodu;
                            belge.AmbarId = ambar.ID;
                        }
                        else
                        {
                            detay.AmbarKodu = "0";
                            belge.AmbarId = 1;
                        }
                        detay.BrmFiyati = kalem.Fiyat;
                        // A VAT-inclusive price is turned into a net unit price. For example,
                        // Fiyat 118 with KdvOrani 18 gives 118 / 1.18 = 100.
                        if (kalem.FiyatKdvDahilmi == true)
                        {
                            detay.BrmFiyati = kalem.Fiyat / (1m + (kalem.KdvOrani / 100m));
                        }
                        detay.MalzemeId = kalem.MalzemeId;
                        detay.Tarih = belge.Tarih;
                        detay.No = belge.No;
                        detay.GizliBelge = belge.GizliBelge;
                        detay.BelgeId = belge.BelgeId;
                        detay.BolumKodu = belge.BolumKodu;
                        detay.Miktar = kalem.Miktar;
                        detay.Brm = kalem.Brm;
                        detay.BrmCarpani = kalem.BrmCarpan;
                        // The quantity is expressed in the base unit through the multiplier. For
                        // example, 3 boxes with BrmCarpan 12 give AnaMiktari 36.
                        detay.AnaMiktari = ((decimal?)(detay.Miktar) * kalem.BrmCarpan);
                        detay.KdvOran = kalem.KdvOrani;
                        detay.BrmSira = kalem.BrmSira;
                        detay.Aciklama = kalem.SatirAciklama;
                        detay.EkKdv = 0;
                        detay.PlasiyerId = belge.PlasiyerId;
                        detay.PersonelId = belge.PersonelId;
                        detay.CariHesapId = belge.CariId;
                        detay.CariHesapSubeId = belge.CariSubeId;
                        // Gross amount is quantity times the net unit price, before any discount.
                        detay.Brut = ((decimal?)(detay.Miktar) * detay.BrmFiyati);

                        // Durumu was set to 0 above, so the else branch runs here. Sales-like
                        // types (wholesale, purchase return, retail receipt, service given) get -1
                        // and all others get +1.
                        if (belge.Durumu != 0)
                        {
                            detay.GirisCikisKodu = 0;
                        }
                        else
                        {
                            if (belge.Turu == EN_FaturaTuru.FT_TOPTAN_SATIS ||
                                belge.Turu == EN_FaturaTuru.FT_ALIM_IADE_FATURASI ||
                                belge.Turu == EN_FaturaTuru.FT_PERAKENDE_SATIS_FISI ||
                                belge.Turu == EN_FaturaTuru.FT_VERILEN_HIZMET_FATURASI)
                            {
                                detay.GirisCikisKodu = -1;
                            }
                            else
                            {
                                detay.GirisCikisKodu = 1;
                            }
                        }

                        // Discounts cascade: each tier applies to what remains after the earlier
                        // tiers. For example, Brut 1000 with Isk1 10 and Isk2 5 gives Isk1Tutar
                        // 1000/100*10 = 100 and Isk2Tutar 900/100*5 = 45, leaving a net of 855.
                        detay.Isk1 = adi;
                        try
                        {
                            detay.Isk1Tutar = (detay.Brut / varsayilanIskontoKatsayiYuzde) * adi;
                        }
                        catch
                        {
                            detay.Isk1Tutar = 0;
                        }
                        detay.Isk2 = iskonto2;
                        try
                        {
                            // A tier is applied only while the remaining amount is positive;
                            // otherwise its amount is 0. A null remainder makes the comparison
                            // false, so the tier also falls to 0.
                            if ((detay.Brut - detay.Isk1Tutar) > 0)
                            {
                                detay.Isk2Tutar = ((detay.Brut - detay.Isk1Tutar) / varsayilanIskontoKatsayiYuzde) * iskonto2;
                            }
                            else
                            {
                                detay.Isk2Tutar = 0;
                            }
                        }
                        catch
                        {
                            detay.Isk2Tutar = 0;
                        }

                        detay.Isk3 = iskonto3;
                        try
                        {
                            if (((detay.Brut - detay.Isk1Tutar) - detay.Isk2Tutar) > 0)
                            {
                                detay.Isk3Tutar = (((detay.Brut - detay.Isk1Tutar) - detay.Isk2Tutar) / varsayilanIskontoKatsayiYuzde) * iskonto3;
                            }
                            else
                            {
                                detay.Isk3Tutar = 0;
                            }
                        }
                        catch
                        {
                            detay.Isk3Tutar = 0;
                        }
                        detay.Isk4 = iskonto4;
                        try
                        {
                            if ((((detay.Brut - detay.Isk1Tutar) - detay.Isk2Tutar) - detay.Isk3Tutar) > 0)
                            {
                                detay.Isk4Tutar = ((((detay.Brut - detay.Isk1Tutar) - detay.Isk2Tutar) - detay.Isk3Tutar) / varsayilanIskontoKatsayiYuzde) * iskonto4;
                            }
                            else
                            {
                                detay.Isk4Tutar = 0;
                            }
                        }
                        catch
                        {
                            detay.Isk4Tutar = 0;
                        }
                        detay.Isk5 = car;
                        try
                        {
                            if (((((detay.Brut - detay.Isk1Tutar) - detay.Isk2Tutar) - detay.Isk3Tutar) - detay.Isk4Tutar) > 0)
                            {
                                detay.Isk5Tutar = (((((detay.Brut - detay.Isk1Tutar) - detay.Isk2Tutar) - detay.Isk3Tutar) - detay.Isk4Tutar) / varsayilanIskontoKatsayiYuzde) * car;
                            }
                            else
                            {
                                detay.Isk5Tutar = 0;
                            }
                        }
                        catch
                        {
                            detay.Isk5Tutar = 0;
                        }

                        detay.Isk6 = 0;
                        detay.Isk6Tutar = 0;
                        // The discount total is the sum of the five tier amounts, with tier six
                        // fixed at 0, and Net is Brut minus that sum.
                        detay.IskTutari = detay.Isk1Tutar + detay.Isk2Tutar + detay.Isk3Tutar + detay.Isk4Tutar + detay.Isk5Tutar;
                        detay.Net = detay.Brut - detay.IskTutari;
                        detay.Masraf = 0;
                        detay.TeklifId = 0;
                        detay.DetayAciklama = "";
                        detay.SiparisId = 0;
                        detay.KdvMuafiyetKodu = "";
                        detay.TevkifatKodu = "";
                        detay.EkVergiKodu = "";
                        detay.KapCinsi = "";
                        // VAT is Net divided by 100 and multiplied by the rate. For example, Net
                        // 855 at 18 gives Kdv 153.9.
                        detay.Kdv = ((decimal?)(detay.Net / varsayilanIskontoKatsayiYuzde) * detay.KdvOran);

                        // Any single discount of exactly 100 sets this fixed exemption code. The
                        // Istisna branch below may replace it.
                        if (kalem.Isk1 == 100m || kalem.Isk2 == 100m || kalem.Isk3 == 100m || kalem.Isk4 == 100m)
                        {
                            detay.KdvMuafiyetKodu = "250";
                        }

                        // For the exemption e-invoice type, the line's exemption code must exist
                        // in KdvIstisnaKodlari, or the request is rejected. A full exemption
                        // stores the code and zeroes the VAT. A partial one keeps the VAT and
                        // stores the code.
                        if (belge.EFaturaTipi == (int)FaturaTipi.Istisna)
                        {
                            var kdvTamIstisnaKodlari = authResult.Erp.KdvIstisnaKodlari.FirstOrDefault(x => x.Kodu == kalem.KdvMuafiyetKodu);
                            if (kdvTamIstisnaKodlari == null)
                            {
                                return BadRequest( "Fatura oluşturulamadı. Lütfen geçerli bir KDV muafiyet kodu giriniz.");
                            }
                            if (kdvTamIstisnaKodlari.TamIstisna == true)
                            {
                                detay.KdvMuafiyetKodu = kdvTamIstisnaKodlari.Kodu;
                                detay.Kdv = 0;
                            }
                            else
                            {
                                detay.KdvMuafiyetKodu = kdvTamIstisnaKodlari.Kodu ?? "";
                            }
                        }

                        detay.BorsaTescilUcretOrani = 0;
                        detay.SgkPrimKesintisiOrani = 0;
                        detay.GvStopajOrani = 0;
                        detay.GenelIsk1 = 0;
                        detay.GenelIskTutar1 = 0;
                        // The line total is computed here, before any withholding reduces Kdv
                        // below. It does include a VAT that was zeroed by a full exemption.
                        detay.GenelTutar = detay.Kdv + detay.Net;
                        detay.IsTanimId = 0;
                        detay.IsTanimKalemDetayId = 0;
                        detay.SirketKodu = authResult.Company.SirketKodu;
                        detay.Turu = belge.Turu;
                        detay.TevfikatPay = 0;
                        detay.TevfikatPayda = 0;
                        detay.TevfikatTutar = 0;

                        // For the withholding type, the code must exist. The request's share is
                        // used when either part is non-zero; otherwise the code's default share is
                        // used. The withheld amount is Kdv times Pay divided by Payda and is taken
                        // off Kdv. For example, Kdv 153.9 at 5/10 gives 76.95 withheld and 76.95
                        // left. A non-zero Pay with Payda 0 throws and ends in the generic error.
                        if (belge.EFaturaTipi == (int)FaturaTipi.Tevfikat)
                        {
                            var tevfikat = authResult.Erp.TevkifatKodlari.Where(x => x.Kodu == kalem.TevfikatKodu).FirstOrDefault();

                            if (tevfikat == null)
                            {
                                return BadRequest( "Fatura Oluşturulamadı.Lütfen geçerli bir tevfikat numarası giriniz.");
                            }
                            else
                            {
                                detay.TevkifatKodu = kalem.TevfikatKodu;
                                if (kalem.TevfikatPay != (int)(0) || kalem.TevfikatPayda != (int)(0))
                                {
                                    detay.TevfikatPay = (decimal)(kalem.TevfikatPay);
                                    detay.TevfikatPayda = (decimal)(kalem.TevfikatPayda);
                                }
                                else
                                {
                                    detay.TevfikatPay = tevfikat.Pay;
                                    detay.TevfikatPayda = tevfikat.Payda;
                                }
                                detay.TevfikatTutar =
                                    ((decimal?)(detay.Kdv * detay.TevfikatPay) / detay.TevfikatPayda);
                                detay.Kdv = detay.Kdv - detay.TevfikatTutar;
                            }
                        }

                        // A discount of 100 or more fills this fixed code only when no exemption
                        // code has been set yet. Because exactly 100 already received a code
                        // above, this code mainly applies when a percentage exceeds 100.
                        if (kalem.Isk1 >= (int)(varsayilanIskontoKatsayiYuzde))
                        {
                            if (detay.KdvMuafiyetKodu == null || detay.KdvMuafiyetKodu == "")
                            {
                                detay.KdvMuafiyetKodu = "351";
                            }
                        }
                        if (kalem.Isk2 >= (int)(varsayilanIskontoKatsayiYuzde))
                        {
                            if (detay.KdvMuafiyetKodu == null || detay.KdvMuafiyetKodu == "")
                            {
                                detay.KdvMuafiyetKodu = "351";
                            }
                        }
                        if (kalem.Isk3 >= (int)(varsayilanIskontoKatsayiYuzde))
                        {
                            if (detay.KdvMuafiyetKodu == null || detay.KdvMuafiyetKodu == "")
                            {
                                detay.KdvMuafiyetKodu = "351";
                            }
                        }
                        if (kalem.Isk4 >= (int)(varsayilanIskontoKatsayiYuzde))
                        {
                            if (detay.KdvMuafiyetKodu == null || detay.KdvMuafiyetKodu == "")
                            {
                                detay.KdvMuafiyetKodu = "351";
                            }
                        }

                        // Currency type 1 and rate 1 make the foreign unit price and foreign line
                        // total equal to the local values.
                        try
                        {
                            detay.DovizKuru = varsayilanDovizKuru;
                            detay.DovizTuru = 1;
                            detay.DovizBirimFiyat = detay.BrmFiyati / detay.DovizKuru;
                            detay.DovizGenelTutar = detay.GenelTutar / detay.DovizKuru;

                        }
                        catch
                        {
                        }
                        try
                        {
                            detay.OdemeId = 0;
                        }
                        catch
                        {

                        }

                        // Selected feature options turn the line into its own serial-number
                        // record, which carries one option row per selected feature.
                        List<int> ozellikDetayIdleri = new List<int>();

                        if (kalem.SecilenOzellikDetayIdler != null && kalem.SecilenOzellikDetayIdler.Any())
                        {
                            ozellikDetayIdleri = kalem.SecilenOzellikDetayIdler;
                        }

                        if (ozellikDetayIdleri.Any())
                        {
                            try
                            {
                                // The serial text is built from the current time to the second and
                                // the material id. The record is saved immediately so its
                                // generated Id can be linked to the line and to the option rows.
                                var seriNumarasi = new MalzemeSeriNumaralari
                                {
                                    SirketKodu = authResult.Company.SirketKodu,
                                    MalzemeId = kalem.MalzemeId,
                                    SeriNo = $"SER-{DateTime.Now:yyyyMMddHHmmss}-{kalem.MalzemeId}",
                                    Taslak = false
                                };

                                authResult.Erp.MalzemeSeriNumaralari.Add(seriNumarasi);
                                authResult.Erp.SaveChanges();

                                detay.MalzemeSeriNoId = seriNumarasi.Id;

                                // Each selected option detail id is resolved. Ids that match no
                                // option are skipped without an error.
                                foreach (var ozellikDetayId in ozellikDetayIdleri)
                                {
                                    var secilenOzellik = authResult.Erp.MalzemeOzellikOpsiyonSetDetayi.FirstOrDefault(x => x.Id == ozellikDetayId);
                                    if (secilenOzellik != null)
                                    {
                                        var ozellikSeti = authResult.Erp.MalzemeOzellikOpsiyonSetleri.FirstOrDefault(x => (int?)x.Id == secilenOzellik.OzellikSetId);
                                        // Currency type 1 is treated as needing no conversion and
                                        // gets rate 1. A missing or non-positive rate also falls
                                        // back to 1.
                                        int hedefDoviz = belge.DovizTuru ?? 1;
                                        // The sale extra price is converted from its own currency
                                        // into the document currency through the selling rates.
                                        // For example, ExtraFiyat 10 in a currency with Satis 30
                                        // gives 300 for target type 1. For a target currency with
                                        // Satis 32 it gives 10 * 30 / 32 = 9.375.
                                        decimal extraFiyatKaynakKuru = secilenOzellik.ExtraFiyatDovizTuru == 1
                                            ? 1m
                                            : (dovizSorgulamaGroups.FirstOrDefault(d => d.Tip == secilenOzellik.ExtraFiyatDovizTuru)?.Satis ?? 1m);
                                        if (extraFiyatKaynakKuru <= 0m)
                                        {
                                            extraFiyatKaynakKuru = 1m;
                                        }
                                        decimal extraFiyatHedefKuru = hedefDoviz == 1
                                            ? 1m
                                            : (dovizSorgulamaGroups.FirstOrDefault(d => d.Tip == hedefDoviz)?.Satis ?? 1m);
                                        if (extraFiyatHedefKuru <= 0m)
                                        {
                                            extraFiyatHedefKuru = 1m;
                                        }
                                        decimal extraFiyat = hedefDoviz == 1
                                            ? (secilenOzellik.ExtraFiyat ?? 0) * extraFiyatKaynakKuru
                                            : ((secilenOzellik.ExtraFiyat ?? 0) * extraFiyatKaynakKuru) / extraFiyatHedefKuru;

                                        // The purchase extra price goes through the same
                                        // conversion, but it uses the buying rates instead of the
                                        // selling rates.
                                        decimal extraFiyatAlimKaynakKuru = secilenOzellik.ExtraFiyatAlimDovizTuru == 1
                                            ? 1m
                                            : (dovizSorgulamaGroups.FirstOrDefault(d => d.Tip == secilenOzellik.ExtraFiyatAlimDovizTuru)?.Alis ?? 1m);
                                        if (extraFiyatAlimKaynakKuru <= 0m)
                                        {
                                            extraFiyatAlimKaynakKuru = 1m;
                                        }
                                        decimal extraFiyatAlimHedefKuru = hedefDoviz == 1
                                            ? 1m
                                            : (dovizSorgulamaGroups.FirstOrDefault(d => d.Tip == hedefDoviz)?.Alis ?? 1m);
                                        if (extraFiyatAlimHedefKuru <= 0m)
                                        {
                                            extraFiyatAlimHedefKuru = 1m;
                                        }
                                        decimal extraFiyatAlim = hedefDoviz == 1
                                            ? (secilenOzellik.ExtraFiyatAlim ?? 0) * extraFiyatAlimKaynakKuru
                                            : ((secilenOzellik.ExtraFiyatAlim ?? 0) * extraFiyatAlimKaynakKuru) / extraFiyatAlimHedefKuru;

                                        // Both converted amounts are rounded to 6 decimals and
                                        // tagged with the document currency, not with their source
                                        // currencies.
                                        var ozellikKaydi = new MalzemeSeriNumaraOzellikOpsiyon
                                        {
                                            OzellikOpsiyonSetId = secilenOzellik?.Id ?? 0,
                                            MalzemeSeriNoId = seriNumarasi.Id,
                                            OzellikSoru = ozellikSeti?.OzellikBaslik ?? "",
                                            OzellikSecimi = secilenOzellik.Ozellik,
                                            ExtraFiyat = Math.Round(extraFiyat, 6),
                                            ExtraFiyatDovizTuru = hedefDoviz,
                                            ExtraFiyatAlim = Math.Round(extraFiyatAlim, 6),
                                            ExtraFiyatAlimDovizTuru = hedefDoviz
                                        };

                                        authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon.Add(ozellikKaydi);
                                    }
                                }

                                // Saves the option rows for this line. The line itself is added
                                // afterwards and is saved together with the header totals.
                                authResult.Erp.SaveChanges();
                            }
                            catch
                            {
                            }
                        }

                        // The detail is only staged here. It is written by the SaveChanges after
                        // the loop.
                        authResult.Erp.BelgeDetaylari.Add(detay);

                        // Accumulates the header totals. A line whose amount is null throws on
                        // .Value, which is caught, so that line contributes nothing to that total.
                        try { brut = brut + detay.Brut.Value; } catch { }
                        try { iskontoTutari = iskontoTutari + detay.IskTutari.Value; } catch { }
                        try { net = net + detay.Net.Value; } catch { }
                        try { kdv = kdv + detay.Kdv.Value; } catch { }
                        try { tevfikatTutar = tevfikatTutar + detay.TevfikatTutar.Value; } catch { }
                    }

                    // The header grand total is VAT plus net, where VAT is the sum after
                    // withholding. Discounts are stored as one combined amount.
                    belge.Brut = brut;
                    belge.Isk = iskontoTutari;
                    belge.Net = net;
                    belge.Kdv = kdv;
                    belge.GenelToplam = kdv + net;
                    belge.TevfikatTutar = tevfikatTutar;

                    // With the fixed rate of 1 the first branch always runs, and DovizGenelToplam
                    // equals GenelToplam.
                    if (belge.DovizKuru > 0)
                    {
                        belge.DovizGenelToplam = belge.GenelToplam / belge.DovizKuru;
                    }
                    else
                    {
                        belge.DovizGenelToplam = belge.GenelToplam;
                    }

                    // Writes all staged detail rows and the header totals in one call.
                    authResult.Erp.SaveChanges();

                    //cari hareketlerini ekle
                    if (belge.CariId > 0)
                    {
                        // Posts a single customer movement per invoice, using module 3 and type 20
                        // plus the document type. These are the same keys the edit path uses to
                        // find this movement the next time the invoice is saved.
                        var cariHareketi = new CariHareketleri();
                        cariHareketi.Aciklama = belge.Aciklama;
                        cariHareketi.DovizTutar = belge.DovizGenelToplam;
                        cariHareketi.YuvarlamaTutari = 0;
                        cariHareketi.OdemePlanlandi = false;
                        cariHareketi.BolumKodu = belge.BolumKodu;
                        cariHareketi.CariId = belge.CariId;
                        cariHareketi.HareketBelgeId = belge.BelgeId;
                        cariHareketi.HareketModul = 3;
                        cariHareketi.SirketKodu = authResult.Company.SirketKodu;
                        cariHareketi.Turu = ((short)(20 + belge.Turu));
                        // IhracKayitliKdv was set to 0 above, so the movement amount equals the
                        // grand total.
                        cariHareketi.Tutar = belge.GenelToplam - belge.IhracKayitliKdv;
                        cariHareketi.Tarih = belge.Tarih;
                        cariHareketi.KayitTarihi = DateTime.Now;
                        cariHareketi.No = belge.No;
                        cariHareketi.DovizKuru = belge.DovizKuru;
                        cariHareketi.DovizTuru = belge.DovizTuru;
                        cariHareketi.Vade = belge.Vade;
                        cariHareketi.PlasiyerId = belge.PlasiyerId;
                        cariHareketi.BelgeOzelKodu = belge.Ozelkod;
                        cariHareketi.BelgeNo = belge.No;
                        cariHareketi.AmbarId = belge.AmbarId;
                        // Sales-like types post the amount as debit (Borc) with sign -1. All other
                        // types post it as credit (Alacak) with sign +1. The open amount starts
                        // equal to the posted side. For example, a wholesale invoice totalling
                        // 1008.9 gives Borc 1008.9, Alacak 0 and AcikTutar 1008.9.
                        if (belge.Turu == EN_FaturaTuru.FT_TOPTAN_SATIS ||
                            belge.Turu == EN_FaturaTuru.FT_ALIM_IADE_FATURASI ||
                            belge.Turu == EN_FaturaTuru.FT_PERAKENDE_SATIS_FISI ||
                            belge.Turu == EN_FaturaTuru.FT_VERILEN_HIZMET_FATURASI)
                        {
                            cariHareketi.GirisCikisKodu = -1;
                            cariHareketi.Alacak = 0;
                            cariHareketi.Borc = belge.GenelToplam - belge.IhracKayitliKdv;
                            cariHareketi.AcikTutar = cariHareketi.Borc;
                        }
                        else
                        {
                            cariHareketi.GirisCikisKodu = 1;
                            cariHareketi.Alacak = belge.GenelToplam - belge.IhracKayitliKdv;
                            cariHareketi.Borc = 0;
                            cariHareketi.AcikTutar = cariHareketi.Alacak;
                        }
                        cariHareketi.GizliBelge = belge.GizliBelge;
                        // Durumu is 0 from the header setup, so the movement is added and saved
                        // here.
                        if (belge.Durumu == 0)
                        {
                            authResult.Erp.CariHareketleri.Add(cariHareketi);
                            authResult.Erp.SaveChanges();
                        }
                    }

                    // Captured after every save, so it holds the generated key for a new document
                    // and the same id for an edit.
                    belgeId = belge.BelgeId;

                    string islemTuru;
                    // Builds the human-readable type name used in the log text. It covers more
                    // types than the normalization lets through, so some cases cannot be reached
                    // from this method.
                    switch (belge.Turu)
                    {
                        case EN_FaturaTuru.FT_ALIM_FATURASI:
                            islemTuru = "Alım Faturası";
                            break;
                        case EN_FaturaTuru.FT_MUSTAHSIL_ALIM_FATURASI:
                            islemTuru = "Müstahsil Alım Faturası";
                            break;
                        case EN_FaturaTuru.FT_TOPTAN_SATIS_IADE:
                            islemTuru = "Toptan Satış İade Faturası";
                            break;
                        case EN_FaturaTuru.FT_ALINAN_HIZMET_FATURASI:
                            islemTuru = "Alınan Hizmet Faturası";
                            break;
                        case EN_FaturaTuru.FT_ALINAN_SERBEST_MESLEK_MAKBUZU:
                            islemTuru = "Alınan Serbest Meslek Makbuzu";
                            break;
                        case EN_FaturaTuru.FT_ALIM_IADE_FATURASI:
                            islemTuru = "Alım İade Faturası";
                            break;
                        case EN_FaturaTuru.FT_PERAKENDE_SATIS_FISI:
                            islemTuru = "Perakende Satış Fişi";
                            break;
                        case EN_FaturaTuru.FT_TOPTAN_SATIS:
                            islemTuru = "Toptan Satış Faturası";
                            break;
                        case EN_FaturaTuru.FT_VERILEN_HIZMET_FATURASI:
                            islemTuru = "Verilen Hizmet Faturası";
                            break;
                        case EN_FaturaTuru.FT_VERILEN_SERBEST_MESLEK_MAKBUZU:
                            islemTuru = "Kesilen Serbest Meslek Makbuzu";
                            break;
                        default:
                            islemTuru = "Bilinmeyen Fatura Türü";
                            break;
                    }

                    // Add and edit are told apart by the request's BelgeId. The two log calls
                    // differ in their wording and in two of their boolean flags.
                    bool ekleMi = request.BelgeId == 0;
                    if (ekleMi)
                    {
                        RenraLix.Utilities.Erp.LogEkle("Fatura Ekledi." + islemTuru + " Fatura No : " + belge.No, "Fatura Ekledi." + islemTuru + " Fatura No : " + belge.No + " Tarihi: " + belge.Tarih.Value.ToString("dd.MM.yyyy"),3,1,belge.BelgeId,false,false,true,authResult.User,authResult.Company.SirketKodu,authResult.Erp);
                    }
                    else
                    {
                        RenraLix.Utilities.Erp.LogEkle("Fatura Değiştirdi." + islemTuru + " Fatura No : " + belge.No, "Fatura Değiştirdi." + islemTuru + " Fatura No : " + belge.No + " Tarihi: " + belge.Tarih.Value.ToString("dd.MM.yyyy"),3,1,belge.BelgeId,false,true,false,authResult.User,authResult.Company.SirketKodu,authResult.Erp);
                    }

                    // Runs after every save and before the commit, using the requested number, the
                    // final type and the customer. A failure here still rolls back the whole
                    // invoice.
                    RenraLix.Utilities.Erp.FaturaKayitNumaraArtirDene(authResult.Erp, authResult.ErpSistem, authResult.Company.SirketKodu, request.No, belge.Turu.Value, request.CariId, request.GizliBelge, cari);
                    // This is the only place the transaction is committed. Every earlier return
                    // left it uncommitted, so disposal discarded its work.
                    trans.Commit();
                }
                catch (Exception)
                {
                    // Any exception undoes every SaveChanges made in this request. The caller
                    // receives only a generic message, with no exception detail.
                    trans.Rollback();
                    return BadRequest( "İşlem sırasında hata oluştu.");
                }
            }

            // Reached only after a successful commit. It returns the new or edited document id.
            return Ok(belgeId);
        }

    }
}
