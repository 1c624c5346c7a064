using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.AssetManager;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Services;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // Documentation, asset manager and document indexing. The queries are translated to SQL without
    // opening a connection; no database runs here.
    public class DocumentationTests
    {
        private static EnterpriseServerContext Context() =>
            new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

        [Fact]
        public void AssetFilterAppliesOnlyTheMostSpecificLevel()
        {
            using var ctx = Context();

            // A type id wins over the category id given with it: no join to the asset types.
            var byType = ctx.AssetManagerAssets.ApplyAssetFilter(new AssetFilter { SelectedTypeId = 3, SelectedCategoryId = 9 }).ToQueryString();
            Assert.Contains("[AssetTypeId] = ", byType);
            Assert.DoesNotContain("[AssetManagerAssetTypes]", byType);

            // A section id alone reaches the section through the asset type and its category.
            var bySection = ctx.AssetManagerAssets.ApplyAssetFilter(new AssetFilter { SelectedSectionId = 5 }).ToQueryString();
            Assert.Contains("[AssetManagerCategories]", bySection);
            Assert.Contains("[SectionId] = ", bySection);

            // No filter, or an empty one, leaves the query as it was.
            Assert.Equal(ctx.AssetManagerAssets.ToQueryString(), ctx.AssetManagerAssets.ApplyAssetFilter(new AssetFilter()).ToQueryString());
        }

        [Fact]
        public void PendingAccessRequestsNeedAPendingAccessItemOfTheSameRequester()
        {
            using var ctx = Context();

            var sql = DocumentationAccessRequestHistory.Pending(ctx, new DateTime(2026, 1, 1)).ToQueryString();

            Assert.Contains("FROM [DocumentationAccessRequests]", sql);
            Assert.Contains("[ExpiresDateUtc] IS NULL", sql);
            Assert.Contains("EXISTS", sql);
            Assert.Contains("[AccessItems]", sql);
            Assert.Contains("[RequesterUserId]", sql);
        }

        [Fact]
        public async Task ContentExtractorStripsHtmlAndPrefersTheMimeType()
        {
            var extractor = new DocumentContentExtractor();
            var html = Encoding.UTF8.GetBytes("<html><script>alert(1)</script><style>p{}</style><p>Quarterly<br>report</p></html>");

            // Script and style bodies go; tags become spaces.
            var text = await extractor.ExtractTextAsync(html, "text/html", "notes.txt");
            Assert.DoesNotContain("alert", text);
            Assert.DoesNotContain("p{}", text);
            Assert.Equal("Quarterly report", string.Join(" ", text.Split(' ', StringSplitOptions.RemoveEmptyEntries)));

            // Without a MIME type the extension decides; the legacy .doc has no extractor, and a
            // broken .docx is read as empty instead of failing the batch.
            Assert.Equal(string.Empty, await extractor.ExtractTextAsync(new byte[] { 1, 2, 3 }, null, "old.doc"));
            Assert.Equal(string.Empty, await extractor.ExtractTextAsync(new byte[] { 1, 2, 3 }, null, "broken.docx"));
        }

        [Fact]
        public async Task ContentExtractorReadsInlineStringCells()
        {
            using var stream = new global::System.IO.MemoryStream();
            using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                worksheetPart.Worksheet = new Worksheet(new SheetData(new Row(
                    new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text("Quarterly")) },
                    new Cell { CellValue = new CellValue("42") })));
                workbookPart.Workbook.AppendChild(new Sheets(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Report" }));
            }

            var text = await new DocumentContentExtractor().ExtractTextAsync(stream.ToArray(), null, "report.xlsx");

            Assert.Equal("Quarterly | 42", text.Trim());
        }
    }
}
