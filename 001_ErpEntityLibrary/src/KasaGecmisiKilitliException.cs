using System;

namespace ErpEntityLibrary
{
    /// <summary>
    /// Thrown by Erp_EntitiyEntities.SaveChanges when a cash voucher falls on or before its cash
    /// register's lock date (KasaKarti.KilitTarihi).
    /// </summary>
    public class KasaGecmisiKilitliException : Exception
    {
        public KasaGecmisiKilitliException()
            : base("Kasa geçmişi kilitli: bu tarihte kasa fişi eklenemez, değiştirilemez veya silinemez.")
        {
        }
    }
}
