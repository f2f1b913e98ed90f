namespace Kutuphanem
{
    /// <summary>
    /// Cheque codes. The order of CekDurumType matters: callers compare statuses with &lt; and &gt;=.
    /// Values follow Erp.Cek_Durumu_SozelGetir and Erp.Cek_Turu_SozelGetir.
    /// </summary>
    public class Enums
    {
        public enum CekDurumType
        {
            Portföyde = 0,
            Ciro_Edildi = 1,
            Teminata_Verildi = 2,
            Tahsile_Verildi = 3,
            Karşılığı_Yok = 4,
            Tahsil_Edilemiyor = 5,
            Tahsil_Edildi = 8,
            İade_Edildi = 9,
            İade_Edilecek = 10,
            Borç_Çekindi = 11,
            Yurt_Dışı_Pörtföyde = 12
        }

        public enum CekTuruType
        {
            Müşteri = 1,
            Borç = 2
        }
    }

    /// <summary>
    /// System-wide members, imported with using static.
    /// </summary>
    public static class Sistem
    {
    }
}
