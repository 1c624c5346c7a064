/*
 * Exposes organization, e-mail signature, disclaimer, password, notification and domain operations
 * as HTTP POST actions on the partial esOrganizationsController. Most actions pass their arguments
 * unchanged to _organizationController and return its result, with access declared through
 * attributes on the action and on parameters such as OrgItemId and PackageId. A few actions do
 * work themselves. GetOrganizationsDevices and AccessibleOrgIds narrow results to organizations
 * that _securityContext lets a non-administrator reach. The two login-notification actions call
 * CheckAccessToLogin before handing the send to _backgroundController.
 */
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using System.Data;

namespace TalleRex.EnterpriseServer.Controllers;

public partial class esOrganizationsController : ControllerBase
{
	/// <summary>
	/// Returns the ids of accounts tied to signatureId inside the organization named by orgItemId,
	/// awaiting the organization controller's task.
	/// </summary>
	[Access(PeerPerm.OrganizationUsers), HttpPost, AiExposed]
	public async Task<int[]> GetOrganizationAccountsBySignatureId([OrgItemId] int orgItemId, int signatureId)
	{
		return await _organizationController.GetOrganizationAccountsBySignatureId(orgItemId, signatureId);
	}

	/// <summary>
	/// Writes the given account list for the signature; the action only awaits completion and
	/// returns no value.
	/// </summary>
	[Access(PeerPerm.UpdateEmailMemberSignature, RoleAccessType.Create), Access(PeerPerm.UpdateEmailSignature, RoleAccessType.Create), HttpPost]
	public async Task UpdateEmailSignatureAccounts([OrgItemId] int orgItemId, int signatureId,
		int[] accountIds) => await _organizationController.UpdateEmailSignatureAccounts(orgItemId, signatureId, accountIds);

	[Access(PeerPerm.UpdateEmailMemberSignature), Access(PeerPerm.UpdateEmailSignature), HttpPost]
	public async Task<EmailSignatureGroupAccount[]> GetEmailSignatureGroupAccounts([OrgItemId] int orgItemId, int signatureId)
	{
		return await _organizationController.GetEmailSignatureGroupAccounts(orgItemId, signatureId);
	}

	/// <summary>
	/// Same pattern as the signature lookup, keyed by disclaimerId instead.
	/// </summary>
	[Access(PeerPerm.OrganizationUsers), HttpPost, AiExposed]
	public async Task<int[]> GetOrganizationAccountsByDisclaimerId([OrgItemId] int orgItemId, int disclaimerId)
	{
		return await _organizationController.GetOrganizationAccountsByDisclaimerId(orgItemId, disclaimerId);
	}

	[Access(PeerPerm.OrganizationUsers), HttpPost, AiExposed]
	public async Task<int[]> GetOrganizationAccountsWithDisclaimer([OrgItemId] int orgItemId)
	{
		return await _organizationController.GetOrganizationAccountsWithDisclaimer(orgItemId);
	}

	/// <summary>
	/// Forwards the note's audit action type and initialContent unchanged and waits for nothing,
	/// since the call is synchronous.
	/// </summary>
	[Access(PeerPerm.OrganizationUsers, RoleAccessType.Create), HttpPost]
	public void SetUserNoteLogging([OrgItemId] int orgItemId, int accountId, int noteId, ObjectAuditLogActionType actionType, string initialContent) => _organizationController.SetUserNoteLogging(orgItemId, accountId, noteId, actionType, initialContent);

	/// <summary>
	/// Takes no organization id, so the WebDav settings returned are system-wide rather than per
	/// organization.
	/// </summary>
	[Access(PeerPerm.OrganizationUsers), HttpPost, AiExposed]
	public SystemSettings GetWebDavSystemSettings() => _organizationController.GetWebDavSystemSettings();

	/// <summary>
	/// Takes no arguments and returns the string array produced by the repair run across
	/// organizations.
	/// </summary>
	[Access(PeerPerm.EditUserPassword, RoleAccessType.Create), HttpPost]
	public string[] RepairOrganizationsPasswordSettings() => _organizationController.RepairOrganizationsPasswordSettings();

	[UnrestrictedAccessSecuredByOrgItemId, HttpPost, AiExposed]
	public OrganizationPasswordSettings GetOrganizationPasswordSettings([OrgItemId] int itemId) => _organizationController.GetOrganizationPasswordSettings(itemId);

