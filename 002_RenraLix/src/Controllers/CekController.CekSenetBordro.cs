/*
 * Returns one check or note slip ("bordro"), looked up by Id within the authenticated company, as
 * a list of view models for editing. The caller is authenticated and two database contexts are
 * opened. A slip with more than one movement row is rejected. The slip is joined to its movement
 * rows, and each row is mapped to a CekSenetBordroViewModel. Each model is then filled in from the
 * matching record in Senetler or Cekler, chosen by the movement's Senet flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using RenraLix.Models.CekSenet;
using RenraLix.Helpers;

namespace RenraLix.Controllers
{
    public partial class CekController : ApiController
    {
        public IHttpActionResult GetMobilCekSenetBordroId(int Id)
        {
            // Authentication and database setup must succeed before any query runs; a failed
            // result is turned straight into the error response.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts come from the authentication result and are disposed by these using
            // blocks whenever the method returns, including the early BadRequest.
            using (var ErpSistem = authResult.ErpSistem)
            {
                using (var Erp = authResult.Erp)
                {
                    // Every query below filters on this company code, so a slip Id that belongs to
                    // another company yields nothing.
                    var Sirket = authResult.Company.SirketKodu;

                    // With zero movement rows the check passes, and the join below then gives no
                    // rows, so an empty list is returned. With exactly one row the slip goes on to
                    // be read.
                    var bordroHareketSayisi = Erp.CekSenetHareketleri.Where(x => x.BordroId == Id && x.SirketKodu == Sirket).Count();
                    if (bordroHareketSayisi > 1)
                        return BadRequest("Sadece Mobilden Girilen Evraklar düzenlenebilir.");

                    // The second from clause pairs the slip with each of its movement rows, so
                    // after the count check there is at most one result row. Nullable columns get
                    // defaults here: zero or false, except DovizTuru, which defaults to 1.
                    var query = from bordro in Erp.CekSenetBordrolari
                                                      from har in Erp.CekSenetHareketleri.Where(x => x.BordroId == bordro.ID && x.SirketKodu == Sirket)
                                                      where bordro.ID == Id && bordro.SirketKodu == Sirket
                                                      select new
                                                      {
                                                          bordro.ID,
                                                          BordroNo = bordro.No,
                                                          CariId = bordro.CariId ?? 0,
                                                          PlasiyerId = bordro.PlasiyerId ?? 0,
                                                          ProjeId = bordro.ProjeId ?? 0,
                                                          Tarih = bordro.Tarih.Value,
                                                          bordro.BelgeNo,
                                                          bordro.Ozelkod,
                                                          har.BorcluAdi,
                                                          har.BorcluVergiNoTckNo,
                                                          Aciklama = bordro.Aciklama,
                                                          Tutar = bordro.Tutar ?? 0,
                                                          DovizTuru = har.DovizTuru ?? 1,
                                                          DovizTutari = har.DovizTutari ?? 0,
                                                          Banka = har.Banka,
                                                          BankaId = har.BankaId ?? 0,
                                                          BankaHesap = har.BankaHesapNo,
                                                          BankaIban = har.BankaIBAN,
                                                          GizliBelge = bordro.GizliBelge ?? false,
                                                          Turu = bordro.Turu ?? 0,
                                                          CekSenetId = har.CekSenetId ?? 0,
                                                          IsSenet = har.Senet ?? false
                                                      };

                    // Collects the mapped rows; it is returned as is, even when nothing was added.
                    var cekList = new List<CekSenetBordroViewModel>();
                    foreach(var item in query.ToList())
                    {
                        // An exception while building or enriching a row leaves that row out of
                        // the list; the remaining rows are still processed.
                        try
                        {
                            // Starting values come from the slip and movement. DovizTutar falls
                            // back to Tutar when the movement's foreign amount is zero or below:
                            // Tutar 500 and DovizTutari 0 give 500. The rate starts at 1 and the
                            // due date at the slip date.
                            var dt = new CekSenetBordroViewModel
                            {
                                BordroId = item.ID,
                                No = item.BordroNo,
                                CariId = item.CariId,
                                PlasiyerId = item.PlasiyerId,
                                ProjeId = item.ProjeId,
                                Tarih = item.Tarih,
                                BelgeNo = item.BelgeNo,
                                Ozelkod = item.Ozelkod,
                                BorcluAdi = item.BorcluAdi,
                                BorcluVkno = item.BorcluVergiNoTckNo,
                                Aciklama = item.Aciklama,
                                Tutar = item.Tutar,
                                DovizTuru = item.DovizTuru,
                                DovizTutar = (item.DovizTutari <= 0 ? item.Tutar : item.DovizTutari),
                                DovizKuru = 1,
                                Banka = item.Banka,
                                BankaId = item.BankaId,
                                BankaHesap = item.BankaHesap,
                                BankaIban = item.BankaIban,
                                Vade = item.Tarih,
                                GizliBelge = item.GizliBelge,
                                IsSenet = item.IsSenet,
                                BordroTuru = item.Turu,
                                GirisCekSenetId = null
                            };

                            // The Senet flag picks the source table. When no record matches
                            // CekSenetId (for example the default 0), the starting values above
                            // stay unchanged.
                            if (item.IsSenet)
                            {
                                var senet = Erp.Senetler.FirstOrDefault(x => x.Id == item.CekSenetId);
                                if (senet != null)
                                {
                                    dt.SeriNo = senet.SeriNo;
                                    dt.OdemeYeri = senet.OdemeYeri;
                                    // Each note field overrides the starting value only when it is
                                    // non-null; a missing due date falls back to the slip date.
                                    dt.Vade = senet.Vade ?? item.Tarih;
                                    dt.DovizTuru = senet.DovizTuru ?? dt.DovizTuru;
                                    dt.DovizTutar = senet.DovizTutari ?? dt.DovizTutar;
                                    // Without a stored rate, the rate is derived as Tutar divided
                                    // by DovizTutar: 1000 over 40 gives 25. A DovizTutar of 0
                                    // gives 1 to avoid dividing by zero.
                                    dt.DovizKuru = senet.DovizKuru ?? (dt.DovizTutar == 0 ? 1 : dt.Tutar / dt.DovizTutar);
                                    dt.Banka = string.IsNullOrWhiteSpace(item.Banka) ? dt.Banka : item.Banka;
                                    dt.BankaId = item.BankaId > 0 ? item.BankaId : dt.BankaId;
                                    dt.BankaHesap = string.IsNullOrWhiteSpace(item.BankaHesap) ? dt.BankaHesap : item.BankaHesap;
                                    dt.BankaIban = string.IsNullOrWhiteSpace(item.BankaIban) ? dt.BankaIban : item.BankaIban;
                                    // GirisCekSenetId is set only when the slip's Turu is 12 and
                                    // the note's Tur is 1; otherwise it stays null.
                                    if (item.Turu == 12)
                                    {
                                        if (senet.Tur == 1)
                                        {
                                            dt.GirisCekSenetId = senet.Id;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Same enrichment as the note branch, using the check record.
                                var cek = Erp.Cekler.FirstOrDefault(x => x.Id == item.CekSenetId);
                                if (cek != null)
                                {
                                    dt.SeriNo = cek.SeriNo;
                                    dt.OdemeYeri = cek.OdemeYeri;
                                    dt.Vade = cek.Vade ?? item.Tarih;
                                    dt.DovizTuru = cek.DovizTuru ?? dt.DovizTuru;
                                    dt.DovizTutar = cek.DovizTutari ?? dt.DovizTutar;
                                    dt.DovizKuru = cek.DovizKuru ?? (dt.DovizTutar == 0 ? 1 : dt.Tutar / dt.DovizTutar);
                                    // Unlike the note branch, the bank fields here come from the
                                    // check record. The text fields replace the movement values
                                    // only when they are not blank, and BankaId only when it is
                                    // non-null.
                                    dt.Banka = string.IsNullOrWhiteSpace(cek.Banka) ? dt.Banka : cek.Banka;
                                    dt.BankaId = cek.BankaId ?? dt.BankaId;
                                    dt.BankaHesap = string.IsNullOrWhiteSpace(cek.BankaHesapNo) ? dt.BankaHesap : cek.BankaHesapNo;
                                    dt.BankaIban = string.IsNullOrWhiteSpace(cek.BankaIBAN) ? dt.BankaIban : cek.BankaIBAN;
                                    // For checks the pairing is slip Turu 2 with check Tur 1; any
                                    // other combination leaves GirisCekSenetId null.
                                    if (item.Turu == 2)
                                    {
                                        if (cek.Tur == 1)
                                        {
                                            dt.GirisCekSenetId = cek.Id;
                                        }
                                    }
                                }
                            }
                            cekList.Add(dt);
                        }
                        catch { }
                    }
                    // The response is always a list, holding at most one element because of the
                    // movement count check.
                    return Ok(cekList);
                }
            }
        }
    }
}
