// Stand-in for SelectPdf's HtmlToPdf converter (no registry serves the library). A renderer is not rebuilt here: the
// converter keeps the HTML's text (tags dropped, entities decoded) and PdfDocument writes it as plain PDF pages.
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;

namespace SelectPdf
{
    public enum PdfPageSize { A4, Letter }

    public enum PdfPageOrientation { Portrait, Landscape }

    public enum HtmlToPdfPageFitMode { NoAdjustment, AutoFit }

    public enum PdfTextHorizontalAlign { Left, Center, Right }

    public enum PdfTextVerticalAlign { Top, Middle, Bottom }

    public static class GlobalProperties
    {
        public static string LicenseKey { get; set; }
    }

    public class PdfDocumentInformation
    {
        public string Title { get; set; }
        public string Author { get; set; }
    }

    public class HtmlToPdfOptions
    {
        public PdfPageSize PdfPageSize { get; set; } = PdfPageSize.A4;
        public PdfPageOrientation PdfPageOrientation { get; set; } = PdfPageOrientation.Portrait;
        public int WebPageWidth { get; set; } = 1024;
        public int WebPageHeight { get; set; }
        public int MarginLeft { get; set; }
        public int MarginRight { get; set; }
        public bool JavaScriptEnabled { get; set; } = true;
        public bool DisplayHeader { get; set; }
        public bool DisplayFooter { get; set; }
        public PdfDocumentInformation PdfDocumentInformation { get; } = new PdfDocumentInformation();
    }

    public abstract class PdfSectionElement
    {
        internal abstract string Text { get; }
    }

    public class PdfHtmlSection : PdfSectionElement
    {
        private readonly string _html;

        public PdfHtmlSection(string html, string baseUrl)
        {
            _html = html;
        }

        public HtmlToPdfPageFitMode AutoFitHeight { get; set; }

        internal override string Text => string.Join(" ", HtmlToPdf.TextLines(_html));
    }

    public class PdfTextSection : PdfSectionElement
    {
        private readonly string _text;

        public PdfTextSection(float x, float y, string text, Font font)
        {
            _text = text;
        }

        public PdfTextHorizontalAlign HorizontalAlign { get; set; }
        public PdfTextVerticalAlign VerticalAlign { get; set; }
        public Color ForeColor { get; set; }

        internal override string Text => _text;
    }

    /// <summary>
    /// The header or footer band: its sections' texts on the pages it is displayed on.
    /// </summary>
    public class PdfPageSection
    {
        internal readonly List<PdfSectionElement> Elements = new List<PdfSectionElement>();

        public float Height { get; set; }
        public bool DisplayOnFirstPage { get; set; } = true;
        public bool DisplayOnOddPages { get; set; } = true;
        public bool DisplayOnEvenPages { get; set; } = true;

        public void Add(PdfSectionElement element) => Elements.Add(element);

        internal bool ShowsOn(int pageNumber) =>
            pageNumber == 1 ? DisplayOnFirstPage : pageNumber % 2 == 1 ? DisplayOnOddPages : DisplayOnEvenPages;
    }

    public class HtmlToPdf
    {
        public HtmlToPdfOptions Options { get; } = new HtmlToPdfOptions();
        public PdfPageSection Header { get; } = new PdfPageSection();
        public PdfPageSection Footer { get; } = new PdfPageSection();

        public PdfDocument ConvertHtmlString(string htmlString) => ConvertHtmlString(htmlString, null);

        public PdfDocument ConvertHtmlString(string htmlString, string baseUrl) =>
            new PdfDocument(TextLines(htmlString), Options, Options.DisplayHeader ? Header : null, Options.DisplayFooter ? Footer : null);

        /// <summary>
        /// The HTML's text, one entry per block (paragraph, row, heading, list item, line break).
        /// </summary>
        internal static List<string> TextLines(string html)
        {
            string text = Regex.Replace(html ?? string.Empty, @"<(head|script|style)\b.*?</\1\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|tr|h[1-6]|li|table|ul|ol|section|header|footer)\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</t[dh]\s*>", " ", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty));
            var lines = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                string trimmed = Regex.Replace(line, @"\s+", " ").Trim();
                if (trimmed.Length > 0)
                    lines.Add(trimmed);
            }
            return lines;
        }
    }
}
