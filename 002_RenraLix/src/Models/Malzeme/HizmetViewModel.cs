/*
 * Read shape for a service item with identity, grouping and category texts, an active flag, stock,
 * VAT rate, several price forms and income and expense totals.
 */
namespace RenraLix.Models.Malzeme
{
    public class HizmetViewModel
    {
        public int Id { get; set; }
        public string Adi { get; set; }
        public string Kodu { get; set; }
        public string GrupKodu { get; set; }
        public string Kategori { get; set; }
        public string AltKategori { get; set; }
        public bool Aktif { get; set; }
        public decimal Stok { get; set; }
        /// <summary>
        /// Fiyat1 is typed object, unlike the decimal price fields, so readers must check it for
        /// null and its runtime type before doing arithmetic.
        /// </summary>
        public object Fiyat1 { get; set; }
        public decimal FiyatDinamikSatis { get; set; }
        public decimal FiyatDinamikSatisDahil { get; set; }
        public decimal KdvOran { get; set; }
        public string Turu { get; set; }
        public decimal Fiyat1Dahil { get; set; }
        public decimal GelirTutari { get; set; }
        public decimal GiderTutari { get; set; }
    }
}
