using TalleRex.Connectors.Base.Models;

namespace TalleRex.Connectors.Base;

/// <summary>
/// One SaaS platform the panel manages licences, accounts, storage and single sign-on on. A connector
/// runs against a <see cref="ConnectorConnection"/> (an organization's account on that platform); the
/// panel checks <see cref="GetEffectiveCapabilities"/> before each call, so a connector is only asked
/// for what it said it can do.
/// </summary>
public interface ISaaSConnector
{
    /// <summary>The registry key the connections store (ConnectorConnections.ConnectorKey).</summary>
    string Key { get; }

    string DisplayName { get; }

    /// <summary>What the platform's API can do at all.</summary>
    ConnectorCapabilities Capabilities { get; }

    /// <summary>The non-secret settings a connection of this connector takes.</summary>
    IReadOnlyList<ConnectorSettingDescriptor> SettingDescriptors { get; }

    /// <summary>The credentials a connection of this connector takes (kept in the vault).</summary>
    IReadOnlyList<ConnectorCredentialDescriptor> CredentialDescriptors { get; }

    /// <summary>What the connector can do for this connection (its plan and settings may allow less).</summary>
    ConnectorCapabilities GetEffectiveCapabilities(ConnectorConnection connection);

    /// <summary>Why the capability is not available for this connection, or null to let the caller word it.</summary>
    string ExplainUnsupported(ConnectorConnection connection, ConnectorCapabilities capability);

    /// <summary>How the platform keeps a leaver's data without a paid licence, or null when it gives no way.</summary>
    string ExplainRetentionAlternative(ConnectorConnection connection, string sku);

    Task<ConnectorActionResult> TestConnectionAsync(ConnectorConnection connection, CancellationToken ct = default);

    Task<IReadOnlyList<ConnectorLicense>> GetLicenseInventoryAsync(ConnectorConnection connection, CancellationToken ct = default);

    Task<IReadOnlyList<ConnectorUserLicense>> GetAssignmentsAsync(ConnectorConnection connection, CancellationToken ct = default);

    Task<ConnectorStorageReport> GetStorageReportAsync(ConnectorConnection connection, CancellationToken ct = default);

    Task<ConnectorSsoStatus> GetSsoStatusAsync(ConnectorConnection connection, CancellationToken ct = default);

    Task<ConnectorActionResult> ProvisionSsoAsync(ConnectorConnection connection, ConnectorSsoProvisionRequest request, CancellationToken ct = default);

    Task<ConnectorActionResult> ProvisionUserAsync(ConnectorConnection connection, ProvisionRequest request, CancellationToken ct = default);

    Task<ConnectorActionResult> SuspendUserAsync(ConnectorConnection connection, string externalUserId, IReadOnlyList<string> skus, CancellationToken ct = default);

    Task<ConnectorActionResult> DeprovisionUserAsync(ConnectorConnection connection, string target, ConnectorAccountRemoval removal, IReadOnlyList<string> skus, CancellationToken ct = default);

    Task<ConnectorActionResult> AssignLicenseAsync(ConnectorConnection connection, string user, string sku, CancellationToken ct = default);

    Task<ConnectorActionResult> RevokeLicenseAsync(ConnectorConnection connection, string user, string sku, CancellationToken ct = default);

    /// <summary>One result per user, in the order of <paramref name="users"/>.</summary>
    Task<IReadOnlyList<ConnectorActionResult>> SetLicenseBulkAsync(ConnectorConnection connection, IReadOnlyList<string> users, string sku, bool assign, CancellationToken ct = default);
}