	/// <summary>
	/// Maps to OrganizationIdentifierExists, so true means the identifier is already in use.
	/// </summary>
	[Access(PeerPerm.AddEditItems), HttpPost, AiExposed]
	public bool CheckOrgIdExists(string orgId) => _organizationController.OrganizationIdentifierExists(orgId);

	/// <summary>
	/// orgServiceLevelId may be null; the returned int comes straight from the organization
	/// controller.
	/// </summary>
	[Access(PeerPerm.CreateOrganization, RoleAccessType.CreateUpdate), HttpPost]
	public int CreateOrganization([PackageId(false)] int packageId,
		string organizationID,
		string organizationName,
		string domainName,
		int? orgServiceLevelId) => _organizationController.CreateOrganization(
		packageId, organizationID, organizationName, domainName,
		orgServiceLevelId);

	/// <summary>
	/// Paging is by startRow and maximumRows, and the raw DataSet is returned without conversion to
	/// Organization objects.
	/// </summary>
	[UnrestrictedAccess("Secured by PackageId"), HttpPost]
	public DataSet GetRawOrganizationsPaged([PackageId(false)] int packageId, bool recursive, string filterColumn,
		string filterValue, string sortColumn, int startRow, int maximumRows)
		=> _organizationController.GetRawOrganizationsPaged(
			packageId, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);

	[UnrestrictedAccess("Secured by PackageId"), HttpPost, AiExposed]
	public List<Organization> GetOrganizations([PackageId(false)] int packageId, bool recursive)
		=> _organizationController.GetOrganizations(packageId, recursive);

	/// <summary>
	/// Unlike the plain forwarding actions, this one filters its result by the caller's
	/// organization access.
	/// </summary>
	[Access(PeerPerm.OrgListOfDevice), HttpPost, AiExposed]
	public List<Organization> GetOrganizationsDevices()
	{
		var organizations = _organizationController.GetOrganizationsDevices();
		// Administrators get the full list as returned, with no filtering pass.
		if (_securityContext.IsAdministrator)
			return organizations;

		// The access predicate is built once and then applied to each organization's Id. For
		// example, with organizations 3, 5 and 8 and access to 5 only, the result is a list
		// holding organization 5.
		var canAccess = _securityContext.CreateOrgAccessFilter();
		return organizations.Where(o => canAccess(o.Id)).ToList();
	}

    /// <summary>
    /// The user id carries the UserId marker rather than an organization marker.
    /// </summary>
    [Access(PeerPerm.AddEditItems), HttpPost, AiExposed]
	public List<Organization> GetCloudFoldersOrganizationsByUserId([UserId] int userId)
		=> _organizationController.GetCloudFoldersOrganizationsByUserId(userId);

	[Access(PeerPerm.AddEditItems), HttpPost, AiExposed] public List<Organization> GetCloudFoldersOrganizationsByUsers(List<UserInfo> users) => _organizationController.GetCloudFoldersOrganizationsByUsers(users);

	[Access(PeerPerm.AddEditItems), HttpPost, AiExposed]
	public Organization GetOrganizationById(string organizationId)
		=> _organizationController.GetOrganizationById(organizationId);

	/// <summary>
	/// Accepts either of two permissions through two Access attributes and forwards the pmm,
	/// emailMode and signup flags as given.
	/// </summary>
	[Access(PeerPerm.OrganizationUsers), Access(PeerPerm.AddEditItems), HttpPost, AiExposed]
	public UserSummaryLetter GetOrganizationUserSummuryLetter(
		[OrgItemId] int itemId, int accountId, bool pmm, bool emailMode, bool signup)
		=> _organizationController.GetOrganizationUserSummuryLetter(
			itemId, accountId, pmm, emailMode, signup);

	/// <summary>
	/// Forwards to SendSummaryLetter; to and cc are passed as plain strings, and the int result is
	/// returned unchanged.
	/// </summary>
	[Access(PeerPerm.AddEditItems, RoleAccessType.Create), HttpPost]
	public int SendOrganizationUserSummuryLetter([OrgItemId] int itemId, int accountId, bool signup, string to,string cc)
		=> _organizationController.SendSummaryLetter(itemId, accountId, signup, to,cc);

	/// <summary>
	/// The third argument is fixed to false, so callers control only leaveUsersInO365.
	/// </summary>
	[Access(PeerPerm.AddEditItems, RoleAccessType.Delete), HttpPost]
	public int DeleteOrganization([OrgItemId] int itemId, bool leaveUsersInO365) =>
		_organizationController.DeleteOrganization(itemId, leaveUsersInO365, false);

