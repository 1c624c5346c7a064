/*
 * Builds Azure AI Search clients for two ticket indexes, a primary and an alternate, whose
 * endpoint, API key and index name are read from the bot policy user settings. Each
 * AzureIndexModel holds the state of one index: the setting keys, the index client, the index
 * name, the last known schema and an initialized flag. The first request for a client runs the
 * initialization: it reads the settings, creates the index from TicketIndex if it is missing, and
 * then adds any schema fields that are not there yet. Later requests reuse the cached index client
 * and only build a new SearchClient.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using Azure.AI.OpenAI;
using Azure.Search.Documents;
using Azure.Search.Documents.Indexes;
using Azure.Search.Documents.Indexes.Models;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Metrics;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Sentiments;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using Azure.Search.Documents.Models;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
    public class AzureIndexClient : IAzureIndexClient
    {
        /// <summary>
        /// Supplies the bot policy settings. Both IsConfigured and InitializeIndexClient read them
        /// through the same GetUserSettings call.
        /// </summary>
        private readonly IUserController _userController;

        /// <summary>
        /// Holds the setting keys, not the values, for the primary index. The values are looked up
        /// when the index is initialized. This instance also keeps the client and schema state for
        /// the life of this AzureIndexClient.
        /// </summary>
        private readonly AzureIndexModel _indexModel = new(
            UserSettings.BOT_POLICY_AZURE_SEARCH_ENDPOINT,
            UserSettings.BOT_POLICY_AZURE_SEARCH_API_KEY,
            UserSettings.BOT_POLICY_AZURE_SEARCH_TICKET_NAME);

        /// <summary>
        /// Same as _indexModel, but keyed to the alternate index settings. Its initialization and
        /// cached state are kept apart from the primary index.
        /// </summary>
        private readonly AzureIndexModel _altIndexModel = new(
            UserSettings.BOT_POLICY_AZURE_ALT_SEARCH_ENDPOINT,
            UserSettings.BOT_POLICY_AZURE_ALT_SEARCH_API_KEY,
            UserSettings.BOT_POLICY_AZURE_ALT_SEARCH_TICKET_NAME);

        public AzureIndexClient(IUserController userController)
        {
            _userController = userController;
        }

        /// <summary>
        /// Blocks the calling thread until initialization finishes on first use. The first call can
        /// therefore take several round trips to the search service, and it throws
        /// InvalidOperationException when the policy is disabled or incomplete.
        /// </summary>
        public SearchClient GetClient()
        {
            return GetTicketIndexClient(_indexModel, CancellationToken.None)
                .GetAwaiter().GetResult();
        }

        public SearchClient GetAltClient()
        {
            return GetTicketIndexClient(_altIndexModel, CancellationToken.None)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Checks only the primary index's three settings; the alternate index's keys are not
        /// looked at. Any exception while reading the settings, such as a missing key, is reported
        /// as false rather than thrown.
        /// </summary>
        public bool IsConfigured()
        {
            try
            {
                var userSettings = _userController.GetUserSettings(1, 1, UserSettings.BOT_POLICY);

                return userSettings != null
                    && string.Equals(
                        userSettings[UserSettings.BOT_POLICY_ENABLED],
                        "TRUE",
                        StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrEmpty(userSettings[_indexModel.EndpointUrlPolicy])
                    && !string.IsNullOrEmpty(userSettings[_indexModel.ApiKeyPolicy])
                    && !string.IsNullOrEmpty(userSettings[_indexModel.IndexNamePolicy]);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The index client is created once per model. Each call still returns a fresh SearchClient
        /// bound to the stored index name.
        /// </summary>
        private async Task<SearchClient> GetTicketIndexClient(AzureIndexModel index,
            CancellationToken cancellationToken)
        {
            if (!index.IsInitialized)
            {
                await InitializeIndexClient(index, cancellationToken);
            }

            return index.IndexClient.GetSearchClient(index.IndexName);
        }

        /// <summary>
        /// IsInitialized is set only after every step has finished. If any step throws, the next
        /// client request runs the whole sequence again. That rerun is harmless because the index
        /// creation and each field addition first check what already exists.
        /// </summary>
        private async Task InitializeIndexClient(AzureIndexModel index, CancellationToken cancellationToken)
        {
            var userSettings = _userController.GetUserSettings(1, 1, UserSettings.BOT_POLICY);

            if (userSettings == null
                || !string.Equals(userSettings[UserSettings.BOT_POLICY_ENABLED], "TRUE", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
            }

            if (string.IsNullOrEmpty(userSettings[index.EndpointUrlPolicy])
                || string.IsNullOrEmpty(userSettings[index.ApiKeyPolicy])
                || string.IsNullOrEmpty(userSettings[index.IndexNamePolicy]))
            {
                throw new InvalidOperationException("Please set Azure Search settings in Settings -> Policies -> Bot policy");
            }

            // The name and client are stored on the model before any schema call. CreateIndex and
            // GetIndexStructure both read them from there.
            index.IndexName = userSettings[index.IndexNamePolicy];
            index.IndexClient = new SearchIndexClient(
                new Uri(userSettings[index.EndpointUrlPolicy]),
                new AzureKeyCredential(userSettings[index.ApiKeyPolicy]));

            // Order matters here. AddCynedexFieldsIfAbsent reads index.IndexStructure, which
            // CreateIndex fills either from the server or from the schema it has just built.
            await CreateIndex(index, typeof(TicketIndex), cancellationToken);
            await AddCynedexFieldsIfAbsent(index);
            index.IsInitialized = true;
        }

        /// <summary>
        /// A new index is created with allowIndexDowntime and onlyIfUnchanged both false. The
        /// fetched or built SearchIndex becomes the local copy that every later schema update sends
        /// back in full.
        /// </summary>
        private async Task CreateIndex(AzureIndexModel index, Type indexType, CancellationToken cancellationToken)
        {
            index.IndexStructure = await GetIndexStructure(index, cancellationToken);
            // An index that already exists with fields is kept as it stands, and its fetched
            // structure becomes the base that AddCynedexFieldsIfAbsent extends. Only a missing index
            // (null, from a 404) or an empty one is built from indexType.
            if (index.IndexStructure != null && index.IndexStructure.Fields.Count > 0)
            {
                return;
            }

            var vectorField = BuildVectorField("telrivan-vector-profile");
            var fieldBuilder = new FieldBuilder();
            // FieldBuilder turns TicketIndex's properties and attributes into search fields. Any
            // CoreInfoEmbedding property it produces is swapped for the vector field, so the field
            // always carries the dimensions and profile that the vector configuration below
            // expects.
            var searchFields = fieldBuilder.Build(indexType);

            var existingVectorField = searchFields.SingleOrDefault(f => f.Name == "CoreInfoEmbedding");
            if (existingVectorField != null)
            {
                searchFields.Remove(existingVectorField);
            }

            searchFields.Add(vectorField);
            index.IndexStructure = new SearchIndex(index.IndexName, searchFields);
            // The profile name must equal the one passed to BuildVectorField, and the profile's
            // algorithm name must equal the HNSW configuration name. Otherwise the service rejects
            // the index definition.
            index.IndexStructure.VectorSearch = new global::Azure.Search.Documents.Indexes.Models.VectorSearch
            {
                Profiles = { new VectorSearchProfile("telrivan-vector-profile", "telrivan-hnsw-vector-config") },
                Algorithms = { new HnswAlgorithmConfiguration("telrivan-hnsw-vector-config") },
            };

            await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false, false, cancellationToken);
        }

        /// <summary>
        /// Extends the schema one step at a time. Each missing field is detected by name, added to
        /// the local IndexStructure, and the whole structure is sent again with
        /// CreateOrUpdateIndexAsync. The checks run against the local copy, so fields that
        /// TicketIndex already declared on a freshly created index are skipped. These calls pass no
        /// cancellation token.
        /// </summary>
        private async Task AddCynedexFieldsIfAbsent(AzureIndexModel index)
        {
            if (!index.IndexStructure.Fields.Any(f => f.Name == "History"))
            {
                var historyField = new SearchField("History", SearchFieldDataType.Collection(SearchFieldDataType.Complex));
                historyField.Fields.AddRange(new FieldBuilder().Build(typeof(HistoryItemField)));
                index.IndexStructure.Fields.Add(historyField);

                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            if (!index.IndexStructure.Fields.Any(f => f.Name == "CoreInfoEmbedding"))
            {
                var vectorField = BuildVectorField("telrivan-vector-profile");
                index.IndexStructure.Fields.Add(vectorField);

                // This replaces the index's entire VectorSearch section with a new one holding
                // only this profile and algorithm. The names match those set in CreateIndex.
                index.IndexStructure.VectorSearch = new global::Azure.Search.Documents.Indexes.Models.VectorSearch
                {
                    Profiles = { new VectorSearchProfile("telrivan-vector-profile", "telrivan-hnsw-vector-config") },
                    Algorithms = { new HnswAlgorithmConfiguration("telrivan-hnsw-vector-config") },
                };

                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            if (!index.IndexStructure.Fields.Any(f => f.Name == "IsDocumentVectorized"))
            {
                var isVectorizedField = new SimpleField("IsDocumentVectorized", SearchFieldDataType.Boolean) { IsFilterable = true, IsSortable = true };
                index.IndexStructure.Fields.Add(isVectorizedField);

                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            if (!index.IndexStructure.Fields.Any(f => f.Name == "SlaScore"))
            {
                var slaScoreField = new SimpleField("SlaScore", SearchFieldDataType.Double) { IsFilterable = true, IsSortable = true, IsFacetable = true };
                index.IndexStructure.Fields.Add(slaScoreField);

                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            // Only SlaScoreRespond is checked, so its presence stands for all three SLA score
            // fields, which are always added together in one update.
            if (!index.IndexStructure.Fields.Any(f => f.Name == "SlaScoreRespond"))
            {
                index.IndexStructure.Fields.Add(new SimpleField("SlaScoreRespond", SearchFieldDataType.Double) { IsFilterable = true, IsSortable = true, IsFacetable = true });
                index.IndexStructure.Fields.Add(new SimpleField("SlaScorePlan", SearchFieldDataType.Double) { IsFilterable = true, IsSortable = true, IsFacetable = true });
                index.IndexStructure.Fields.Add(new SimpleField("SlaScoreResolved", SearchFieldDataType.Double) { IsFilterable = true, IsSortable = true, IsFacetable = true });

                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            if (!index.IndexStructure.Fields.Any(f => f.Name == "Sentiment"))
            {
                var sentimentField = new SearchField("Sentiment", SearchFieldDataType.Complex);
                sentimentField.Fields.AddRange(new FieldBuilder().Build(typeof(SentimentIndex)));
                index.IndexStructure.Fields.Add(sentimentField);

                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            if (!index.IndexStructure.Fields.Any(f => f.Name == "TelriVan"))
            {
                index.IndexStructure.Fields.Add(new SearchableField("TelriVan") { IsFilterable = true });
                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            if (!index.IndexStructure.Fields.Any(f => f.Name == "PlanTemplateName"))
            {
                var planTemplateField = new SimpleField("PlanTemplateName", SearchFieldDataType.String)
                {
                    IsFilterable = true,
                    IsSortable = true,
                    IsFacetable = true
                };
                index.IndexStructure.Fields.Add(planTemplateField);
                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            // Sub-fields for complex CW-mirrored fields (Board, Status)
            if (!index.IndexStructure.Fields.Any(f => f.Name == "Board" && f.Fields.Any(c => c.Name == "Id")))
            {
                // Single throws if the schema has no Board field, or more than one. That exception
                // ends initialization, and IsInitialized stays false.
                var boardField = index.IndexStructure.Fields.Single(f => f.Name == "Board");
                boardField.Fields.Add(new SearchField("Id", SearchFieldDataType.String) { IsSearchable = true, IsFilterable = true, IsFacetable = true });
                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            if (!index.IndexStructure.Fields.Any(f => f.Name == "Status" && f.Fields.Any(c => c.Name == "Id")))
            {
                // Status follows the same rule as Board: Single throws unless exactly one Status
                // field exists.
                var statusField = index.IndexStructure.Fields.Single(f => f.Name == "Status");
                statusField.Fields.Add(new SearchField("Id", SearchFieldDataType.String) { IsSearchable = true, IsFilterable = true, IsFacetable = true });
                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            if (!index.IndexStructure.Fields.Any(f => f.Name == "TelrivanSkipAfterHours"))
            {
                index.IndexStructure.Fields.Add(new SimpleField("TelrivanSkipAfterHours", SearchFieldDataType.Boolean) { IsFilterable = true, IsSortable = true, IsFacetable = true });
                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            if (!index.IndexStructure.Fields.Any(f => f.Name == "MergedChildTicketsIds"))
            {
                var field = new SearchField("MergedChildTicketsIds", SearchFieldDataType.Collection(SearchFieldDataType.String)) { IsSearchable = true, IsFilterable = true, IsFacetable = true };
                index.IndexStructure.Fields.Add(field);
                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            // SkillScores — complex collection of per-ticket skill scores.
            if (!index.IndexStructure.Fields.Any(f => f.Name == "SkillScores"))
            {
                var skillScoresField = new SearchField("SkillScores", SearchFieldDataType.Collection(SearchFieldDataType.Complex));
                skillScoresField.Fields.AddRange(new FieldBuilder().Build(typeof(SkillScoreIndex)));
                index.IndexStructure.Fields.Add(skillScoresField);

                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            // This check runs after the SkillScores block above. On a field just built from
            // SkillScoreIndex, it only adds ScoredDate if that type did not already produce it. On
            // an older index it adds the sub-field to the existing complex collection.
            if (!index.IndexStructure.Fields.Any(f => f.Name == "SkillScores" && f.Fields.Any(c => c.Name == "ScoredDate")))
            {
                // Add ScoredDate sub-field to an already-created SkillScores field.
                var skillScoresField = index.IndexStructure.Fields.Single(f => f.Name == "SkillScores");
                skillScoresField.Fields.Add(new SimpleField("ScoredDate", SearchFieldDataType.DateTimeOffset) { IsFilterable = true });
                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }

            // Ticket metrics
            if (!index.IndexStructure.Fields.Any(f => f.Name == "Metrics"))
            {
                var metricsField = new SearchField("Metrics", SearchFieldDataType.Complex);
                metricsField.Fields.AddRange(new FieldBuilder().Build(typeof(TicketMetricsIndex)));
                index.IndexStructure.Fields.Add(metricsField);

                await index.IndexClient.CreateOrUpdateIndexAsync(index.IndexStructure, false);
            }
        }

        /// <summary>
        /// The field is a collection of Single values with exactly 3072 dimensions. Every embedding
        /// written to CoreInfoEmbedding must have that length, or the search service rejects it.
        /// </summary>
        private SearchField BuildVectorField(string vectorSearchProfile)
        {
            return new SearchField("CoreInfoEmbedding", SearchFieldDataType.Collection(SearchFieldDataType.Single))
            {
                IsSearchable = true,
                VectorSearchDimensions = 3072,
                VectorSearchProfileName = vectorSearchProfile
            };
        }

        /// <summary>
        /// A 404 means the index does not exist yet, and it comes back as null so CreateIndex
        /// builds it. Any other request failure propagates and stops initialization.
        /// </summary>
        private async Task<SearchIndex> GetIndexStructure(AzureIndexModel index, CancellationToken cancellationToken)
        {
            try
            {
                var response = await index.IndexClient.GetIndexAsync(index.IndexName, cancellationToken);
                return response.Value;
            }
            catch (RequestFailedException e) when (e.Status == 404)
            {
                return null;
            }
        }
    }
}
