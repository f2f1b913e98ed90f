namespace ErpEntityLibrary
{
    public partial class Cari
    {
        /// <summary>Account movement types (CariHareketleri.Turu); an invoice's is Satis + its type.</summary>
        public enum CariHareketTuru
        {
            KasaTahsilat = 1,
            KasaOdeme = 10,
            Satis = 20
        }
    }
}
