/*
 * Groups candidate serial records per material. Each OperasyonSeriAdayViewModel holds one
 * material's id, code and name plus a list of serial rows, each with three serial fields and an
 * optional date.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Models.Uretim
{
    /// <summary>
    /// Operasyon tüketim listesinde yer alan hammaddelerden seçili
    /// seriNo/tarih bilgisiyle eşleşen serilerin önerisi (FIFO/LIFO/FEFO'ya göre).
    /// </summary>
    public class OperasyonSeriAdayViewModel
    {
        public int MalzemeId { get; set; }
        public string MalzemeKodu { get; set; }
        public string MalzemeAdi { get; set; }
        public List<OperasyonSeriItemViewModel> Seriler { get; set; }
    }

    public class OperasyonSeriItemViewModel
    {
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string SeriNo { get; set; }
        public string SeriNo2 { get; set; }
        public string SeriNo3 { get; set; }
        public string Adi { get; set; }
        /// <summary>
        /// Tarih is nullable, so rows without a date carry null.
        /// </summary>
        public DateTime? Tarih { get; set; }
    }
}