	/// <summary>
	/// Passes a fixed false as the second argument, as GetOrganizationStatisticsByOrganization also
	/// does.
	/// </summary>
	[Access(PeerPerm.AddEditItems), HttpPost, AiExposed]
	public OrganizationStatistics GetOrganizationStatistics([OrgItemId] int itemId) => _organizationController.GetOrganizationStatistics(itemId, false);

	[Access(PeerPerm.AddEditItems), Access(PeerPerm.OrganizationUsers), HttpPost, AiExposed]
	public OrganizationStatistics GetOrganizationStatisticsByOrganization([OrgItemId] int itemId) => _organizationController.GetOrganizationStatisticsByOrganization(itemId, false);

	[Access(PeerPerm.AddEditItems), HttpPost, AiExposed]
	public Organization GetOrganization([OrgItemId] int itemId)
		=> _organizationController.GetOrganization(itemId);

	/// <summary>
	/// The ids in the array are not marked OrgItemId; for a non-administrator the ids of
	/// organizations the caller cannot access are left out.
	/// </summary>
	[Access(PeerPerm.AddEditItems), HttpPost, AiExposed]
	public Organization[] GetOrganizationsByIds(int[] itemIds)
		=> _organizationController.GetOrganizationsByIds(AccessibleOrgIds(itemIds));

	/// <summary>
	/// The item ids here carry no OrgItemId check; they are narrowed as in GetOrganizationsByIds.
	/// </summary>
	[Access(PeerPerm.AddEditItems), HttpPost, AiExposed]
	public OrganizationStatisticsByOrg[] GetOrganizationStatisticsByOrgs(int[] itemIds) => _organizationController.GetOrganizationStatisticsByOrgs(AccessibleOrgIds(itemIds));

	/// <summary>
	/// Returns the ids the caller may use, keeping input order and any duplicates the filter
	/// accepts.
	/// </summary>
	private int[] AccessibleOrgIds(int[] itemIds)
	{
		// For administrators, the same array instance comes back unfiltered.
		if (_securityContext.IsAdministrator)
			return itemIds;
		var canAccess = _securityContext.CreateOrgAccessFilter();
		// A null array yields null through the null-conditional operator, and an empty array
		// yields an empty one. For example, given [4, 7, 9] with access only to 7, the result is
		// [7].
		return itemIds?.Where(id => canAccess(id)).ToArray();
	}

	[UnrestrictedAccessSecuredByOrgItemId, HttpPost, AiExposed]
	public string GetOrganizationName([OrgItemId] int itemId) => _organizationController.GetOrganizationName(itemId);

    /// <summary>
    /// Resolves a user principal name to an account id within the organization given by itemId.
    /// </summary>
    [Access(PeerPerm.OrganizationUsers), HttpPost, AiExposed]
	public int GetAccountIdByUserPrincipalName([OrgItemId] int itemId, string userPrincipalName) => _organizationController.GetAccountIdByUserPrincipalName(itemId, userPrincipalName);

	/// <summary>
	/// Both ids are passed on in new-then-current order.
	/// </summary>
	[Access(PeerPerm.AddEditItems, RoleAccessType.Create), HttpPost]
	public void SetDefaultOrganization(int newDefaultOrganizationId, int currentDefaultOrganizationId) => _organizationController.SetDefaultOrganization(newDefaultOrganizationId, currentDefaultOrganizationId);

	[Access(PeerPerm.OrganizationUsers), HttpPost, AiExposed]
	public OrganizationUser GetUserGeneralSettingsWithExtraData([OrgItemId] int itemId, int accountId)
		=> _organizationController.GetUserGeneralSettingsWithExtraData(itemId, accountId, false);

	/// <summary>
	/// phoneTo defaults to null, so callers may omit the target number.
	/// </summary>
	[Access(PeerPerm.OrganizationUsers, RoleAccessType.Create), HttpPost]
	public ResultObject SendResetUserPasswordLinkSms([OrgItemId] int itemId, int accountId, string reason, string phoneTo = null)
		=> _organizationController.SendResetUserPasswordLinkSms(itemId, accountId, reason, phoneTo);

	[Access(PeerPerm.OrganizationUsers, RoleAccessType.Create), HttpPost]
	public ResultObject SendUserPasswordRequestSms([OrgItemId] int itemId, int accountId, string reason, string phoneTo)
		=> _organizationController.SendUserPasswordRequestSms(itemId, accountId, reason, phoneTo);

