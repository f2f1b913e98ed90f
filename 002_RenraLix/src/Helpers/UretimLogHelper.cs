/*
 * Formats production-process errors and warnings and sends them to Serilog's static logger.
 * LogError builds a multi-line block with a timestamp, source and message, and when an exception
 * is given it adds the flattened exception chain from GetExceptionDetail and the outer stack
 * trace. LogWarning sends a one-line templated warning instead. Both methods swallow any exception
 * raised while logging, so callers never see a logging failure.
 */
using System;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Üretim sürecine özel loglama yardımcı sınıfı.
    /// Serilog üzerinden kaydeder.
    /// </summary>
    public static class UretimLogHelper
    {
        public static void LogError(string kaynak, string mesaj, Exception ex = null)
        {
            try
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine("=== URETIM HATA ===");
                // Uses local time, not UTC, formatted to the second.
                sb.AppendLine("Zaman  : " + string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now));
                // A null source falls back to "Uretim" and a null message to an empty string, so
                // the block always has every header line.
                sb.AppendLine("Kaynak : " + (kaynak ?? "Uretim"));
                sb.AppendLine("Mesaj  : " + (mesaj ?? string.Empty));

                if (ex != null)
                {
                    sb.AppendLine("Detay  :");
                    sb.AppendLine(GetExceptionDetail(ex));
                    // Only the outermost exception's stack trace is appended; inner exceptions
                    // contribute just their type and message.
                    if (!string.IsNullOrWhiteSpace(ex.StackTrace))
                        sb.AppendLine("Stack  :\n" + ex.StackTrace);
                }

                sb.AppendLine("===================");

                // Serilog: yapısal log olarak kaydet
                if (ex != null)
                    Serilog.Log.Error(ex, "{UretimLog}", sb.ToString());
                else
                    Serilog.Log.Error("{UretimLog}", sb.ToString());
            }
            catch { /* loglama asla exception fırlatmamalı */ }
        }

        public static void LogWarning(string kaynak, string mesaj)
        {
            try
            {
                // Source and message are passed as template properties rather than concatenated,
                // so Serilog stores them as separate structured fields.
                Serilog.Log.Warning("[Uretim/{Kaynak}] {Mesaj}", kaynak ?? "Uretim", mesaj ?? string.Empty);
            }
            catch { }
        }

        /// <summary>
        /// Exception zincirini (InnerException dahil) okunabilir string'e çevirir.
        /// Özellikle EntityValidationErrors gibi inner hatalar burada açılır.
        /// </summary>
        public static string GetExceptionDetail(Exception ex)
        {
            if (ex == null) return string.Empty;
            var sb = new System.Text.StringBuilder();
            int depth = 0;
            Exception cur = ex;
            // The depth cap bounds the output: a chain of 12 nested exceptions prints levels 0
            // through 9 only.
            while (cur != null && depth < 10)
            {
                sb.AppendLine(string.Format("[{0}] {1}: {2}", depth, cur.GetType().FullName, cur.Message));

                // Entity Framework doğrulama hataları
                if (cur is System.Data.Entity.Validation.DbEntityValidationException dbEx)
                {
                    foreach (var eve in dbEx.EntityValidationErrors)
                    {
                        // A missing entry or entity falls back to the name "Entity".
                        string entityName = eve.Entry?.Entity?.GetType().Name ?? "Entity";
                        foreach (var ve in eve.ValidationErrors)
                            sb.AppendLine("      Validasyon → " + entityName + "." + ve.PropertyName + ": " + ve.ErrorMessage);
                    }
                }
                // INSERT hatalarında hangi entity tipinin eklendiğini göster
                else if (cur.Message != null &&
                         (cur.Message.IndexOf("INSERT", StringComparison.OrdinalIgnoreCase) >= 0 ||
                          cur.Message.IndexOf("Cannot insert duplicate", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    // With no inner exception, the type name after the colon is empty.
                    sb.AppendLine("      ► INSERT/Duplicate hatası — InnerException: " + cur.InnerException?.GetType().FullName);
                }

                cur = cur.InnerException;
                depth++;
            }
            // TrimEnd drops the last newline, so LogError's AppendLine does not leave a blank
            // line.
            return sb.ToString().TrimEnd();
        }
    }
}
