/*
 * Contract for managing an organization's connector connections. It describes the available
 * connector types and their setting and credential fields, and reads connections, licences and
 * storage. It also adds, updates, deletes and tests connections. Most methods take the
 * organization item id, and connector types are identified by a string key.
 */
using TalleRex.EnterpriseServer.Base.Connectors;

namespace TalleRex.EnterpriseServer.Code.Connectors;

public interface IConnectorsController
{
    IList<TalleRex.Connectors.Base.ConnectorDescriptor> GetAvailableConnectorTypes();

    List<ConnectorSettingDescriptorInfo> GetSettingDescriptors(string connectorKey);

    List<ConnectorCredentialDescriptorInfo> GetCredentialDescriptors(string connectorKey);

    IList<ConnectorConnectionInfo> GetConnections(int orgItemId);

    ConnectorConnectionInfo GetConnection(int orgItemId, int connectionId);

    bool HasEnabledConnections(int orgItemId);

    IList<ConnectorLicenseInfo> GetLicenses(int orgItemId, bool enabledOnly = false);

    IList<ConnectorUserLicenseInfo> GetUserLicenses(int orgItemId, int accountId);

    IList<ConnectorUserLicenseInfo> GetOrganizationUserLicenses(int orgItemId);

    /// <summary>
    /// Returns storage for the whole organization; the overload below also takes an account id.
    /// </summary>
    IList<ConnectorUserStorageInfo> GetUserStorage(int orgItemId);

    IList<ConnectorUserStorageInfo> GetUserStorage(int orgItemId, int accountId);

    IList<ConnectorSharedStorageInfo> GetSharedStorage(int orgItemId);

    IList<ConnectorStoragePositionInfo> GetStoragePositions(int orgItemId);

    /// <summary>
    /// Add returns an int, while Update takes the same model type and returns nothing.
    /// </summary>
    int AddConnection(ConnectorConnectionSaveModel model);

    void UpdateConnection(ConnectorConnectionSaveModel model);

    void DeleteConnection(int orgItemId, int connectionId);

    /// <summary>
    /// The only asynchronous member here, with an optional cancellation token.
    /// </summary>
    Task<TalleRex.Connectors.Base.Models.ConnectorActionResult> TestConnectionAsync(int orgItemId, int connectionId, CancellationToken ct = default);

    /// <summary>
    /// Candidate Entra groups for the organization's Entra group picker.
    /// </summary>
    EntraAccessGroupCandidatesInfo GetEntraAccessGroupCandidates(int orgItemId);

    /// <summary>
    /// The user's access group sync status on the capable connections of their organization.
    /// </summary>
    IList<ConnectorUserAccessGroupStatusInfo> GetUserAccessGroupStatus(int orgItemId, int accountId);
}
