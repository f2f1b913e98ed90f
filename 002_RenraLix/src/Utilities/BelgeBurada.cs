namespace RenraLix.Utilities
{
    /// <summary>
    /// Document codes, imported with using static; the enums stand beside it in the namespace so
    /// that callers without that using reach them too.
    /// </summary>
    public static class BelgeBurada
    {
    }

    /// <summary>Document types (Belgeler.Turu / MalzemeFisleri.Turu codes).</summary>
    public enum BelgeTurleri
    {
        AlişFaturasi = 1,
        IadeFaturaGelen = 3,
        IadeFaturaGiden = 6,
        SatisFaturasi = 8,
        AlisIrsaliyesi = 11,
        SatisIrsaliyesi = 18,
        Sevkiyat = 20
    }

    /// <summary>Account card types (Cari.Turu).</summary>
    public enum CariTurleri
    {
        Cari = 0
    }

    /// <summary>E-document scenarios (Belgeler.EfaturaSenaryo).</summary>
    public enum FaturaIrsaliyeTipi
    {
        Earsivfatura = 0,
        Temelfatura = 1
    }

    /// <summary>The module that wrote a movement (HareketModul), as in Erp.HareketModul.</summary>
    public enum Moduller
    {
        CariHareketFisi = 2,
        CariHareket = 3,
        KasaFisi = 4,
        BankaHareket = 7
    }
}
