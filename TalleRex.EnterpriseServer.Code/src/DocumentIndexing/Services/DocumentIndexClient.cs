/*
 * Supplies a SearchClient for the Azure Search document index, building it lazily from stored
 * policy settings. The first call to GetClient or GetIndexName runs a locked initialization. That
 * initialization reads the endpoint and API key from the bot policy and the index name from the
 * document-indexing policy. It then creates a SearchIndexClient and makes sure the index exists
 * with a 3072-dimension vector field. IsConfigured reads the same settings without initializing,
 * so callers can check it first. The client and index name live in instance fields, so once
 * initialization succeeds it is not repeated for that instance.
 */
using Azure;
using Azure.Search.Documents;
using Azure.Search.Documents.Indexes;
using Azure.Search.Documents.Indexes.Models;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Models;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Services
{
    public class DocumentIndexClient(IUserController userController) : IDocumentIndexClient
    {
        private const int SystemUserId = 1;
        private const int DefaultUserContext = 1;

        private SearchIndexClient? _indexClient;
        private string? _indexName;
        /// <summary>
        /// Set only after the index call completes, so a failed initialization leaves it false and
        /// the next call starts over from reading settings.
        /// </summary>
        private bool _isInitialized = false;
        private readonly object _initLock = new();

        /// <summary>
        /// Each call returns a new SearchClient bound to the index name. It throws
        /// InvalidOperationException when the bot policy is disabled or a setting is empty. Azure
        /// request failures from the index check, other than 404, propagate to the caller.
        /// </summary>
        public SearchClient GetClient()
        {
            EnsureInitialized();
            return _indexClient!.GetSearchClient(_indexName!);
        }

        /// <summary>
        /// Checks only that the endpoint, API key and index name are non-empty; unlike
        /// initialization it ignores BOT_POLICY_ENABLED, so true here does not guarantee GetClient
        /// will succeed. Any exception, such as a missing policy entry, reports false.
        /// </summary>
        public bool IsConfigured()
        {
            try
            {
                var settings = userController.GetUserSettings(SystemUserId, DefaultUserContext, TalleRex.EnterpriseServer.Base.Users.UserSettings.BOT_POLICY);
                if (settings == null)
                {
                    return false;
                }

                var documentIndexingSettings = userController.GetUserSettings(SystemUserId, DefaultUserContext, TalleRex.EnterpriseServer.Base.Users.UserSettings.DOCUMENT_INDEXING_POLICY);

                var endpoint = settings[TalleRex.EnterpriseServer.Base.Users.UserSettings.BOT_POLICY_AZURE_SEARCH_ENDPOINT];
                var apiKey = settings[TalleRex.EnterpriseServer.Base.Users.UserSettings.BOT_POLICY_AZURE_SEARCH_API_KEY];
                var indexName = documentIndexingSettings[TalleRex.EnterpriseServer.Base.Users.UserSettings.DOCUMENT_INDEXING_AZURE_SEARCH_DOCUMENT_INDEX_NAME];

                return !string.IsNullOrEmpty(endpoint) &&
                       !string.IsNullOrEmpty(apiKey) &&
                       !string.IsNullOrEmpty(indexName);
            }
            catch
            {
                return false;
            }
        }

        public string GetIndexName()
        {
            EnsureInitialized();
            return _indexName!;
        }

        /// <summary>
        /// Double-checked locking: the unlocked test skips the lock on the common path, and the
        /// second test stops a thread that waited on the lock from initializing again.
        /// GetAwaiter().GetResult() blocks on the async work and rethrows the original exception
        /// rather than an AggregateException.
        /// </summary>
        private void EnsureInitialized()
        {
            if (_isInitialized)
            {
                return;
            }

            lock (_initLock)
            {
                if (_isInitialized)
                {
                    return;
                }

                InitializeAsync().GetAwaiter().GetResult();
            }
        }

        private async Task InitializeAsync()
        {
            var settings = userController.GetUserSettings(SystemUserId, DefaultUserContext, TalleRex.EnterpriseServer.Base.Users.UserSettings.BOT_POLICY);
            var documentIndexingSettings = userController.GetUserSettings(SystemUserId, DefaultUserContext, TalleRex.EnterpriseServer.Base.Users.UserSettings.DOCUMENT_INDEXING_POLICY);

            // The enabled flag must equal "TRUE" ignoring case; any other value, including "1" or
            // empty, counts as disabled.
            if (settings == null || !string.Equals(settings[TalleRex.EnterpriseServer.Base.Users.UserSettings.BOT_POLICY_ENABLED], "TRUE", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
            }

            var endpoint = settings[TalleRex.EnterpriseServer.Base.Users.UserSettings.BOT_POLICY_AZURE_SEARCH_ENDPOINT];
            var apiKey = settings[TalleRex.EnterpriseServer.Base.Users.UserSettings.BOT_POLICY_AZURE_SEARCH_API_KEY];
            var indexName = documentIndexingSettings[TalleRex.EnterpriseServer.Base.Users.UserSettings.DOCUMENT_INDEXING_AZURE_SEARCH_DOCUMENT_INDEX_NAME];

            if (string.IsNullOrEmpty(endpoint) || string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(indexName))
            {
                throw new InvalidOperationException("Please set Azure Search Document Index settings in Settings -> Policies -> Bot policy");
            }

            this._indexName = indexName;
            // new Uri throws UriFormatException for a malformed endpoint. The fields are assigned
            // before CreateOrUpdateIndexAsync because that method reads them through the
            // null-forgiving operator.
            _indexClient = new SearchIndexClient(new Uri(endpoint), new AzureKeyCredential(apiKey));

            // Create or update the index during initialization
            await CreateOrUpdateIndexAsync();
            _isInitialized = true;
        }

        /// <summary>
        /// A 404 means the index is absent, and a full definition is sent; any other request
        /// failure propagates. An existing index with at least one field only gets the vector field
        /// added, so later changes to other DocumentIndex fields are not pushed to it.
        /// </summary>
        private async Task CreateOrUpdateIndexAsync(CancellationToken cancellationToken = default)
        {
            // Check if the index exists
            SearchIndex? existingIndex = null;
            try
            {
                var response = await _indexClient!.GetIndexAsync(_indexName!, cancellationToken);
                existingIndex = response;
            }
            catch (RequestFailedException ex) when (ex.Status == 404)
            {
                // Index doesn't exist, which is fine
            }

            // If the index exists but lacks the ContentEmbedding field, ensure the field is added
            if (existingIndex is not null && existingIndex.Fields.Count > 0)
            {
                await EnsureVectorFieldExistsAsync(existingIndex, cancellationToken);
                return;
            }

            // Define the index fields using FieldBuilder
            var fieldBuilder = new FieldBuilder();
            // FieldBuilder derives the field list from the DocumentIndex model's properties and
            // their attributes.
            var searchFields = fieldBuilder.Build(typeof(DocumentIndex));

            // Swap the default single vector field for the configured 3072-dim Collection(Single) field
            var contentEmbeddingField = searchFields.SingleOrDefault(field => field.Name == "ContentEmbedding");
            // The model-derived ContentEmbedding field is dropped and replaced by
            // BuildVectorField's version, so creation and the upgrade path in
            // EnsureVectorFieldExistsAsync share one dimension count and profile name.
            if (contentEmbeddingField != null)
            {
                searchFields.Remove(contentEmbeddingField);
            }

            // This profile name must match the VectorSearchProfile declared below, and that
            // profile must name the HNSW configuration, or the service rejects the index.
            searchFields.Add(BuildVectorField("document-vector-profile"));

            // Create the search index with vector search configuration
            var index = new SearchIndex(_indexName!, searchFields)
            {
                VectorSearch = new VectorSearch()
                {
                    Profiles =
                    {
                        new VectorSearchProfile("document-vector-profile", "document-hnsw-vector-config")
                    },
                    Algorithms =
                    {
                        new HnswAlgorithmConfiguration("document-hnsw-vector-config")
                    }
                }
            };

            // Create or update the index
            await _indexClient!.CreateOrUpdateIndexAsync(index, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Does nothing when a field named ContentEmbedding already exists. Otherwise it assigns a
        /// new VectorSearch holding just this profile and HNSW configuration, which replaces
        /// whatever the fetched definition carried, and sends the whole modified definition back.
        /// </summary>
        private async Task EnsureVectorFieldExistsAsync(SearchIndex index, CancellationToken cancellationToken)
        {
            if (index.Fields.Any(f => f.Name == "ContentEmbedding"))
            {
                return;
            }

            index.Fields.Add(BuildVectorField("document-vector-profile"));
            index.VectorSearch = new VectorSearch()
            {
                Profiles =
                {
                    new VectorSearchProfile("document-vector-profile", "document-hnsw-vector-config")
                },
                Algorithms =
                {
                    new HnswAlgorithmConfiguration("document-hnsw-vector-config")
                }
            };

            await _indexClient!.CreateOrUpdateIndexAsync(index, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Every embedding written to this field must have exactly 3072 floats to match
        /// VectorSearchDimensions, and the profile name ties it to the HNSW algorithm configuration
        /// used for vector queries.
        /// </summary>
        private static SearchField BuildVectorField(string vectorSearchProfile) =>
            new(
                name: "ContentEmbedding",
                type: SearchFieldDataType.Collection(SearchFieldDataType.Single))
            {
                IsSearchable = true,
                VectorSearchDimensions = 3072,
                VectorSearchProfileName = vectorSearchProfile
            };
    }
}
