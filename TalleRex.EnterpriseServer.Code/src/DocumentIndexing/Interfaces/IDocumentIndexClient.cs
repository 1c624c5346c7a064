using Azure.Search.Documents;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces
{
    /// <summary>
    /// Provides access to the Azure AI Search client for document indexing.
    /// </summary>
    public interface IDocumentIndexClient
    {
        /// <summary>
        /// Gets the SearchClient for search and sync operations.
        /// </summary>
        /// <returns>The configured SearchClient instance.</returns>
        SearchClient GetClient();

        /// <summary>
        /// Checks whether document indexing is configured in Sys_Config.
        /// </summary>
        /// <returns>True if all required document indexing configuration values exist.</returns>
        bool IsConfigured();

        /// <summary>
        /// Gets the configured index name.
        /// </summary>
        /// <returns>The Azure AI Search index name.</returns>
        string GetIndexName();
    }
}
