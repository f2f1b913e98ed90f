/*
 * Static helpers for a mobile or web table screen that manage a table's open bill
 * (RestaurantAdisyonlar) through an Entity Framework context. Items staged in
 * RestaurantAdisyonTemp for a table are moved into detail rows of the table's open bill, which
 * EnsureOpenAdisyon finds or creates; detail rows are then flagged as printed to the kitchen,
 * either for the whole table or for chosen ids. Price helpers pick a net unit price from several
 * sources and add VAT, and quantity-only edits rescale a row's stored totals. A soft lock kept in
 * the bill's MasaAdisyonPcdeAcik, KayipKacakIkramKullaniciId/Adi and AdisyonYazmaZamani fields
 * records which user has the bill open and stops blocking after MobilKilitTtlDakika minutes. Some
 * methods call SaveChanges themselves, while the lock, quantity, display and person-count setters
 * only change tracked entities and leave saving to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ErpEntityLibrary;
using RenraLix.Utilities;

namespace RenraLix.Helpers
{
    /// <summary>Mobil / web API masa ekranı için ortak adisyon ve fiyat kuralları.</summary>
    public static class RestaurantMobilOrderHelper
    {
        /// <summary>
        /// Age limit in minutes used by IsMobilKilitEski: once a lock's AdisyonYazmaZamani is more
        /// than 45 minutes old, the lock no longer blocks other users.
        /// </summary>
        public const int MobilKilitTtlDakika = 45;

        /// <summary>
        /// Returns the table's first bill whose Kapatildi is false or null, or else creates one. On
        /// an existing bill a positive kisiSayisi overwrites the person count but is not saved
        /// here, so the caller's SaveChanges must persist it. A new bill is written at once, before
        /// FlushTempToAdisyon uses its Id. A null user gives the opener name "Mobil" and id 1, and
        /// a kisiSayisi of 0 or less gives 1 person.
        /// </summary>
        public static RestaurantAdisyonlar EnsureOpenAdisyon(Erp_EntitiyEntities erp, int masaId, Kullanicilar user, int kisiSayisi = 0)
        {
            RestaurantAdisyonlar adisyon = erp.RestaurantAdisyonlar.FirstOrDefault(a => a.MasaId == masaId && a.Kapatildi != true);
            if (adisyon != null)
            {
                if (kisiSayisi > 0)
                {
                    adisyon.KisiSayisi = kisiSayisi;
                }

                return adisyon;
            }

            adisyon = new RestaurantAdisyonlar
            {
                Kapatildi = false,
                MasaId = masaId,
                AcilisZaman = DateTime.Now,
                AdisyonAcanKullaniciAdi = user?.AdiSoyadi ?? "Mobil",
                AdisyonAcanKullaniciId = user?.ID ?? 1,
                KisiSayisi = kisiSayisi > 0 ? kisiSayisi : 1
            };

            erp.RestaurantAdisyonlar.Add(adisyon);
            erp.SaveChanges();
            return adisyon;
        }

        /// <summary>
        /// Copies every staged row of the table into the open bill and deletes the staged rows,
        /// writing both in one SaveChanges, then returns the number moved: 3 staged rows give 3.
        /// With no staged rows it returns 0 and neither opens nor creates a bill.
        /// </summary>
        public static int FlushTempToAdisyon(Erp_EntitiyEntities erp, int masaId, Kullanicilar user, int kisiSayisi = 0)
        {
            List<RestaurantAdisyonTemp> tempItems = erp.RestaurantAdisyonTemp
                .Where(t => t.MasaId == masaId)
                .ToList();

            if (tempItems.Count == 0)
            {
                return 0;
            }

            RestaurantAdisyonlar adisyon = EnsureOpenAdisyon(erp, masaId, user, kisiSayisi);

            foreach (RestaurantAdisyonTemp temp in tempItems)
            {
                // Fiyat takes the staged VAT-excluded FiyatNet, and Secenek repeats
                // OzellikAciklama4. MutfakYazildi starts false, so HasUnprintedKitchenLines counts
                // the new row as unprinted.
                RestaurantAdisyonDetay detay = new RestaurantAdisyonDetay
                {
                    AdisyonId = adisyon.Id,
                    MalzemeId = temp.MalzemeId,
                    Miktar = temp.Miktar,
                    Fiyat = temp.FiyatNet,
                    Net = temp.Net,
                    Genel = temp.Genel,
                    KdvOran = temp.KdvOran,
                    KdvTutar = temp.KdvTutar,
                    IndirimOran = temp.IndirimOran,
                    IndirimTutar = temp.IndirimTutar,
                    IndirimAciklama = temp.IndirimAciklama,
                    OzellikAciklama = temp.OzellikAciklama,
                    OzellikAciklama2 = temp.OzellikAciklama2,
                    OzellikAciklama3 = temp.OzellikAciklama3,
                    OzellikAciklama4 = temp.OzellikAciklama4,
                    EklemeZamani = DateTime.Now,
                    EkleyenKullanici = user?.ID ?? 1,
                    EkleyenKullaniciAdi = user?.AdiSoyadi ?? "Mobil",
                    MutfakYazildi = false,
                    Secenek = temp.OzellikAciklama4
                };
                erp.RestaurantAdisyonDetay.Add(detay);
                // The loop runs over the list already loaded, so removing entities from the set
                // does not disturb it; the inserts and deletes reach the database together below.
                erp.RestaurantAdisyonTemp.Remove(temp);
            }

            erp.SaveChanges();
            return tempItems.Count;
        }

        /// <summary>Acik adisyonda mutfaga yazilmamis (MutfakYazildi != true) satir var mi?</summary>
        public static bool HasUnprintedKitchenLines(Erp_EntitiyEntities erp, int masaId)
        {
            // Joins bills to detail rows by AdisyonId, limited to this table's bills that are not
            // closed. A MutfakYazildi of false or null counts as unprinted, and Any lets the query
            // stop at the first match.
            return (from adisyon in erp.RestaurantAdisyonlar
                    from detay in erp.RestaurantAdisyonDetay
                    where adisyon.MasaId == masaId
                        && adisyon.Kapatildi != true
                        && detay.AdisyonId == adisyon.Id
                        && detay.MutfakYazildi != true
                    select detay.Id).Any();
        }

        /// <summary>
        /// Uses the same filter as HasUnprintedKitchenLines but loads the rows, flags them printed
        /// and records the printer's name, which is "Mobil" when user is null. It returns 0 for a
        /// null context, a table id of 0 or less, or nothing to flag, and otherwise returns the
        /// number of rows saved.
        /// </summary>
        public static int MarkUnprintedKitchenLinesAsPrinted(Erp_EntitiyEntities erp, int masaId, Kullanicilar user)
        {
            if (erp == null || masaId <= 0)
            {
                return 0;
            }

            List<RestaurantAdisyonDetay> satirlar = (from adisyon in erp.RestaurantAdisyonlar
                                                     from detay in erp.RestaurantAdisyonDetay
                                                     where adisyon.MasaId == masaId
                                                     && adisyon.Kapatildi != true
                                                     && detay.AdisyonId == adisyon.Id
                                                     && detay.MutfakYazildi != true
                                                     select detay).ToList();
            if (satirlar.Count == 0)
            {
                return 0;
            }

            string yazdiran = user?.AdiSoyadi ?? "Mobil";
            foreach (RestaurantAdisyonDetay detay in satirlar)
            {
                detay.MutfakYazildi = true;
                // The name assignment has its own try, so if it throws, the row still keeps
                // MutfakYazildi set.
                try { detay.MutfakYazdiran = yazdiran; } catch { }
            }

            erp.SaveChanges();
            return satirlar.Count;
        }

        /// <summary>Istemciden secilen satirlar icin MutfakYazildi=true.</summary>
        public static int MarkKitchenLinesAsPrinted(Erp_EntitiyEntities erp, IEnumerable<int> detayIdler, Kullanicilar user)
        {
            if (erp == null || detayIdler == null)
            {
                return 0;
            }

            // Ids of 0 or less are dropped and duplicates merged, so {5, 5, 0, 7} queries {5, 7}.
            // The query below skips rows that are already printed, so the returned count covers
            // only rows changed by this call.
            List<int> ids = detayIdler.Where(id => id > 0).Distinct().ToList();
            if (ids.Count == 0)
            {
                return 0;
            }

            List<RestaurantAdisyonDetay> satirlar = erp.RestaurantAdisyonDetay
                .Where(d => ids.Contains(d.Id) && d.MutfakYazildi != true)
                .ToList();
            if (satirlar.Count == 0)
            {
                return 0;
            }

            string yazdiran = user?.AdiSoyadi ?? "Mobil";
            foreach (RestaurantAdisyonDetay detay in satirlar)
            {
                detay.MutfakYazildi = true;
                try { detay.MutfakYazdiran = yazdiran; } catch { }
            }

            erp.SaveChanges();
            return satirlar.Count;
        }

        /// <summary>Masa icin kasa yazdirma kaydi varsa satiri MutfakYazildi=true olarak isaretler.</summary>
        public static bool EnsureMutfakYazildiIfKitchenQueued(Erp_EntitiyEntities erp, RestaurantAdisyonDetay detay)
        {
            // Returns true if the row is already flagged. Otherwise it finds the table through the
            // row's bill and, if RestaurantYazdirmalari holds any record with that table id as
            // YazdirilacakBelgeId and YazdirilacakBelgeTuru 2, flags the row, saves and returns
            // true; in every other case it returns false.
            if (erp == null || detay == null)
            {
                return false;
            }

            if (detay.MutfakYazildi == true)
            {
                return true;
            }

            int? masaId = null;
            if (detay.AdisyonId.HasValue)
            {
                masaId = erp.RestaurantAdisyonlar
                    .Where(a => a.Id == detay.AdisyonId.Value)
                    .Select(a => a.MasaId)
                    .FirstOrDefault();
            }

            // A missing bill makes FirstOrDefault return the default value, so both the null case
            // and the 0 case end here as false.
            if (!masaId.HasValue || masaId.Value <= 0)
            {
                return false;
            }

            bool kasaSatiriVar = erp.RestaurantYazdirmalari.Any(y =>
                y.YazdirilacakBelgeId == masaId.Value && y.YazdirilacakBelgeTuru == 2);
            if (!kasaSatiriVar)
            {
                return false;
            }

            detay.MutfakYazildi = true;
            erp.SaveChanges();
            return true;
        }

        /// <summary>Masa detay / addRow ile ayni net satir fiyati icin sunucu kaynagi.</summary>
        public static decimal GetRestaurantFiyatNet(Malzeme malzeme, string sirketNo, Erp_EntitiyEntities erp, Erp_EntitiyEntities erpsistem, decimal requestFiyatFallback = 0)
        {
            // Sources are tried in order, and the first positive one wins: FiyatS1, then the
            // Erp.SatisFiyatGetir result, then requestFiyatFallback, and finally 0. An exception
            // in either source is swallowed and the next source is tried. For example, FiyatS1
            // null, a lookup that throws and a fallback of 12.5 give 12.5. A null material goes
            // straight to the fallback.
            if (malzeme == null)
            {
                return requestFiyatFallback > 0 ? requestFiyatFallback : 0;
            }

            try
            {
                if (malzeme.FiyatS1 != null && malzeme.FiyatS1.Value > 0)
                {
                    return malzeme.FiyatS1.Value;
                }
            }
            catch { }

            try
            {
                decimal kdv = malzeme.Kdv ?? 0;
                // The lookup gets the material's Kdv, with 0 when it is null, and the current
                // time.
                decimal raporFiyat = Erp.SatisFiyatGetir(malzeme.MalzemeId, 0, kdv, DateTime.Now, sirketNo, erp, erpsistem);
                if (raporFiyat > 0)
                {
                    return raporFiyat;
                }
            }
            catch { }

            return requestFiyatFallback > 0 ? requestFiyatFallback : 0;
        }

        public static decimal GetRestaurantFiyatKdvli(Malzeme malzeme, decimal fiyatNet)
        {
            decimal kdv = malzeme?.Kdv ?? 0;
            // Adds Kdv as a percentage: a net of 100 with Kdv 10 gives 100 + 100 / 100 * 10 = 110.
            // A null material or null Kdv adds nothing.
            return fiyatNet + (fiyatNet / 100 * kdv);
        }

        /// <summary>Webde sadece miktar degisimi: cift satir yerine mevcut kalemi guncelle.</summary>
        public static bool IsMiktarOnlyUpdate(decimal eskiMiktar, decimal yeniMiktar, decimal eskiGenel, decimal requestFiyatKdvli)
        {
            // True means the request only changes the quantity at the same unit price. Quantities
            // of 0 or less, or a change below 0.0001, give false. A missing price on either side
            // gives true. Otherwise it compares with the old VAT-included unit price: eskiGenel 60
            // over 2 gives 30, so a request of 30.04 is within 0.05 and returns true, while 31
            // returns false.
            if (eskiMiktar <= 0 || yeniMiktar <= 0)
            {
                return false;
            }

            if (Math.Abs(yeniMiktar - eskiMiktar) < 0.0001m)
            {
                return false;
            }

            if (requestFiyatKdvli <= 0 || eskiGenel <= 0)
            {
                return true;
            }

            decimal ppuKdvli = eskiGenel / eskiMiktar;
            return Math.Abs(requestFiyatKdvli - ppuKdvli) < 0.05m;
        }

        public static void ApplyDetayMiktarOransal(RestaurantAdisyonDetay detay, decimal eskiMiktar, decimal yeniMiktar)
        {
            if (detay == null || eskiMiktar <= 0 || yeniMiktar <= 0)
            {
                return;
            }

            // Each total is scaled by yeniMiktar / eskiMiktar, so a Net of 50 for 2 becomes 75 for
            // 3. A null total becomes 0, and each field has its own try so a failure in one does
            // not stop the others. Fiyat is not changed.
            try { detay.Net = (detay.Net ?? 0) / eskiMiktar * yeniMiktar; } catch { }
            try { detay.KdvTutar = (detay.KdvTutar ?? 0) / eskiMiktar * yeniMiktar; } catch { }
            try { detay.Genel = (detay.Genel ?? 0) / eskiMiktar * yeniMiktar; } catch { }
            try { detay.IndirimTutar = (detay.IndirimTutar ?? 0) / eskiMiktar * yeniMiktar; } catch { }
            detay.Miktar = yeniMiktar;
        }

        public static void ApplyTempMiktarOransal(RestaurantAdisyonTemp temp, decimal eskiMiktar, decimal yeniMiktar)
        {
            if (temp == null || eskiMiktar <= 0 || yeniMiktar <= 0)
            {
                return;
            }

            try { temp.Net = (temp.Net ?? 0) / eskiMiktar * yeniMiktar; } catch { }
            try { temp.KdvTutar = (temp.KdvTutar ?? 0) / eskiMiktar * yeniMiktar; } catch { }
            try { temp.Genel = (temp.Genel ?? 0) / eskiMiktar * yeniMiktar; } catch { }
            try { temp.IndirimTutar = (temp.IndirimTutar ?? 0) / eskiMiktar * yeniMiktar; } catch { }
            temp.Miktar = yeniMiktar;
            // For staged rows the unit prices are also rebuilt from the scaled Genel. A Genel of
            // 118 for quantity 2 gives FiyatKdvli 59, and with KdvOran 18 gives FiyatNet 59 / 1.18
            // = 50. With no KdvOran, FiyatNet equals FiyatKdvli.
            try
            {
                if (yeniMiktar > 0)
                {
                    temp.FiyatKdvli = (temp.Genel ?? 0) / yeniMiktar;
                    decimal kdvOran = temp.KdvOran ?? 0;
                    if (kdvOran > 0)
                    {
                        temp.FiyatNet = (temp.FiyatKdvli ?? 0) / (1 + (kdvOran / 100m));
                    }
                    else
                    {
                        temp.FiyatNet = temp.FiyatKdvli;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the bill's lock state and package customer onto the table object for display,
        /// without saving. When the bill is not locked, the lock user fields on masa keep their old
        /// values. When the bill has no positive package customer id, the package fields are also
        /// left unchanged.
        /// </summary>
        public static void ApplyMasaMobilMeta(RestaurantMasa masa, RestaurantAdisyonlar adisyon, Erp_EntitiyEntities erp)
        {
            if (masa == null || adisyon == null)
            {
                return;
            }

            try
            {
                masa.MobilKilitli = adisyon.MasaAdisyonPcdeAcik ?? false;
                if (masa.MobilKilitli)
                {
                    masa.MobilKilitKullaniciId = adisyon.KayipKacakIkramKullaniciId ?? 0;
                    // The lock holder's name falls back to the bill opener's name, then to an
                    // empty string.
                    masa.MobilKilitKullaniciAdi = adisyon.KayipKacakIkramKullaniciAdi ?? adisyon.AdisyonAcanKullaniciAdi ?? string.Empty;
                }
            }
            catch { }

            try
            {
                if (adisyon.PaketMusterisi == true && adisyon.PaketMusteriId.HasValue && adisyon.PaketMusteriId.Value > 0)
                {
                    masa.PaketMusterisi = true;
                    masa.PaketMusteriId = adisyon.PaketMusteriId.Value;
                    RestaurantPaketMusterileri paketMusteri = erp.RestaurantPaketMusterileri
                        .FirstOrDefault(p => p.Id == adisyon.PaketMusteriId.Value);
                    // If no matching customer record is found, the name is set to an empty string.
                    masa.PaketMusteriAdi = paketMusteri?.Adi ?? string.Empty;
                }
            }
            catch { }
        }

        public static bool IsMobilKilitEski(RestaurantAdisyonlar adisyon)
        {
            if (adisyon == null || !adisyon.AdisyonYazmaZamani.HasValue)
            {
                return true;
            }

            // A lock written at 12:00 and checked at 12:46 is 46 minutes old, which is more than
            // 45, so it is stale. At exactly 45 it is not stale. A null bill or a missing
            // timestamp also counts as stale.
            return (DateTime.Now - adisyon.AdisyonYazmaZamani.Value).TotalMinutes > MobilKilitTtlDakika;
        }

        /// <summary>Adisyon başka kullanıcı tarafından web/mobil/masaüstüdan açık mı?</summary>
        public static bool IsMobilKilitBaskasi(RestaurantAdisyonlar adisyon, int currentUserId, bool adminYetki, out string kilitKullaniciAdi)
        {
            // Returns true only when the bill is locked, the caller lacks admin rights, the lock
            // holder id is positive and differs from currentUserId, and the lock is not stale.
            // kilitKullaniciAdi is filled whenever the bill is locked, even when the result is
            // false, and stays empty for a null or unlocked bill.
            kilitKullaniciAdi = string.Empty;
            if (adisyon == null || !(adisyon.MasaAdisyonPcdeAcik ?? false))
            {
                return false;
            }

            int kilitledi = 0;
            try { kilitledi = adisyon.KayipKacakIkramKullaniciId ?? 0; } catch { }
            kilitKullaniciAdi = adisyon.KayipKacakIkramKullaniciAdi ?? adisyon.AdisyonAcanKullaniciAdi ?? "Başka kullanıcı";

            if (adminYetki)
            {
                return false;
            }

            if (kilitledi <= 0 || kilitledi == currentUserId)
            {
                return false;
            }

            return !IsMobilKilitEski(adisyon);
        }

        /// <summary>
        /// Takes the lock for the user and stamps the current time, so calling it again restarts
        /// the 45-minute window. A null user leaves the bill unchanged, and nothing is saved here.
        /// </summary>
        public static void SetMobilKilit(RestaurantAdisyonlar adisyon, Kullanicilar user)
        {
            if (adisyon == null || user == null)
            {
                return;
            }

            try { adisyon.MasaAdisyonPcdeAcik = true; } catch { }
            try { adisyon.KayipKacakIkramKullaniciId = user.ID; } catch { }
            try { adisyon.KayipKacakIkramKullaniciAdi = user.AdiSoyadi; } catch { }
            try { adisyon.AdisyonYazmaZamani = DateTime.Now; } catch { }
        }

        /// <summary>
        /// AdisyonYazmaZamani is left as it was. Because IsMobilKilitBaskasi checks
        /// MasaAdisyonPcdeAcik first, a cleared lock never blocks, whatever the timestamp says.
        /// </summary>
        public static void ClearMobilKilit(RestaurantAdisyonlar adisyon)
        {
            if (adisyon == null)
            {
                return;
            }

            try { adisyon.MasaAdisyonPcdeAcik = false; } catch { }
            try { adisyon.KayipKacakIkramKullaniciId = null; } catch { }
            try { adisyon.KayipKacakIkramKullaniciAdi = null; } catch { }
        }

        /// <summary>
        /// Sets the count on every open bill of the table, or creates a bill with that count
        /// through EnsureOpenAdisyon, which saves. Changes to existing bills are not saved here. A
        /// table id of 0 or less, or a kisiSayisi below 1, does nothing.
        /// </summary>
        public static void ApplyKisiSayisiForMasa(Erp_EntitiyEntities erp, int masaId, Kullanicilar user, int kisiSayisi)
        {
            if (masaId <= 0 || kisiSayisi < 1)
            {
                return;
            }

            List<RestaurantAdisyonlar> openAdisyonlar = erp.RestaurantAdisyonlar
                .Where(a => a.MasaId == masaId && a.Kapatildi != true)
                .ToList();
            if (openAdisyonlar.Count == 0)
            {
                EnsureOpenAdisyon(erp, masaId, user, kisiSayisi);
                return;
            }

            foreach (RestaurantAdisyonlar adisyon in openAdisyonlar)
            {
                adisyon.KisiSayisi = kisiSayisi;
            }
        }
    }
}
