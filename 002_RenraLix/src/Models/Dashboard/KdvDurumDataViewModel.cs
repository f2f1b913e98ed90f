namespace RenraLix.Models.Dashboard
{
    /// <summary>
    /// Plain carrier for the VAT position figures; every amount is a non-nullable decimal, so a
    /// figure the producer never sets serializes as zero rather than null.
    /// </summary>
    public class KdvDurumDataViewModel
    {
        // Gelen E-Fatura
        public decimal GelenEfaturaMatrah { get; set; }
        public decimal GelenEfaturaIndirilecekKdv { get; set; }

        // Satış E-Fatura / Fatura
        public decimal SatisFaturaMatrah { get; set; }
        public decimal SatisFaturaHesaplananKdv { get; set; }

        // Alım Gider Pusulası
        public decimal AlimGiderMatrah { get; set; }
        public decimal AlimGiderIndirilecekKdv { get; set; }

        // İthalde İndirilecek KDV
        public decimal IthaldeIndirilecekKdv { get; set; }

        // Devreden KDV
        public decimal DevredenIndirilecekKdv { get; set; }

        // Dekontlardaki KDV
        public decimal DekontIndirilecekKdv { get; set; }

        // İndirilecek KDV Maksimum
        public decimal IndirilecekMax { get; set; }

        // İndirilecek KDV Toplam
        public decimal IndirilecekToplam { get; set; }

        // KDV Durumu
        public decimal KdvDurumu { get; set; }
    }
}
