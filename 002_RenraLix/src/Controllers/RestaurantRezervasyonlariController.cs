/*
 * Exposes restaurant reservation data over Web API: list and by-id reads for notifications,
 * conflicts, status history, tasks, reservations, customers and confirmations, plus POST actions
 * that create or update reservations, customers and confirmations and change a reservation's
 * status. Every action calls AuthenticationHelper.AuthenticateAndSetupDatabase, returns its error
 * response when IsSuccess is false, and otherwise works inside using blocks that dispose
 * auth.ErpSistem and auth.Erp on every exit path, including early NotFound and BadRequest returns.
 * The write actions stage all changes on the one auth.Erp context and call SaveChanges. They then
 * write an audit entry through LogEkle inside a try whose exceptions are swallowed, so a logging
 * failure never changes the HTTP result. The reservation and confirmation writes also keep the
 * status history, task, notification and conflict tables in step with the reservation row.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Restaurant;
using RenraLix.Utilities;
using System;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Holds no fields, so no state is shared between requests. Each action builds its own
    /// authenticated context and disposes it before returning.
    /// </summary>
    public class RestaurantRezervasyonlariController : ApiController
    {
        // =====================================================
        // 1) RestaurantRezervasyonBildirimleri
        // =====================================================

        public IHttpActionResult GetListBildirimleri()
        {
            // The returned object carries everything the action needs: IsSuccess, the two contexts
            // (Erp and ErpSistem), the calling User, SirketKodu and Company.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            // When authentication fails, the helper turns the failure into the HTTP error
            // response. No context is used or disposed on this path.
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            // Stacked usings dispose both contexts even when the block returns early, so no
            // connection outlives the request.
            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // ToList forces the query to run now. A deferred query would only be enumerated
                // during serialization, after the using block had disposed the context. The whole
                // set is returned with no paging or filter.
                var result = auth.Erp.RestaurantRezervasyonBildirimleri.ToList();
                return Ok(result);
            }
        }


        public IHttpActionResult GetBildirimleri(int id)
        {
            // Same authentication gate as the list action. The id is only used after it passes.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // FirstOrDefault returns null when no row has this Id, which becomes a 404 rather
                // than an empty 200.
                var item = auth.Erp.RestaurantRezervasyonBildirimleri.FirstOrDefault(x => x.Id == id);

                if (item == null)
                    return NotFound();

                // The entity is fully loaded before the context is disposed, so serializing it
                // does not need the context.
                return Ok(item);
            }
        }


        // =====================================================
        // 2) RestaurantRezervasyonCakismalari
        // =====================================================

        public IHttpActionResult GetListCakismalari()
        {
            // Every read action repeats the same authenticate, dispose and query pattern. A change
            // to authentication handling has to be made in each one.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Materialized before disposal for the same reason as the notification list.
                var result = auth.Erp.RestaurantRezervasyonCakismalari.ToList();
                return Ok(result);
            }
        }


        public IHttpActionResult GetCakismalari(int id)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Looks up a single conflict row by primary key. A missing id gives NotFound.
                var item = auth.Erp.RestaurantRezervasyonCakismalari.FirstOrDefault(x => x.Id == id);

                if (item == null)
                    return NotFound();

                return Ok(item);
            }
        }


        // =====================================================
        // 3) RestaurantRezervasyonDurumGecmisi
        // =====================================================

        public IHttpActionResult GetListDurumGecmisi()
        {
            // Reads of the status history are gated the same way as the other tables.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Returns every history row, including those written by CreateOrUpdateRezervasyon,
                // UpdateStatusRezervasyon and CreateOrUpdateTeyitleri.
                var result = auth.Erp.RestaurantRezervasyonDurumGecmisi.ToList();
                return Ok(result);
            }
        }


        public IHttpActionResult GetDurumGecmisi(int id)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // A missing history id yields NotFound.
                var item = auth.Erp.RestaurantRezervasyonDurumGecmisi.FirstOrDefault(x => x.Id == id);

                if (item == null)
                    return NotFound();

                return Ok(item);
            }
        }


        // =====================================================
        // 4) RestaurantRezervasyonGorevleri
        // =====================================================

        public IHttpActionResult GetListGorevleri()
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Returns all tasks, whatever their Durum or Aktif value.
                var result = auth.Erp.RestaurantRezervasyonGorevleri.ToList();
                return Ok(result);
            }
        }


        public IHttpActionResult GetGorevleri(int id)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Single task by Id. A missing id yields NotFound.
                var item = auth.Erp.RestaurantRezervasyonGorevleri.FirstOrDefault(x => x.Id == id);

                if (item == null)
                    return NotFound();

                return Ok(item);
            }
        }


        // =====================================================
        // 5) RestaurantRezervasyonlari
        // =====================================================

        public IHttpActionResult GetList()
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Returns every reservation row as stored, without applying defaults.
                var result = auth.Erp.RestaurantRezervasyonlari.ToList();
                return Ok(result);
            }
        }


        public IHttpActionResult Get(int id)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Single reservation by Id. A missing id yields NotFound.
                var item = auth.Erp.RestaurantRezervasyonlari.FirstOrDefault(x => x.Id == id);

                if (item == null)
                    return NotFound();

                return Ok(item);
            }
        }


        /// <summary>
        /// Saves a reservation and, in the same call, links or creates its customer and adds
        /// history, approval task, notification and conflict rows. An Id of 0 means insert. Any
        /// other Id means full replace of an existing row.
        /// </summary>
        [HttpPost]
        public IHttpActionResult CreateOrUpdateRezervasyon([FromBody] CreateOrUpdateRezervasyonRequest request)
        {
            // The body is checked before authenticating, so a missing or unparsable body returns
            // 400 without touching the database.
            if (request == null)
                return BadRequest("Gecersiz veri.");

            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // The local is named Erp, which hides the Utilities.Erp class inside this method.
                // That is why the log calls below are written with the full Utilities.Erp name.
                Erp_EntitiyEntities Erp = auth.Erp;
                Kullanicilar user = auth.User;

                // Captured once, so every timestamp written in this request (customer,
                // reservation, history, tasks, conflicts) carries the same value.
                DateTime now = DateTime.Now;

                // Built only from the request. Creation, approver and updater fields are not
                // copied in, so they start as null. Company, warehouse and section codes come from
                // the authenticated session and the user, never from the body.
                var model = new RestaurantRezervasyonlari
                {
                    Id = request.Id,
                    Aktif = request.Aktif,
                    BaslangicZamani = request.BaslangicZamani,
                    BitisZamani = request.BitisZamani,
                    BlokajBaslangicZamani = request.BlokajBaslangicZamani,
                    BlokajBitisZamani = request.BlokajBitisZamani,
                    CocukSayisi = request.CocukSayisi,
                    DisSistemReferansNo = request.DisSistemReferansNo,
                    Durum = request.Durum,
                    GeldiMi = request.GeldiMi,
                    GeldiZamani = request.GeldiZamani,
                    IptalNedeni = request.IptalNedeni,
                    IptalZamani = request.IptalZamani,
                    Kaynak = request.Kaynak,
                    KisiSayisi = request.KisiSayisi,
                    MasaAdi = request.MasaAdi,
                    MasaId = request.MasaId,
                    MasaKullanimUyariDakika = request.MasaKullanimUyariDakika,
                    MasayaAlindiMi = request.MasayaAlindiMi,
                    MasayaAlindiZamani = request.MasayaAlindiZamani,
                    MobilTalepId = request.MobilTalepId,
                    MusteriAdi = request.MusteriAdi,
                    MusteriId = request.MusteriId,
                    MusteriNotu = request.MusteriNotu,
                    MusteriSoyadi = request.MusteriSoyadi,
                    MusteriTelefon = request.MusteriTelefon,
                    MusteriTeyitAciklama = request.MusteriTeyitAciklama,
                    MusteriTeyitDurumu = request.MusteriTeyitDurumu,
                    MusteriTeyitZamani = request.MusteriTeyitZamani,
                    NoShowZamani = request.NoShowZamani,
                    OnayGerekiyorMu = request.OnayGerekiyorMu,
                    OnayZamani = request.OnayZamani,
                    PersonelNotu = request.PersonelNotu,
                    RezervasyonNo = request.RezervasyonNo,
                    RezervasyonTarihi = request.RezervasyonTarihi,
                    TahminiSureDakika = request.TahminiSureDakika,
                    WhatsappMesajId = request.WhatsappMesajId,
                    YetiskinSayisi = request.YetiskinSayisi,

                    AdisyonId = request.AdisyonId,

                    SirketKodu = auth.SirketKodu,
                    AmbarKodu = user.AktifAmbarKodu,
                    BolumKodu = user.AktifBolum
                };

                // Taken before any save, because saving a new entity assigns Id and would make
                // this test false afterwards.
                bool yeniRezervasyon = model.Id == 0;
                // Stays null for an insert, so the first history row has no old status.
                string onceki = null;

                // A blank status defaults to awaiting approval. This default also makes a new
                // reservation qualify for the approval task and notification further down.
                if (string.IsNullOrWhiteSpace(model.Durum))
                    model.Durum = "OnayBekliyor";

                if (string.IsNullOrWhiteSpace(model.MusteriTeyitDurumu))
                    model.MusteriTeyitDurumu = "Bekliyor";

                // A table id sent without a name gets the name from RestaurantMasalar. If no table
                // has that id, MasaAdi stays null.
                if (model.MasaId.HasValue && string.IsNullOrWhiteSpace(model.MasaAdi))
                {
                    model.MasaAdi = Erp.RestaurantMasalar
                        .Where(x => x.Id == model.MasaId.Value)
                        .Select(x => x.Adi)
                        .FirstOrDefault();
                }

                // =====================================================
                // CRM: Telefona gore musteri kaydi bul / aktar / yeni olustur
                // =====================================================

                if (!string.IsNullOrWhiteSpace(model.MusteriTelefon))
                {
                    // Only this trimmed copy is used for lookup and for a new customer.
                    // model.MusteriTelefon itself is saved as sent.
                    string telefon = model.MusteriTelefon.Trim();

                    // A null result from the helper means no existing customer could be found or
                    // brought over for this phone, and a new customer is created below.
                    RestaurantRezervasyonMusterileri musteri =
                        RezervasyonCrmHelper.BulVeyaCrmdenAktar(Erp, telefon, now);

                    if (musteri == null)
                    {
                        // The phone number doubles as WhatsappId. The reservation count starts at
                        // 1 because this reservation is the first one.
                        musteri = new RestaurantRezervasyonMusterileri
                        {
                            Telefon = telefon,
                            Adi = model.MusteriAdi,
                            Soyadi = model.MusteriSoyadi,
                            WhatsappId = telefon,

                            Aktif = true,
                            OlusturmaZamani = now,
                            SonRezervasyonZamani = model.BaslangicZamani ?? now,
                            ToplamRezervasyonSayisi = 1
                        };

                        Erp.RestaurantRezervasyonMusterileri.Add(musteri);
                        // Saved immediately so the database assigns musteri.Id, which the
                        // reservation needs below. This save also commits any other pending
                        // changes on the context.
                        Erp.SaveChanges();
                    }
                    else
                    {
                        // Names only overwrite the customer's when supplied, so a reservation sent
                        // without names does not blank an existing customer.
                        if (!string.IsNullOrWhiteSpace(model.MusteriAdi))
                            musteri.Adi = model.MusteriAdi;

                        if (!string.IsNullOrWhiteSpace(model.MusteriSoyadi))
                            musteri.Soyadi = model.MusteriSoyadi;

                        RezervasyonCrmHelper.CrmNotiyleZenginlestir(Erp, musteri);

                        // Only a null flag becomes true. A customer explicitly marked inactive
                        // stays inactive.
                        musteri.Aktif = musteri.Aktif ?? true;
                        musteri.GuncellemeZamani = now;
                        // The last reservation time follows this reservation's start, or now if no
                        // start is given, even when the reservation is earlier than the previous
                        // one.
                        musteri.SonRezervasyonZamani = model.BaslangicZamani ?? now;

                        // Only inserts add to the count, so editing a reservation does not inflate
                        // it. Example: a stored count of 4 becomes 5 on a new reservation, a null
                        // count becomes 1, and an update leaves 4.
                        if (yeniRezervasyon)
                        {
                            musteri.ToplamRezervasyonSayisi =
                                (musteri.ToplamRezervasyonSayisi ?? 0) + 1;
                        }
                    }

                    // When a phone is present, the resolved customer replaces any MusteriId from
                    // the body. Without a phone, the body's MusteriId is kept unchecked.
                    model.MusteriId = musteri.Id;
                }

                // Same as yeniRezervasyon at this point, since the model has not been saved yet.
                if (model.Id == 0)
                {
                    model.Aktif = model.Aktif ?? true;
                    // The model never receives creation fields from the request, so in practice
                    // these coalesce to now and to the calling user.
                    model.OlusturmaZamani = model.OlusturmaZamani ?? now;

                    model.OlusturanKullaniciId = model.OlusturanKullaniciId ?? user.ID;
                    model.OlusturanKullaniciAdi = model.OlusturanKullaniciAdi ?? user.AdiSoyadi;

                    Erp.RestaurantRezervasyonlari.Add(model);
                    // Saved here so model.Id is assigned. The history, task, notification and
                    // conflict rows below all reference it.
                    Erp.SaveChanges();
                }
                else
                {
                    // An update replaces the stored row field by field. It does not attach the
                    // request-built model.
                    var existing = Erp.RestaurantRezervasyonlari.FirstOrDefault(x => x.Id == model.Id);

                    // An unknown Id returns 404. Nothing has been saved for the reservation, but a
                    // customer created or changed above may already be committed by the earlier
                    // save.
                    if (existing == null)
                        return NotFound();

                    // The stored status must be read before it is overwritten below, or the change
                    // test further down would always see no change.
                    onceki = existing.Durum;

                    model.GuncellemeZamani = now;
                    model.GuncelleyenKullaniciId = user.ID;
                    model.GuncelleyenKullaniciAdi = user.AdiSoyadi;

                    // Every copied field takes the request value, including nulls, so a caller
                    // must send the full reservation. Creation and approver fields are not in this
                    // list and keep their stored values.
                    existing.Aktif = model.Aktif;
                    existing.AmbarKodu = model.AmbarKodu;
                    existing.BaslangicZamani = model.BaslangicZamani;
                    existing.BitisZamani = model.BitisZamani;
                    existing.BlokajBaslangicZamani = model.BlokajBaslangicZamani;
                    existing.BlokajBitisZamani = model.BlokajBitisZamani;
                    existing.BolumKodu = model.BolumKodu;
                    existing.CocukSayisi = model.CocukSayisi;
                    existing.DisSistemReferansNo = model.DisSistemReferansNo;
                    existing.Durum = model.Durum;
                    existing.GeldiMi = model.GeldiMi;
                    existing.GeldiZamani = model.GeldiZamani;
                    existing.GuncellemeZamani = model.GuncellemeZamani;
                    existing.GuncelleyenKullaniciAdi = model.GuncelleyenKullaniciAdi;
                    existing.GuncelleyenKullaniciId = model.GuncelleyenKullaniciId;
                    existing.IptalNedeni = model.IptalNedeni;
                    existing.IptalZamani = model.IptalZamani;
                    existing.Kaynak = model.Kaynak;
                    existing.KisiSayisi = model.KisiSayisi;
                    existing.MasaAdi = model.MasaAdi;
                    existing.MasaId = model.MasaId;
                    existing.MasaKullanimUyariDakika = model.MasaKullanimUyariDakika;
                    existing.MasayaAlindiMi = model.MasayaAlindiMi;
                    existing.MasayaAlindiZamani = model.MasayaAlindiZamani;
                    existing.MobilTalepId = model.MobilTalepId;
                    existing.MusteriAdi = model.MusteriAdi;
                    existing.MusteriId = model.MusteriId;
                    existing.MusteriNotu = model.MusteriNotu;
                    existing.MusteriSoyadi = model.MusteriSoyadi;
                    existing.MusteriTelefon = model.MusteriTelefon;
                    existing.MusteriTeyitAciklama = model.MusteriTeyitAciklama;
                    existing.MusteriTeyitDurumu = model.MusteriTeyitDurumu;
                    existing.MusteriTeyitZamani = model.MusteriTeyitZamani;
                    existing.NoShowZamani = model.NoShowZamani;
                    existing.OnayGerekiyorMu = model.OnayGerekiyorMu;
                    existing.OnayZamani = model.OnayZamani;
                    existing.PersonelNotu = model.PersonelNotu;
                    existing.RezervasyonNo = model.RezervasyonNo;
                    existing.RezervasyonTarihi = model.RezervasyonTarihi;
                    existing.SirketKodu = model.SirketKodu;
                    existing.TahminiSureDakika = model.TahminiSureDakika;
                    existing.WhatsappMesajId = model.WhatsappMesajId;
                    existing.YetiskinSayisi = model.YetiskinSayisi;
                    existing.AdisyonId = model.AdisyonId;

                    // Commits the replacement now. The side rows below are saved by the later
                    // SaveChanges.
                    Erp.SaveChanges();
                }

                // Inserts always get a history row. Updates get one only when the status text
                // differs. Example: stored Onaylandi with request Iptal writes Onaylandi to Iptal,
                // while resending Onaylandi writes nothing.
                if (yeniRezervasyon || onceki != model.Durum)
                {
                    Erp.RestaurantRezervasyonDurumGecmisi.Add(new RestaurantRezervasyonDurumGecmisi
                    {
                        RezervasyonId = model.Id,
                        EskiDurum = onceki,
                        YeniDurum = model.Durum,
                        Aciklama = yeniRezervasyon ? "Rezervasyon olusturuldu." : "Rezervasyon durumu guncellendi.",
                        IslemKaynagi = string.IsNullOrWhiteSpace(model.Kaynak) ? "Api" : model.Kaynak,
                        IslemZamani = now,
                        KullaniciId = user.ID,
                        KullaniciAdi = user.AdiSoyadi
                    });
                }

                // Only brand-new reservations awaiting approval raise the approval task and staff
                // notification, including those whose status was defaulted above.
                if (yeniRezervasyon && model.Durum == "OnayBekliyor")
                {
                    // Trimmed so a missing first or last name leaves no stray space. If both are
                    // missing the part is empty and the message starts with the separator.
                    string musteri = $"{model.MusteriAdi} {model.MusteriSoyadi}".Trim();
                    // The time uses the 24-hour HH:mm format. Each optional part brings its own
                    // leading separator, so missing parts leave no doubled dashes.
                    string saat = model.BaslangicZamani.HasValue ? model.BaslangicZamani.Value.ToString("HH:mm") : "";
                    string masa = string.IsNullOrWhiteSpace(model.MasaAdi) ? "" : $" - {model.MasaAdi}";
                    string kisi = model.KisiSayisi.HasValue ? $" - {model.KisiSayisi.Value} kisi" : "";

                    // Example: first name A, surname B, start 19:30, table T5 and 4 people give "A
                    // B - 19:30 - T5 - 4 kisi". With no time, table or count it is just "A B".
                    string bildirimMesaj =
                        $"{musteri}{(string.IsNullOrWhiteSpace(saat) ? "" : $" - {saat}")}{masa}{kisi}";

                    // This Any runs against the database, so only saved tasks count. A task with a
                    // null Aktif counts as active here.
                    bool onayGorevVarMi = Erp.RestaurantRezervasyonGorevleri.Any(x =>
                        x.RezervasyonId == model.Id &&
                        x.GorevTipi == "Onayla" &&
                        x.Durum == "Bekliyor" &&
                        x.Aktif != false);

                    if (!onayGorevVarMi)
                    {
                        // The task holds the same summary text as the notification, so staff see
                        // identical details in both places.
                        Erp.RestaurantRezervasyonGorevleri.Add(new RestaurantRezervasyonGorevleri
                        {
                            RezervasyonId = model.Id,
                            GorevTipi = "Onayla",
                            Durum = "Bekliyor",
                            Baslik = "Yeni rezervasyon onayi",
                            Aciklama = bildirimMesaj,
                            Aktif = true,
                            OlusturmaZamani = now,
                            OlusturanKullaniciId = user.ID,
                            OlusturanKullaniciAdi = user.AdiSoyadi
                        });
                    }

                    // Same guard for the mobile staff approval notification: at most one pending
                    // active one per reservation.
                    bool bildirimVarMi = Erp.RestaurantRezervasyonBildirimleri.Any(x =>
                        x.RezervasyonId == model.Id &&
                        x.Kanal == "Mobil" &&
                        x.BildirimTipi == "PersonelOnay" &&
                        x.Durum == "Bekliyor" &&
                        x.Aktif != false);

                    if (!bildirimVarMi)
                    {
                        Erp.RestaurantRezervasyonBildirimleri.Add(new RestaurantRezervasyonBildirimleri
                        {
                            RezervasyonId = model.Id,
                            Kanal = "Mobil",
                            BildirimTipi = "PersonelOnay",
                            Durum = "Bekliyor",
                            Baslik = "Yeni rezervasyon onayi",
                            Mesaj = bildirimMesaj,
                            PlanlananZaman = now,
                            OlusturmaZamani = now,
                            Aktif = true
                        });
                    }
                }

                // The table checks run for inserts and updates alike whenever a table is set, so
                // re-saving a reservation can record a conflict again.
                if (model.MasaId.HasValue)
                {
                    int masaId = model.MasaId.Value;

                    // The time-overlap check needs both ends of the interval. An open-ended
                    // reservation skips it but still gets the open bill check below.
                    if (model.BaslangicZamani.HasValue && model.BitisZamani.HasValue)
                    {
                        DateTime baslangic = model.BaslangicZamani.Value;
                        DateTime bitis = model.BitisZamani.Value;

                        // Intervals overlap when each starts before the other ends, so touching
                        // ends do not clash. Example: stored 19:00 to 21:00 against new 21:00 to
                        // 22:00 gives 21:00 > 21:00, which is false, so no conflict. New 20:30 to
                        // 22:00 does clash. The check excludes this reservation, inactive rows,
                        // and cancelled, no-show and rejected ones. Rows with null times never
                        // match.
                        var masaSaatCakismasi = Erp.RestaurantRezervasyonlari.FirstOrDefault(x =>
                            x.Id != model.Id &&
                            x.MasaId == masaId &&
                            x.Aktif != false &&
                            x.Durum != "Iptal" &&
                            x.Durum != "NoShow" &&
                            x.Durum != "Reddedildi" &&
                            x.BaslangicZamani < bitis &&
                            x.BitisZamani > baslangic);

                        // A clash is only recorded as a warning row. The reservation has already
                        // been saved and is not rejected.
                        if (masaSaatCakismasi != null)
                        {
                            // There is at most one open time conflict per reservation. Once a
                            // warning has been acknowledged (UyariGecildi true), a later clash
                            // records a fresh one.
                            bool cakismaVarMi = Erp.RestaurantRezervasyonCakismalari.Any(x =>
                                x.RezervasyonId == model.Id &&
                                x.CakismaTipi == "MasaSaatCakismasi" &&
                                x.Aktif != false &&
                                x.UyariGecildi != true);

                            if (!cakismaVarMi)
                            {
                                // Only this reservation and the table are stored. The id of the
                                // clashing reservation is not kept.
                                Erp.RestaurantRezervasyonCakismalari.Add(new RestaurantRezervasyonCakismalari
                                {
                                    RezervasyonId = model.Id,
                                    MasaId = model.MasaId,
                                    CakismaTipi = "MasaSaatCakismasi",
                                    RiskSeviyesi = "Yuksek",
                                    UyariMesaji = "Ayni masa bu saat araliginda baska bir rezervasyonda kullaniliyor.",
                                    Aciklama = "Ayni masa bu saat araliginda baska bir rezervasyonda kullaniliyor.",
                                    UyariZamani = now,
                                    OlusturmaZamani = now,
                                    UyariGosterilenKullaniciId = user.ID,
                                    UyariGosterilenKullaniciAdi = user.AdiSoyadi,
                                    Aktif = true,
                                    UyariGecildi = false
                                });
                            }
                        }
                    }

                    // Looks for any bill on the table that is neither closed nor cancelled,
                    // regardless of the reservation's time. Null flags count as open.
                    var acikAdisyon = Erp.RestaurantAdisyonlar.FirstOrDefault(x =>
                        x.MasaId == masaId &&
                        x.Kapatildi != true &&
                        x.IptalEdildi != true);

                    if (acikAdisyon != null)
                    {
                        // Same deduplication rule as the time conflict, keyed on the AcikAdisyon
                        // type.
                        bool adisyonCakismasiVarMi = Erp.RestaurantRezervasyonCakismalari.Any(x =>
                            x.RezervasyonId == model.Id &&
                            x.CakismaTipi == "AcikAdisyon" &&
                            x.Aktif != false &&
                            x.UyariGecildi != true);

                        if (!adisyonCakismasiVarMi)
                        {
                            Erp.RestaurantRezervasyonCakismalari.Add(new RestaurantRezervasyonCakismalari
                            {
                                RezervasyonId = model.Id,
                                MasaId = model.MasaId,
                                AdisyonId = acikAdisyon.Id,
                                CakismaTipi = "AcikAdisyon",
                                RiskSeviyesi = "Orta",
                                UyariMesaji = "Rezervasyon masasinin uzerinde acik adisyon var.",
                                Aciklama = "Rezervasyon masasinin uzerinde acik adisyon var.",
                                UyariZamani = now,
                                OlusturmaZamani = now,
                                UyariGosterilenKullaniciId = user.ID,
                                UyariGosterilenKullaniciAdi = user.AdiSoyadi,
                                Aktif = true,
                                UyariGecildi = false
                            });
                        }
                    }
                }

                // Commits history, task, notification and conflict rows in one save. If it fails,
                // the reservation and customer saved earlier remain stored without these rows.
                Erp.SaveChanges();

                // Logged after saving so model.Id holds the database value. Any exception is
                // swallowed, so an audit failure still returns 200.
                try
                {
                    if (yeniRezervasyon)
                    {
                        string ozet = "Rezervasyon Ekledi. No: " + model.RezervasyonNo +
                                      " Musteri: " + model.MusteriAdi + " " + model.MusteriSoyadi;

                        string detay = $"Rezervasyon Ekledi. Id: {model.Id} No: {model.RezervasyonNo} Durum: {model.Durum} Masa: {model.MasaAdi}";

                        // The add and change calls differ only in their messages and in which of
                        // the last two boolean flags is set.
                        Utilities.Erp.LogEkle(ozet, detay, 45, 1, model.Id, false, false, true, user, auth.Company.SirketKodu, Erp);
                    }
                    else
                    {
                        string ozet = "Rezervasyon Değiştirdi. No: " + model.RezervasyonNo +
                                      " Musteri: " + model.MusteriAdi + " " + model.MusteriSoyadi;

                        string detay = $"Rezervasyon Değiştirdi. Id: {model.Id} No: {model.RezervasyonNo} Durum: {model.Durum} Masa: {model.MasaAdi}";

                        Utilities.Erp.LogEkle(ozet, detay, 45, 1, model.Id, false, true, false, user, auth.Company.SirketKodu, Erp);
                    }
                }
                catch
                {
                }

                // Returns the request-built model with the resolved customer id, defaults and, for
                // inserts, the new Id.
                return Ok(model);
            }
        }


        /// <summary>
        /// Applies one status action to an existing reservation by action code: 0 resets, 1 to 6
        /// move the status, and 7 assigns a table without changing status. In the same save it
        /// writes a history row and closes or creates the related tasks.
        /// </summary>
        [HttpPost]
        public IHttpActionResult UpdateStatusRezervasyon([FromBody] UpdateStatusRezervasyonRequest request)
        {
            // Codes outside 0 to 7 and non-positive reservation ids are rejected before
            // authentication.
            if (request == null || request.RezervasyonId <= 0 || request.IslemTipi < 0 || request.IslemTipi > 7)
                return BadRequest("Gecersiz veri.");

            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                Erp_EntitiyEntities Erp = auth.Erp;
                Kullanicilar user = auth.User;
                DateTime now = DateTime.Now;

                int islemTipi = request.IslemTipi;
                // Holds the action's label. It becomes the history description when no Aciklama is
                // sent and appears in the audit log.
                string gorevTipi = "";
                var rezervasyon = Erp.RestaurantRezervasyonlari
                    .FirstOrDefault(x => x.Id == request.RezervasyonId);

                // An unknown reservation gives 404 before anything is modified.
                if (rezervasyon == null)
                    return NotFound();

                // Kept for the history row and the log, because Durum is overwritten below.
                string eski = rezervasyon.Durum;
                string yeni = null;

                if (islemTipi == 1)
                {
                    // Approval records who approved and when. Action 0 is the only path that
                    // clears these again.
                    gorevTipi = "Onayla";
                    yeni = "Onaylandi";
                    rezervasyon.OnayZamani = now;
                    rezervasyon.OnaylayanKullaniciId = user.ID;
                    rezervasyon.OnaylayanKullaniciAdi = user.AdiSoyadi;
                }
                else if (islemTipi == 2)
                {
                    // Rejection and cancellation share the cancellation reason and time fields.
                    // The request's Aciklama becomes the reason, even if it is null.
                    gorevTipi = "Reddet";
                    yeni = "Reddedildi";
                    rezervasyon.IptalNedeni = request.Aciklama;
                    rezervasyon.IptalZamani = now;
                }
                else if (islemTipi == 3)
                {
                    gorevTipi = "Iptal";
                    yeni = "Iptal";
                    rezervasyon.IptalNedeni = request.Aciklama;
                    rezervasyon.IptalZamani = now;
                }
                else if (islemTipi == 4)
                {
                    // Arrival sets the flag and time. It does not check whether the reservation
                    // was approved first.
                    gorevTipi = "Geldi";
                    yeni = "Geldi";
                    rezervasyon.GeldiMi = true;
                    rezervasyon.GeldiZamani = now;
                }
                else if (islemTipi == 5)
                {
                    gorevTipi = "MasayaAl";
                    yeni = "MasayaAlindi";
                    rezervasyon.MasayaAlindiMi = true;
                    rezervasyon.MasayaAlindiZamani = now;
                    // The bill id is taken as sent, so seating without one stores null over any
                    // previous bill link.
                    rezervasyon.AdisyonId = request.AdisyonId;
                }
                else if (islemTipi == 6)
                {
                    gorevTipi = "Gelmedi";
                    yeni = "NoShow";
                    rezervasyon.NoShowZamani = now;
                }
                else if (islemTipi == 7)
                {
                    // Table assignment needs an existing table. Both checks return 400 before the
                    // reservation is changed, so nothing is saved.
                    gorevTipi = "MasaAta";
                    if (!request.MasaId.HasValue)
                        return BadRequest("MasaId zorunludur.");

                    var masa = Erp.RestaurantMasalar
                        .FirstOrDefault(x => x.Id == request.MasaId.Value);

                    if (masa == null)
                        return BadRequest("Masa bulunamadi.");

                    // Uses the reservation's own stored times against other live bookings on the
                    // requested table, with the same overlap rule as the create path. If the
                    // reservation lacks either time, no row can match.
                    var masaSaatCakismasi = Erp.RestaurantRezervasyonlari.FirstOrDefault(x =>
                        x.Id != rezervasyon.Id &&
                        x.MasaId == request.MasaId.Value &&
                        x.Aktif != false &&
                        x.Durum != "Iptal" &&
                        x.Durum != "NoShow" &&
                        x.Durum != "Reddedildi" &&
                        x.BaslangicZamani < rezervasyon.BitisZamani &&
                        x.BitisZamani > rezervasyon.BaslangicZamani);

                    if (masaSaatCakismasi != null)
                    {
                        bool cakismaVarMi = Erp.RestaurantRezervasyonCakismalari.Any(x =>
                            x.RezervasyonId == rezervasyon.Id &&
                            x.CakismaTipi == "MasaSaatCakismasi" &&
                            x.Aktif != false &&
                            x.UyariGecildi != true);

                        // A clash only adds a warning, unless an unacknowledged one already
                        // exists. The assignment below still happens.
                        if (!cakismaVarMi)
                        {
                            Erp.RestaurantRezervasyonCakismalari.Add(new RestaurantRezervasyonCakismalari
                            {
                                RezervasyonId = rezervasyon.Id,
                                MasaId = request.MasaId,
                                CakismaTipi = "MasaSaatCakismasi",
                                RiskSeviyesi = "Yuksek",
                                UyariMesaji = "Masa atamada saat cakismasi var.",
                                Aciklama = request.Aciklama,
                                UyariZamani = now,
                                OlusturmaZamani = now,
                                UyariGosterilenKullaniciId = user.ID,
                                UyariGosterilenKullaniciAdi = user.AdiSoyadi,
                                Aktif = true,
                                UyariGecildi = false
                            });
                        }
                    }

                    rezervasyon.MasaId = request.MasaId;
                    rezervasyon.MasaAdi = masa.Adi;
                    // Assignment keeps the current status, so the history row below records the
                    // same old and new value.
                    yeni = rezervasyon.Durum;
                }
                else if (islemTipi == 0)
                {
                    // The reset returns the reservation to awaiting approval and clears approval,
                    // arrival, seating, no-show and cancellation data. The table, bill and
                    // confirmation fields are left as they are.
                    gorevTipi = "Bekliyor";
                    yeni = "OnayBekliyor";
                    rezervasyon.OnayZamani = null;
                    rezervasyon.OnaylayanKullaniciId = null;
                    rezervasyon.OnaylayanKullaniciAdi = null;
                    rezervasyon.GeldiMi = false;
                    rezervasyon.GeldiZamani = null;
                    rezervasyon.MasayaAlindiMi = false;
                    rezervasyon.MasayaAlindiZamani = null;
                    rezervasyon.NoShowZamani = null;
                    rezervasyon.IptalNedeni = null;
                    rezervasyon.IptalZamani = null;
                }
                else
                {
                    return BadRequest("Gecersiz IslemTipi. 0=Bekliyor, 1=Onayla, 2=Reddet, 3=Iptal, 4=Geldi, 5=MasayaAl, 6=Gelmedi, 7=MasaAta gonderiniz.");
                }

                // Applied for every action. For action 7 this rewrites the unchanged value but
                // still bumps the updater fields.
                rezervasyon.Durum = yeni;
                rezervasyon.GuncellemeZamani = now;
                rezervasyon.GuncelleyenKullaniciId = user.ID;
                rezervasyon.GuncelleyenKullaniciAdi = user.AdiSoyadi;

                // A history row is written on every call, even when the status did not change (for
                // example action 7, or approving an already approved reservation). The source is
                // always recorded as Mobil.
                Erp.RestaurantRezervasyonDurumGecmisi.Add(new RestaurantRezervasyonDurumGecmisi
                {
                    RezervasyonId = rezervasyon.Id,
                    EskiDurum = eski,
                    YeniDurum = yeni,
                    Aciklama = string.IsNullOrWhiteSpace(request.Aciklama) ? gorevTipi : request.Aciklama,
                    IslemKaynagi = "Mobil",
                    IslemZamani = now,
                    KullaniciId = user.ID,
                    KullaniciAdi = user.AdiSoyadi
                });

                // A deferred query over pending active tasks, narrowed by action below and run
                // only at the ToList in the loop.
                var yeniDurumGorevleri = Erp.RestaurantRezervasyonGorevleri
                    .Where(x =>
                        x.RezervasyonId == rezervasyon.Id &&
                        x.Durum == "Bekliyor" &&
                        x.Aktif != false);

                if (islemTipi == 1)
                {
                    // Approval closes pending approval tasks and schedules a customer call unless
                    // one is already pending.
                    yeniDurumGorevleri = yeniDurumGorevleri.Where(x =>
                        x.GorevTipi == "Onayla");

                    bool aramaGorevVarMi = Erp.RestaurantRezervasyonGorevleri.Any(x =>
                        x.RezervasyonId == rezervasyon.Id &&
                        x.GorevTipi == "MusteriyiAra" &&
                        x.Durum == "Bekliyor" &&
                        x.Aktif != false);

                    // The call is due 30 minutes before the start. Example: a 20:00 start gives a
                    // 19:30 due time. Without a start time no call task is created.
                    if (!aramaGorevVarMi && rezervasyon.BaslangicZamani.HasValue)
                    {
                        Erp.RestaurantRezervasyonGorevleri.Add(new RestaurantRezervasyonGorevleri
                        {
                            RezervasyonId = rezervasyon.Id,
                            GorevTipi = "MusteriyiAra",
                            Durum = "Bekliyor",
                            Baslik = "Rezervasyon musteri aramasi",
                            Aciklama = request.Aciklama,
                            SonTarih = rezervasyon.BaslangicZamani.Value.AddMinutes(-30),
                            Aktif = true,
                            OlusturmaZamani = now,
                            OlusturanKullaniciId = user.ID,
                            OlusturanKullaniciAdi = user.AdiSoyadi
                        });
                    }
                }
                else if (islemTipi == 7)
                {
                    // Table assignment only closes conflict-check tasks.
                    yeniDurumGorevleri = yeniDurumGorevleri.Where(x =>
                        x.GorevTipi == "CakismaKontrol");
                }
                else if (islemTipi == 0)
                {
                    // An always-false filter, so a reset closes nothing. It then restores a
                    // pending approval task if none exists.
                    yeniDurumGorevleri = yeniDurumGorevleri.Where(x => false);

                    bool onayGorevVarMi = Erp.RestaurantRezervasyonGorevleri.Any(x =>
                        x.RezervasyonId == rezervasyon.Id &&
                        x.GorevTipi == "Onayla" &&
                        x.Durum == "Bekliyor" &&
                        x.Aktif != false);

                    if (!onayGorevVarMi)
                    {
                        Erp.RestaurantRezervasyonGorevleri.Add(new RestaurantRezervasyonGorevleri
                        {
                            RezervasyonId = rezervasyon.Id,
                            GorevTipi = "Onayla",
                            Durum = "Bekliyor",
                            Baslik = "Yeni rezervasyon onayi",
                            Aciklama = request.Aciklama,
                            Aktif = true,
                            OlusturmaZamani = now,
                            OlusturanKullaniciId = user.ID,
                            OlusturanKullaniciAdi = user.AdiSoyadi
                        });
                    }
                }
                else
                {
                    // Actions 2 to 6 close every pending approval, call and conflict-check task,
                    // since the reservation has moved past them.
                    yeniDurumGorevleri = yeniDurumGorevleri.Where(x =>
                        x.GorevTipi == "Onayla" ||
                        x.GorevTipi == "MusteriyiAra" ||
                        x.GorevTipi == "CakismaKontrol");
                }

                // ToList reads from the database, so tasks added earlier in this request are not
                // included and stay pending. Materializing also avoids changing entities while a
                // reader is open.
                foreach (var gorev in yeniDurumGorevleri.ToList())
                {
                    gorev.Durum = "Tamamlandi";
                    gorev.TamamlanmaZamani = now;
                    gorev.TamamlayanKullaniciId = user.ID;
                    gorev.TamamlayanKullaniciAdi = user.AdiSoyadi;
                }

                // One save commits the status change, history, task changes and any conflict row
                // together.
                Erp.SaveChanges();

                try
                {
                    // Logged after the save with the old and new status. Failures are ignored.
                    string ozet = $"Rezervasyon Durum Guncelledi. Id: {rezervasyon.Id} Islem: {gorevTipi}";
                    string detay = $"Rezervasyon Durum Guncelledi. Id: {rezervasyon.Id} EskiDurum: {eski} YeniDurum: {yeni} Islem: {gorevTipi}";

                    Utilities.Erp.LogEkle(ozet, detay, 45, 1, rezervasyon.Id, false, true, false, user, auth.Company.SirketKodu, Erp);
                }
                catch
                {
                }

                // Returns the tracked, updated reservation entity.
                return Ok(rezervasyon);
            }
        }


        /// <summary>
        /// Lists potential customers as produced by RezervasyonCrmHelper.GetPotansiyelMusteriler
        /// for this context.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetCrmPotansiyelMusteriler()
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // ToList runs the helper's sequence before the context is disposed.
                var liste = RezervasyonCrmHelper
                    .GetPotansiyelMusteriler(auth.Erp)
                    .ToList();

                return Ok(liste);
            }
        }


        // =====================================================
        // 6) RestaurantRezervasyonMusterileri
        // =====================================================

        public IHttpActionResult GetListMusterileri()
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Returns every reservation customer, active or not.
                var result = auth.Erp.RestaurantRezervasyonMusterileri.ToList();
                return Ok(result);
            }
        }


        public IHttpActionResult GetMusterileri(int id)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Single customer by Id. A missing id yields NotFound.
                var item = auth.Erp.RestaurantRezervasyonMusterileri.FirstOrDefault(x => x.Id == id);

                if (item == null)
                    return NotFound();

                return Ok(item);
            }
        }


        /// <summary>
        /// Saves a reservation customer directly. An Id of 0 inserts, and any other Id replaces the
        /// listed fields of an existing customer.
        /// </summary>
        [HttpPost]
        public IHttpActionResult CreateOrUpdateMusterileri([FromBody] CreateOrUpdateRezervasyonMusteriRequest request)
        {
            // A missing body returns 400 before authentication.
            if (request == null)
                return BadRequest("Gecersiz veri.");

            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                DateTime now = DateTime.Now;

                // Counters and timestamps are taken from the body as sent. Unlike the reservation
                // path, nothing is derived here.
                var model = new RestaurantRezervasyonMusterileri
                {
                    Id = request.Id,
                    Adi = request.Adi,
                    Aktif = request.Aktif,
                    GenelNot = request.GenelNot,
                    MobilKullaniciId = request.MobilKullaniciId,
                    SonRezervasyonZamani = request.SonRezervasyonZamani,
                    Soyadi = request.Soyadi,
                    Telefon = request.Telefon,
                    ToplamRezervasyonSayisi = request.ToplamRezervasyonSayisi,
                    WhatsappId = request.WhatsappId
                };

                bool yeniKayit = model.Id == 0;

                if (yeniKayit)
                {
                    // New customers default to active when the flag is omitted. An explicit false
                    // is kept.
                    model.Aktif = model.Aktif ?? true;
                    model.OlusturmaZamani = now;

                    auth.Erp.RestaurantRezervasyonMusterileri.Add(model);
                }
                else
                {
                    // Unknown ids give 404 and nothing is saved.
                    var existing = auth.Erp.RestaurantRezervasyonMusterileri.FirstOrDefault(x => x.Id == model.Id);

                    if (existing == null)
                        return NotFound();

                    // Every field is overwritten with the body's value, including nulls, so a
                    // partial body clears the missing fields. OlusturmaZamani is not touched.
                    existing.Adi = model.Adi;
                    existing.Aktif = model.Aktif;
                    existing.GenelNot = model.GenelNot;
                    existing.GuncellemeZamani = now;
                    existing.MobilKullaniciId = model.MobilKullaniciId;
                    existing.SonRezervasyonZamani = model.SonRezervasyonZamani;
                    existing.Soyadi = model.Soyadi;
                    existing.Telefon = model.Telefon;
                    existing.ToplamRezervasyonSayisi = model.ToplamRezervasyonSayisi;
                    existing.WhatsappId = model.WhatsappId;
                }

                // For inserts this assigns model.Id, which the log lines below read.
                auth.Erp.SaveChanges();

                try
                {
                    if (yeniKayit)
                    {
                        string ozet = "Rezervasyon Musteri Ekledi. Adi: " + model.Adi + " " + model.Soyadi + " Telefon: " + model.Telefon;
                        string detay = $"Rezervasyon Musteri Ekledi. Id: {model.Id} Adi: {model.Adi} {model.Soyadi} Telefon: {model.Telefon}";

                        // No local variable named Erp exists in this method, so Erp here resolves
                        // to the Utilities.Erp class brought in by the using directive.
                        Erp.LogEkle(ozet, detay, 45, 1, model.Id, false, false, true, auth.User, auth.Company.SirketKodu, auth.Erp);
                    }
                    else
                    {
                        string ozet = "Rezervasyon Musteri Değiştirdi. Adi: " + model.Adi + " " + model.Soyadi + " Telefon: " + model.Telefon;
                        string detay = $"Rezervasyon Musteri Değiştirdi. Id: {model.Id} Adi: {model.Adi} {model.Soyadi} Telefon: {model.Telefon}";

                        Erp.LogEkle(ozet, detay, 45, 1, model.Id, false, true, false, auth.User, auth.Company.SirketKodu, auth.Erp);
                    }
                }
                catch
                {
                }

                // Returns the model built from the body, carrying the database Id after an insert.
                return Ok(model);
            }
        }


        // =====================================================
        // 7) RestaurantRezervasyonTeyitleri
        // =====================================================

        public IHttpActionResult GetListTeyitleri()
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Returns every confirmation record.
                var result = auth.Erp.RestaurantRezervasyonTeyitleri.ToList();
                return Ok(result);
            }
        }


        public IHttpActionResult GetTeyitleri(int id)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Single confirmation by Id. A missing id yields NotFound.
                var item = auth.Erp.RestaurantRezervasyonTeyitleri.FirstOrDefault(x => x.Id == id);

                if (item == null)
                    return NotFound();

                return Ok(item);
            }
        }


        /// <summary>
        /// Saves a confirmation call record. When it is linked to a reservation, it also updates
        /// that reservation's confirmation fields, may cancel it, manages its call tasks and writes
        /// a history row, all in one save.
        /// </summary>
        [HttpPost]
        public IHttpActionResult CreateOrUpdateTeyitleri([FromBody] CreateOrUpdateRezervasyonTeyitRequest request)
        {
            // A missing body returns 400 before authentication.
            if (request == null)
                return BadRequest("Gecersiz veri.");

            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                Erp_EntitiyEntities Erp = auth.Erp;
                DateTime now = DateTime.Now;
                Kullanicilar user = auth.User;

                var model = new RestaurantRezervasyonTeyitleri
                {
                    Id = request.Id,
                    Aciklama = request.Aciklama,
                    Aktif = request.Aktif,
                    AramaZamani = request.AramaZamani,
                    MusteriCevabi = request.MusteriCevabi,
                    RezervasyonId = request.RezervasyonId,
                    SonrakiTakipZamani = request.SonrakiTakipZamani,
                    TeyitDurumu = request.TeyitDurumu,
                    TeyitTipi = request.TeyitTipi
                };

                bool yeniKayit = model.Id == 0;

                if (yeniKayit)
                {
                    // New records default to active, take the call time as now when none is given,
                    // and record the calling user as the caller.
                    model.Aktif = model.Aktif ?? true;
                    model.OlusturmaZamani = now;
                    model.AramaZamani = model.AramaZamani ?? now;
                    model.ArayanKullaniciId = user.ID;
                    model.ArayanKullaniciAdi = user.AdiSoyadi;

                    Erp.RestaurantRezervasyonTeyitleri.Add(model);
                }
                else
                {
                    // Unknown ids give 404 before anything is saved.
                    var existing = Erp.RestaurantRezervasyonTeyitleri.FirstOrDefault(x => x.Id == model.Id);

                    if (existing == null)
                        return NotFound();

                    existing.Aciklama = model.Aciklama;
                    existing.Aktif = model.Aktif;
                    // A null call time keeps the stored one. The caller is always replaced by the
                    // current user.
                    existing.AramaZamani = model.AramaZamani ?? existing.AramaZamani;
                    existing.ArayanKullaniciId = user.ID;
                    existing.ArayanKullaniciAdi = user.AdiSoyadi;
                    existing.MusteriCevabi = model.MusteriCevabi;
                    existing.RezervasyonId = model.RezervasyonId;
                    existing.SonrakiTakipZamani = model.SonrakiTakipZamani;
                    existing.TeyitDurumu = model.TeyitDurumu;
                    existing.TeyitTipi = model.TeyitTipi;
                }

                // Without a reservation link, only the confirmation itself is saved.
                if (model.RezervasyonId.HasValue)
                {
                    var rezervasyon = Erp.RestaurantRezervasyonlari
                        .FirstOrDefault(x => x.Id == model.RezervasyonId.Value);

                    // Returning here discards the staged confirmation too, because SaveChanges has
                    // not run yet.
                    if (rezervasyon == null)
                        return BadRequest("Rezervasyon bulunamadi.");

                    // Captured so the history row can show a cancellation caused by this
                    // confirmation.
                    string eski = rezervasyon.Durum;

                    // A blank confirmation status leaves the reservation's value alone. Other
                    // fields below are overwritten regardless.
                    rezervasyon.MusteriTeyitDurumu = string.IsNullOrWhiteSpace(model.TeyitDurumu)
                        ? rezervasyon.MusteriTeyitDurumu
                        : model.TeyitDurumu;

                    // On updates model.AramaZamani is the body value, so a null here falls to now
                    // rather than to the stored call time.
                    rezervasyon.MusteriTeyitZamani = model.AramaZamani ?? now;
                    rezervasyon.MusteriTeyitAciklama = model.Aciklama;
                    rezervasyon.GuncellemeZamani = now;
                    rezervasyon.GuncelleyenKullaniciId = user.ID;
                    rezervasyon.GuncelleyenKullaniciAdi = user.AdiSoyadi;

                    // A "not coming" answer cancels the reservation. The reason is the note, or a
                    // fixed text when no note is given.
                    if (model.TeyitDurumu == "Gelmeyecek")
                    {
                        rezervasyon.Durum = "Iptal";
                        rezervasyon.IptalNedeni = string.IsNullOrWhiteSpace(model.Aciklama) ? "Musteri gelmeyecek olarak teyit verdi." : model.Aciklama;
                        rezervasyon.IptalZamani = now;
                    }

                    // A deferred query of pending call tasks. Only the Gelecek, Gelmeyecek and
                    // Ulasilamadi branches use it. Any other status leaves tasks untouched.
                    var aramaGorevleri = Erp.RestaurantRezervasyonGorevleri.Where(x =>
                        x.RezervasyonId == rezervasyon.Id &&
                        x.GorevTipi == "MusteriyiAra" &&
                        x.Durum == "Bekliyor" &&
                        x.Aktif != false);

                    // A definite answer, either way, ends all pending calls for this reservation.
                    if (model.TeyitDurumu == "Gelecek" ||
                        model.TeyitDurumu == "Gelmeyecek")
                    {
                        foreach (var gorev in aramaGorevleri.ToList())
                        {
                            gorev.Durum = "Tamamlandi";
                            gorev.TamamlanmaZamani = now;
                            gorev.TamamlayanKullaniciId = user.ID;
                            gorev.TamamlayanKullaniciAdi = user.AdiSoyadi;
                        }
                    }
                    else if (model.TeyitDurumu == "Ulasilamadi")
                    {
                        foreach (var gorev in aramaGorevleri.ToList())
                        {
                            gorev.Durum = "Tamamlandi";
                            gorev.TamamlanmaZamani = now;
                            gorev.TamamlayanKullaniciId = user.ID;
                            gorev.TamamlayanKullaniciAdi = user.AdiSoyadi;
                        }

                        if (model.SonrakiTakipZamani.HasValue)
                        {
                            // Avoids adding a second pending call task with the same due time. The
                            // check reads the database, not the changes staged above.
                            bool yeniAramaGorevVarMi = Erp.RestaurantRezervasyonGorevleri.Any(x =>
                                x.RezervasyonId == rezervasyon.Id &&
                                x.GorevTipi == "MusteriyiAra" &&
                                x.Durum == "Bekliyor" &&
                                x.Aktif != false &&
                                x.SonTarih == model.SonrakiTakipZamani);

                            if (!yeniAramaGorevVarMi)
                            {
                                Erp.RestaurantRezervasyonGorevleri.Add(new RestaurantRezervasyonGorevleri
                                {
                                    RezervasyonId = rezervasyon.Id,
                                    GorevTipi = "MusteriyiAra",
                                    Durum = "Bekliyor",
                                    Baslik = "Rezervasyon musteri aramasi",
                                    Aciklama = model.Aciklama,
                                    SonTarih = model.SonrakiTakipZamani,
                                    Aktif = true,
                                    OlusturmaZamani = now,
                                    OlusturanKullaniciId = user.ID,
                                    OlusturanKullaniciAdi = user.AdiSoyadi
                                });
                            }
                        }
                    }

                    // A history row is written for every linked save, even when the status is
                    // unchanged. The confirmation type, or Teyit when blank, is recorded as the
                    // source.
                    Erp.RestaurantRezervasyonDurumGecmisi.Add(new RestaurantRezervasyonDurumGecmisi
                    {
                        RezervasyonId = rezervasyon.Id,
                        EskiDurum = eski,
                        YeniDurum = rezervasyon.Durum,
                        Aciklama = string.IsNullOrWhiteSpace(model.Aciklama) ? "Rezervasyon teyidi kaydedildi." : model.Aciklama,
                        IslemKaynagi = string.IsNullOrWhiteSpace(model.TeyitTipi) ? "Teyit" : model.TeyitTipi,
                        IslemZamani = now,
                        KullaniciId = user.ID,
                        KullaniciAdi = user.AdiSoyadi
                    });
                }

                // One save commits the confirmation, reservation changes, task changes and history
                // together.
                Erp.SaveChanges();

                try
                {
                    // Logged after the save so a new confirmation's Id is populated. Exceptions
                    // are ignored.
                    if (yeniKayit)
                    {
                        string ozet = $"Rezervasyon Teyit Ekledi. RezervasyonId: {model.RezervasyonId} Durum: {model.TeyitDurumu}";
                        string detay = $"Rezervasyon Teyit Ekledi. Id: {model.Id} RezervasyonId: {model.RezervasyonId} Durum: {model.TeyitDurumu} Tip: {model.TeyitTipi}";

                        Utilities.Erp.LogEkle(ozet, detay, 45, 1, model.Id, false, false, true, user, auth.Company.SirketKodu, Erp);
                    }
                    else
                    {
                        string ozet = $"Rezervasyon Teyit Değiştirdi. RezervasyonId: {model.RezervasyonId} Durum: {model.TeyitDurumu}";
                        string detay = $"Rezervasyon Teyit Değiştirdi. Id: {model.Id} RezervasyonId: {model.RezervasyonId} Durum: {model.TeyitDurumu} Tip: {model.TeyitTipi}";

                        Utilities.Erp.LogEkle(ozet, detay, 45, 1, model.Id, false, true, false, user, auth.Company.SirketKodu, Erp);
                    }
                }
                catch
                {
                }

                // Returns the body-built confirmation with its defaults and, for inserts, the new
                // Id.
                return Ok(model);
            }
        }


    }
}
