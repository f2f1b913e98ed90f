/*
 * Serves an HTTP GET that lists one company's cheques of a requested type. AuthenticationHelper
 * first checks the caller and opens two database contexts. A single LINQ query then joins each
 * cheque to its currency and uses correlated subqueries to pull account names, bank account names,
 * movement dates and a register id. The rows are copied into Utilities.Cekler objects, with nulls
 * replaced by defaults, and returned inside an IslemResultCek envelope. Both contexts are disposed
 * once the response object has been built.
 */
using ErpEntityLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Web.Http;
using System.Data.Entity;
using System.Web;
using RenraLix.Helpers;
using static RenraLix.Helpers.AuthenticationHelper;
using RenraLix.Utilities;




namespace RenraLix.Controllers
{
    public partial class CekController : ApiController
    {
        /// <summary>
        /// Tur filters cheques by type. The labels below name only 1 (customer cheque) and 2 (debt
        /// cheque); any other value still filters, but its rows get an empty type label.
        /// </summary>
        public IHttpActionResult Get(int Tur)
        {
            // Authentication must run first because it supplies Erp, ErpSistem and Company, which
            // all the later steps use. On failure, its error response is returned and no query
            // runs.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // The contexts are disposed only after ToList below has run the query. Returning a
            // deferred query from inside these blocks would fail once they are closed.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Status codes 0 through 10 pass this filter. Codes 6, 7 and 10 have no text in
                // DurumuSozel, so those cheques are listed with an empty status label.
                var listelenecekdurumkodlari = new Int16[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

                // The currency join is a left join through DefaultIfEmpty, so a cheque with no
                // matching currency row is still returned, with an empty currency code. The query
                // is deferred and runs in the database only at ToList.
                var cekKayit = (from cek in authResult.Erp.Cekler
                                from doviz in authResult.Erp.Dovizturleri.Where(doviz => (short)doviz.DovizTuru == cek.DovizTuru).DefaultIfEmpty()
                                where cek.SirketKodu == authResult.Company.SirketKodu && cek.Tur == Tur && listelenecekdurumkodlari.Contains((Int16)cek.Durumu)
                                select new
                                {
                                    // Each subquery takes the first matching row through
                                    // FirstOrDefault and yields null when none exists. GirisTarihi
                                    // is the date of a movement into status 0. CikisTarihi is the
                                    // date of a movement into status 1, 2 or 3. VerilenHesap is
                                    // chosen by case: a type 2 cheque, or one with status 1, gets
                                    // the name of the VerilenCariId account. Any other cheque gets
                                    // the name of the bank account in TahsileCikilanBankaHesapId.
                                    // For example, a type 1 cheque with status 3 shows the bank
                                    // account name.
                                    Aciklama = cek.Aciklama,
                                    Banka = cek.Banka,
                                    BankaHesapNo = cek.BankaHesapNo,
                                    BankaIBAN = cek.BankaIBAN,
                                    BankaId = cek.BankaId,
                                    BorcluAdi = cek.BorcluAdi,
                                    BorcluVergiNoTckNo = cek.BorcluVergiNoTckNo,
                                    Ciro = cek.Ciro,
                                    DovizTuru = cek.DovizTuru,
                                    DovizTutari = cek.DovizTutari,
                                    Id = cek.Id,
                                    No = cek.No,
                                    Secim = false,
                                    OdemeYeri = cek.OdemeYeri,
                                    Ozelkod = cek.Ozelkod,
                                    SeriNo = cek.SeriNo,
                                    Tur = cek.Tur,
                                    TahsileCikilanBankaHesapId = cek.TahsileCikilanBankaHesapId,
                                    GizliBelge = cek.GizliBelge,
                                    Vade = cek.Vade,
                                    Tutar = cek.Tutar,
                                    DovizturuSozel = (doviz == null) ? "" : doviz.MerkezBankasıKodu,
                                    TuruSozel = cek.Tur == 1 ? "Müşteri Çeki" : cek.Tur == 2 ? "Borç Çeki" : "",
                                    DurumuSozel =
                                        cek.Durumu == 0 ? "Pörtföyde" :
                                        cek.Durumu == 1 ? "Ciro Edildi" :
                                        cek.Durumu == 2 ? "Teminata Verildi" :
                                        cek.Durumu == 3 ? "Tahsile Verildi" :
                                        cek.Durumu == 4 ? "Karşılığı Yok" :
                                        cek.Durumu == 5 ? "Tahsil Edilemiyor" :
                                        cek.Durumu == 8 ? "Tahsil Edildi." :
                                        cek.Durumu == 9 ? "İade Edildi." : "",
                                    AlinanHesap = (from cari in authResult.Erp.Cariler where cari.CariId == cek.VerenCariId select cari.Adi).FirstOrDefault(),
                                    AlinanHesapEski = (from cari in authResult.Erp.Cariler where cari.CariId == (from c in authResult.Erp.CekSenetHareketleri where c.CekSenetId == cek.Id && c.SonrakiDurumu == 0 && c.Cek == true && (c.OncekiDurum == null || c.OncekiDurum == 0) select c.CariId).FirstOrDefault() select cari.Adi).FirstOrDefault(),
                                    GirisTarihi = (from c in authResult.Erp.CekSenetHareketleri where c.CekSenetId == cek.Id && c.SonrakiDurumu == 0 && c.Cek == true select c.Tarih).FirstOrDefault(),
                                    CikisTarihi = (from c in authResult.Erp.CekSenetHareketleri where c.CekSenetId == cek.Id && c.SonrakiDurumu > 0 && c.SonrakiDurumu < 4 && c.Cek == true select c.Tarih).FirstOrDefault(),
                                    BordroId = (from c in authResult.Erp.CekSenetHareketleri where c.CekSenetId == cek.Id && c.Cek == true select c.BordroId).FirstOrDefault(),
                                    VerilenHesap = cek.Tur == 2 ? (from cari in authResult.Erp.Cariler where cari.CariId == cek.VerilenCariId select cari.Adi).FirstOrDefault() :
                                                   cek.Durumu == 1 ? (from cari in authResult.Erp.Cariler where cari.CariId == cek.VerilenCariId select cari.Adi).FirstOrDefault() :
                                                   (from banka in authResult.Erp.BankaHesaplari where banka.ID == cek.TahsileCikilanBankaHesapId select banka.HesapAdi).FirstOrDefault(),
                                    VerilenHesapCari = (from cari in authResult.Erp.Cariler where cari.CariId == (from c in authResult.Erp.CekSenetHareketleri where c.CekSenetId == cek.Id && c.SonrakiDurumu == 1 && c.Cek == true select c.CariId).FirstOrDefault() select cari.Adi).FirstOrDefault(),
                                    VerilenHesapBanka = cek.Tur == 1
    ? (from banka in authResult.Erp.BankaHesaplari
       where banka.ID == (from c in authResult.Erp.CekSenetHareketleri where c.CekSenetId == cek.Id && (c.SonrakiDurumu == 2 || c.SonrakiDurumu == 3) && c.Cek == true select c.BankaId).FirstOrDefault()
       select banka.HesapAdi).FirstOrDefault()
    : "",
                                    DovizKuru = cek.DovizKuru,
                                    Durumu = cek.Durumu,
                                    ZimmetPlasiyer = (from p in authResult.Erp.Plasiyer where p.PlasiyerId == cek.ZimmetPlasiyerId select p.Adi).FirstOrDefault(),
                                    ZimmetAciklamasi = cek.ZimmetAciklamasi,
                                });

                var cekler = new List<Utilities.Cekler>();
                // ToList runs the whole query in one database round trip. The loop then works on
                // rows held in memory.
                foreach (var item in cekKayit.ToList())
                {
                    // Nullable numbers that are null become 0. A null date becomes new DateTime(),
                    // which is DateTime.MinValue, while its string form stays null, so a client
                    // can use the string to tell missing dates apart. ToShortDateString formats
                    // dates using the current thread culture. The currency field receives the
                    // central bank code, not the numeric currency type.
                    cekler.Add(new Utilities.Cekler()
                    {
                        Id = item.Id,
                        No = item.No,
                        Ozelkod = item.Ozelkod == null ? "" : item.Ozelkod,
                        SeriNo = item.SeriNo == null ? "" : item.SeriNo,
                        BordroId = item.BordroId == null ? 0 : item.BordroId.GetValueOrDefault(),
                        BankaId = item.BankaId == null ? 0 : item.BankaId.GetValueOrDefault(),
                        Tutar = item.Tutar == null ? 0 : item.Tutar.GetValueOrDefault(),
                        DovizTuru = item.DovizturuSozel,
                        DovizTutari = item.DovizTutari == null ? 0 : item.DovizTutari.GetValueOrDefault(),
                        DurumKodu = item.Durumu == null ? 0 : item.Durumu.GetValueOrDefault(),
                        DurumuYazi = item.DurumuSozel,
                        GirisTarihi = item.GirisTarihi == null ? new DateTime() : item.GirisTarihi.GetValueOrDefault(),
                        GirisTarihiS = item.GirisTarihi == null ? null : item.GirisTarihi.GetValueOrDefault().ToShortDateString(),
                        CikisTarihi = item.CikisTarihi == null ? new DateTime() : item.CikisTarihi.GetValueOrDefault(),
                        CikisTarihiS = item.CikisTarihi == null ? null : item.CikisTarihi.GetValueOrDefault().ToShortDateString(),
                        Borclu = item.BorcluAdi,
                        Vade = item.Vade == null ? new DateTime() : item.Vade.GetValueOrDefault(),
                        VadeS = item.Vade == null ? null : item.Vade.GetValueOrDefault().ToShortDateString(),
                        VerilenCariHesap = item.VerilenHesap,
                        AlinanCariHesap = item.AlinanHesap
                    });
                }

                // The envelope always reports success (hata false) on this path. A company with no
                // matching cheques gets an empty Cekler array, not an error.
                IslemResultCek<Utilities.Cekler[]> sonuc = new IslemResultCek<Utilities.Cekler[]>()
                {
                    action = "Get All Cek",
                    controller = "CekController",
                    hata = false,
                    mesaj = "Çek Alma Başarılı",
                    Cekler = cekler.ToArray()
                };
                // Ok serializes the envelope with status 200.
                return Ok(sonuc);
            }
        }
    }
}
