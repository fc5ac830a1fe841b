// Stand-in for Telerik Reporting (commercial, not served): renders a Report as a simple PDF 1.4 document
// (Helvetica, uncompressed text), one line per data row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace Telerik.Reporting.Processing
{
    /// <summary>
    /// Only the document bytes are carried here, unlike Telerik's result, which also reports the
    /// MIME type, extension and errors.
    /// </summary>
    public class RenderingResult
    {
        internal RenderingResult(byte[] documentBytes)
        {
            DocumentBytes = documentBytes;
        }

        public byte[] DocumentBytes { get; }
    }

    public class ReportProcessor
    {
        const int LinesPerPage = 60;

        public RenderingResult RenderReport(string format, IReportDocument reportDocument, Hashtable deviceInfo)
        {
            // Any format other than PDF throws here, unlike Telerik Reporting, which also renders
            // formats such as XLSX, DOCX and images; deviceInfo is never read in this stub.
            if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Rendering format " + format + " is not supported");
            Report report = reportDocument as Report;
            if (report == null)
                throw new ArgumentException("reportDocument is not a Report");
            report.OnNeedDataSource();
            // The PDF text comes only from DocumentName and the DataTable rows, one line per row,
            // so the report's own items and layout are not rendered as Telerik does.
            return new RenderingResult(WritePdf(GetLines(report)));
        }

        static List<string> GetLines(Report report)
        {
            List<string> lines = new List<string>();
            if (!string.IsNullOrEmpty(report.DocumentName))
            {
                lines.Add(report.DocumentName);
                lines.Add(string.Empty);
            }
            DataTable table = report.DataSource as DataTable;
            if (table == null)
                return lines;
            foreach (DataRow row in table.Rows)
            {
                List<string> cells = new List<string>();
                foreach (DataColumn col in table.Columns)
                {
                    object value = row[col];
                    string text = value is DateTime ? ((DateTime)value).ToString("dd-MM-yyyy", CultureInfo.InvariantCulture)
                        : Convert.ToString(value, CultureInfo.InvariantCulture);
                    cells.Add(col.ColumnName + ": " + text);
                }
                lines.Add(string.Join("  ", cells));
            }
            return lines;
        }

        static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '(' || c == ')')
                    sb.Append('\\').Append(c);
                else if (c < 32)
                    sb.Append(' ');
                else if (c > 255)
                    sb.Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        static byte[] WritePdf(List<string> lines)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            List<List<string>> pages = new List<List<string>>();
            for (int i = 0; i < lines.Count; i += LinesPerPage)
                pages.Add(lines.GetRange(i, Math.Min(LinesPerPage, lines.Count - i)));
            if (pages.Count == 0)
                pages.Add(new List<string>());

            // objects: 1 catalog, 2 pages, 3 font, then a page and its content stream for each page
            List<string> objects = new List<string>();
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages.Count; p++)
                kids.Append(4 + 2 * p).Append(" 0 R ");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids.ToString().Trim() + "] /Count " + pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int p = 0; p < pages.Count; p++)
            {
                StringBuilder content = new StringBuilder();
                content.Append("BT\n/F1 9 Tf\n11 TL\n40 800 Td\n");
                foreach (string line in pages[p])
                    content.Append("(").Append(Escape(line)).Append(") Tj T*\n");
                content.Append("ET\n");
                string stream = content.ToString();
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + latin1.GetByteCount(stream) + " >>\nstream\n" + stream + "endstream");
            }

            MemoryStream ms = new MemoryStream();
            List<long> offsets = new List<long>();
            Action<string> write = s => { byte[] b = latin1.GetBytes(s); ms.Write(b, 0, b.Length); };
            write("%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(ms.Position);
                write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = ms.Position;
            StringBuilder sbx = new StringBuilder();
            sbx.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (long off in offsets)
                sbx.Append(off.ToString("D10")).Append(" 00000 n \n");
            sbx.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            write(sbx.ToString());
            return ms.ToArray();
        }
    }
}
