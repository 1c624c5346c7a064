using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.Connectors;

namespace TalleRex.EnterpriseServer.Code.Connectors;

/// <summary>
/// Executes suspend, restore, offboarding and licence assignment of organization
/// users against the organization's connections.
/// </summary>
public interface IConnectorLifecycleService
{
    /// <summary>
    /// Revokes the user's licences on suspension.
    /// </summary>
    Task SuspendUserLicensesAsync(int orgItemId, int accountId, CancellationToken ct = default);

    /// <summary>
    /// Re-applies the licences that were revoked at the time of suspension.
    /// </summary>
    Task RestoreUserLicensesAsync(int orgItemId, int accountId, CancellationToken ct = default);

    /// <summary>
    /// Offboards a deleted user, optionally releasing licences and deleting accounts.
    /// </summary>
    Task OffboardDeletedUserAsync(int orgItemId, int accountId, bool releaseLicenses, bool deleteAccounts, CancellationToken ct = default);

    /// <summary>
    /// Read-only preview of what an offboarding would do.
    /// </summary>
    ConnectorOffboardPreviewInfo GetOffboardPreview(int orgItemId, int accountId);

    /// <summary>
    /// Assigns the selected licences to an organization user.
    /// </summary>
    Task ProvisionUserLicensesAsync(int orgItemId, int accountId, IReadOnlyList<ConnectorProvisionSelection> selections, string firstName = null, string lastName = null, CancellationToken ct = default);

    /// <summary>
    /// Assigns the selected SKU to a user on one connection.
    /// </summary>
    Task<ConnectorActionResult> AssignUserLicenseAsync(int orgItemId, int accountId, int connectionId, string sku, CancellationToken ct = default);

    /// <summary>
    /// Revokes the selected SKU from one user on the selected connection.
    /// </summary>
    Task<ConnectorActionResult> RevokeUserLicenseAsync(int orgItemId, int accountId, int connectionId, string sku, CancellationToken ct = default);

    /// <summary>
    /// Assigns or revokes one SKU on one connection for selected users.
    /// </summary>
    Task<IList<ConnectorBulkUserResultInfo>> SetUserLicensesBulkAsync(int orgItemId, IReadOnlyList<int> accountIds, int connectionId, string sku, bool assign, CancellationToken ct = default);

    /// <summary>
    /// Removes the account from its access groups before it is deleted.
    /// </summary>
    Task RemoveFromAccessGroupsBeforeDeleteAsync(int orgItemId, int accountId);

    /// <summary>
    /// The per-user suspend opt-out flag.
    /// </summary>
    bool GetSuspendOptOut(int orgItemId, int accountId);

    /// <summary>
    /// Sets the per-user suspend opt-out flag.
    /// </summary>
    void SetSuspendOptOut(int orgItemId, int accountId, bool optOut);
}
