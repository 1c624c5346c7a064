using TalleRex.EnterpriseServer.Code.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

/// <summary>
/// Interface for ApiClient wrapper.
/// </summary>
public interface IApiService
{
    /// <summary>
    /// Gets the ConnectWise API client instance.
    /// </summary>
    /// <returns>ConnectWise API client instance.</returns>
    CynedexConnectWiseApi GetClient();

    /// <summary>
    /// Gets the client ID.
    /// </summary>
    /// <returns>Client ID.</returns>
    string GetClientId();
}
