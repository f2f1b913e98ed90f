using System;
namespace RenraLix.Models.Tahsilat
{
    /// <summary>
    /// Tahsilat makbuzu görünüm modeli.
    /// </summary>
    public class TahsilatMakbuzuViewModel
    {
        /// <summary>Makbuz numarası.</summary>
        public string No { get; set; }

        /// <summary>Kayıt tarihi.</summary>
        public DateTime KayitTarihi { get; set; }

        /// <summary>Cari hesap adı.</summary>
        public string CariAdi { get; set; }

        /// <summary>Hareket türü sözel karşılığı.</summary>
        public string TuruSozel { get; set; }

        /// <summary>Tahsilat/tediye tutarı.</summary>
        public decimal Tutar { get; set; }

        /// <summary>Tutar yazıyla.</summary>
        public string TutarYaziile { get; set; }
    }
}
