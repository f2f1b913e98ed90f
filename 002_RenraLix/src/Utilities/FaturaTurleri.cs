/*
 * Declares two fixed code lists for invoices: ten invoice type codes as short constants, numbered
 * 1 to 10, and nine e-invoice types as an enum, numbered 0 to 8.
 */
namespace RenraLix.Utilities
{
    /// <summary>Invoice types (Belgeler.Turu), as Erp.Fatura_Turu_SozelGetir; const so they can be switch cases.</summary>
    public static class EN_FaturaTuru
    {
        public const short FT_ALIM_FATURASI = 1;
        public const short FT_MUSTAHSIL_ALIM_FATURASI = 2;
        public const short FT_TOPTAN_SATIS_IADE = 3;
        public const short FT_ALINAN_HIZMET_FATURASI = 4;
        public const short FT_ALINAN_SERBEST_MESLEK_MAKBUZU = 5;
        public const short FT_ALIM_IADE_FATURASI = 6;
        public const short FT_PERAKENDE_SATIS_FISI = 7;
        public const short FT_TOPTAN_SATIS = 8;
        public const short FT_VERILEN_HIZMET_FATURASI = 9;
        public const short FT_VERILEN_SERBEST_MESLEK_MAKBUZU = 10;
    }

    /// <summary>E-invoice types (Belgeler.EFaturaTipi).</summary>
    public enum FaturaTipi
    {
        /// <summary>
        /// Satis, at 0, is what an unset FaturaTipi field holds, and every member's explicit number
        /// must stay as it is if members are added or reordered.
        /// </summary>
        Satis = 0,
        Iade = 1,
        Tevfikat = 2,
        OzelMatrah = 3,
        Istisna = 4,
        IhracKayitli = 5,
        SGK = 6,
        Komisyonculuk = 7,
        Tevfikat_Iade = 8
    }
}
