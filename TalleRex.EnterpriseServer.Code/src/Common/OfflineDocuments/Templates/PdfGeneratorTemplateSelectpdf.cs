/*
 * SelectPdf converter for PDF generators: sets the license on each call, then renders the HTML
 * into A4 portrait pages with an empty header and a right-aligned "Page x of y" footer on every
 * page, and returns the saved PDF as a byte array.
 */
using SelectPdf;
using System.Drawing;
using System.IO;
using Microsoft.AspNetCore.Hosting;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;

public abstract class PdfGeneratorTemplateSelectpdf : PdfGeneratorTemplate
{
    protected override byte[] ConvertHtmlToPdf(string htmlDocument, string baseUrl)
    {
        // Runs on every conversion; a missing license resource still lets conversion proceed.
        LicenseManager.SetSelectPdfLicense();

        // The HTML is laid out at 1200 pixels wide before scaling to the page; a height of 0 lets
        // the converter take the height from the content.
        int webPageWidth = 1200;
        int webPageHeight = 0;

        HtmlToPdf converter = new HtmlToPdf();
        converter.Options.PdfPageSize = PdfPageSize.A4;
        converter.Options.PdfPageOrientation = PdfPageOrientation.Portrait;
        converter.Options.WebPageWidth = webPageWidth;
        converter.Options.WebPageHeight = webPageHeight;
        converter.Options.DisplayHeader = true;
        converter.Header.Height = 20;

        // An empty HTML section gives each page a blank 20-point header band.
        PdfHtmlSection htmlSectionHeaderResult = new PdfHtmlSection("", string.Empty);
        htmlSectionHeaderResult.AutoFitHeight = HtmlToPdfPageFitMode.AutoFit;
        converter.Header.Add(htmlSectionHeaderResult);

        converter.Options.DisplayFooter = true;
        converter.Footer.DisplayOnFirstPage = true;
        converter.Footer.DisplayOnOddPages = true;
        converter.Footer.DisplayOnEvenPages = true;
        converter.Footer.Height = 40;
        // {page_number} and {total_pages} are tokens SelectPdf fills in per page.
        PdfTextSection textSectionFooter = new PdfTextSection(0, 10, "Page: {page_number} of {total_pages}  ", new Font("Arial", 8));
        textSectionFooter.HorizontalAlign = PdfTextHorizontalAlign.Right;
        textSectionFooter.VerticalAlign = PdfTextVerticalAlign.Top;
        converter.Footer.Add(textSectionFooter);

        var doc = converter.ConvertHtmlString(htmlDocument, baseUrl);

        byte[] pdf;
        using (var stream = new MemoryStream())
        {
            doc.Save(stream);
            // The document is closed after saving; the bytes are already in the memory stream and
            // are read out afterwards.
            doc.Close();

            pdf = stream.ToArray();
        }

        return pdf;
    }
}
