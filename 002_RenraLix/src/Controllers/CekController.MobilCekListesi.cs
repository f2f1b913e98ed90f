/*
 * Lists a company's cheques of one type as flat rows for a mobile client. GetMobilErp first
 * authenticates the request, which also prepares the database handles and the company. It then
 * builds one deferred query that left-joins each cheque to its currency record and gathers labels,
 * related account names, movement dates and a BordroId from the movement table. It materializes
 * the query and copies selected fields into Utilities.Cekler objects, returned with HTTP 200. The
 * query must be enumerated before the using blocks dispose the handles.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class CekController : ApiController
    {
        /// <summary>
        /// GetMobilErp
        /// </summary>
        public IHttpActionResult GetMobilErp(int Tur)
        {
            // Authentication also sets up the ErpSistem and Erp handles and the Company used in
            // the filter below.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                // On failure the helper's error response is returned and no data is read.
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both handles are disposed when this block ends, so the deferred query below is
            // materialized with ToList inside it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Status codes 0 through 10 pass the filter, but codes 6, 7 and 10 have no label
                // in DurumuSozel and get an empty string.
                var listelenecekdurumkodlari = new short[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

                // SelectMany with DefaultIfEmpty keeps a cheque even when no currency row matches
                // its DovizTuru, leaving doviz null. Rows are then limited to the authenticated
                // company, the requested Tur and the listed status codes. Each lookup in the
                // projection takes the first matching row. For example, GirisTarihi is the date of
                // the first movement whose next status is 0, and CikisTarihi is the date of one
                // whose next status is 1 to 3. VerilenHesap is the VerilenCariId account name when
                // Tur is 2 or the status is 1. Otherwise it is the name of the bank account in
                // TahsileCikilanBankaHesapId.
                var cekSenetQuery = authResult.Erp.Cekler
                                .SelectMany(cek => authResult.Erp.Dovizturleri
                                                   .Where(doviz => (int)doviz.DovizTuru == cek.DovizTuru)
                                                   .DefaultIfEmpty(), (cek, doviz) => new { cek, doviz })
                                .Where(x => x.cek.SirketKodu == authResult.Company.SirketKodu && x.cek.Tur == Tur && listelenecekdurumkodlari.Contains((short)x.cek.Durumu))
                                .Select(x => new
                                {
                                    BordroId = authResult.Erp.CekSenetHareketleri.Where(hareket => hareket.CekSenetId == (int?)x.cek.Id && hareket.BordroId.HasValue && hareket.Cek == true).Select(hareket => hareket.BordroId.Value).FirstOrDefault(),
                                    x.cek.Aciklama,
                                    x.cek.Banka,
                                    x.cek.BankaHesapNo,
                                    x.cek.BankaIBAN,
                                    x.cek.BankaId,
                                    x.cek.BorcluAdi,
                                    x.cek.BorcluVergiNoTckNo,
                                    x.cek.Ciro,
                                    x.cek.DovizTuru,
                                    x.cek.DovizTutari,
                                    x.cek.Id,
                                    x.cek.No,
                                    Secim = false,
                                    x.cek.OdemeYeri,
                                    x.cek.Ozelkod,
                                    x.cek.SeriNo,
                                    x.cek.Tur,
                                    x.cek.TahsileCikilanBankaHesapId,
                                    x.cek.GizliBelge,
                                    x.cek.Vade,
                                    x.cek.Tutar,
                                    DovizturuSozel = x.doviz == null ? "" : x.doviz.MerkezBankasıKodu,
                                    TuruSozel = x.cek.Tur == 1 ? "Müşteri Çeki" : x.cek.Tur == 2 ? "Borç Çeki" : "",
                                    DurumuSozel = x.cek.Durumu == 0 ? "Pörtföyde" :
                                                  x.cek.Durumu == 1 ? "Ciro Edildi" :
                                                  x.cek.Durumu == 2 ? "Teminata Verildi" :
                                                  x.cek.Durumu == 3 ? "Tahsile Verildi" :
                                                  x.cek.Durumu == 4 ? "Karşılığı Yok" :
                                                  x.cek.Durumu == 5 ? "Tahsil Edilemiyor" :
                                                  x.cek.Durumu == 8 ? "Tahsil Edildi." :
                                                  x.cek.Durumu == 9 ? "İade Edildi." : "",
                                    AlinanHesap = authResult.Erp.Cariler.Where(cari => cari.CariId == x.cek.VerenCariId).FirstOrDefault().Adi,
                                    AlinanHesapEski = authResult.Erp.Cariler.Where(cari => cari.CariId == authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == (int?)x.cek.Id && c.SonrakiDurumu == 0 && c.Cek == true && (c.OncekiDurum == null || c.OncekiDurum == 0)).FirstOrDefault().CariId).FirstOrDefault().Adi,
                                    GirisTarihi = authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == (int?)x.cek.Id && c.SonrakiDurumu == 0 && c.Cek == true).FirstOrDefault().Tarih,
                                    CikisTarihi = authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == (int?)x.cek.Id && c.SonrakiDurumu > 0 && c.SonrakiDurumu < 4 && c.Cek == true).FirstOrDefault().Tarih,
                                    VerilenHesap = (x.cek.Tur == 2) ? authResult.Erp.Cariler.Where(cari => cari.CariId == x.cek.VerilenCariId).FirstOrDefault().Adi : (x.cek.Durumu == 1) ? authResult.Erp.Cariler.Where(cari => cari.CariId == x.cek.VerilenCariId).FirstOrDefault().Adi : authResult.Erp.BankaHesaplari.Where(banka => banka.ID == x.cek.TahsileCikilanBankaHesapId).FirstOrDefault().HesapAdi,
                                    x.cek.DovizKuru,
                                    x.cek.Durumu,
                                    VerilenHesapCari = (x.cek.Tur == 2) ? authResult.Erp.Cariler.Where(cari => cari.CariId == authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == (int?)x.cek.Id && c.SonrakiDurumu == 1 && c.Cek == true).FirstOrDefault().CariId).FirstOrDefault().Adi : authResult.Erp.Cariler.Where(cari => cari.CariId == authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == (int?)x.cek.Id && c.SonrakiDurumu == 1 && c.Cek == true).FirstOrDefault().CariId).FirstOrDefault().Adi,
                                    VerilenHesapBanka = (x.cek.Tur == 1) ? authResult.Erp.BankaHesaplari.Where(banka => banka.ID == authResult.Erp.CekSenetHareketleri.Where(c => c.CekSenetId == (int?)x.cek.Id && (c.SonrakiDurumu == 2 || c.SonrakiDurumu == 3) && c.Cek == true).FirstOrDefault().BankaId).FirstOrDefault().HesapAdi : "",
                                    ZimmetPlasiyer = authResult.Erp.Plasiyer.Where(p => p.PlasiyerId == x.cek.ZimmetPlasiyerId).FirstOrDefault().Adi,
                                    x.cek.ZimmetAciklamasi
                                });

                List<Utilities.Cekler> toplamCekSenetListesi = new List<Utilities.Cekler>();
                // ToList runs the query once here, and each resulting row becomes one Cekler.
                foreach (var item in cekSenetQuery.ToList())
                {
                    var cekler = new Utilities.Cekler();
                    cekler.Id = item.Id;
                    cekler.No = item.No;
                    // Null Ozelkod and SeriNo values become empty strings so the client never
                    // receives null for them.
                    cekler.Ozelkod = item.Ozelkod ?? "";
                    cekler.SeriNo = item.SeriNo ?? "";
                    cekler.BordroId = item.BordroId;
                    // If the conversion throws, the exception is swallowed and Tutar keeps its
                    // default value. The same pattern guards DovizTutari and the three dates
                    // below.
                    try
                    {
                        cekler.Tutar = (decimal)item.Tutar;
                    }
                    catch (Exception)
                    {
                    }

                    // DovizTuru receives the currency's central bank code text rather than the
                    // numeric code. It is empty when no currency row matched.
                    cekler.DovizTuru = item.DovizturuSozel;
                    try
                    {
                        cekler.DovizTutari = (decimal)item.DovizTutari;
                    }
                    catch (Exception)
                    {
                    }

                    // The numeric status is kept next to its label, so codes without a label can
                    // still be told apart.
                    cekler.DurumKodu = (short)item.Durumu;
                    cekler.DurumuYazi = item.DurumuSozel;
                    // A null GirisTarihi makes .Value throw, so neither the date nor its
                    // short-date text is set. ToShortDateString formats with the server's current
                    // culture.
                    try
                    {
                        cekler.GirisTarihi = item.GirisTarihi.Value;
                        cekler.GirisTarihiS = item.GirisTarihi.Value.ToShortDateString();
                    }
                    catch (Exception)
                    {
                    }

                    // CikisTarihi is null when no movement with next status 1 to 3 exists, and
                    // then both exit fields stay unset.
                    try
                    {
                        cekler.CikisTarihi = item.CikisTarihi.Value;
                        cekler.CikisTarihiS = item.CikisTarihi.Value.ToShortDateString();
                    }
                    catch (Exception)
                    {
                        
                    }

                    cekler.Borclu = item.BorcluAdi;
                    // Vade follows the same rule: when it is null, the date and its text keep
                    // their defaults.
                    try
                    {
                        cekler.Vade = item.Vade.Value;
                        cekler.VadeS = item.Vade.Value.ToShortDateString();
                    }
                    catch (Exception)
                    {
                    }

                    // VerilenHesap follows the type and status rule traced in the query.
                    // AlinanHesap is the name of the account in VerenCariId.
                    cekler.VerilenCariHesap = item.VerilenHesap;
                    cekler.AlinanCariHesap = item.AlinanHesap;


                    toplamCekSenetListesi.Add(cekler);
                }

                // Returns HTTP 200 with the list, which is empty when no cheque matches the
                // filter.
                return Ok(toplamCekSenetListesi.ToList());
            }
        }
    }
}
