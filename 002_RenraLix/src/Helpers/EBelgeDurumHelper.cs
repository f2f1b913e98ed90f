/*
 * Maps an e-document status code to one of three outcome values: pending, completed or failed. The
 * input is trimmed and matched exactly against fixed code lists, and any code not listed counts as
 * pending.
 */
namespace RenraLix.Helpers
{
    /// <summary>
    /// e-Fatura / e-Arşiv durum kodlarını başarı durumuna çeviren yardımcı.
    /// </summary>
    public static class EBelgeDurumHelper
    {
        // BasariDurumu:
        //  0 = İşlem halen sürüyor (Pending)
        //  1 = Başarılı (Tamamlandı)
        //  2 = Başarısız (Failed / Cancelled)
        public const int Bekliyor = 0;
        public const int Tamamlandi = 1;
        public const int Basarisiz = 2;

        public static int GetBasariDurumu(string durumKodu)
        {
            // A null code becomes an empty string, so it falls to the default case. Surrounding
            // spaces are removed, so " 1300 " is treated as "1300" and returns Tamamlandi.
            var kod = ((durumKodu ?? "").Trim());
            switch (kod)
            {
                // Only this exact code yields Tamamlandi.
                case "1300":
                    return Tamamlandi;

                // Halen sürüyor
                case "1000":
                case "1100":
                case "1200":
                case "1210":
                case "1220":
                    return Bekliyor;

                // Sonlandırıldı / Failed
                case "1110":
                case "1111":
                case "1120":
                case "1130":
                case "1131":
                case "1132":
                case "1133":
                case "1140":
                case "1141":
                case "1142":
                case "1143":
                case "1150":
                case "1160":
                case "1161":
                case "1162":
                case "1163":
                case "1170":
                case "1171":
                case "1172":
                case "1175":
                case "1176":
                case "1177":
                case "1180":
                case "1181":
                case "1182":
                case "1183":
                case "1190":
                case "1195":
                case "1215":
                case "1230":
                    return Basarisiz;

                // Unknown codes, including empty input, return Bekliyor rather than Basarisiz, so
                // callers keep treating the document as in progress.
                default:
                    return Bekliyor;
            }
        }
    }
}
