/*
 * Connector management API in which every action is a POST routed as controller/action and
 * forwarded to one of five injected services. IConnectorsController takes connection, catalog,
 * license, storage and test calls, and the recommendation service does waste analysis. The
 * lifecycle service covers the offboard preview, license assignment and suspend opt-out, while the
 * sync and SSO services cover their own areas. The controller keeps no state beyond these
 * references. Two actions reshape service output into info objects, and single-action results pass
 * through ToInfo so callers get a Success, Message and ExternalUserId triple.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Connectors;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// Connection, catalog and organization-wide reads use PeerPerm.ConnectorsManage. Offboarding,
/// provisioning lists, per-user licenses, storage, access-group state, assignment and opt-out use
/// PeerPerm.UsersManage. Reads are at View and changes at Execute, with Save for AddConnection;
/// revocation and deletion require Full.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esConnectorsController : ControllerBase
{
	/// <summary>
	/// Serves most actions; the other four services each back only the few actions of their own
	/// concern.
	/// </summary>
	private readonly IConnectorsController _connectors;
	private readonly IConnectorRecommendationService _recommendations;
	private readonly IConnectorLifecycleService _lifecycle;
	private readonly IConnectorSyncService _sync;
	private readonly IConnectorSsoService _sso;

	public esConnectorsController(
		IConnectorsController connectors,
		IConnectorRecommendationService recommendations,
		IConnectorLifecycleService lifecycle,
		IConnectorSyncService sync,
		IConnectorSsoService sso)
	{
		_connectors = connectors;
		_recommendations = recommendations;
		_lifecycle = lifecycle;
		_sync = sync;
		_sso = sso;
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Connectors: list connector types available for creating new connections (catalog entries, including state parmitVisibility). No parameters.")]
	public IList<ConnectorTypeInfo> GetAvailableConnectorTypes()
	{
		// Each catalog entry triggers two more lookups by ConnectorKey, so a catalog of 5 types
		// makes 11 calls on _connectors. Capabilities is cast to int for transport. When
		// ExternalOrgIdField is null, label and help text come out null, Required falls back to
		// false and Supported is false. When the field is present, Supported is true and Required
		// mirrors the field.
		return _connectors.GetAvailableConnectorTypes().Select(d => new ConnectorTypeInfo
		{
			ConnectorKey = d.ConnectorKey,
			DisplayName = d.DisplayName,
			Capabilities = (int)d.Capabilities,
			Settings = _connectors.GetSettingDescriptors(d.ConnectorKey),
			Credentials = _connectors.GetCredentialDescriptors(d.ConnectorKey),
			ExternalOrgIdLabel = d.ExternalOrgIdField?.Label,
			ExternalOrgIdHelpText = d.ExternalOrgIdField?.HelpText,
			ExternalOrgIdRequired = d.ExternalOrgIdField?.Required ?? false,
			ExternalOrgIdSupported = d.ExternalOrgIdField != null,
		}).ToList();
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.View)]
	[AiExposed("Connectors: preview CURRENT (net-settled) monthly costs of a user's connector licenses (suspended/pending actions included) — NOT a proration preview. Params: orgItemId (int, required, auto-injected), accountId (int, required).")]
	public ConnectorOffboardPreviewInfo GetOffboardPreview([OrgItemId] int orgItemId, int accountId)
	{
		// Reads through the lifecycle service rather than _connectors, because the preview is tied
		// to the offboarding flow that service owns.
		return _lifecycle.GetOffboardPreview(orgItemId, accountId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Connectors: list all connector connections of an organization. Params: orgItemId (int, required, auto-injected).")]
	public IList<ConnectorConnectionInfo> GetConnections([OrgItemId] int orgItemId)
	{
		return _connectors.GetConnections(orgItemId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	public ConnectorConnectionInfo GetConnection([OrgItemId] int orgItemId, int connectionId)
	{
		// Both orgItemId and connectionId are handed to the service; how a connection id from
		// another organization is treated is decided there.
		return _connectors.GetConnection(orgItemId, connectionId);
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.View)]
	public bool HasEnabledConnections([OrgItemId] int orgItemId)
	{
		return _connectors.HasEnabledConnections(orgItemId);
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.View)]
	public IList<ConnectorLicenseInfo> GetLicensesForUserProvisioning([OrgItemId] int orgItemId)
	{
		// This action and GetLicenses make the same service call and differ only in the boolean.
		// It is true here, under UsersManage, and false there, under ConnectorsManage. What the
		// flag selects is decided inside GetLicenses.
		return _connectors.GetLicenses(orgItemId, true);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Connectors: list available licenses across all connections of an organization for user (de)provisioning. Params: orgItemId (int, required, auto-injected).")]
	public IList<ConnectorLicenseInfo> GetLicenses([OrgItemId] int orgItemId)
	{
		return _connectors.GetLicenses(orgItemId, false);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.Execute)]
	public async Task<ConnectorSyncResultInfo> SyncOrganization([OrgItemId] int orgItemId)
	{
		// Awaiting the sync means the HTTP response is sent only after the whole organization sync
		// finishes, so a long sync holds the request open.
		return await _sync.SyncOrganizationAsync(orgItemId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Analyze connector billing waste for an organization: misassigned full user licenses (person or service account should use free Teams Essentials which has no M365 right, so don't respectively recommend a downgrade), AP for internal 365 accounts AND service accounts in Entra, Classic/MEKM use on M365 tenancies, Quick Launch Pack licenses disconnected from a tenancy, Managed Devices, leftover licenses, suspended users still holding licenses, and stale connections. Good to consider when sorting out a bill or when analysis on utilization is requested.")]
	public IList<ConnectorRecommendationInfo> GetRecommendations([OrgItemId] int orgItemId)
	{
		// Type is converted with ToString, so its text form is what callers receive. The other
		// eleven fields are copied one to one.
		return _recommendations.GetRecommendations(orgItemId).Select(r => new ConnectorRecommendationInfo
		{
			Type = r.Type.ToString(),
			ConnectionId = r.ConnectionId,
			ConnectorKey = r.ConnectorKey,
			ConnectionName = r.ConnectionName,
			Sku = r.Sku,
			LicenseName = r.LicenseName,
			Quantity = r.Quantity,
			MonthlyCostRecoverable = r.MonthlyCostRecoverable,
			Currency = r.Currency,
			Detail = r.Detail,
			UserEmail = r.UserEmail,
			CynedexAccountId = r.CynedexAccountId,
		}).ToList();
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.View)]
	[AiExposed("Connectors: list the connector licenses assigned to a user. Params: orgItemId (int, required, auto-injected), accountId (int, required).")]
	public IList<ConnectorUserLicenseInfo> GetUserLicenses([OrgItemId] int orgItemId, int accountId)
	{
		// Returns the assignments of one account; GetOrganizationUserLicenses returns the same
		// shape for every user of the organization.
		return _connectors.GetUserLicenses(orgItemId, accountId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Connectors: get the Entra access-group candidates + recommendation for an organization (which Entra groups may gate license assignment). Params: orgItemId (int, required, auto-injected).")]
	public EntraAccessGroupCandidatesInfo GetEntraAccessGroupCandidates([OrgItemId] int orgItemId)
	{
		return _connectors.GetEntraAccessGroupCandidates(orgItemId);
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.View)]
	[AiExposed("Connectors: get per-user Entra access-group gate state (whether license assignment is currently gated for a user). Params: orgItemId (int, required, auto-injected), accountId (int, required).")]
	public IList<ConnectorUserAccessGroupStatusInfo> GetUserAccessGroupStatus([OrgItemId] int orgItemId, int accountId)
	{
		return _connectors.GetUserAccessGroupStatus(orgItemId, accountId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Connectors: list the connector licenses assigned to all users of an organization. Params: orgItemId (int, required, auto-injected).")]
	public IList<ConnectorUserLicenseInfo> GetOrganizationUserLicenses([OrgItemId] int orgItemId)
	{
		return _connectors.GetOrganizationUserLicenses(orgItemId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Connectors: list connector storage usage of all users of an organization. Params: orgItemId (int, required, auto-injected).")]
	public IList<ConnectorUserStorageInfo> GetOrganizationUserStorage([OrgItemId] int orgItemId)
	{
		// Uses the GetUserStorage overload without an account id; the per-user action below passes
		// accountId to the same-named call.
		return _connectors.GetUserStorage(orgItemId);
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.View)]
	[AiExposed("Connectors: get connector storage usage of a user. Params: orgItemId (int, required, auto-injected), accountId (int, required).")]
	public IList<ConnectorUserStorageInfo> GetUserStorage([OrgItemId] int orgItemId, int accountId)
	{
		return _connectors.GetUserStorage(orgItemId, accountId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Connectors: get visibility (EARLY PREVIEW) on pooled/shared M365 storage quotas — which positions/sites have pooled storage and whether any user's file is tied to one.")]
	public IList<ConnectorSharedStorageInfo> GetSharedStorage([OrgItemId] int orgItemId)
	{
		return _connectors.GetSharedStorage(orgItemId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Connectors: list the storage positions of an organization's connections. Params: orgItemId (int, required, auto-injected).")]
	public IList<ConnectorStoragePositionInfo> GetStoragePositions([OrgItemId] int orgItemId)
	{
		return _connectors.GetStoragePositions(orgItemId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.View)]
	[AiExposed("Connectors: SSO (Plug&Security) state for an organization's connections. Params: orgItemId (int, required, auto-injected).")]
	public IList<ConnectorSsoInfo> GetSsoStatus([OrgItemId] int orgItemId)
	{
		// Reads the stored SSO state for all connections, while RefreshSsoStatus goes to the
		// service for a single connection.
		return _sso.GetSsoStatus(orgItemId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.Execute)]
	public async Task<ConnectorSsoInfo> RefreshSsoStatus([OrgItemId] int orgItemId, int connectionId)
	{
		// Returns the one ConnectorSsoInfo the service produces for this connection.
		return await _sso.RefreshAsync(orgItemId, connectionId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.Execute)]
	public async Task<ConnectorActionResultInfo> ProvisionSso([OrgItemId] int orgItemId, ConnectorSsoProvisionModel model)
	{
		// Writes the separate orgItemId parameter over whatever OrgItemId the client put in the
		// model body, so ProvisionAsync works with that organization. Without this line, the
		// body's value would reach the service.
		model.OrgItemId = orgItemId;
		var result = await _sso.ProvisionAsync(model);
		return ToInfo(result);
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.Execute)]
	public async Task<ConnectorActionResultInfo> AssignUserLicense([OrgItemId] int orgItemId, int accountId, int connectionId, string sku)
	{
		// The lifecycle result goes through ToInfo, so only its Success, Message and
		// ExternalUserId reach the caller.
		var result = await _lifecycle.AssignUserLicenseAsync(orgItemId, accountId, connectionId, sku);
		return ToInfo(result);
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.Full)]
	public async Task<ConnectorActionResultInfo> RevokeUserLicense([OrgItemId] int orgItemId, int accountId, int connectionId, string sku)
	{
		// Same shape as assignment, but it requires Full rather than Execute.
		var result = await _lifecycle.RevokeUserLicenseAsync(orgItemId, accountId, connectionId, sku);
		return ToInfo(result);
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.Execute)]
	public async Task<IList<ConnectorBulkUserResultInfo>> AssignUserLicensesBulk([OrgItemId] int orgItemId, List<int> accountIds, int connectionId, string sku)
	{
		// Both bulk actions share SetUserLicensesBulkAsync, where the last argument true assigns
		// and false revokes. The service's list of ConnectorBulkUserResultInfo is returned
		// directly instead of going through ToInfo.
		return await _lifecycle.SetUserLicensesBulkAsync(orgItemId, accountIds, connectionId, sku, true);
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.Full)]
	public async Task<IList<ConnectorBulkUserResultInfo>> RevokeUserLicensesBulk([OrgItemId] int orgItemId, List<int> accountIds, int connectionId, string sku)
	{
		// Passing false selects revocation; accountIds, connectionId and sku are forwarded exactly
		// as in the assign variant.
		return await _lifecycle.SetUserLicensesBulkAsync(orgItemId, accountIds, connectionId, sku, false);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.Save)]
	public int AddConnection([OrgItemId] ConnectorConnectionSaveModel model)
	{
		// Here [OrgItemId] sits on the whole model instead of a separate int. The action returns
		// the int the service produces.
		return _connectors.AddConnection(model);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.Execute)]
	public void UpdateConnection([OrgItemId] ConnectorConnectionSaveModel model)
	{
		// Runs at Execute rather than Save and returns nothing, so failures can reach the caller
		// only as exceptions.
		_connectors.UpdateConnection(model);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.Full)]
	public void DeleteConnection([OrgItemId] int orgItemId, int connectionId)
	{
		// Needs Full and returns nothing; the service receives both the organization and the
		// connection id.
		_connectors.DeleteConnection(orgItemId, connectionId);
	}

	[HttpPost]
	[Access(PeerPerm.ConnectorsManage, RoleAccessType.Execute)]
	public async Task<ConnectorActionResultInfo> TestConnection([OrgItemId] int orgItemId, int connectionId)
	{
		// The test outcome is mapped through ToInfo like the license and SSO actions.
		var result = await _connectors.TestConnectionAsync(orgItemId, connectionId);
		return ToInfo(result);
	}

	private static ConnectorActionResultInfo ToInfo(ConnectorActionResult result)
	{
		// Shared mapper for single-action results: exactly three properties are carried over, and
		// nothing else from ConnectorActionResult reaches the caller.
		return new ConnectorActionResultInfo
		{
			Success = result.Success,
			Message = result.Message,
			ExternalUserId = result.ExternalUserId,
		};
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.View)]
	public bool GetSuspendOptOut([OrgItemId] int orgItemId, int accountId)
	{
		// Read side of the suspend opt-out flag for one account, paired with SetSuspendOptOut
		// below; both go through the lifecycle service.
		return _lifecycle.GetSuspendOptOut(orgItemId, accountId);
	}

	[HttpPost]
	[Access(PeerPerm.UsersManage, RoleAccessType.Execute)]
	public void SetSuspendOptOut([OrgItemId] int orgItemId, int accountId, bool optOut)
	{
		// Stores the given optOut value for this account; no value is returned.
		_lifecycle.SetSuspendOptOut(orgItemId, accountId, optOut);
	}
}
