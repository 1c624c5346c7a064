/*
 * Runs a semantic search over the ticket index for a free-text query and gathers the hits into a
 * list. Only vectorized documents are searched, the hit count is capped by the caller, and each
 * hit carries a few ticket fields plus extractive captions and answers.
 */
using Azure.Search.Documents;
using Azure.Search.Documents.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

public partial class AzureIndexConnector : IAzureIndexConnector
{
    public async Task<List<SearchResult<TicketIndex>>> SimilarityWithQuery(string query, int topNItems)
    {
        List<SearchResult<TicketIndex>> results = new List<SearchResult<TicketIndex>>();
        try
        {
            // Size caps the hits, so topNItems 5 returns at most five. Select limits each returned
            // document to these five fields, so other TicketIndex properties are not filled.
            SearchOptions searchOptions = new SearchOptions
            {
                SemanticSearch = new SemanticSearchOptions
                {
                    SemanticConfigurationName = "Telrivan-Experimental",
                    QueryCaption = new QueryCaption(QueryCaptionType.Extractive),
                    QueryAnswer = new QueryAnswer(QueryAnswerType.Extractive)
                },
                Filter = $"IsDocumentVectorized eq true",
                QueryType = SearchQueryType.Semantic,
                Size = topNItems,
                Select = {
                    nameof(TicketIndex.Id),
                    nameof(TicketIndex.Summary),
                    nameof(TicketIndex.InitialDescription),
                    nameof(TicketIndex.Company),
                    nameof(TicketIndex.DateEntered)
                }
            };

            SearchResults<TicketIndex> searchResults = await _index.GetClient().SearchAsync<TicketIndex>(query, searchOptions);
            // Results arrive page by page from the service, and draining them here hands the
            // caller a complete list.
            await foreach (SearchResult<TicketIndex> item in searchResults.GetResultsAsync())
            {
                results.Add(item);
            }
        }
        catch (NullReferenceException)
        {
            // A null reference anywhere in the search returns null instead of an empty list, so
            // callers must tell null apart from no matches.
            return null;
        }

        return results;
    }
}
