/*
 * Records a stock transfer between two warehouses of the caller's company as one material slip.
 * The request is checked first. Only then does authentication run and the ERP contexts open.
 * Inside one database transaction it finds both warehouses, takes or generates a slip number,
 * saves the header, and then writes each line as an outgoing row from the source paired with a
 * linked incoming row in the target. When serial numbers are sent, a matching pair of serial rows
 * goes with each serial. Any exception in the transaction rolls back everything written and
 * returns a 500.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Malzeme;
using RenraLix.Utilities;
using System;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    /// <summary>
    /// API controller whose only shown action creates warehouse transfer slips.
    /// </summary>
    public class MalzemeFisleriController : ApiController
    {
        /// <summary>
        /// POST action that returns 400 for malformed input or unknown warehouses. It returns 200
        /// with the new slip Id and number on success, and 500 for any exception thrown once the
        /// transaction has started, including per-line validation failures.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostAmbarTransferi(PostAmbarTransferiRequest request)
        {
            // These checks run before authentication and before any database work, so a bad
            // request never opens a context or transaction.
            if (request == null)
                return BadRequest("İstek verisi boş olamaz.");

            // A warehouse Id of zero counts as not selected.
            if (request.CikisAmbarId == 0)
                return BadRequest("Çıkış ambarı seçilmelidir.");

            if (request.GirisAmbarId == 0)
                return BadRequest("Giriş ambarı seçilmelidir.");

            if (request.CikisAmbarId == request.GirisAmbarId)
                return BadRequest("Çıkış ve giriş ambarı aynı olamaz.");

            // Only a null or empty list is rejected here. Null entries inside the list are caught
            // later in the loop and come back as a 500, not a 400.
            if (request.Kalemler == null || !request.Kalemler.Any())
                return BadRequest("En az bir kalem girilmelidir.");

            // An unset date falls back to server local time. That value then goes into the header,
            // every detail row and the log text.
            if (request.Tarih == default(DateTime))
                request.Tarih = DateTime.Now;

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // On failure the helper's error response is returned as is, and no contexts are used.
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed when the action ends, on early returns too.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var erp = authResult.Erp;
                var sirketKodu = authResult.SirketKodu;

                // Every SaveChanges on erp below runs inside this transaction. The early
                // BadRequest returns leave it uncommitted, and nothing has been saved at those
                // points anyway.
                using (var transaction = erp.Database.BeginTransaction())
                {
                    try
                    {
                        // The lookup is limited to the caller's company code, so an Id that
                        // belongs to another company comes back as "not found" with a 400.
                        var cikisAmbar = erp.MalzemeAmbarlari
                            .FirstOrDefault(x => x.ID == request.CikisAmbarId && x.SirketKodu == sirketKodu);

                        if (cikisAmbar == null)
                            return BadRequest("Çıkış ambarı bulunamadı.");

                        var girisAmbar = erp.MalzemeAmbarlari
                            .FirstOrDefault(x => x.ID == request.GirisAmbarId && x.SirketKodu == sirketKodu);

                        if (girisAmbar == null)
                            return BadRequest("Giriş ambarı bulunamadı.");

                        // A number supplied by the client is used unchanged, and the numbering
                        // counter is not advanced for it.
                        var yeniFisNo = request.No;
                        if (string.IsNullOrWhiteSpace(yeniFisNo))
                        {
                            // The next number is read first and the counter advanced afterward, so
                            // the following slip gets a fresh number. An empty result means there
                            // is no active numbering definition, and throwing here rolls the
                            // transaction back.
                            yeniFisNo = Erp.YeniKayitNumarasiGetir(
                                Erp.Modul.Malzeme,
                                (short)RenraLix.Utilities.Erp.MalzemeFisleriTurleri.AmbarTransferi,
                                sirketKodu,
                                erp,
                                authResult.ErpSistem);

                            if (string.IsNullOrWhiteSpace(yeniFisNo))
                                throw new Exception("Ambar transfer fişi numaralandırma tanımı bulunamadı veya pasif durumda.");

                            Erp.YeniKayitNumaraArtir(
                                Erp.Modul.Malzeme,
                                (short)RenraLix.Utilities.Erp.MalzemeFisleriTurleri.AmbarTransferi,
                                sirketKodu,
                                erp,
                                authResult.ErpSistem);
                        }

                        // The header carries no prices, so every monetary total is zero. The
                        // source warehouse goes in AmbarId and the target in HedefAmbarId.
                        var fis = new MalzemeFisleri
                        {
                            Turu = (short)RenraLix.Utilities.Erp.MalzemeFisleriTurleri.AmbarTransferi,
                            SirketKodu = sirketKodu,
                            BolumKodu = "0",
                            Durumu = 0,
                            Tarih = request.Tarih,
                            No = yeniFisNo,
                            Ozelkod = "",
                            BelgeNo = "MobilApp",
                            Aciklama = request.Aciklama ?? "Ambar Transferi",
                            AmbarId = request.CikisAmbarId,
                            HedefAmbarId = request.GirisAmbarId,
                            Brut = 0.00000M,
                            GenelToplam = 0.00000M,
                            Kdv = 0.00000M,
                            Net = 0.00000M,
                            EkleyenKullaniciId = authResult.User.ID,
                            EklemeZamani = DateTime.Now,
                            Muhasebelesti = false
                        };

                        erp.MalzemeFisleri.Add(fis);
                        // The header is saved at once so the database-generated fis.Id exists for
                        // BelgeId on every detail and serial row below.
                        erp.SaveChanges();

                        // Lines are processed in request order. A throw on any line rolls back the
                        // header and all earlier lines, so the slip is saved whole or not at all.
                        foreach (var kalem in request.Kalemler)
                        {
                            if (kalem == null) throw new Exception("Kalem bilgisi boş olamaz.");
                            if (kalem.MalzemeId <= 0) throw new Exception("MalzemeId boş olamaz.");
                            if (kalem.Miktar <= 0) throw new Exception("Miktar sıfırdan büyük olmalıdır.");
                            if (kalem.BrmCarpani <= 0) throw new Exception("BrmCarpani sıfırdan büyük olmalıdır.");

                            // The material must belong to the caller's company, or the request
                            // fails with a 500.
                            var malzeme = erp.Malzemeler.FirstOrDefault(x => x.MalzemeId == kalem.MalzemeId && x.SirketKodu == sirketKodu);
                            if (malzeme == null) throw new Exception($"Malzeme bulunamadı. ID: {kalem.MalzemeId}");

                            // Quantity in the base unit: Miktar 2 with BrmCarpani 12 gives 24.
                            var miktarAna = kalem.Miktar * kalem.BrmCarpani;

                            bool seriVar = (kalem.SeriIds != null && kalem.SeriIds.Count > 0);
                            string kalemGuid = null;

                            if (seriVar)
                            {
                                // One Guid per line is shared by the outgoing row and every serial
                                // row of that line, tying them together.
                                kalemGuid = Guid.NewGuid().ToString();
                            }

                            // A material is serial-tracked if either flag is true. Serials must be
                            // sent exactly when the material is tracked, in both directions.
                            bool seriTakipli = (malzeme.TeknikServisTakipli == true) || (malzeme.SeriNoZorunlu == true);
                            if (seriTakipli)
                            {
                                if (!seriVar) throw new Exception($"Seri takipli malzeme için seri seçilmelidir. ({malzeme.Adi})");
                            }
                            else
                            {
                                if (seriVar) throw new Exception($"Seri takipli olmayan malzeme için seri seçimi yapılamaz. ({malzeme.Adi})");
                            }

                            if (seriVar)
                            {
                                // Zero, negative and duplicate Ids are dropped, and the list is
                                // replaced. For example, [5, 5, 0, 7] becomes [5, 7], and both the
                                // count check and the insert loop use the cleaned list.
                                kalem.SeriIds = kalem.SeriIds.Where(x => x > 0).Distinct().ToList();
                                if (kalem.SeriIds.Count == 0) throw new Exception($"Seri listesi boş olamaz. ({malzeme.Adi})");

                                // Expected serial count: a whole base quantity gives that integer,
                                // so 24 needs 24 serials. Any fraction above 0.000001 rounds up,
                                // so 2.5 needs 3. A fraction at or below it is ignored, so
                                // 3.0000005 needs 3.
                                decimal tamKisim = decimal.Truncate(miktarAna);
                                decimal ondalik = miktarAna - tamKisim;
                                int beklenenSeriAdedi;

                                if (ondalik <= 0.000001M)
                                    beklenenSeriAdedi = Convert.ToInt32(tamKisim);
                                else
                                    beklenenSeriAdedi = Convert.ToInt32(Math.Ceiling(miktarAna));

                                // For example, a base quantity of 0.0000001 truncates to 0 with an
                                // ignorable fraction, which gives zero expected serials.
                                if (beklenenSeriAdedi <= 0) throw new Exception($"Seri adet hesabı geçersiz. ({malzeme.Adi})");

                                if (kalem.SeriIds.Count != beklenenSeriAdedi)
                                    throw new Exception($"Seri adedi uyuşmuyor: gerekli {beklenenSeriAdedi}, seçilen {kalem.SeriIds.Count} ({malzeme.Adi})");

                                // Each serial's balance in the source warehouse is the sum of its
                                // GirisCikisKodu values, +1 in and -1 out. A serial that came in,
                                // went out and came in again sums to 1, so it counts as in stock.
                                // Only serials with a positive balance are returned.
                                var stoktakiSeriIds = erp.BelgeDetaySeriler
                                    .Where(s => s.SirketKodu == sirketKodu
                                                && s.MalzemeId.HasValue
                                                && s.MalzemeSeriId.HasValue
                                                && s.MalzemeId.Value == kalem.MalzemeId
                                                && s.AmbarKodu == cikisAmbar.AmbarKodu
                                                && kalem.SeriIds.Contains(s.MalzemeSeriId.Value))
                                    .GroupBy(s => s.MalzemeSeriId.Value)
                                    .Select(g => new
                                    {
                                        SeriId = g.Key,
                                        Bakiye = (g.Sum(x => (int?)x.GirisCikisKodu) ?? 0)
                                    })
                                    .Where(x => x.Bakiye > 0)
                                    .Select(x => x.SeriId)
                                    .ToList();

                                // The cleaned list holds only positive Ids, so a default of 0
                                // means every requested serial was found in stock.
                                var eksikSeri = kalem.SeriIds.Except(stoktakiSeriIds).FirstOrDefault();
                                if (eksikSeri > 0)
                                    throw new Exception($"Seçilen seri çıkış ambarında stokta değil (SeriId: {eksikSeri}).");
                            }

                            // Outgoing row: GirisCikisKodu -1 in the source warehouse, marked as
                            // the top row, and carrying the line's Guid. Its amounts are zero like
                            // the header's.
                            var ustSatir = new BelgeDetaylari
                            {
                                BelgeId = fis.Id,
                                SirketKodu = sirketKodu,
                                BolumKodu = "0",
                                No = yeniFisNo,
                                Turu = (short)RenraLix.Utilities.Erp.MalzemeFisleriTurleri.AmbarTransferi,
                                Tarih = request.Tarih,
                                MalzemeId = kalem.MalzemeId,
                                GirisCikisKodu = -1,
                                Miktar = kalem.Miktar,
                                Brm = malzeme.Brm1,
                                BrmCarpani = kalem.BrmCarpani,
                                BrmSira = kalem.BrmSira,
                                AnaMiktari = miktarAna,
                                BrmFiyati = 0.00000M,
                                Brut = 0.00000M,
                                Net = 0.00000M,
                                GenelTutar = 0.00000M,
                                DovizKuru = 1.00000000M,
                                DovizTuru = 1,
                                DovizGenelTutar = 0.00000000M,
                                DovizBirimFiyat = 0.00000000M,
                                KdvOran = 0.00M,
                                AmbarKodu = cikisAmbar.AmbarKodu,
                                Aciklama = kalem.KalemAciklama ?? "",
                                Isk1 = 0.00000M,
                                Isk2 = 0.00000M,
                                Isk3 = 0.00000M,
                                Isk4 = 0.00000M,
                                Isk5 = 0.00000M,
                                Isk6 = 0.00000M,
                                Isk7 = 0.00000M,
                                Isk8 = 0.00000M,
                                IskTutari = 0.00000M,
                                Masraf = 0.00000M,
                                Kdv = 0.00000M,
                                AmbarFisAltSatiri = false,
                                MalzemeSeriGuid = kalemGuid
                            };

                            erp.BelgeDetaylari.Add(ustSatir);
                            // It is saved before the incoming row so its generated ID can be set
                            // as that row's AmbarFisiUstSatirId and used as the outgoing serial
                            // rows' BelgeDetayId.
                            erp.SaveChanges();

                            // Incoming row: same quantity and units, GirisCikisKodu +1 in the
                            // target warehouse, marked as a sub row, and linked to the outgoing
                            // row.
                            var altSatir = new BelgeDetaylari
                            {
                                BelgeId = fis.Id,
                                SirketKodu = sirketKodu,
                                BolumKodu = "0",
                                No = yeniFisNo,
                                Turu = (short)RenraLix.Utilities.Erp.MalzemeFisleriTurleri.AmbarTransferi,
                                Tarih = request.Tarih,
                                MalzemeId = kalem.MalzemeId,
                                GirisCikisKodu = 1,
                                Miktar = kalem.Miktar,
                                Brm = malzeme.Brm1,
                                BrmCarpani = kalem.BrmCarpani,
                                BrmSira = kalem.BrmSira,
                                AnaMiktari = miktarAna,
                                BrmFiyati = 0.00000M,
                                Brut = 0.00000M,
                                Net = 0.00000M,
                                GenelTutar = 0.00000M,
                                DovizKuru = 1.00000000M,
                                DovizTuru = 1,
                                DovizGenelTutar = 0.00000000M,
                                DovizBirimFiyat = 0.00000000M,
                                KdvOran = 0.00M,
                                AmbarKodu = girisAmbar.AmbarKodu,
                                Aciklama = kalem.KalemAciklama ?? "",
                                Isk1 = 0.00000M,
                                Isk2 = 0.00000M,
                                Isk3 = 0.00000M,
                                Isk4 = 0.00000M,
                                Isk5 = 0.00000M,
                                Isk6 = 0.00000M,
                                Isk7 = 0.00000M,
                                Isk8 = 0.00000M,
                                IskTutari = 0.00000M,
                                Masraf = 0.00000M,
                                Kdv = 0.00000M,
                                AmbarFisAltSatiri = true,
                                AmbarFisiUstSatirId = ustSatir.ID
                            };

                            erp.BelgeDetaylari.Add(altSatir);
                            // It is saved so altSatir.ID is available for the incoming serial
                            // rows.
                            erp.SaveChanges();

                            if (seriVar)
                            {
                                // Serials are numbered from 1 in the order of the cleaned list.
                                // Each pair of rows for one serial shares the same KalemSira.
                                int kalemSira = 1;

                                foreach (var seriId in kalem.SeriIds)
                                {
                                    // Outgoing serial entry: -1 in the source warehouse, attached
                                    // to the outgoing row. It reduces the balance that the stock
                                    // query above sums.
                                    erp.BelgeDetaySeriler.Add(new BelgeDetaySeriler
                                    {
                                        SirketKodu = sirketKodu,
                                        BelgeId = fis.Id,
                                        BelgeDetayId = ustSatir.ID,
                                        MalzemeSeriId = seriId,
                                        MalzemeId = kalem.MalzemeId,
                                        AmbarKodu = cikisAmbar.AmbarKodu,
                                        KalemSira = kalemSira,
                                        GuidTemp = kalemGuid,
                                        GirisCikisKodu = -1,
                                        Turu = (int)RenraLix.Utilities.Erp.MalzemeFisleriTurleri.AmbarTransferi
                                    });

                                    // Incoming serial entry: +1 in the target warehouse, attached
                                    // to the incoming row, so the serial's balance moves to the
                                    // target.
                                    erp.BelgeDetaySeriler.Add(new BelgeDetaySeriler
                                    {
                                        SirketKodu = sirketKodu,
                                        BelgeId = fis.Id,
                                        BelgeDetayId = altSatir.ID,
                                        MalzemeSeriId = seriId,
                                        MalzemeId = kalem.MalzemeId,
                                        AmbarKodu = girisAmbar.AmbarKodu,
                                        KalemSira = kalemSira,
                                        GuidTemp = kalemGuid,
                                        GirisCikisKodu = 1,
                                        Turu = (int)RenraLix.Utilities.Erp.MalzemeFisleriTurleri.AmbarTransferi
                                    });

                                    kalemSira++;
                                }
                            }
                        }

                        // This save writes the serial rows added in the loop; header and detail
                        // rows were already saved.
                        erp.SaveChanges();

                        var logIslem = "Ambar Transferi Ekledi. Fiş No : " + yeniFisNo;
                        var logAciklama = "Ambar Transferi Ekledi. Fiş No : " + yeniFisNo + " Tarih: " + request.Tarih.ToString("dd.MM.yyyy");

                        // The log entry is written with the erp context before the commit.
                        Erp.LogEkle(
                            logIslem,
                            logAciklama,
                            (short)RenraLix.Utilities.Erp.IslemIdleri.Ekleme,
                            (short)RenraLix.Utilities.Erp.SistemModulId.Malzemeler,
                            fis.Id,
                            false,
                            false,
                            true,
                            authResult.User,
                            authResult.Company.SirketKodu,
                            erp);

                        // The commit happens only after every line, serial row and the log call
                        // have succeeded.
                        transaction.Commit();

                        return Ok(new { Id = fis.Id, No = yeniFisNo });
                    }
                    catch (Exception ex)
                    {
                        // Rolling back removes the header, detail and serial rows written so far.
                        // The exception is returned as a 500.
                        transaction.Rollback();
                        return InternalServerError(ex);
                    }
                }
            }
        }
    }
}
