using System;

namespace Kutuphanem
{
    /// <summary>
    /// Text helpers.
    /// </summary>
    public static class stringislem
    {
        /// <summary>
        /// The leftmost uzunluk characters; a shorter text is returned whole, null gives "".
        /// </summary>
        public static string Soldan(string yazi, int uzunluk)
        {
            if (string.IsNullOrEmpty(yazi) || uzunluk <= 0)
                return string.Empty;
            return yazi.Length <= uzunluk ? yazi : yazi.Substring(0, uzunluk);
        }

        private static readonly string[] Birler = { "", "Bir", "İki", "Üç", "Dört", "Beş", "Altı", "Yedi", "Sekiz", "Dokuz" };
        private static readonly string[] Onlar = { "", "On", "Yirmi", "Otuz", "Kırk", "Elli", "Altmış", "Yetmiş", "Seksen", "Doksan" };
        private static readonly string[] Basamaklar = { "", "Bin", "Milyon", "Milyar", "Trilyon", "Katrilyon" };

        /// <summary>
        /// The amount in Turkish words: the whole part in lira, then the kuruş when there are any,
        /// e.g. 1234.50 gives "BinİkiYüzOtuzDört TL Elli Kr".
        /// </summary>
        public static string YaziyaCevirYeni(decimal tutar)
        {
            bool eksi = tutar < 0;
            tutar = Math.Round(Math.Abs(tutar), 2, MidpointRounding.AwayFromZero);
            long lira = (long)decimal.Truncate(tutar);
            int kurus = (int)((tutar - lira) * 100);

            string yazi = (lira == 0 ? "Sıfır" : SayiYaz(lira)) + " TL";
            if (kurus > 0)
                yazi += " " + SayiYaz(kurus) + " Kr";
            return eksi ? "Eksi " + yazi : yazi;
        }

        private static string SayiYaz(long sayi)
        {
            string sonuc = string.Empty;
            for (int basamak = 0; sayi > 0; basamak++, sayi /= 1000)
            {
                int grup = (int)(sayi % 1000);
                if (grup == 0)
                    continue;
                // "Bin" stands alone for one thousand, not "BirBin".
                string grupYazi = basamak == 1 && grup == 1 ? string.Empty : UcBasamak(grup);
                sonuc = grupYazi + Basamaklar[basamak] + sonuc;
            }
            return sonuc;
        }

        private static string UcBasamak(int sayi)
        {
            int yuz = sayi / 100, on = sayi / 10 % 10, bir = sayi % 10;
            string yuzYazi = yuz == 0 ? string.Empty : (yuz == 1 ? string.Empty : Birler[yuz]) + "Yüz";
            return yuzYazi + Onlar[on] + Birler[bir];
        }
    }
}
