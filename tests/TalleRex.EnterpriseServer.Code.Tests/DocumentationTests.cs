using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using Azure.Core.Pipeline;
using Azure.Search.Documents;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.AssetManager;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Services;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Tasks;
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

        // A context whose connection is never opened: each command's parameter values are kept and the command then fails.
        private class CommandsKept : DbCommandInterceptor, IDbConnectionInterceptor, IDbContextFactory
        {
            public readonly List<object> ParameterValues = new();

            public InterceptionResult ConnectionOpening(DbConnection connection, ConnectionEventData eventData, InterceptionResult result)
                => InterceptionResult.Suppress();

            public override InterceptionResult<DbDataReader> ReaderExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result)
            {
                ParameterValues.AddRange(command.Parameters.Cast<DbParameter>().Select(p => p.Value));
                throw new InvalidOperationException("no database");
            }

            public EnterpriseServerContext Create() => new EnterpriseServerContext(new DbContextOptionsBuilder<EnterpriseServerContext>()
                .UseSqlServer("Server=localhost;Database=EnterpriseServer;TrustServerCertificate=true").AddInterceptors(this).Options);
        }

        [Fact]
        public async Task AssetsWithTagsAreNarrowedToTheFilteredAssetType()
        {
            var database = new CommandsKept();
            var controller = new AssetManagerController(database, null, null, null);

            await Assert.ThrowsAnyAsync<InvalidOperationException>(() =>
                controller.GetAssetsWithTags(5, null, null, new AssetFilter { SelectedTypeId = 3 }));

            Assert.Contains(3, database.ParameterValues);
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

        // The vector and the hybrid search send the query's embedding against the index's vector field.
        [Fact]
        public async Task SearchesSendTheQueryEmbedding()
        {
            var bodies = new List<string>();
            var search = new SearchClient(new Uri("https://search.test"), "documents", new AzureKeyCredential("key"),
                new SearchClientOptions { Transport = new HttpClientTransport(new HttpClient(new Recording(bodies))) });
            var index = DispatchProxy.Create<IDocumentIndexClient, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)index).Answer = (name, _) => name == nameof(IDocumentIndexClient.GetClient) ? search : null;
            var embeddings = DispatchProxy.Create<IEmbeddingService, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)embeddings).Answer = (name, _) => name == nameof(IEmbeddingService.GenerateEmbeddings) ? Task.FromResult(new List<float> { 0.5f, 0.25f }) : null;
            var connector = new DocumentIndexConnector(index, embeddings, DispatchProxy.Create<ITaskManager, SchedulerTasks2Tests.Answering>());

            await connector.VectorSearchAsync("quarterly report", 5, 3);
            await connector.SemanticHybridSearchAsync("quarterly report", 5, 3);

            Assert.Equal(2, bodies.Count);
            Assert.All(bodies, body =>
            {
                Assert.Contains("\"vectorQueries\"", body);
                Assert.Contains("\"ContentEmbedding\"", body);
                Assert.Contains("0.25", body);
            });
        }

        private sealed class Recording : HttpMessageHandler
        {
            private readonly List<string> _bodies;
            public Recording(List<string> bodies) => _bodies = bodies;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                _bodies.Add(await request.Content!.ReadAsStringAsync(cancellationToken));
                return new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent("{\"value\":[]}", Encoding.UTF8, "application/json")
                };
            }
        }
    }
}
