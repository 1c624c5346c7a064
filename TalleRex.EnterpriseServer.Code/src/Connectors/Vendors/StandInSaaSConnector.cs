// Stand-in for the vendor connectors (Adobe, Claude, DocuSign, Google, Keeper, Slack, Zoom): each speaks to its
// vendor's cloud API, which cannot be reached here and whose connector projects no folder holds.
// The stand-in registers the connector under its key so connections can be stored and listed; it offers no
// capability, fails its connection test, and a sync of it fails, saying why.
using TalleRex.Connectors.Base.Models;

namespace TalleRex.Connectors.Base;

public class StandInSaaSConnector : ISaaSConnector
{
    public StandInSaaSConnector(string key, string displayName)
    {
        Key = key;
        DisplayName = displayName;
    }

    public string Key { get; }
    public string DisplayName { get; }
    public ConnectorCapabilities Capabilities => ConnectorCapabilities.None;
    public IReadOnlyList<ConnectorSettingDescriptor> SettingDescriptors { get; } = Array.Empty<ConnectorSettingDescriptor>();
    public IReadOnlyList<ConnectorCredentialDescriptor> CredentialDescriptors { get; } = Array.Empty<ConnectorCredentialDescriptor>();

    private string Unavailable => $"The {DisplayName} API cannot be reached from this installation (stand-in connector).";

    public ConnectorCapabilities GetEffectiveCapabilities(ConnectorConnection connection) => Capabilities;
    public string ExplainUnsupported(ConnectorConnection connection, ConnectorCapabilities capability) => Unavailable;
    public string ExplainRetentionAlternative(ConnectorConnection connection, string sku) => null;

    public Task<ConnectorActionResult> TestConnectionAsync(ConnectorConnection connection, CancellationToken ct = default) => Failed();
    public Task<IReadOnlyList<ConnectorLicense>> GetLicenseInventoryAsync(ConnectorConnection connection, CancellationToken ct = default) => throw new InvalidOperationException(Unavailable);
    public Task<IReadOnlyList<ConnectorUserLicense>> GetAssignmentsAsync(ConnectorConnection connection, CancellationToken ct = default) => throw new InvalidOperationException(Unavailable);
    public Task<ConnectorStorageReport> GetStorageReportAsync(ConnectorConnection connection, CancellationToken ct = default) => throw new InvalidOperationException(Unavailable);
    public Task<ConnectorSsoStatus> GetSsoStatusAsync(ConnectorConnection connection, CancellationToken ct = default) => throw new InvalidOperationException(Unavailable);
    public Task<ConnectorActionResult> ProvisionSsoAsync(ConnectorConnection connection, ConnectorSsoProvisionRequest request, CancellationToken ct = default) => Failed();
    public Task<ConnectorActionResult> ProvisionUserAsync(ConnectorConnection connection, ProvisionRequest request, CancellationToken ct = default) => Failed();
    public Task<ConnectorActionResult> SuspendUserAsync(ConnectorConnection connection, string externalUserId, IReadOnlyList<string> skus, CancellationToken ct = default) => Failed();
    public Task<ConnectorActionResult> DeprovisionUserAsync(ConnectorConnection connection, string target, ConnectorAccountRemoval removal, IReadOnlyList<string> skus, CancellationToken ct = default) => Failed();
    public Task<ConnectorActionResult> AssignLicenseAsync(ConnectorConnection connection, string user, string sku, CancellationToken ct = default) => Failed();
    public Task<ConnectorActionResult> RevokeLicenseAsync(ConnectorConnection connection, string user, string sku, CancellationToken ct = default) => Failed();

    public Task<IReadOnlyList<ConnectorActionResult>> SetLicenseBulkAsync(ConnectorConnection connection, IReadOnlyList<string> users, string sku, bool assign, CancellationToken ct = default) =>
        Task.FromResult<IReadOnlyList<ConnectorActionResult>>(users.Select(_ => ConnectorActionResult.Fail(Unavailable)).ToList());

    private Task<ConnectorActionResult> Failed() => Task.FromResult(ConnectorActionResult.Fail(Unavailable));
}
