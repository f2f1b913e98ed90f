namespace RenraLix.Utilities
{
    /// <summary>
    /// Codes of the ERP's records. Values follow the *_SozelGetir tables of Erp and the codes that
    /// the controllers write.
    /// </summary>
    public partial class Erp
    {
        /// <summary>The module that wrote a movement (HareketModul), the Modul numbers.</summary>
        public enum HareketModul
        {
            Cari = 2,
            Belgeler = 3,
            Kasa = 4,
            CekSenet = 6,
            Banka = 7,
            Dekont = 38
        }

        /// <summary>Account movement types (CariHareketleri.Turu) of slips, cheques and notes.</summary>
        public enum CariHareketTuru
        {
            CariHesapFisi = 2,
            Alacak = 6,
            FirmaKrediKartıTahsilatı = 11,
            Borç = 16,
            AlınanÇek = 61,
            ÇekKarşılığıCariAlacağı = 62,
            AlınanSenet = 65,
            SenetKarşılığıCariAlacağı = 66,
            DovizAlacak = 85,
            DovizBorç = 90,
            Virmaan = 91
        }

        /// <summary>Account movement types of bank slips (bank slip type + 70).</summary>
        public enum BankaFisTipi
        {
            BankaGelenHavale = 71,
            BankaGelenSwift = 72,
            BankaGidenHavale = 73,
            BankaGidenSwift = 74
        }

        public enum DekontTipi
        {
            Dekont = BankaHareketTuru.DekontHareketi
        }

        /// <summary>E-document numbering (Islemtipi of Modul.Efatura).</summary>
        public enum Efatura
        {
            Giden_E_fatura = 1,
            Giden_E_Arsiv_fatura = 2
        }

        /// <summary>Cash voucher numbering (Islemtipi of Modul.Kasa).</summary>
        public enum Kasa
        {
            Tahsilat = 1,
            Odeme = 2
        }

        /// <summary>Cash voucher types (KasaFisleri.Turu) of collections and payments.</summary>
        public enum KasaFisTipi
        {
            Tahsilat = 1,
            Odeme = 2
        }

        /// <summary>Cash voucher types (KasaFisleri.Turu), as KasaFisi_Turu_SozelGetir.</summary>
        public enum KasaFisi_Turu
        {
            KasaToplamaFisi = 1,
            KasadanKasaya = 2,
            EldenGelenCekSenet = 30,
            KendiCekSenedimiVerme = 31,
            EldenGelenSenet = 32,
            SenetParcaliTahsilatiEklemeVeya_TahsilatGirisi = 34,
            BankaCekme = 70,
            BankaYatirma = 71,
            KrediKartiHarcama = 72,
            KasaDevir = 90,
            KendiCaridenNakitOdeme = 91
        }

        /// <summary>Bank slip types (BankaFisleri.Turu), as BankaFisi_Turu_SozelGetir.</summary>
        public enum BankaFisi_Turu
        {
            BelgeTahsilat = 2,
            BelgeOdeme = 4,
            VirmanGideri = 5,
            KrediKartiHarcamaOdemesi = 13,
            EldenNakitCekme = 70,
            EldenNakitYatirma = 71,
            Virman = 91
        }

        /// <summary>Bank movement types (BankaHareketleri.Turu) that other modules write.</summary>
        public enum BankaHareketTuru
        {
            KrediKartiHarcamaOdemesi = 13,
            CekTahsil = 30,
            CekTahsilEftBekleme = 31,
            SenetTahsil = 32,
            SenetTahsilBekleme = 33,
            VisaPosIlePos = 22,
            DekontHareketi = 80
        }

        /// <summary>Account slip types (CariHareketFisleri.Turu), as CariFisi_Turu_SozelGetir.</summary>
        public enum CariFisi_Turu
        {
            Pos = 2,
            EldenAlisFaturasi = 11
        }

        /// <summary>Invoice types (Belgeler.Turu), as Fatura_Turu_SozelGetir.</summary>
        public enum Belge_Turu
        {
            AlisFatura = 1,
            SarfFatura = 2,
            SatisFaturaIade = 3,
            Hizmet = 4,
            AlisFaturaIade = 6,
            GiderPusulasi = 7,
            SatisFatura = 8
        }

        /// <summary>Despatch types (MalzemeFisleri.Turu).</summary>
        public enum Irsaliye_Turu
        {
            AlisFaturasiIrsaliyesi = 1,
            SatisfaturasıIrsaliyesi = 8,
            AlisIrsaliyesi = 11,
            SarfIrsaliyesi = 25
        }

        /// <summary>Cheque and note slip types (CekSenetBordrolari.Turu).</summary>
        public enum CekSenetBordro_Turu
        {
            CekAlisBordrosu = 1,
            CekSatisBordrosu = 2,
            CekTeminatGirisBordrosu = 3,
            CekTeminatCikisBordrosu = 4,
            SenetAlindiBordrosu = 11,
            SenetVerildiBordrosu = 12,
            SenetTeminatGirisBordrosu = 13,
            SenetTeminatCikisBordrosu = 14
        }

        public enum CekSenetDurumu
        {
            Portfoyde = 0,
            Ciro = 1
        }

        public enum TahsilEdilenCekler
        {
            TahsilEdilecekCek = 1,
            KendiCekimiz = 2
        }

        public enum MuhasebeFisi_KaynakBelgeTuru
        {
            CekSenetBordrolari = 6
        }

        public class CekSenetHareketleri
        {
            /// <summary>Cheque and note movement types (CekSenetHareketleri.Tur) of cash vouchers.</summary>
            public enum CekSenetHareketTuru
            {
                SenetParcaliTahsilati = 34,
                Devir = 90
            }
        }

        /// <summary>Log modules (ModuleNo) of deletions.</summary>
        public enum LogTurleri
        {
            CariFisiSilme = Modul.Cari,
            FaturaSilindi = Modul.FaturaIrsaliye,
            KasaFisiSilindi = Modul.Kasa,
            CekSenetBordrosuSilindi = Modul.CekSenet,
            BankaFisSilindi = Modul.Banka,
            MuhasebeFisSilindi = Modul.Muhasebe,
            DekontSilindi = Modul.Dekont
        }

        /// <summary>Log modules (ModuleNo) of entries.</summary>
        public enum LogTur
        {
            CariGirisi = Modul.Cari,
            Fatuta = Modul.FaturaIrsaliye
        }

        /// <summary>Stock slip types (MalzemeFisleri.Turu), as MalzemeFisi_Turu_SozelGetir.</summary>
        public enum MalzemeFisleriTurleri
        {
            AmbarTransferi = 20
        }

        /// <summary>Log operations.</summary>
        public enum IslemIdleri
        {
            Ekleme = 1
        }

        /// <summary>Log modules of the system (the Modul numbers).</summary>
        public enum SistemModulId
        {
            Malzemeler = Modul.Malzeme
        }

        /// <summary>Log module of despatch notes.</summary>
        public enum hedef
        {
            MalzemeFisi = Modul.FaturaIrsaliye
        }

        /// <summary>Log operations of despatch notes.</summary>
        public enum LogIslemKayitTipleri
        {
            EKLEME = 1
        }

        /// <summary>E-despatch types (MalzemeFisleri.EirsaliyeTipi).</summary>
        public enum EIrsaliyeTipiTypes
        {
            SEVK = 0
        }

        /// <summary>Order fulfilment states (Siparisler.GerceklesmeDurumu), as the order lists name them.</summary>
        public enum SiparisGerceklesmeDurumTypes
        {
            GERCEKLESMEDI = 0,
            GERCEKLESTI = 1,
            KISMENGERCEKLESTI = 2
        }

        /// <summary>Item types (Malzeme.Turu).</summary>
        public enum MalzemeTurleri
        {
            Stok = 0
        }

        /// <summary>Cheque statuses (Cekler.Durumu); 1 as the note exit slip writes it for an endorsed note.</summary>
        public enum Cek_Durum
        {
            BordroluAlacakCeki = 1
        }

        /// <summary>
        /// Account movement types of cheque slips. The exit slip deletes under Cek the movement it
        /// writes as BorcCeki, so both are 62 (CariHareketTuru.ÇekKarşılığıCariAlacağı).
        /// </summary>
        public enum CariHareket_Turleri
        {
            Cek = 62,
            BorcCeki = 62
        }

        /// <summary>Cheque and note slip types (CekSenetBordrolari.Turu), as CekSenetBordro_Turu_SozelGetir.</summary>
        public enum CekSenet_Bordro_Turleri
        {
            Borc_CekCikisBordrosu = 2
        }

        /// <summary>Slip operation kinds (CekSenetBordrolari.IslemBordroTuru).</summary>
        public enum CekSenet_Bordro_IslemBordroTurleri
        {
            Normal = 0
        }

        /// <summary>Slip statuses (CekSenetBordrolari.Durumu).</summary>
        public enum CekSenet_HareketDurumu
        {
            YeniKayit = 0
        }

        /// <summary>Cheque kinds (Cekler.Tur): the exit slip's new own cheque is a debt cheque.</summary>
        public enum Cek_Senet_Kart_Turu
        {
            Cek = 2
        }

        /// <summary>Note slip types (CekSenetBordrolari.Turu), as CekSenetBordro_Turu_SozelGetir.</summary>
        public enum CekSenet_IslemTurleri
        {
            Musteri_Senedi_Giris = 11,
            Musteri_Senedi_Cikis = 12
        }

        /// <summary>Note numbering types: Tur + 22 for normal and Tur + 26 for hidden slips, as the exit slip counts them.</summary>
        public enum CekSenetSenet_IslemTurleri
        {
            DCek_Giris_Firma = 23,
            Giris_Musteri = 27
        }

        public enum DovizTuru
        {
            TL = 1
        }

        /// <summary>Slip statuses (CekSenetBordrolari.Durumu): account movements are written for open slips.</summary>
        public enum CekSenetBordro_Durumlari
        {
            Kapanmadi = 0
        }

        /// <summary>Log ProgramNo of the tables, as the cheque slips log it.</summary>
        public enum Tablo
        {
            CekSenetBordrolari = 1
        }
    }

    /// <summary>Log operations (ProgramNo) of the slips.</summary>
    public enum Islem
    {
        Ekle = 1
    }
}
