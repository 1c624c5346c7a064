using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.Connectors;

namespace TalleRex.EnterpriseServer.Code.Connectors;

/// <summary>
/// Azure SSO status, refresh and provisioning for organizations with connections.
/// </summary>
public interface IConnectorSsoService
{
    /// <summary>
    /// Per-connection Azure SSO states for an organization.
    /// </summary>
    IList<ConnectorSsoInfo> GetSsoStatus(int orgItemId);

    /// <summary>
    /// Azure SSO state for one connection of an organization.
    /// </summary>
    ConnectorSsoInfo GetSsoStatus(int orgItemId, int connectionId);

    /// <summary>
    /// Re-checks one connection's SSO health and returns the fresh state.
    /// </summary>
    Task<ConnectorSsoInfo> RefreshAsync(int orgItemId, int connectionId, CancellationToken ct = default);

    /// <summary>
    /// Re-checks the SSO health of an organization's connections.
    /// </summary>
    Task RefreshOrganizationAsync(int orgItemId, CancellationToken ct = default);

    /// <summary>
    /// Provisions SSO through the chosen connection and returns the action result.
    /// </summary>
    Task<ConnectorActionResult> ProvisionAsync(ConnectorSsoProvisionModel model, CancellationToken ct = default);

    /// <summary>
    /// Re-checks the SSO health of one connection.
    /// </summary>
    Task RefreshConnectionAsync(ConnectorConnection connection, CancellationToken ct = default);
}
