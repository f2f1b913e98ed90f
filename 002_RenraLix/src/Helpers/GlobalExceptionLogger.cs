/*
 * Builds a multi-line text report for an unhandled Web API exception and writes it to Serilog as a
 * single error event. The report covers request details, headers, the exception, up to five inner
 * exceptions and the stack trace. Header values pass through IsSensitiveHeader, which masks them
 * by name.
 */
using System;
using System.Text;
using System.Web.Http.ExceptionHandling;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Tüm API kontrollerinden fırlatılan ve yakalanmayan hataları merkezi olarak loglar.
    /// </summary>
    public class GlobalExceptionLogger : ExceptionLogger
    {
        public override void Log(ExceptionLoggerContext context)
        {
            var request = context.Request;
            var exception = context.Exception;

            var sb = new StringBuilder();
            sb.AppendLine("=== UNHANDLED API EXCEPTION ===");
            sb.AppendLine($"Zaman        : {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            sb.AppendLine($"Metod        : {request?.Method?.Method}");
            sb.AppendLine($"URL          : {request?.RequestUri?.AbsoluteUri}");

            // Authorization header'ı loglamıyoruz; hassas header'ların değeri gizlenir, diğerleri loglanır
            if (request?.Headers != null)
            {
                // Only the presence of Authorization is recorded, never its value.
                if (request.Headers.Contains("Authorization"))
                    sb.AppendLine($"Authorization: (mevcut)");

                foreach (var header in request.Headers)
                {
                    // The name comparison ignores case, so "authorization" is skipped here too and
                    // never reaches the masking check.
                    if (!string.Equals(header.Key, "Authorization", StringComparison.OrdinalIgnoreCase))
                        sb.AppendLine($"Header [{header.Key}]: {(IsSensitiveHeader(header.Key) ? "(gizli)" : string.Join(", ", header.Value))}");
                }
            }

            sb.AppendLine($"Hata Mesajı  : {exception?.Message}");
            sb.AppendLine($"Hata Tipi    : {exception?.GetType()?.FullName}");

            var inner = exception?.InnerException;
            int depth = 1;
            // Depth caps the walk at five levels; with a chain of seven inner exceptions, only
            // levels 1 to 5 are written.
            while (inner != null && depth <= 5)
            {
                sb.AppendLine($"InnerException [{depth}]: {inner.Message}");
                sb.AppendLine($"InnerException [{depth}] Tip: {inner.GetType().FullName}");
                inner = inner.InnerException;
                depth++;
            }

            sb.AppendLine($"Stack Trace  :\n{exception?.StackTrace}");
            sb.AppendLine("================================");

            // The report goes in as a template property, so braces inside exception text are not
            // read as message-template holes.
            Serilog.Log.Error("{ErrorDetails}", sb.ToString());
        }

        private static bool IsSensitiveHeader(string name)
        {
            // A null name becomes empty and matches nothing. Matching is by substring after
            // lowercasing, so "X-Api-Key" is masked through "key".
            var n = (name ?? string.Empty).ToLowerInvariant();
            return n.Contains("cookie") || n.Contains("auth") || n.Contains("token") || n.Contains("key")
                || n.Contains("secret") || n.Contains("session") || n.Contains("password");
        }
    }
}
