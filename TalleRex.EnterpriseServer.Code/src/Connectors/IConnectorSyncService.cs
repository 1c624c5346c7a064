using TalleRex.EnterpriseServer.Base.Connectors;

namespace TalleRex.EnterpriseServer.Code.Connectors;

public interface IConnectorSyncService
{
    /// <summary>
    /// Syncs every organization. Returns the failures as messages.
    /// </summary>
    Task<IReadOnlyList<string>> SyncAllAsync(CancellationToken ct = default);

    /// <summary>
    /// Syncs one organization and returns the result.
    /// </summary>
    Task<ConnectorSyncResultInfo> SyncOrganizationAsync(int orgItemId, CancellationToken ct = default);

    /// <summary>
    /// Syncs the connections of one package and returns the result.
    /// </summary>
    Task<ConnectorSyncResultInfo> SyncPackageAsync(int packageId, CancellationToken ct = default);

    /// <summary>
    /// Syncs one connection.
    /// </summary>
    Task<string> SyncConnectionAsync(int connectionId, CancellationToken ct = default);
}
