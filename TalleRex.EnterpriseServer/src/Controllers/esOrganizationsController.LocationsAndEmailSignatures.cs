/*
 * Exposes HTTP POST endpoints for organization service levels, locations, email signatures,
 * signature groups and directory entries for import. Each action is guarded by one or more Access
 * attributes, which name a permission and the access level it needs, and then passes its arguments
 * to the shared _organizationController field. Most actions return the controller's result
 * unchanged. GetOrganizationLocation, GetOrganizationLocationFast and GetEmailSignatureById also
 * inspect the loaded object's organization before returning it, and return null when that check
 * fails.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Import;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.Base.MvcWebApi.Attributes;
using PeerPerm = TalleRex.Base.Access.PeerPerm;
using PeerPermContext = TalleRex.Base.Access.PeerPermContext;
using RoleAccessType = TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType;


namespace TalleRex.EnterpriseServer.Controllers
{
	public partial class esOrganizationsController : Microsoft.AspNetCore.Mvc.ControllerBase
	{
		/// <summary>
		/// The three service-level actions use the organization_users permission, limited to org
		/// account types. Add and update need Write and removal needs Delete; the integer result of
		/// the add is passed back unchanged.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.organization_users, RoleAccessType.Write, AccountTypes = PeerPermContext.org)]
		public async Task<int> AddOrganizationServiceLevel(OrganizationServiceLevel orgServiceLevel)
		{
			return await _organizationController.AddOrganizationServiceLevel(orgServiceLevel);
		}

		[HttpPost]
		[Access(PeerPerm.organization_users, RoleAccessType.Write, AccountTypes = PeerPermContext.org)]
		public async Task UpdateOrganizationServiceLevel(OrganizationServiceLevel orgServiceLevel)
		{
			await _organizationController.UpdateOrganizationServiceLevel(orgServiceLevel);
		}

		[HttpPost]
		[Access(PeerPerm.organization_users, RoleAccessType.Delete, AccountTypes = PeerPermContext.org)]
		public async Task DeleteOrganizationServiceLevel(int orgServiceLevelId)
		{
			await _organizationController.DeleteOrganizationServiceLevel(orgServiceLevelId);
		}

		/// <summary>
		/// Location actions are keyed by the organization_location permission, with Write for
		/// adding, Manage for updating and Delete for removal.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Write)]
		public int AddOrganizationLocation([OrgItemId] int itemId, OrganizationLocation location)
		{
			return _organizationController.AddOrganizationLocation(itemId, location);
		}

		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Manage)]
		public int UpdateOrganizationLocation([OrgItemId] int itemId, OrganizationLocation location)
		{
			// The third controller argument is fixed to false, so clients of this endpoint cannot
			// choose its value.
			return _organizationController.UpdateOrganizationLocation(itemId, location, false);
		}

		/// <summary>
		/// Unlike the add and update location actions, deletion is awaited asynchronously and
		/// returns the controller's integer result.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Delete)]
		public async Task<int> DeleteOrganizationLocation([OrgItemId] int itemId, int id)
		{
			return await _organizationController.DeleteOrganizationLocation(itemId, id);
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Read)]
		[Access(PeerPerm.server_manage_locations, RoleAccessType.Read)]
		public OrganizationLocation GetOrganizationLocation([OrgItemId] int itemId, int id)
		{
			// The location is looked up by both organization and id, but the result is still
			// checked against the requested organization afterwards.
			var c = _organizationController.GetOrganizationLocation(itemId, id);
			// Null is returned when nothing is found or when the location belongs to another
			// organization. For example, with itemId 5 and an id whose location has ItemId 7, the
			// caller gets null even though it may read organization 5.
			return c == null || c.ItemId != itemId ? null : c;
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Read)]
		public OrganizationLocation GetOrganizationLocationFast(int id)
		{
			// No organization id comes with this request, so the organization check can only run
			// after loading, using the location's own ItemId.
			var c = _organizationController.GetOrganizationLocationFast(id);
			// Null is returned both for a missing location and for one in an organization the
			// security context does not grant access to, so callers cannot tell the two cases
			// apart.
			return c == null || !_securityContext.HasAccessToOrganization(c.ItemId) ? null : c;
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Read)]
		public OrganizationLocation GetDefaultLocationByUserId([UserId] int userId)
		{
			// The default location for the user is returned exactly as the controller produces it.
			return _organizationController.GetDefaultLocationByUserId(userId);
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Read)]
		public List<OrganizationLocation> GetOrganizationLocations([OrgItemId] int itemId)
		{
			return _organizationController.GetOrganizationLocations(itemId);
		}

		/// <summary>
		/// Any of three read permissions is listed here: mailbox, organization location or server
		/// location management.
		/// </summary>
		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.exchange_mailboxes, RoleAccessType.Read)]
		[Access(PeerPerm.organization_location, RoleAccessType.Read)]
		[Access(PeerPerm.server_manage_locations, RoleAccessType.Read)]
		public List<OrganizationLocation> GetOrganizationLocationsFromDb([OrgItemId] int itemId, bool withDefault = true)
		{
			// withDefault is true when the client leaves it out, and it is passed through as
			// given.
			return _organizationController.GetOrganizationLocationsFromDb(itemId, withDefault);
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Read)]
		public List<OrganizationLocation> GetPeerAvailableOrganizationLocations([UserId] int peerUserId)
		{
			return _organizationController.GetPeerAvailableOrganizationLocations(peerUserId);
		}

		/// <summary>
		/// Setting an account's location needs Manage, while reading it back with
		/// GetExchangeAccountLocationId needs only Read.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Manage)]
		public int SetExchangeAccountLocationId([OrgItemId] int itemId, int accountId, int id)
		{
			return _organizationController.SetExchangeAccountLocationId(itemId, accountId, id);
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Read)]
		public int GetExchangeAccountLocationId([OrgItemId] int itemId, int accountId)
		{
			return _organizationController.GetExchangeAccountLocationId(itemId, accountId);
		}


		/// <summary>
		/// Returns nothing to the client, so any outcome of the bulk location change is not
		/// reported by this action.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.organization_location, RoleAccessType.Manage)]
		public void SetLocationForMultipleAccountsBackground([OrgItemId] int itemId, List<int> accountsIds, int locationId, int createdBy)
		{
			// createdBy is taken from the request arguments and forwarded as given, together with
			// the full list of account ids.
			_organizationController.SetLocationForMultipleAccountsBackground(itemId, accountsIds, locationId, createdBy);
		}

		/// <summary>
		/// Get all organization signatures.
		/// </summary>
		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Read)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Read)]
		public List<EmailSignature> GetOrganizationEmailSignatures([OrgItemId] int itemId)
		{
			return _organizationController.GetOrganizationEmailSignatures(itemId);
		}

		/// <summary>
		/// Personal signatures for one account are awaited and returned as an array, under the same
		/// two read permissions as the organization-wide list.
		/// </summary>
		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Read)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Read)]
		public async Task<EmailSignature[]> GetPersonalEmailSignatures([OrgItemId] int itemId, int accountId)
		{
			return await _organizationController.GetPersonalEmailSignatures(itemId, accountId);
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Read)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Read)]
		public EmailSignature GetEmailSignatureById(int id)
		{
			// The signature is loaded by id alone, with no organization given, so ownership is
			// checked on the result instead.
			var o = _organizationController.GetEmailSignatureById(id);
			// Null is returned only when a signature was found and the security context has no
			// access to its ItemID. A missing signature also yields null because o itself is null.
			return o != null && !_securityContext.HasAccessToOrganization(o.ItemID) ? null : o;
		}

		/// <summary>
		/// This paged listing accepts organization_users Read as an alternative to
		/// signature-management Read, unlike the other signature reads, which use the forwarding
		/// permission.
		/// </summary>
		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_users, RoleAccessType.Read)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Read)]
		public async Task<PagedData<EmailSignature>> GetEmailSignaturesPaged([OrgItemId] int orgItemId,
			int? accountId, bool includeOrganization,
			int pageSize, int pageIndex, string searchInput, string searchField, string orderBy)
		{
			// All paging, search and ordering arguments, including the nullable accountId and
			// includeOrganization, are forwarded without checking or defaults.
			return await _organizationController.GetEmailSignaturesPaged(orgItemId, accountId, includeOrganization, pageSize, pageIndex, searchInput, searchField, orderBy);
		}

		/// <summary>
		/// Signature writes follow the same pattern as reads, with either the forwarding or the
		/// signature-management permission listed at Write, Manage or Delete level.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Write)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Write)]
		public void AddEmailSignature(EmailSignature signature)
		{
			_organizationController.AddEmailSignature(signature);
		}

		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Manage)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Manage)]
		public void UpdateEmailSignature(EmailSignature signature)
		{
			_organizationController.UpdateEmailSignature(signature);
		}

		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Delete)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Delete)]
		public void DeleteEmailSignature(int signatureId, [OrgItemId] int itemId)
		{
			// The signature id comes first and the organization id second, in the same order as
			// the controller method.
			_organizationController.DeleteEmailSignature(signatureId, itemId);
		}

		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Manage)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Manage)]
		public void UpdateOrganizationUsersSignatures([OrgItemId] int itemId)
		{
			// The second controller argument is fixed to false for this endpoint.
			_organizationController.UpdateOrganizationUsersSignatures(itemId, false);
		}


		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Manage)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Manage)]
		public void UpdateExchangeAccountEmailSignature(int accountId, [OrgItemId] int itemId)
		{
			_organizationController.UpdateExchangeAccountEmailSignature(accountId, itemId);
		}

		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Manage)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Manage)]
		public void SpaceExchangeServerEmailSignatureManagement([OrgItemId] int itemId, OrganizationPasswordSettings settings)
		{
			_organizationController.UpdateOrganizationPasswordSettings(itemId, settings);
		}

		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Manage)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Manage)]
		public void UpdateOrganizationEmailSignatureSettings([OrgItemId] int itemId, EmailSignatureSettings settings, bool updateAccountsWithoutSignatures)
		{
			// updateAccountsWithoutSignatures is forwarded with the settings, so the client
			// chooses it on each call.
			_organizationController.UpdateOrganizationEmailSignatureSettings(itemId, settings, updateAccountsWithoutSignatures);
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Read)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Read)]
		public EmailSignatureSettings GetOrganizationEmailSignatureSettings([OrgItemId] int itemId)
		{
			return _organizationController.GetOrganizationEmailSignatureSettings(itemId);
		}

		/// <summary>
		/// These two per-account lookups are guarded by exchange_emailsignatures Read, not by the
		/// organization signature permissions used elsewhere.
		/// </summary>
		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.exchange_emailsignatures, RoleAccessType.Read)]
		public async Task<EmailSignature[]> GetEmailSignaturesByAccountId([OrgItemId] int itemId, int accountId, bool personal)
		{
			// The personal flag is passed to the controller unchanged, so a single endpoint serves
			// both choices.
			return await _organizationController.GetEmailSignaturesByAccountId(itemId, accountId, personal);
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.exchange_emailsignatures, RoleAccessType.Read)]
		public async Task<EmailSignature[]> GetAllEmailSignaturesByAccountId([OrgItemId] int orgItemId, int accountId)
		{
			return await _organizationController.GetAllEmailSignaturesByAccountId(orgItemId, accountId);
		}

		/// <summary>
		/// Signature groups are paged with the same search and order arguments as signatures, but
		/// without the account filter.
		/// </summary>
		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Read)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Read)]
		public async Task<PagedData<EmailSignatureGroup>> GetSignatureGroupsPaged([OrgItemId] int orgItemId, int pageSize, int pageIndex, string searchInput, string searchField, string orderBy)
		{
			return await _organizationController.GetSignatureGroupsPaged(orgItemId, pageSize, pageIndex, searchInput, searchField, orderBy);
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Read)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Read)]
		public async Task<EmailSignatureGroup> GetSignatureGroup(int groupId)
		{
			// The group is loaded by groupId alone and returned as the controller produces it.
			return await _organizationController.GetSignatureGroup(groupId);
		}

		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Write)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Write)]
		public async Task<int> CreateSignatureGroup(EmailSignatureGroup group)
		{
			// The integer result of creating the group is passed back to the client unchanged.
			return await _organizationController.CreateSignatureGroup(group);
		}

		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Manage)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Manage)]
		public async Task UpdateSignatureGroup(EmailSignatureGroup group)
		{
			await _organizationController.UpdateSignatureGroup(group);
		}

		[HttpPost]
		[Access(PeerPerm.organization_exchange_forwarding, RoleAccessType.Delete)]
		[Access(PeerPerm.organization_exchange_email_signature_management, RoleAccessType.Delete)]
		public async Task DeleteSignatureGroup(int groupId)
		{
			await _organizationController.DeleteSignatureGroup(groupId);
		}

		/// <summary>
		/// The two directory import queries both need organization_users Read. Only this one takes
		/// a locationId; GetAllDirectoryEntriesForImport takes just the organization and the
		/// filter.
		/// </summary>
		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_users, RoleAccessType.Read)]
		public DirectoryEntryForImport[] GetOrgDirectoryEntriesForImport(
			[OrgItemId] int itemId,
			int locationId,
			DirectoryEntryForImportFilter filter
		)
		{
			return _organizationController.GetOrgDirectoryEntriesForImport(
				itemId,
				locationId,
				filter
			);
		}

		[AiExposed()]
		[HttpPost]
		[Access(PeerPerm.organization_users, RoleAccessType.Read)]
		public DirectoryEntryForImport[] GetAllDirectoryEntriesForImport(
			[OrgItemId] int itemId,
			DirectoryEntryForImportFilter filter
		)
		{
			// The filter object is forwarded unchanged, as in the location-specific variant.
			return _organizationController.GetAllDirectoryEntriesForImport(itemId, filter);
		}
	}
}