	/// <summary>
	/// allowVerifiedId defaults to false; enableSmsVerification has no default and must be sent.
	/// </summary>
	[Access(PeerPerm.OrganizationUsers, RoleAccessType.Create), HttpPost]
	public ResultObject SendUserVerificationSms([OrgItemId] int itemId, int accountId, string reason, string phoneTo,
		bool enableSmsVerification, bool allowVerifiedId = false)
		=> _organizationController.SendUserVerificationSms(itemId, accountId, reason, phoneTo, enableSmsVerification, allowVerifiedId);

	[Access(PeerPerm.OrganizationUsers, RoleAccessType.Create), HttpPost]
	public void SendUserPasswordRequestEmail([OrgItemId] int itemId, int accountId, string reason, string mailTo)
		=> _organizationController.SendUserPasswordRequestEmail(itemId, accountId, reason, mailTo);

	/// <summary>
	/// Runs the login check synchronously, then queues the e-mail instead of sending it in the
	/// request.
	/// </summary>
	[AccessAttribute(PeerPerm.OrganizationUsers, RoleAccessType.Create), HttpPost]
	public void SendLoginFailEmailNotification(string login, string ip)
	{
		// Comes before Start, so the background job is queued only once this call has returned.
		CheckAccessToLogin(login);
		// The lambda receives an IOrganizationController supplied by the background controller,
		// not _organizationController, and the action returns without waiting for the send.
		_backgroundController.Value.Start<IOrganizationController>(controller => controller.SendLoginFailEmailNotification(login, ip));
	}
	
	[AccessAttribute(PeerPerm.OrganizationUsers, RoleAccessType.Create), HttpPost]
	public void SendLoginSuccessEmailNotification(string login, string ip)
	{
		CheckAccessToLogin(login);
		// Same order as the failure notice: check first, then queue the success e-mail.
		_backgroundController.Value.Start<IOrganizationController>(controller => controller.SendLoginSuccessEmailNotification(login, ip));
	}

	/// <summary>
	/// The organization controller's result is converted to an array before it is returned.
	/// </summary>
	[Access(PeerPerm.ServiceInstallUsers), HttpPost, AiExposed] public Organization[] GetOrganizationsByServiceId(int serviceId) => _organizationController.GetOrganizationsByServiceId(serviceId).ToArray();

	/// <summary>
	/// The parameter is named serviceId but carries the OrgItemId marker, and it is passed on as
	/// is.
	/// </summary>
	[Access(PeerPerm.OrganizationUsers), HttpPost, AiExposed]
	public bool CheckRequiredManager([OrgItemId] int serviceId) => _organizationController.CheckRequiredManager(serviceId);

	/// <summary>
	/// Returns the int produced when adding domainName to the organization.
	/// </summary>
	[Access(PeerPerm.DomainsList_Change, RoleAccessType.CreateUpdate), HttpPost]
	public int AddOrganizationDomain([OrgItemId] int itemId, string domainName)
		=> _organizationController.AddOrganizationDomain(itemId, domainName);

	/// <summary>
	/// Changes the accepted-domain type of one domain, identified by domainId within itemId.
	/// </summary>
	[Access(PeerPerm.DomainsList_Change, RoleAccessType.Create), HttpPost]
	public int ChangeOrganizationDomainType([OrgItemId] int itemId, int domainId, ExchangeAcceptedDomainType newDomainType)
		=> _organizationController.ChangeOrganizationDomainType(itemId, domainId, newDomainType);

    /// <summary>
    /// Passes a fixed true as the second argument of GetOrganizationDomains.
    /// </summary>
    [Access(PeerPerm.DomainsList_Change), Access(PeerPerm.OrganizationUsers), HttpPost, AiExposed]
    public List<OrganizationDomainName> GetOrganizationDomains([OrgItemId] int itemId)
        => _organizationController.GetOrganizationDomains(itemId, true);

	[Access(PeerPerm.DomainsList_Change), HttpPost, AiExposed]
    public OrganizationDomainName GetOrganizationOnMicrosoftComDomain([OrgItemId] int itemId)
        => _organizationController.GetOrganizationOnMicrosoftComDomain(itemId);

    /// <summary>
    /// Looks up a single domain by domainId within the organization given by itemId.
    /// </summary>
    [Access(PeerPerm.DomainsList_Change), HttpPost, AiExposed]
	public OrganizationDomainName GetOrganizationDomain([OrgItemId] int itemId, int domainId)
		=> _organizationController.GetOrganizationDomain(itemId, domainId);
}
