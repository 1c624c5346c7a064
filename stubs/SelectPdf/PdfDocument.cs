// Stand-in for SelectPdf's PdfDocument: writes the converted text as a plain PDF (Helvetica, wrapped lines, pages
// of the chosen size), the header and footer texts with {page_number}/{total_pages} filled, and the title and author.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SelectPdf
{
    public class PdfDocument
    {
        private const float FontSize = 10, Leading = 13, Margin = 40;

        private readonly List<string> _lines;
        private readonly HtmlToPdfOptions _options;
        private readonly PdfPageSection _header, _footer;

        internal PdfDocument(List<string> lines, HtmlToPdfOptions options, PdfPageSection header, PdfPageSection footer)
        {
            _lines = lines;
            _options = options;
            _header = header;
            _footer = footer;
        }

        public void Save(Stream stream)
        {
            float width = _options.PdfPageSize == PdfPageSize.Letter ? 612 : 595;
            float height = _options.PdfPageSize == PdfPageSize.Letter ? 792 : 842;
            if (_options.PdfPageOrientation == PdfPageOrientation.Landscape)
                (width, height) = (height, width);

            float top = height - Margin - (_header?.Height ?? 0), bottom = Margin + (_footer?.Height ?? 0);
            int perPage = (int)((top - bottom) / Leading);
            int perLine = (int)((width - 2 * Margin) / (FontSize * 0.5f));
            List<string> wrapped = _lines.SelectMany(l => Wrap(l, perLine)).ToList();
            var pages = new List<List<string>>();
            for (int i = 0; i < wrapped.Count || pages.Count == 0; i += perPage)
                pages.Add(wrapped.Skip(i).Take(perPage).ToList());

            // Objects: 1 catalog, 2 pages, 3 font, 4 info, then a page and its content per page.
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((_, i) => $"{5 + 2 * i} 0 R")) + $"] /Count {pages.Count} >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Title ({Escape(_options.PdfDocumentInformation.Title)}) /Author ({Escape(_options.PdfDocumentInformation.Author)}) >>",
            };
            for (int p = 0; p < pages.Count; p++)
            {
                var content = new StringBuilder();
                float y = top;
                foreach (string line in pages[p])
                {
                    y -= Leading;
                    content.Append(TextAt(Margin, y, line));
                }
                string tokens(string s) => s.Replace("{page_number}", (p + 1).ToString(CultureInfo.InvariantCulture))
                    .Replace("{total_pages}", pages.Count.ToString(CultureInfo.InvariantCulture));
                if (_header != null && _header.ShowsOn(p + 1))
                    foreach (var element in _header.Elements)
                        content.Append(TextAt(Margin, height - Margin, tokens(element.Text)));
                if (_footer != null && _footer.ShowsOn(p + 1))
                    foreach (var element in _footer.Elements)
                        content.Append(TextAt(Margin, Margin, tokens(element.Text)));
                objects.Add(FormattableString.Invariant($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {width} {height}] /Resources << /Font << /F1 3 0 R >> >> /Contents {6 + 2 * p} 0 R >>"));
                string body = content.ToString();
                objects.Add($"<< /Length {Encoding.Latin1.GetByteCount(body)} >>\nstream\n{body}endstream");
            }

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R /Info 4 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            byte[] bytes = Encoding.Latin1.GetBytes(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Close()
        {
        }

        private static IEnumerable<string> Wrap(string line, int perLine)
        {
            while (line.Length > perLine)
            {
                int cut = line.LastIndexOf(' ', perLine);
                if (cut <= 0)
                    cut = perLine;
                yield return line.Substring(0, cut);
                line = line.Substring(cut).TrimStart();
            }
            yield return line;
        }

        private static string TextAt(float x, float y, string text) =>
            FormattableString.Invariant($"BT /F1 {FontSize} Tf {x} {y} Td ({Escape(text)}) Tj ET\n");

        // Latin-1 text as a PDF literal string; other characters become '?'.
        private static string Escape(string text) =>
            new string((text ?? string.Empty).Select(c => c > 255 ? '?' : c).ToArray())
                .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    }
}
