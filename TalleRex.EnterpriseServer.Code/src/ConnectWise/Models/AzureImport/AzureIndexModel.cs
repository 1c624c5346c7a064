using Azure.Search.Documents.Indexes;
using Azure.Search.Documents.Indexes.Models;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;

/// <summary>
/// Represents configuration and runtime state for interacting with an Azure Search index.
/// </summary>
public class AzureIndexModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AzureIndexModel"/> class with the provided policy names and a default initialization state.
    /// </summary>
    /// <param name="endpointUrlPolicy">The policy key for the Azure Search endpoint URL.</param>
    /// <param name="apiKeyPolicy">The policy key for the Azure Search API key.</param>
    /// <param name="indexNamePolicy">The policy key for the Azure Search index name.</param>
    public AzureIndexModel(string endpointUrlPolicy, string apiKeyPolicy, string indexNamePolicy)
    {
        // These hold policy keys to look up the endpoint, key and index name, not the values
        // themselves.
        EndpointUrlPolicy = endpointUrlPolicy;
        ApiKeyPolicy = apiKeyPolicy;
        IndexNamePolicy = indexNamePolicy;
    }

    /// <summary>
    /// Gets the Azure Search endpoint URL.
    /// </summary>
    public string EndpointUrlPolicy { get; }

    /// <summary>
    /// Gets the Azure Search API key used to authenticate requests.
    /// </summary>
    public string ApiKeyPolicy { get; }

    /// <summary>
    /// Gets the name of the Azure Search index to use for indexing and querying operations.
    /// </summary>
    public string IndexNamePolicy { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the index client and index structure have been initialized.
    /// </summary>
    public bool IsInitialized { get; set; }

    /// <summary>
    /// Gets or sets the search client used for interacting with the Azure Search index.
    /// </summary>
    public SearchIndexClient? IndexClient { get; set; }

    /// <summary>
    /// Gets or sets the predefined index structure based on the expected schema.
    /// </summary>
    public SearchIndex? IndexStructure { get; set; }

    /// <summary>
    /// Gets or sets the name of the actual index used during processing (may differ from <see cref="IndexNamePolicy"/>).
    /// </summary>
    public string? IndexName { get; set; }
}
