/*
 * Serves a GET endpoint that looks up a cheque by Id within the caller's company and returns it as
 * a list of RenraLix.Utilities.Cekler objects. The request is authenticated first. That step also
 * supplies the two ERP data contexts and the company used for filtering, and both contexts are
 * disposed when the method ends. One LINQ query joins the cheque to its currency row and derives
 * account names and dates from cheque movement rows, Cariler and other tables. A loop then copies
 * part of the projected fields into the result objects, leaving values at their defaults where
 * nullable source values are empty.
 */
using ErpEntityLibrary;
using Kutuphanem;
using RenraLix.Helpers;
using RenraLix.Models;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using static RenraLix.Helpers.AuthenticationHelper;

namespace RenraLix.Controllers
{
    public partial class CekController : ApiController
    {
        /// <summary>
        /// Id is matched against cek.Id, and the response holds one Cekler entry per row the query
        /// returns. If the cheque's company or status does not match, the list is empty rather than
        /// an error.
        /// </summary>
        [Route("api/Cek/GetMobilErpId")]
        [HttpGet]
        public IHttpActionResult GetMobilErpId(int Id)
        {
            // The authentication result carries IsSuccess, the ERP contexts Erp and ErpSistem, and
            // the Company whose SirketKodu scopes the query, so nothing below may run before this
            // check passes.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                // On failure the method returns here, before any context is used or disposed.
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }


            // Both contexts are disposed when this block exits, including after the return below.
            // That is why the query must be fully enumerated with ToList inside the block.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // This is a whitelist of the eleven cheque statuses the endpoint shows. A cheque
                // whose Durumu is not in this array is filtered out by the Contains check in the
                // where clause.
                short[] listelenecekdurumkodlari = new short[] {
                        (short)Enums.CekDurumType.Portföyde,
                        (short)Enums.CekDurumType.Ciro_Edildi,
                        (short)Enums.CekDurumType.Teminata_Verildi,
                        (short)Enums.CekDurumType.Tahsile_Verildi,
                        (short)Enums.CekDurumType.Karşılığı_Yok,
                        (short)Enums.CekDurumType.Tahsil_Edilemiyor,
                        (short)Enums.CekDurumType.Tahsil_Edildi,
                        (short)Enums.CekDurumType.İade_Edilecek,
                        (short)Enums.CekDurumType.İade_Edildi,
                        (short)Enums.CekDurumType.Borç_Çekindi,
                        (short)Enums.CekDurumType.Yurt_Dışı_Pörtföyde 
                    };

