// Stand-in for NReco.PdfGenerator (not served), which wraps wkhtmltopdf: this converter hands the
// HTML on to Debian's wkhtmltopdf and returns the PDF it writes.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        /// <summary>Folder for the HTML and PDF files of a conversion; the system temp folder when unset.</summary>
        public string TempFilesPath { get; set; }

        public byte[] GeneratePdf(string htmlContent)
        {
            string folder = string.IsNullOrEmpty(TempFilesPath) ? Path.GetTempPath() : TempFilesPath;
            Directory.CreateDirectory(folder);
            string name = Path.Combine(folder, "pdf-" + Guid.NewGuid().ToString("N"));
            string html = name + ".html", pdf = name + ".pdf";
            File.WriteAllText(html, htmlContent, new UTF8Encoding(false));
            try
            {
                var start = new ProcessStartInfo("wkhtmltopdf", "-q --encoding utf-8 \"" + html + "\" \"" + pdf + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true
                };
                start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
                using (var process = Process.Start(start))
                {
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (!File.Exists(pdf))
                        throw new InvalidOperationException("wkhtmltopdf: " + error);
                }
                return File.ReadAllBytes(pdf);
            }
            finally
            {
                File.Delete(html);
                File.Delete(pdf);
            }
        }
    }
}
