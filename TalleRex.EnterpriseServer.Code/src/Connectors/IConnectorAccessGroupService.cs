using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.Connectors;

namespace TalleRex.EnterpriseServer.Code.Connectors;

public enum ConnectorAccessGroupOutcomeKind
{
    /// <summary>
    /// The connection has no Entra group, so nothing was done.
    /// </summary>
    NotConfigured,
    Added,
    /// <summary>
    /// Adding or removing is a no-op when membership already matches.
    /// </summary>
    AlreadyMember,
    Removed,
    NotAMember,
    /// <summary>
    /// Reported as an outcome rather than thrown.
    /// </summary>
    Failed
}

public interface IConnectorAccessGroupService
{
    /// <summary>
    /// Adds the account to the connection's configured Entra group.
    /// </summary>
    Task<ConnectorAccessGroupOutcome> GrantAsync(int orgItemId, int connectionId, int accountId);

    /// <summary>
    /// Removes the account from the connection's configured Entra group.
    /// </summary>
    Task<ConnectorAccessGroupOutcome> RevokeAsync(int orgItemId, int connectionId, int accountId);

    /// <summary>
    /// Removes the account from the groups of the organization's connections on suspension.
    /// </summary>
    Task SuspendAsync(int orgItemId, int accountId);

    /// <summary>
    /// Handles the account's groups on restore.
    /// </summary>
    Task RestoreAsync(int orgItemId, int accountId);

    /// <summary>
    /// Removes the account's group membership before the account is deleted.
    /// </summary>
    Task RemoveBeforeDeleteAsync(int orgItemId, int accountId);

    /// <summary>
    /// Reconciles the membership of a connection's configured group.
    /// </summary>
    Task ReconcileAsync(ConnectorConnection connection, CancellationToken ct = default);

    /// <summary>
    /// Synchronous counterpart of <see cref="ReconcileAsync(ConnectorConnection, CancellationToken)"/>.
    /// </summary>
    void Reconcile(int orgItemId, int connectionId, string connectorKey, CancellationToken ct = default);

    /// <summary>
    /// Candidate groups for the organization's Entra group picker.
    /// </summary>
    EntraAccessGroupCandidatesInfo GetCandidates(int orgItemId);

    /// <summary>
    /// Validates a configured Entra group for the organization before saving.
    /// </summary>
    string ValidateForSave(int orgItemId, string groupId);

    /// <summary>
    /// Access group check run by the connection test.
    /// </summary>
    (bool IsSuccess, string ResultText)? CheckForTestConnection(int orgItemId, int connectionId);

    /// <summary>
    /// Stored access group sync status for every capable connection of a user.
    /// </summary>
    IList<ConnectorUserAccessGroupStatusInfo> GetUserStatus(int orgItemId, int accountId);
}
