/*
 * Turns an uploaded file's bytes into one run of searchable plain text. ExtractTextAsync picks an
 * extractor by MIME type and falls back to the file extension when the MIME type is null or
 * unmatched. It then passes the result through CleanText, so every format ends as single-spaced
 * text. Office Open XML formats are read with the OpenXml SDK, PDFs with PdfPig, and text formats
 * are decoded as UTF-8 with markup stripped by regular expressions. The two static sets answer
 * only IsSupportedFileType and the listing methods; they are separate from the dispatch switches,
 * so adding a format means editing both.
 */
using DocumentFormat.OpenXml.Packaging;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
using System.Text;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Services
{
    public class DocumentContentExtractor : IDocumentContentExtractor
    {
        /// <summary>
        /// Compared case-insensitively, so "Text/HTML" counts as supported without lowercasing; the
        /// dispatch in ExtractTextAsync gets the same effect by lowercasing the MIME type itself.
        /// </summary>
        private static readonly HashSet<string> SupportedMimeTypesSet = new(StringComparer.OrdinalIgnoreCase)
        {
            // Text formats
            "text/plain",
            "text/html",
            "text/markdown",
            "text/csv",
            "application/json",
            "application/xml",
            "text/xml",

            // Document formats
            "application/pdf",
            "application/msword",
            "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            "application/vnd.ms-excel",
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            "application/vnd.ms-powerpoint",
            "application/vnd.openxmlformats-officedocument.presentationml.presentation"
        };

        /// <summary>
        /// Entries include the leading dot because Path.GetExtension returns it; for example
        /// "report.PDF" gives ".PDF", which matches ".pdf" under the ignore-case comparer.
        /// </summary>
        private static readonly HashSet<string> SupportedExtensionsSet = new(StringComparer.OrdinalIgnoreCase)
        {
            ".txt", ".md", ".markdown", ".html", ".htm", ".csv", ".json", ".xml",
            ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx"
        };

        /// <summary>
        /// Returns an already completed task, and all work runs synchronously on the caller's
        /// thread. Null or empty content short-circuits to an empty string. Any exception thrown by
        /// an extractor, such as OpenXml rejecting bytes that are not a package, is swallowed and
        /// also yields an empty string, so callers cannot tell a failed extraction from an empty
        /// document.
        /// </summary>
        public Task<string> ExtractTextAsync(byte[] content, string mimeType, string fileName)
        {
            if (content == null || content.Length == 0)
            {
                return Task.FromResult(string.Empty);
            }

            try
            {
                // Lowercased so ExtractByExtension's literal cases match; a null fileName or a
                // name without a dot gives an empty extension, which reaches that method's default
                // case.
                var extension = Path.GetExtension(fileName)?.ToLowerInvariant() ?? string.Empty;

                // Extract based on MIME type first, then extension
                string text = mimeType?.ToLowerInvariant() switch
                {
                    // Plain text formats
                    "text/plain" => ExtractPlainText(content),
                    "text/html" => ExtractHtmlText(content),
                    "text/markdown" => ExtractPlainText(content),
                    "text/csv" => ExtractPlainText(content),
                    "application/json" => ExtractPlainText(content),
                    "text/xml" or "application/xml" => ExtractXmlText(content),

                    // Document formats
                    "application/pdf" => ExtractPdfText(content),
                    "application/msword" => ExtractLegacyWordText(content),
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.document" => ExtractWordText(content),
                    "application/vnd.ms-excel" => ExtractLegacyExcelText(content),
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" => ExtractExcelText(content),
                    "application/vnd.ms-powerpoint" => string.Empty,
                    "application/vnd.openxmlformats-officedocument.presentationml.presentation" => ExtractPowerPointText(content),

                    // Fallback to extension-based extraction
                    _ => ExtractByExtension(content, extension)
                };

                // CleanText runs after every extractor, so the line breaks the builders add
                // between paragraphs, rows and pages end up as single spaces.
                return Task.FromResult(CleanText(text));
            }
            catch (Exception)
            {
                return Task.FromResult(string.Empty);
            }
        }

        /// <summary>
        /// Either signal is enough: a matching MIME type returns true at once, otherwise the
        /// extension decides, so "application/octet-stream" with "notes.txt" still counts as
        /// supported.
        /// </summary>
        public bool IsSupportedFileType(string mimeType, string fileName)
        {
            if (!string.IsNullOrEmpty(mimeType) && SupportedMimeTypesSet.Contains(mimeType))
            {
                return true;
            }

            var extension = Path.GetExtension(fileName);
            return !string.IsNullOrEmpty(extension) && SupportedExtensionsSet.Contains(extension);
        }

        /// <summary>
        /// Each call copies the set into a new array that callers may modify; its order follows the
        /// HashSet's enumeration, not the declaration order above.
        /// </summary>
        public string[] GetSupportedMimeTypes()
        {
            return SupportedMimeTypesSet.ToArray();
        }

        public string[] GetSupportedFileExtensions()
        {
            return SupportedExtensionsSet.ToArray();
        }

        /// <summary>
        /// Called only from the default arm of the MIME switch and expects the extension already
        /// lowercased. Extensions without a case here, including ".doc", ".xls" and ".ppt", return
        /// an empty string.
        /// </summary>
        private static string ExtractByExtension(byte[] content, string extension)
        {
            return extension switch
            {
                ".txt" or ".csv" or ".md" or ".markdown" or ".json" => ExtractPlainText(content),
                ".htm" or ".html" => ExtractHtmlText(content),
                ".xml" => ExtractXmlText(content),
                ".pdf" => ExtractPdfText(content),
                ".docx" => ExtractWordText(content),
                ".xlsx" => ExtractExcelText(content),
                ".pptx" => ExtractPowerPointText(content),
                _ => string.Empty
            };
        }

        /// <summary>
        /// Decodes as UTF-8 regardless of any declared charset; Encoding.UTF8 replaces invalid byte
        /// sequences with U+FFFD rather than throwing.
        /// </summary>
        private static string ExtractPlainText(byte[] content)
        {
            return Encoding.UTF8.GetString(content);
        }

        /// <summary>
        /// Script and style blocks are removed together with their contents before the generic tag
        /// pass, because that pass deletes only the tags and would leave JavaScript and CSS text
        /// behind. The lazy [\s\S]*? stops at the first closing tag, so text between two script
        /// blocks survives.
        /// </summary>
        private static string ExtractHtmlText(byte[] content)
        {
            var html = Encoding.UTF8.GetString(content);

            // Remove script and style elements
            html = Regex.Replace(html, @"<script[^>]*>[\s\S]*?</script>", string.Empty, RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<style[^>]*>[\s\S]*?</style>", string.Empty, RegexOptions.IgnoreCase);

            // Remove HTML tags
            html = Regex.Replace(html, @"<[^>]+>", " ");

            // Tags become spaces so "a<br>b" reads as "a b" rather than "ab". Entities such as
            // &amp; are left undecoded.
            return html;
        }

        /// <summary>
        /// Uses the same tag-to-space approach as HTML, so element text survives while attribute
        /// values vanish with their tags; for example &lt;item id="7"&gt;Box&lt;/item&gt; becomes "
        /// Box ".
        /// </summary>
        private static string ExtractXmlText(byte[] content)
        {
            var xml = Encoding.UTF8.GetString(content);

            // Remove XML tags but keep the text content
            xml = Regex.Replace(xml, @"<[^>]+>", " ");

            return xml;
        }

        /// <summary>
        /// Pages whose text is blank are skipped, and the rest are joined with line breaks. Its own
        /// catch returns an empty string for an unreadable PDF, so a PdfPig exception never reaches
        /// the outer catch in ExtractTextAsync.
        /// </summary>
        private static string ExtractPdfText(byte[] content)
        {
            try
            {
                using var stream = new MemoryStream(content);
                // Opened over a MemoryStream wrapping the caller's array; the using declarations
                // dispose both when the method returns.
                using var document = UglyToad.PdfPig.PdfDocument.Open(stream);

                var textBuilder = new StringBuilder();
                foreach (var page in document.GetPages())
                {
                    var pageText = page.Text;
                    if (!string.IsNullOrWhiteSpace(pageText))
                    {
                        textBuilder.AppendLine(pageText);
                    }
                }

                return textBuilder.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Walks every paragraph in the body, including those nested in tables, because Descendants
        /// searches the whole tree. Headers, footers and footnotes live in other parts and are not
        /// read. A paragraph's InnerText concatenates its runs without separators. There is no
        /// local catch, so opening failures go to ExtractTextAsync's handler.
        /// </summary>
        private static string ExtractWordText(byte[] content)
        {
            using var stream = new MemoryStream(content);
            using var wordDoc = WordprocessingDocument.Open(stream, false);

            var body = wordDoc.MainDocumentPart?.Document?.Body;
            if (body == null) return string.Empty;

            var textBuilder = new StringBuilder();

            foreach (var paragraph in body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>())
            {
                var paragraphText = paragraph.InnerText;
                if (!string.IsNullOrWhiteSpace(paragraphText))
                {
                    textBuilder.AppendLine(paragraphText);
                }
            }

            return textBuilder.ToString();
        }

        private static string ExtractLegacyWordText(byte[] content)
        {
            return string.Empty;
        }

        /// <summary>
        /// Each non-empty row becomes one line of its non-blank cell values joined by " | ". For
        /// example, a row with A1="Name", B1 empty and C1=42 yields "Name | 42". The blank cell
        /// leaves no placeholder, so column positions are not preserved. Only the first SheetData
        /// of each worksheet part is read.
        /// </summary>
        private static string ExtractExcelText(byte[] content)
        {
            using var stream = new MemoryStream(content);
            using var spreadsheetDoc = SpreadsheetDocument.Open(stream, false);

            var workbookPart = spreadsheetDoc.WorkbookPart;
            if (workbookPart == null) return string.Empty;

            var textBuilder = new StringBuilder();

            // Get shared string table for better text extraction
            var sharedStringTable = workbookPart.SharedStringTablePart?.SharedStringTable;

            // Worksheet parts are enumerated in package relationship order, which is not
            // necessarily the tab order shown in the workbook.
            foreach (var worksheetPart in workbookPart.WorksheetParts)
            {
                var worksheet = worksheetPart.Worksheet;
                var sheetData = worksheet.Elements<DocumentFormat.OpenXml.Spreadsheet.SheetData>().FirstOrDefault();

                if (sheetData != null)
                {
                    foreach (var row in sheetData.Elements<DocumentFormat.OpenXml.Spreadsheet.Row>())
                    {
                        var rowCells = new List<string>();
                        foreach (var cell in row.Elements<DocumentFormat.OpenXml.Spreadsheet.Cell>())
                        {
                            var cellValue = GetCellValue(cell, sharedStringTable);
                            if (!string.IsNullOrWhiteSpace(cellValue))
                            {
                                rowCells.Add(cellValue);
                            }
                        }

                        if (rowCells.Count > 0)
                        {
                            textBuilder.AppendLine(string.Join(" | ", rowCells));
                        }
                    }
                }
            }

            return textBuilder.ToString();
        }

        /// <summary>
        /// Resolves a cell's stored text. Inline strings come from the cell's InlineString element.
        /// For shared-string cells the stored value is an index into the workbook table; for
        /// example, CellValue "3" returns the InnerText of the fourth SharedStringItem. Numbers,
        /// booleans and formula results come back as their raw stored text, so dates appear as
        /// serial numbers and booleans as "1" or "0".
        /// </summary>
        private static string GetCellValue(DocumentFormat.OpenXml.Spreadsheet.Cell cell, DocumentFormat.OpenXml.Spreadsheet.SharedStringTable? sharedStrings)
        {
            if (cell.DataType != null && cell.DataType.Value == DocumentFormat.OpenXml.Spreadsheet.CellValues.InlineString && cell.InlineString != null) return cell.InlineString.InnerText;
            if (cell.CellValue == null) return string.Empty;

            var value = cell.CellValue.InnerText;

            // If it's a shared string, look it up
            if (cell.DataType != null && cell.DataType.Value == DocumentFormat.OpenXml.Spreadsheet.CellValues.SharedString && sharedStrings != null)
            {
                // Count() and ElementAt walk the table's child elements, so each lookup is linear
                // in the table size. An unparseable index or one at or past the end falls through
                // and returns the raw stored number.
                if (int.TryParse(value, out int index) && index < sharedStrings.Count())
                {
                    var sharedStringItem = sharedStrings.ElementAt(index);
                    return sharedStringItem.InnerText;
                }
            }

            return value;
        }

        private static string ExtractLegacyExcelText(byte[] content)
        {
            return string.Empty;
        }

        /// <summary>
        /// Collects text from every Shape on each slide, one line per non-blank DrawingML
        /// paragraph. Descendants also reaches shapes inside group shapes. Text in tables and
        /// charts sits in graphic frames rather than Shape text bodies, and speaker notes sit in
        /// separate parts, so neither is read. Slides are visited in SlideParts enumeration order,
        /// which follows package relationships rather than the deck's slide order.
        /// </summary>
        private static string ExtractPowerPointText(byte[] content)
        {
            using var stream = new MemoryStream(content);
            using var presentationDoc = PresentationDocument.Open(stream, false);

            var presentationPart = presentationDoc.PresentationPart;
            if (presentationPart == null) return string.Empty;

            var textBuilder = new StringBuilder();

            foreach (var slidePart in presentationPart.SlideParts)
            {
                var slide = slidePart.Slide;
                if (slide?.CommonSlideData?.ShapeTree != null)
                {
                    foreach (var shape in slide.CommonSlideData.ShapeTree.Descendants<DocumentFormat.OpenXml.Presentation.Shape>())
                    {
                        var textBody = shape.TextBody;
                        if (textBody != null)
                        {
                            foreach (var paragraph in textBody.Descendants<DocumentFormat.OpenXml.Drawing.Paragraph>())
                            {
                                var paragraphText = paragraph.InnerText;
                                if (!string.IsNullOrWhiteSpace(paragraphText))
                                {
                                    textBuilder.AppendLine(paragraphText);
                                }
                            }
                        }
                    }
                }
            }

            return textBuilder.ToString();
        }

        /// <summary>
        /// Null or whitespace-only input returns an empty string. Otherwise every whitespace run,
        /// including line breaks and tabs, collapses to one space first; the second pass then
        /// deletes the remaining C0 control characters. For example, "Title\r\n\r\n\tBody\0"
        /// becomes "Title Body". A control character between two spaces leaves both spaces behind,
        /// so "a \x01 b" becomes "a  b".
        /// </summary>
        private static string CleanText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // Remove excessive whitespace
            text = Regex.Replace(text, @"\s+", " ");

            // Remove control characters
            text = Regex.Replace(text, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", string.Empty);

            return text.Trim();
        }
    }
}
