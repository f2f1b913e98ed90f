// Stand-in for DevExpress XtraReports, a report renderer that is not served. It keeps the layout
// bytes it is loaded from without interpreting them, and exports the bound data (the DataMember
// table, or every table of the DataSource) as a real PDF through PDFsharp. Bands, controls, subreports
// and calculated fields (and cross tabs) are the empty shells the callers walk, as no layout is read.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport : IDisposable
    {
        static XtraReport()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        public object DataSource { get; set; }
        public string DataMember { get; set; }

        /// <summary>Calculated fields and bands of the layout; the stand-in reads none from the layout bytes.</summary>
        public List<CalculatedField> CalculatedFields { get; } = new List<CalculatedField>();
        /// <summary>
        /// Bands and CalculatedFields are plain lists in this stub, where DevExpress gives a
        /// BandCollection and a CalculatedFieldCollection.
        /// </summary>
        public List<Band> Bands { get; } = new List<Band>();

        /// <summary>The layout the report was loaded from, kept as it came.</summary>
        public byte[] Layout { get; private set; }

        /// <summary>
        /// The loadState argument is ignored here and in FromFile, whereas DevExpress acts on it
        /// when loading a report.
        /// </summary>
        public static XtraReport FromStream(Stream stream, bool loadState)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return new XtraReport { Layout = copy.ToArray() };
            }
        }

        public static XtraReport FromFile(string path, bool loadState)
        {
            return new XtraReport { Layout = File.ReadAllBytes(path) };
        }

        public void ExportToPdf(Stream stream)
        {
            var document = new PdfDocument();
            var writer = new PdfTextWriter(document);
            foreach (var table in Tables())
            {
                writer.Line(table.TableName, true);
                foreach (DataRow row in table.Rows)
                    writer.Line(string.Join("  ", table.Columns.Cast<DataColumn>()
                        .Where(c => row[c] != DBNull.Value && !(row[c] is byte[]))
                        .Select(c => c.ColumnName + ": " + Convert.ToString(row[c]))), false);
            }
            if (document.PageCount == 0)
                document.AddPage();
            document.Save(stream, false);
        }

        private IEnumerable<DataTable> Tables()
        {
            var set = DataSource as DataSet;
            var single = DataSource as DataTable;
            if (set != null && !string.IsNullOrEmpty(DataMember) && set.Tables.Contains(DataMember))
                return new[] { set.Tables[DataMember] }.Concat(set.Tables.Cast<DataTable>().Where(t => t.TableName != DataMember));
            if (set != null)
                return set.Tables.Cast<DataTable>();
            return single != null ? new[] { single } : new DataTable[0];
        }

        /// <summary>
        /// Dispose does nothing in this stub, while DevExpress's XtraReport is a component whose
        /// Dispose releases its resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>Every family is written in Debian's DejaVu Sans (fonts-dejavu-core), which has the Turkish letters.</summary>
        private sealed class DejaVuFontResolver : IFontResolver
        {
            private const string Folder = "/usr/share/fonts/truetype/dejavu/";

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes(Folder + faceName + ".ttf");
            }
        }

        /// <summary>Writes lines of text down A4 pages, wrapping long lines and adding pages.</summary>
        private sealed class PdfTextWriter
        {
            private const double Margin = 40;
            private readonly PdfDocument document;
            private readonly XFont font = new XFont("DejaVu Sans", 8);
            private readonly XFont bold = new XFont("DejaVu Sans", 10, XFontStyleEx.Bold);
            private XGraphics graphics;
            private PdfPage page;
            private double y;

            internal PdfTextWriter(PdfDocument document)
            {
                this.document = document;
            }

            internal void Line(string text, bool title)
            {
                var f = title ? bold : font;
                foreach (var part in Wrap(text ?? string.Empty, f))
                {
                    double height = f.GetHeight() + 2;
                    if (graphics == null || y + height > page.Height.Point - Margin)
                        NewPage();
                    graphics.DrawString(part, f, XBrushes.Black, new XPoint(Margin, y + f.GetHeight()));
                    y += height;
                }
            }

            private void NewPage()
            {
                graphics?.Dispose();
                page = document.AddPage();
                graphics = XGraphics.FromPdfPage(page);
                y = Margin;
            }

            private IEnumerable<string> Wrap(string text, XFont f)
            {
                double width = (page?.Width.Point ?? 595) - 2 * Margin;
                var current = string.Empty;
                foreach (var word in text.Split(' '))
                {
                    var candidate = current.Length == 0 ? word : current + " " + word;
                    if (current.Length > 0 && Measure(candidate, f) > width)
                    {
                        yield return current;
                        current = word;
                    }
                    else
                    {
                        current = candidate;
                    }
                }
                yield return current;
            }

            private double Measure(string text, XFont f)
            {
                if (graphics == null)
                    NewPage();
                return graphics.MeasureString(text, f).Width;
            }
        }
    }

    public class CalculatedField
    {
        public string Name { get; set; }
    }

    public class XRControl
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public XRControlCollection Controls { get; } = new XRControlCollection();
    }

    public class XRControlCollection : List<XRControl>
    {
    }

    public class Band : XRControl
    {
    }

    public class XRSubreport : XRControl
    {
        public string ReportSourceUrl { get; set; }
        public XtraReport ReportSource { get; set; }
    }
}

namespace DevExpress.XtraReports.UI.CrossTab
{
    public class XRCrossTab : XRControl
    {
        public List<CrossTabDataField> DataFields { get; } = new List<CrossTabDataField>();
    }

    public class CrossTabDataField
    {
        public string FieldName { get; set; }
    }
}
