/*
 * Turns a markdown security assessment into a branded HTML page and then an A4 PDF. RenderPdf sets
 * up the converter's page, metadata, header and footer, then converts the string from BuildHtml.
 * BuildHtml picks the cover wording by whether the request is customer level, and it renders the
 * body through MarkdownToHtml. It then restyles severity cells as coloured badges. MarkdownToHtml
 * strips an outer code fence, parses with a pipeline that has raw HTML disabled, and flattens
 * images to their text. All shared state is static and read-only.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using Markdig;
using Markdig.Extensions.EmphasisExtras;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;
using SelectPdf;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis;

public static class SecurityPostureReportRenderer
{
    /// <summary>
    /// With raw HTML disabled, tags in the markdown are not passed through into the page. Pipe
    /// tables produce the td cells that SeverityCell rewrites.
    /// </summary>
    private static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder()
        .DisableHtml().UsePipeTables().UseEmphasisExtras(EmphasisExtraOptions.Default).UseListExtras().Build();

    /// <summary>
    /// Matches a cell that holds only a severity word, bold or not, such as
    /// "&lt;td&gt;&lt;strong&gt;high&lt;/strong&gt;&lt;/td&gt;". Group 1 captures the word in
    /// whatever case it was written.
    /// </summary>
    private static readonly Regex SeverityCell = new(
        "<td>\\s*(?:<strong>)?\\s*(Critical|High|Medium|Low)\\s*(?:</strong>)?\\s*</td>",
        RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// The sev-critical, sev-high, sev-medium and sev-low classes must match the lowercase labels
    /// that BuildHtml builds from SeverityCell matches.
    /// </summary>
    private const string Css =
        "\r\nbody { font-family: Arial, Helvetica, sans-serif; color: #1f2937; font-size: 13px; line-height: 1.5; margin: 0; }\r\n.cover { page-break-after: always; }\r\n.cover-band { background: #0b2447; color: #fff; padding: 70px 60px 50px 60px; }\r\n.brand { font-weight: bold; font-size: 15px; letter-spacing: 1px; }\r\n.brand-sub { font-size: 11px; color: #cbd5e1; margin-bottom: 70px; }\r\n.cover-band h1 { font-size: 38px; margin: 0 0 12px 0; color: #fff; border: none; }\r\n.cover-subject { font-size: 22px; margin-bottom: 14px; }\r\n.cover-line { font-size: 14px; margin-bottom: 18px; }\r\n.cover-tag { font-size: 13px; font-style: italic; color: #e2e8f0; }\r\n.cover-accent { height: 8px; background: #19a7a0; }\r\n.cover-meta { margin: 420px 60px 0 60px; border-collapse: collapse; width: 60%; }\r\n.cover-meta td, .cover-meta tr:nth-child(even) td { padding: 6px 0; border: none; border-bottom: 1px solid #e5e7eb; background: none; font-size: 12px; }\r\n.cover-meta td:first-child { color: #6b7280; width: 35%; }\r\n.content { padding: 10px 60px 20px 60px; }\r\nh2 { color: #0b2447; font-size: 22px; margin: 28px 0 10px 0; page-break-after: avoid; }\r\nh3 { color: #0b2447; font-size: 16px; margin: 18px 0 8px 0; page-break-after: avoid; }\r\nh4 { color: #19a7a0; font-size: 14px; margin: 14px 0 6px 0; }\r\np { margin: 0 0 10px 0; text-align: justify; }\r\nul, ol { margin: 0 0 10px 0; padding-left: 22px; }\r\nli { margin-bottom: 4px; }\r\ntable { border-collapse: collapse; width: 100%; margin: 8px 0 16px 0; page-break-inside: auto; }\r\ntr { page-break-inside: avoid; }\r\nth { background: #0b2447; color: #fff; text-align: left; padding: 7px 8px; font-size: 12px; }\r\ntd { border: 1px solid #d1d5db; padding: 6px 8px; vertical-align: top; font-size: 12px; }\r\ntr:nth-child(even) td { background: #f8fafc; }\r\n.sev { display: inline-block; padding: 1px 8px; border-radius: 3px; color: #fff; font-weight: bold; font-size: 11px; }\r\n.sev-critical { background: #991b1b; }\r\n.sev-high { background: #dc2626; }\r\n.sev-medium { background: #d97706; }\r\n.sev-low { background: #16a34a; }\r\nblockquote { border-left: 4px solid #19a7a0; background: #f0fdfa; margin: 10px 0; padding: 8px 14px; }\r\n";

    /// <summary>
    /// The cover sits in a div that forces a page break after it, so the converted markdown always
    /// starts on a new page.
    /// </summary>
    public static string BuildHtml(SecurityPostureAnalysisRequest request, string markdown, DateTime reportDate)
    {
        var title = request.IsCustomerLevel ? "Security Posture Report" : "Security Portfolio Summary";
        var subject = request.IsCustomerLevel ? request.CustomerName : "All customers";
        // These fixed strings already contain HTML entities and are inserted as is. Only
        // customer-supplied values go through Encode.
        var scope = request.IsCustomerLevel ? "Microsoft 365, Entra ID &amp; Endpoint Posture Assessment" : "Portfolio-wide Microsoft 365, Entra ID &amp; Endpoint Posture";
        var classification = request.IsCustomerLevel ? "Confidential &mdash; for client use only" : "Internal &mdash; Sytera use only";

        // The regex runs over the rendered HTML. For example, a cell "HIGH" becomes a span with
        // classes "sev sev-high" and the text "High".
        var body = SeverityCell.Replace(MarkdownToHtml(markdown), match =>
        {
            var label = match.Groups[1].Value;
            return $"<td><span class=\"sev sev-{label.ToLowerInvariant()}\">{Capitalize(label)}</span></td>";
        });

        // The report date uses the invariant culture, so month names do not depend on the server
        // locale.
        return $"<!DOCTYPE html>\r\n<html><head><meta charset=\"utf-8\" /><style>{Css}</style></head>\r\n<body>\r\n<div class=\"cover\">\r\n  <div class=\"cover-band\">\r\n    <div class=\"brand\">SYTERA</div>\r\n    <div class=\"brand-sub\">IT Support &amp; Cybersecurity</div>\r\n    <h1>{title}</h1>\r\n    <div class=\"cover-subject\">{Encode(subject)}</div>\r\n    <div class=\"cover-line\">{scope}</div>\r\n    <div class=\"cover-tag\">Findings, prioritized remediation, and 30 / 60 / 90-day roadmap</div>\r\n  </div>\r\n  <div class=\"cover-accent\"></div>\r\n  <table class=\"cover-meta\">\r\n    <tr><td>Prepared for</td><td>{Encode(request.IsCustomerLevel ? request.CustomerName : "Sytera account management")}</td></tr>\r\n    <tr><td>Prepared by</td><td>Sytera Security Operations</td></tr>\r\n    <tr><td>Report date</td><td>{reportDate.ToString("MMMM d, yyyy", global::System.Globalization.CultureInfo.InvariantCulture)}</td></tr>\r\n    <tr><td>Classification</td><td>{classification}</td></tr>\r\n  </table>\r\n</div>\r\n<div class=\"content\">\r\n{body}\r\n</div>\r\n</body></html>";
    }

    public static byte[] RenderPdf(SecurityPostureAnalysisRequest request, string markdown, DateTime reportDate)
    {
        LicenseManager.SetSelectPdfLicense();

        // A 1000-wide virtual page with zero side margins lets the cover band's background run
        // edge to edge. Scripts are turned off because the generated HTML contains none.
        var converter = new HtmlToPdf
        {
            Options =
            {
                PdfPageSize = PdfPageSize.A4,
                PdfPageOrientation = PdfPageOrientation.Portrait,
                WebPageWidth = 1000,
                MarginLeft = 0,
                MarginRight = 0,
                JavaScriptEnabled = false
            }
        };
        // This is PDF metadata rather than HTML, so the customer name is used unencoded.
        converter.Options.PdfDocumentInformation.Title = request.IsCustomerLevel
            ? $"{request.CustomerName} Security Posture Report"
            : "Security Portfolio Summary";
        converter.Options.PdfDocumentInformation.Author = "Sytera Security Operations";

        // In the customer-level banner, the run of spaces sets the customer name apart from the
        // title.
        var banner = request.IsCustomerLevel
            ? $"SYTERA  |  SECURITY POSTURE REPORT            {request.CustomerName}"
            : "SYTERA  |  SECURITY PORTFOLIO SUMMARY";
        converter.Options.DisplayHeader = true;
        // Leaving the header and footer off the first page keeps the cover page to its own layout.
        converter.Header.DisplayOnFirstPage = false;
        converter.Header.Height = 28;
        // The banner is placed 40 across and 9 down inside the 28-high header band.
        converter.Header.Add(new PdfTextSection(40, 9, banner, new Font("Arial", 8, FontStyle.Bold))
        {
            ForeColor = Color.FromArgb(11, 36, 71)
        });

        converter.Options.DisplayFooter = true;
        converter.Footer.DisplayOnFirstPage = false;
        converter.Footer.Height = 30;
        // SelectPdf fills {page_number} and {total_pages} on each page. Starting at 0 with centre
        // alignment centres the text across the page.
        converter.Footer.Add(new PdfTextSection(0, 8, "Confidential  |  Page {page_number} of {total_pages}", new Font("Arial", 7))
        {
            HorizontalAlign = PdfTextHorizontalAlign.Center,
            ForeColor = Color.Gray
        });

        // The document is saved to memory and closed, and then the bytes are copied out of the
        // stream.
        PdfDocument doc = converter.ConvertHtmlString(BuildHtml(request, markdown, reportDate));
        using var ms = new MemoryStream();
        doc.Save(ms);
        doc.Close();
        return ms.ToArray();
    }

    public static string MarkdownToHtml(string markdown)
    {
        // the assessment output sometimes arrives wrapped in a code fence; an unclosed fence would swallow the rest of the report
        var document = Markdown.Parse(StripCodeFence(markdown), Pipeline);

        // ToList takes a snapshot of the images first, because ReplaceBy changes the tree that
        // Descendants walks. For example, "![diagram](x.png)" becomes the literal text "diagram".
        foreach (var link in document.Descendants<LinkInline>().Where(l => l.IsImage).ToList())
        {
            var text = string.Concat(link.Descendants<LiteralInline>().Select(l => l.Content.ToString()));
            link.ReplaceBy(new LiteralInline(text));
        }

        // The same pipeline is used for rendering as for parsing, so the table and emphasis
        // extensions render what they parsed.
        return Markdown.ToHtml(document, Pipeline);
    }

    /// <summary>
    /// Removes the opening fence line, including any language tag, and everything from the last ```
    /// onward. For example, "```md\n## A\n```" yields "## A". With no newline, or no second fence
    /// after the first line, the trimmed text comes back unchanged.
    /// </summary>
    private static string StripCodeFence(string markdown)
    {
        // Trimming first lets a fence that follows leading whitespace still be detected.
        var text = markdown.Trim();
        if (!text.StartsWith("```", StringComparison.Ordinal))
        {
            return text;
        }

        var firstNewline = text.IndexOf('\n');
        var lastFence = text.LastIndexOf("```", StringComparison.Ordinal);
        if (firstNewline <= 0 || lastFence <= firstNewline)
        {
            return text;
        }

        return text.Substring(firstNewline + 1, lastFence - firstNewline - 1).Trim();
    }

    private static string Encode(string value) => global::System.Net.WebUtility.HtmlEncode(value ?? string.Empty);

    /// <summary>
    /// For example, "hIGH" gives "High". An empty string is returned as is.
    /// </summary>
    private static string Capitalize(string value) => value.Length == 0 ? value : char.ToUpperInvariant(value[0]) + value[1..].ToLowerInvariant();
}