                // The Dovizturleri clause with DefaultIfEmpty is a left join, so a cheque with no
                // matching currency row is still returned with doviz null. If several currency
                // rows share the same DovizTuru, the cheque yields several rows.
                var sql = from cek in authResult.Erp.Cekler
                          from doviz in authResult.Erp.Dovizturleri.Where(doviz => doviz.DovizTuru == cek.DovizTuru).DefaultIfEmpty()
                          where cek.SirketKodu == authResult.Company.SirketKodu && cek.Id == Id
                          && listelenecekdurumkodlari.Contains((short)cek.Durumu)
                          select new
                          {
                              // Most derived fields come from correlated lookups that take the
                              // first matching row. GirisTarihi and AlinanHesapEski use the
                              // movement with SonrakiDurumu 0, and VerilenHesap uses the one with
                              // SonrakiDurumu 1. AlinanHesap is the VerenCariId account name for
                              // customer cheques, the SonrakiDurumu 0 movement's account for other
                              // cheques not in Portföyde, and otherwise "". CikisTarihi is set
                              // only for customer cheques and is otherwise null. For example, a
                              // customer cheque in Ciro_Edildi gets DurumuSozel "Ciro Edildi" and
                              // TuruSozel "Müşteri Çeki".
                              cek.BordroId,
                              cek.Aciklama,
                              cek.Banka,
                              cek.BankaHesapNo,
                              cek.BankaIBAN,
                              cek.BankaId,
                              cek.BorcluAdi,
                              cek.BorcluVergiNoTckNo,
                              cek.Ciro,
                              cek.DovizTuru,
                              cek.DovizTutari,
                              cek.Id,
                              cek.No,
                              Secim = false,
                              cek.OdemeYeri,
                              cek.Ozelkod,
                              cek.SeriNo,
                              cek.Tur,
                              cek.TahsileCikilanBankaHesapId,
                              cek.GizliBelge,
                              cek.Vade,
                              cek.Tutar,
                              DovizturuSozel = (doviz == null) ? "" : doviz.MerkezBankasıKodu,
                              TuruSozel = (cek.Tur == (int)Enums.CekTuruType.Müşteri) ? "Müşteri Çeki" : ((cek.Tur == (int)Enums.CekTuruType.Borç) ? "Borç Çeki" : ""),
                              DurumuSozel = (cek.Durumu == (int)Enums.CekDurumType.Portföyde) ? "Pörtföyde" :
                                             (cek.Durumu == (int)Enums.CekDurumType.Ciro_Edildi) ? "Ciro Edildi" :
                                              (cek.Durumu == (int)Enums.CekDurumType.Teminata_Verildi) ? "Teminata Verildi" :
                                               (cek.Durumu == (int)Enums.CekDurumType.Tahsile_Verildi) ? "Tahsile Verildi" :
                                                (cek.Durumu == (int)Enums.CekDurumType.Karşılığı_Yok) ? "Karşılığı Yok" :
                                                 (cek.Durumu == (int)Enums.CekDurumType.Tahsil_Edilemiyor) ? "Tahsil Edilemiyor" :
                                                  (cek.Durumu == (int)Enums.CekDurumType.Tahsil_Edildi) ? "Tahsil Edildi." :
                                                   (cek.Durumu == (int)Enums.CekDurumType.İade_Edildi) ? "İade Edildi." : "",
                              AlinanHesap = (cek.Tur == (int)Enums.CekTuruType.Müşteri)
                                            ? authResult.Erp.Cariler.Where(cari => cari.CariId == cek.VerenCariId).FirstOrDefault().Adi
                                            : ((cek.Durumu != (int)Enums.CekDurumType.Portföyde)
                                                ? authResult.Erp.Cariler.Where(cari => cari.CariId ==
                                                       authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == cek.Id && c.SonrakiDurumu == 0 && c.Cek == true).FirstOrDefault().CariId).FirstOrDefault().Adi
                                                : ""),
                              AlinanHesapEski = authResult.Erp.Cariler.Where(cari => cari.CariId ==
                                                       authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == cek.Id && c.SonrakiDurumu == 0 && c.Cek == true).FirstOrDefault().CariId).FirstOrDefault().Adi,
                              GirisTarihi = authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == cek.Id && c.SonrakiDurumu == 0 && c.Cek == true).FirstOrDefault().Tarih,
                              CikisTarihi = (cek.Tur == (int)Enums.CekTuruType.Müşteri && (cek.Durumu == (int)Enums.CekDurumType.Ciro_Edildi || cek.Durumu >= (int)Enums.CekDurumType.Teminata_Verildi &&
                                                                 (cek.Durumu < (int)Enums.CekDurumType.İade_Edilecek ||
                                                                  cek.Durumu <= (int)Enums.CekDurumType.İade_Edildi))) 
                                             ? authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == cek.Id && c.SonrakiDurumu > (int)Enums.CekDurumType.Portföyde && c.Cek == true).FirstOrDefault().Tarih
                                             : null,
                              VerilenHesap = authResult.Erp.Cariler.Where(cari => cari.CariId ==
                                                       authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == cek.Id && c.SonrakiDurumu == 1 && c.Cek == true).FirstOrDefault().CariId).FirstOrDefault().Adi,
                              DovizKuru = cek.DovizKuru,
                              Durumu = cek.Durumu,
                              VerilenHesapCari = (cek.Tur == 2 && (cek.Durumu >= (int)Enums.CekDurumType.Ciro_Edildi && cek.Durumu <= (int)Enums.CekDurumType.Teminata_Verildi) && authResult.Erp.Cariler.Where(cari => cari.CariId == cek.VerilenCariId)
                                                    .FirstOrDefault().Adi != null) ? authResult.Erp.Cariler.Where(cari => cari.CariId == cek.VerilenCariId)
                                                    .FirstOrDefault().Adi
                                                    : ((cek.Tur != 2 && cek.Durumu == (int)Enums.CekDurumType.Portföyde) ? authResult.Erp.Cariler.Where(cari => cari.CariId == cek.VerilenCariId)
                                                    .FirstOrDefault().Adi
                                                    : ((cek.Tur != 2 && (cek.Durumu == (int)Enums.CekDurumType.Tahsile_Verildi || cek.Durumu == (int)Enums.CekDurumType.Karşılığı_Yok ||
                                                    cek.Durumu == (int)Enums.CekDurumType.Tahsil_Edildi || cek.Durumu == (int)Enums.CekDurumType.İade_Edildi)) ? authResult.Erp.Cariler.Where(cari => cari.CariId ==
                                                    authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == cek.Id && c.SonrakiDurumu == 1 && c.Cek == true).FirstOrDefault().CariId).FirstOrDefault().Adi
                                                    : ((cek.Tur != 2 && cek.Durumu != (int)Enums.CekDurumType.Portföyde && (cek.Durumu == (int)Enums.CekDurumType.Tahsil_Edilemiyor)) ? authResult.Erp.Cariler.Where(cari => cari.CariId ==
                                                    authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == cek.Id &&
                                                    (c.SonrakiDurumu == (int)Enums.CekDurumType.Teminata_Verildi || c.SonrakiDurumu == (int)Enums.CekDurumType.Tahsile_Verildi) && c.Cek == true).FirstOrDefault().CariId).FirstOrDefault().Adi
                                                    : ""))),
                              DovizturuSozel1 = (doviz == null) ? "" : doviz.Secim,
                              DurumuSozel1 = (cek.Durumu == (int)Enums.CekDurumType.Portföyde) ? "Portföyde" :
                                             (cek.Durumu == (int)Enums.CekDurumType.Ciro_Edildi) ? "Ciro" :
                                              (cek.Durumu == (int)Enums.CekDurumType.Teminata_Verildi) ? "Teminat" :
                                               (cek.Durumu == (int)Enums.CekDurumType.Tahsile_Verildi) ? "Tahsile Verildi" :
                                                (cek.Durumu == (int)Enums.CekDurumType.Karşılığı_Yok) ? "Karşılıksız" :
                                                 (cek.Durumu == (int)Enums.CekDurumType.Tahsil_Edilemiyor) ? "Tahsil Edilemiyor" :
                                                  (cek.Durumu == (int)Enums.CekDurumType.Tahsil_Edildi) ? "Tahsil" :
                                                   (cek.Durumu == (int)Enums.CekDurumType.İade_Edildi) ? "İade Edildi." : "",
                              VerilenHesapBanka = (cek.Tur == 2 && (cek.Durumu == (int)Enums.CekDurumType.Portföyde) && cek.TahsileCikilanBankaHesapId == authResult.Erp.BankaHesaplari.FirstOrDefault(banka => banka.ID == cek.TahsileCikilanBankaHesapId).ID)
                                ? authResult.Erp.BankaHesaplari.FirstOrDefault(banka => banka.ID == cek.TahsileCikilanBankaHesapId).HesapAdi
                                : ((cek.Tur != 2 && cek.Durumu != (int)Enums.CekDurumType.Portföyde && cek.Durumu != (int)Enums.CekDurumType.Ciro_Edildi) ? authResult.Erp.BankaHesaplari.FirstOrDefault(banka => banka.ID ==
                                          authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == cek.Id &&
                                          (c.SonrakiDurumu == (int)Enums.CekDurumType.Teminata_Verildi || c.SonrakiDurumu == (int)Enums.CekDurumType.Tahsile_Verildi || c.SonrakiDurumu == (int)Enums.CekDurumType.Tahsile_Verildi) && c.Cek == true).FirstOrDefault().BankaId).HesapAdi
                                : ""),
                              DovizturuSozel2 = cek.DovizKuru,
                              DurumuSozel2 = cek.Durumu,
                              ZimmetPlasiyer = authResult.Erp.Plasiyer.Where(p => p.PlasiyerId == cek.ZimmetPlasiyerId).FirstOrDefault().Adi,
                              cek.ZimmetAciklamasi
                          };

                // The fully qualified name picks the Utilities Cekler result type, as opposed to
                // the Cekler entity set on authResult.Erp.
                List<global::RenraLix.Utilities.Cekler> list = new List<global::RenraLix.Utilities.Cekler>();
                // Calling ToList runs the database query once and materialises all rows before the
                // contexts are disposed.
                foreach (var o in sql.ToList())
                {
                    global::RenraLix.Utilities.Cekler s = new global::RenraLix.Utilities.Cekler();

                    s.Id = o.Id;
                    s.No = o.No;
                    // A null Ozelkod or SeriNo becomes "" so the result never carries null for
                    // these two fields.
                    s.Ozelkod = o.Ozelkod == null ? "" : o.Ozelkod;
                    s.SeriNo = o.SeriNo == null ? "" : o.SeriNo;
                    s.BordroId = o.BordroId;
                    // Reading Value on a null nullable throws InvalidOperationException. The empty
                    // catch swallows it, so a null Tutar leaves s.Tutar at its default instead of
                    // failing the request.
                    try
                    {
                        s.Tutar = o.Tutar.Value;
                    }
                    catch { }

                    // DovizTuru receives the currency's MerkezBankasıKodu text from the joined
                    // row, not the cheque's own code. It is "" when no currency row matched.
                    s.DovizTuru = o.DovizturuSozel;
                    try { s.DovizTutari = o.DovizTutari.Value; } catch { }

                    // This Value read has no try block, so a null Durumu would throw here and end
                    // the request.
                    s.DurumKodu = o.Durumu.Value;
                    // The status text follows the DurumuSozel chain. Statuses not named in it,
                    // such as İade_Edilecek, Borç_Çekindi and Yurt_Dışı_Pörtföyde, yield "".
                    s.DurumuYazi = o.DurumuSozel;
                    // If GirisTarihi is null, the first assignment throws, so neither the date nor
                    // its text form is set. ToShortDateString formats with the server's current
                    // culture.
                    try
                    {
                        s.GirisTarihi = o.GirisTarihi.Value;
                        s.GirisTarihiS = o.GirisTarihi.Value.ToShortDateString();
                    }
                    catch { }
                    // CikisTarihi is null for every cheque that is not a customer cheque in the
                    // statuses named in the projection, so both exit fields stay unset for those.
                    try
                    {
                        s.CikisTarihi = o.CikisTarihi.Value;
                        s.CikisTarihiS = o.CikisTarihi.Value.ToShortDateString();
                    }
                    catch { }
                    // The debtor name is copied as is, so it may be null.
                    s.Borclu = o.BorcluAdi;
                    try
                    {
                        // Vade and VadeS follow the same rule as the entry date: both are set, or
                        // neither is when Vade is null.
                        s.Vade = o.Vade.Value;
                        s.VadeS = o.Vade.Value.ToShortDateString();
                    }
                    catch { }
                    // VerilenCariHesap comes from the account on the first movement with
                    // SonrakiDurumu 1. AlinanCariHesap takes the type- and status-dependent name
                    // computed in the projection.
                    s.VerilenCariHesap = o.VerilenHesap;
                    s.AlinanCariHesap = o.AlinanHesap;
                    list.Add(s);

                }
                // Returns HTTP 200 with the list, which is empty when no cheque matched the Id,
                // company and status filter.
                return Ok(list.ToList());
            }

        }
    }
}
