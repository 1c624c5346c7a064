using TalleRex.EnterpriseServer.Base.Connectors;

namespace TalleRex.EnterpriseServer.Code.Connectors;

/// <summary>
/// Checks connections and SSO for authentication failures.
/// </summary>
public interface IConnectorAuthHealthService
{
    /// <summary>
    /// Checks connections and organizations for authentication failures.
    /// Returns the failures found this run.
    /// </summary>
    Task<IReadOnlyList<ConnectorAuthFailure>> CheckAllAsync(CancellationToken ct = default);

    /// <summary>
    /// The organizations with Azure SSO authentication issues.
    /// </summary>
    IReadOnlyList<ConnectorAuthFailure> CheckSsoIssues();
}
