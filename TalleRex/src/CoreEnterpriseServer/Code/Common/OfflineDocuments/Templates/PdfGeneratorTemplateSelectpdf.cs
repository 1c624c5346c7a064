/*
 * Implements the PDF conversion step with SelectPdf. It sets the library license and renders the
 * HTML onto A4 portrait pages with a 1200-pixel-wide viewport, a 20-unit empty header and a
 * 40-unit footer showing centered page numbers on every page. It then returns the saved document
 * as bytes.
 */
using System.Drawing;
using System.IO;
using SelectPdf;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates
{
    public abstract class PdfGeneratorTemplateSelectpdf : PdfGeneratorTemplate
    {
        protected override byte[] ConvertHtmlToPdf(string htmlDocument, string baseUrl)
        {
            TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates.LicenseManager.SetSelectPdfLicense();

            // WebPageHeight 0 lets the converter take the height from the rendered content.
            var htmlToPdf = new HtmlToPdf
            {
                Options =
                {
                    PdfPageSize = PdfPageSize.A4,
                    PdfPageOrientation = PdfPageOrientation.Portrait,
                    WebPageWidth = 1200,
                    WebPageHeight = 0,
                    DisplayHeader = true
                },
                Header =
                {
                    Height = 20
                }
            };

            var headerHtml = new PdfHtmlSection("", string.Empty)
            {
                AutoFitHeight = HtmlToPdfPageFitMode.AutoFit
            };
            htmlToPdf.Header.Add(headerHtml);


            htmlToPdf.Options.DisplayFooter = true;
            htmlToPdf.Footer.DisplayOnFirstPage = true;
            htmlToPdf.Footer.DisplayOnOddPages = true;
            htmlToPdf.Footer.DisplayOnEvenPages = true;
            htmlToPdf.Footer.Height = 40;

            // {page_number} and {total_pages} are filled in by the library for each page.
            var textElement = new PdfTextSection(0, 10f, "Page: {page_number} of {total_pages}  ", new Font("Arial", 8))
            {
                HorizontalAlign = PdfTextHorizontalAlign.Center, VerticalAlign = PdfTextVerticalAlign.Top
            };
            htmlToPdf.Footer.Add(textElement);

            // baseUrl lets relative image and stylesheet links resolve to local files.
            PdfDocument document = htmlToPdf.ConvertHtmlString(htmlDocument, baseUrl);
            using (var stream = new MemoryStream())
            {
                // The document is saved before Close, and the array is read from the stream
                // afterwards.
                document.Save(stream);
                document.Close();
                return stream.ToArray();
            }
        }
    }
}
