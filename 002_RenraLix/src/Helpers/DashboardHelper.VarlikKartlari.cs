/*
 * Builds the dashboard's asset cards for one company: bank, live bank, cash, received and given
 * cheques and notes, and credit totals, each a per-currency total. Exchange rates are loaded once
 * and passed to every accumulation. Bank and cash balances each come from one grouped query keyed
 * by account ID, then each account is folded into a DashboardDovizToplamlari accumulator. Cheque
 * and note groups are fetched once and each feeds two cards, filtered by 1 or 2. The returned list
 * keeps the order of the Add calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ErpEntityLibrary;
using RenraLix.Models.Dashboard;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Dashboard yardımcı metodları - Helper sınıfına taşındı
    /// </summary>
    public static partial class DashboardHelper
    {
        public static List<DashboardVarlikKartiViewModel> VarlikKartlariHesapla(Erp_EntitiyEntities erp, string sirketKodu, Kullanicilar user)
        {
            // A null AdminYetki counts as non-admin and a null flag as false; when true, the cash
            // query is skipped and the cash card shows an empty total.
            bool sadeceGizliKasa = user.AdminYetki != true && user.MobilKasaSadeceGizliBakiye.GetValueOrDefault();

            var kartlar = new List<DashboardVarlikKartiViewModel>();
            Dictionary<int, decimal> kurlar = DovizKurlariSozlukGetir(erp, sirketKodu);

            var bankaToplam = new DashboardDovizToplamlari();
            var canliBankaToplam = new DashboardDovizToplamlari();

            var bankalar = erp.BankaHesaplari
                .Where(b => b.SirketKodu == sirketKodu && b.Aktif == true)
                .Select(b => new { b.ID, b.DovizTuru, CanliBakiye = b.CanliBakiye ?? 0m })
                .ToList();

            // With no active bank accounts the movement query is skipped, but both bank cards are
            // still added with empty totals.
            if (bankalar.Count > 0)
            {
                List<int> bankaIdler = bankalar.Select(b => b.ID).ToList();

                // TRY balance is Borc minus Alacak, minus Komisyon for Turu 1 to 4; e.g. Borc 100,
                // Komisyon 2, Turu 1 gives 98. The currency balance uses DovizTutar when the
                // movement's DovizTuru is above 1, otherwise the TRY amount. The decimal? casts
                // with ?? 0m turn a null SQL sum into zero.
                Dictionary<int, BankaBakiyeOzet> bankaBakiyeleri = erp.BankaHareketleri
                    .Where(h => h.BankaId != null && bankaIdler.Contains(h.BankaId.Value))
                    .GroupBy(h => h.BankaId.Value)
                    .Select(g => new
                    {
                        BankaId = g.Key,
                        BakiyeTry = g.Sum(h => (decimal?)((h.Borc ?? 0m) - (h.Alacak ?? 0m)
                            - ((h.Turu == 1 || h.Turu == 2 || h.Turu == 3 || h.Turu == 4) ? (h.Komisyon ?? 0m) : 0m))) ?? 0m,
                        BakiyeDoviz = g.Sum(h => (decimal?)(
                            (h.Borc > 0 ? (h.DovizTuru > 1 ? (h.DovizTutar ?? 0m) : (h.Borc ?? 0m)) : 0m)
                            - (h.Alacak > 0 ? (h.DovizTuru > 1 ? (h.DovizTutar ?? 0m) : (h.Alacak ?? 0m)) : 0m))) ?? 0m
                    })
                    .ToList()
                    .ToDictionary(x => x.BankaId, x => new BankaBakiyeOzet { BakiyeTry = x.BakiyeTry, BakiyeDoviz = x.BakiyeDoviz });

                foreach (var banka in bankalar)
                {
                    BankaBakiyeOzet ozet;
                    // Accounts with no movements get an empty summary instead of being skipped.
                    if (!bankaBakiyeleri.TryGetValue(banka.ID, out ozet))
                    {
                        ozet = new BankaBakiyeOzet();
                    }

                    int? dovizTuru = banka.DovizTuru;
                    // The account's own currency picks which summary value counts as its balance.
                    decimal ticariBakiye = BankaTicariBakiyeFromOzet(ozet, dovizTuru);
                    DovizToplamaEkle(bankaToplam, dovizTuru, ticariBakiye, kurlar);
                    // The live card uses the stored CanliBakiye, already turned from null to 0 in
                    // the projection.
                    DovizToplamaEkle(canliBankaToplam, dovizTuru, banka.CanliBakiye, kurlar);
                }
            }

            kartlar.Add(YeniKart("banka", "Banka Varlık Toplamı", bankaToplam));
            kartlar.Add(YeniKart("canli_banka", "Canlı Banka Varlık Toplamı", canliBankaToplam));

            var kasaToplam = new DashboardDovizToplamlari();
            if (!sadeceGizliKasa)
            {
                var kasalar = erp.KasaKartlari
                    .Where(k => k.SirketKodu == sirketKodu)
                    .Select(k => new { k.ID, k.DovizTuru })
                    .ToList();

                if (kasalar.Count > 0)
                {
                    List<int> kasaIdler = kasalar.Select(k => k.ID).ToList();

                    // Receipts are also filtered by company code. Balance is Borc minus Alacak,
                    // e.g. 500 and 120 give 380.
                    Dictionary<int, decimal> kasaBakiyeleri = erp.KasaFisleri
                        .Where(f => f.SirketKodu == sirketKodu && f.KasaId.HasValue && kasaIdler.Contains(f.KasaId.Value))
                        .GroupBy(f => f.KasaId.Value)
                        .Select(g => new
                        {
                            KasaId = g.Key,
                            Bakiye = g.Sum(x => (decimal?)((x.Borc ?? 0m) - (x.Alacak ?? 0m))) ?? 0m
                        })
                        .ToList()
                        .ToDictionary(x => x.KasaId, x => x.Bakiye);

                    foreach (var kasa in kasalar)
                    {
                        decimal bakiye;
                        // Cash accounts with no receipts add a zero balance.
                        if (!kasaBakiyeleri.TryGetValue(kasa.ID, out bakiye))
                        {
                            bakiye = 0m;
                        }

                        DovizToplamaEkle(kasaToplam, kasa.DovizTuru, bakiye, kurlar);
                    }
                }
            }

            // Added even in hidden-only mode, so the card list keeps the same shape for every
            // user.
            kartlar.Add(YeniKart("kasa", "Kasa Varlık Toplamı", kasaToplam));

            List<CekSenetGrupOzet> cekGruplari = CekGruplariGetir(erp, sirketKodu);
            List<CekSenetGrupOzet> senetGruplari = SenetGruplariGetir(erp, sirketKodu);

            kartlar.Add(YeniKart("musteri_cek", "Alınan (Müşteri) Çekler", CekSenetToplamFromGruplar(cekGruplari, 1, kurlar)));
            kartlar.Add(YeniKart("borc_cek", "Verilen (Borç) Çekler", CekSenetToplamFromGruplar(cekGruplari, 2, kurlar)));
            kartlar.Add(YeniKart("musteri_senet", "Müşteri (Alacak) Senetleri", CekSenetToplamFromGruplar(senetGruplari, 1, kurlar)));
            kartlar.Add(YeniKart("borc_senet", "Verilen (Borç) Senetleri", CekSenetToplamFromGruplar(senetGruplari, 2, kurlar)));
            // Credit totals come from a separate batch helper using the same rates.
            kartlar.Add(YeniKart("kredi", "Toplam Kredi Tutarı", KrediToplamBatch(erp, sirketKodu, kurlar)));

            return kartlar;
        }
    }
}
