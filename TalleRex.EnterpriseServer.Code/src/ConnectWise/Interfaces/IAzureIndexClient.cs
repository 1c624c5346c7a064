using Azure.Search.Documents;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

/// <summary>
/// Interface for Azure Index client.
/// </summary>
public interface IAzureIndexClient
{
    /// <summary>
    /// Gets the Azure Search client.
    /// </summary>
    /// <returns>Azure Search client.</returns>
    SearchClient GetClient();

    /// <summary>
    /// Gets an alternative Azure Search client.
    /// </summary>
    /// <returns>Alternative Azure Search client.</returns>
    SearchClient GetAltClient();

    /// <summary>
    /// Checks if the Azure Index client is configured.
    /// </summary>
    /// <returns><see langword="true"/> if the client is configured; otherwise, <see langword="false"/>.</returns>
    bool IsConfigured();
}
