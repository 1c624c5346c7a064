/*
 * Exposes HTTP POST endpoints for reading and changing hosted organization users: paged and bulk
 * user listings, general settings, single typed properties, service levels, passwords and reset
 * emails, deletion, and archives of deleted mailboxes. Every endpoint hands its work to the shared
 * _organizationController, and each carries one or more PeerRolesSecurity.Access attributes that
 * pair a permission flag with an access type of List, Update or Manage. A few endpoints do work of
 * their own before delegating: they turn a null id array into an empty list, hide AgentPassword
 * values from the AI channel, normalize search arguments, or check access through
 * _securityContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using TalleRex.EnterpriseServer.BaseApiService;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using PasswordPolicyResult = TalleRex.Providers.ResultObjects.PasswordPolicyResult;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.OS;
using ESBHS = TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esOrganizationsController : ControllerBase
    {
        /// <summary>
        /// Requires the user-settings permission with List access, the same guard used by most read
        /// endpoints in this class.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public async Task<OrganizationUsersPaged> GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber(
            [OrgItemId] int itemId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows,
            int organizationLocationId)
        {
            // The five trailing arguments are fixed constants, so callers can only choose the
            // filter, sort, paging and location values; anything those constants control is the
            // same on every call to this route.
            return await _organizationController.GetOrganizationUsersPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, true, true, 0, null, "");
        }

        /// <summary>
        /// Returns the users list as raw bytes, so the response carries file content rather than an
        /// object.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public async Task<byte[]> GetUsersListFile(
            [OrgItemId] int itemId)
        {
            // Awaits the controller, so the file bytes are fully built before the action returns.
            return await _organizationController.GetUsersListFile(itemId);
        }

        /// <summary>
        /// Unlike the neighbouring user-settings routes, this one is guarded by the
        /// resource-access-permissions flag. The PackageId attribute is given false.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_ResourceAccessPermissions | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public async Task GenerateUsersListReport(
            [OrgItemId] int itemId,
            [PackageId(false)] int packageId,
            string directory,
            string file)
        {
            // Passes the caller's directory and file strings through unchanged, and returns no
            // value to the caller.
            await _organizationController.GenerateUsersListReport(itemId, packageId, directory, file);
        }

        /// <summary>
        /// Marked AiExposed with no description, unlike the later AiExposed endpoints that carry
        /// description text.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public OrganizationUser GetUserGeneralSettings(
            [OrgItemId] int itemId,
            int accountId)
        {
            // Loads one account in the given organization; the controller receives the item id and
            // account id exactly as sent.
            return _organizationController.GetUserGeneralSettings(itemId, accountId);
        }

        /// <summary>
        /// The batch form of GetUserGeneralSettings, loading several accounts in one request.
        /// </summary>
        [AiExposed("Returns the general settings (profile, contact and account fields) for multiple users (accountIds) in the organization (itemId) in one call. Use this to load many users' core settings without issuing one request per user.")]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public OrganizationUser[] GetUsersGeneralSettings(
            [OrgItemId] int itemId,
            int[] accountIds)
        {
            // A null accountIds array becomes an empty list instead of failing when the List
            // constructor is called; for example, null becomes an empty list and {5, 9} becomes a
            // list of 5 then 9.
            var accountIdList = new List<int>(accountIds ?? Array.Empty<int>());
            // The controller works with a List, so its result is copied into an array to fit this
            // action's declared return type.
            return _organizationController.GetUsersGeneralSettings(itemId, accountIdList).ToArray();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public byte[] GetUserThumbnailPhoto(
            [OrgItemId] int itemId,
            int accountId)
        {
            // Returns the stored thumbnail bytes for the account unchanged.
            return _organizationController.GetUserThumbnailPhoto(itemId, accountId);
        }

        /// <summary>
        /// Takes the full set of editable user fields in one call, so a client has to send every
        /// value, including ones it is not changing.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public int SetUserGeneralSettings(
            [OrgItemId] int itemId,
            int accountId,
            string displayName,
            string password,
            string alternateEmail,
            bool hideAddressBook,
            bool disabled,
            bool locked,
            bool excludeFromIUReport,
            string firstName,
            string initials,
            string lastName,
            string address,
            string city,
            string state,
            string zip,
            string country,
            string jobTitle,
            string company,
            string department,
            string office,
            string managerAccountName,
            string businessPhone,
            string fax,
            string homePhone,
            string mobilePhone,
            string extension1,
            string directPhone,
            string extension2,
            string pager,
            string webPage,
            string notes,
            string externalEmail,
            string subscriberNumber,
            int levelId,
            bool isVIP,
            bool userMustChangePassword,
            bool passwordNeverExpires,
            int? organizationLocationId,
            string twoFactorProvider,
            bool excludeFromMaichimpSync,
            int? deviceProfileOverride,
            bool autoRenewPassword,
            bool savePasswordToVault,
            bool excludeFromUsersWithoutManagerReport,
            bool excludeFromMFACompliance,
            string exclusionReasonMFACompliance,
            int? exclusionReasonMFAComplianceUpdatedBy,
            bool excludeFromMFAEnforcement,
            bool excludeFromBlockLegacyAuthentication,
            bool ignoreOversizedMailboxCondition)
        {
            // Forwards all the parameters to the controller without checking them here. The order
            // of this argument list is set by the controller's signature, not by the order of this
            // action's parameters, so keep both in step when adding a field.
            return _organizationController.SetUserGeneralSettings(itemId, accountId, displayName, alternateEmail, password, hideAddressBook, disabled, locked, excludeFromIUReport, firstName, initials, lastName, address, city, state, zip, country, jobTitle, company, department, office, managerAccountName, businessPhone, fax, homePhone, mobilePhone, extension1, directPhone, extension2, pager, webPage, notes, externalEmail, subscriberNumber, levelId, isVIP, userMustChangePassword, passwordNeverExpires, organizationLocationId, twoFactorProvider, excludeFromMaichimpSync, deviceProfileOverride, autoRenewPassword, savePasswordToVault, excludeFromUsersWithoutManagerReport, excludeFromMFACompliance, exclusionReasonMFACompliance, exclusionReasonMFAComplianceUpdatedBy, excludeFromMFAEnforcement, excludeFromBlockLegacyAuthentication, ignoreOversizedMailboxCondition);
        }

        /// <summary>
        /// Writes ten free-form custom strings for the account in a single request.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public void UpdateUserCustomData(
            [OrgItemId] int itemId,
            int accountId,
            string custom1,
            string custom2,
            string custom3,
            string custom4,
            string custom5,
            string custom6,
            string custom7,
            string custom8,
            string custom9,
            string custom10)
        {
            // The ten values are passed on position by position as custom1 to custom10.
            _organizationController.UpdateUserCustomData(itemId, accountId, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10);
        }

        /// <summary>
        /// Has no organization item id; the account is named only by an id tagged with
        /// ExchangeAccountId.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public void AddOrUpdateOrganizationUserDateProperty(
            [ExchangeAccountId] int accountId,
            ESBHS.UserProperty property,
            DateTime? value)
        {
            // Shares the controller method AddOrUpdateOrganizationUserProperty with the string
            // setter further down; the nullable DateTime value selects the date form of that call.
            _organizationController.AddOrUpdateOrganizationUserProperty(accountId, property, value);
        }

        /// <summary>
        /// The parameter is a user id tagged UserId rather than an organization item id.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public TalleRex.EnterpriseServer.Base.Users.UserSettings GetHostedOrganizationPolicy(
            [UserId] int userId)
        {
            // Returns a UserSettings object for that user id.
            return _organizationController.GetHostedOrganizationPolicy(userId);
        }

        /// <summary>
        /// Reads one date-valued property of an account, chosen by the UserProperty enum.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public DateTime? GetOrganizationUserDateProperty(
            [ExchangeAccountId] int accountId,
            ESBHS.UserProperty property)
        {
            // When the requested property is AgentPassword and the request comes in on the AI
            // channel, the lookup is skipped.
            if (property == ESBHS.UserProperty.AgentPassword && SecretMaskingContractResolver.IsAiChannel(HttpContext))
            {
                // The AI channel gets null, the same value it would get for a property that has no
                // value set, so a null result alone does not tell the two cases apart.
                return null;
            }
            // Every other property, and AgentPassword on any other channel, is read normally.
            return _organizationController.GetOrganizationUserDateProperty(accountId, property);
        }

        /// <summary>
        /// The string counterpart of GetOrganizationUserDateProperty, with the same AI-channel
        /// rule.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public string GetOrganizationUserStringProperty(
            [ExchangeAccountId] int accountId,
            ESBHS.UserProperty property)
        {
            // Without this check, an AI client could read the AgentPassword string through this
            // endpoint, because the endpoint is marked AiExposed.
            if (property == ESBHS.UserProperty.AgentPassword && SecretMaskingContractResolver.IsAiChannel(HttpContext))
            {
                return null;
            }
            return _organizationController.GetOrganizationUserStringProperty(accountId, property);
        }

        /// <summary>
        /// Has no AgentPassword masking, and it writes values rather than reading them.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public void AddOrUpdateOrganizationUserStringProperty(
            [ExchangeAccountId] int accountId,
            ESBHS.UserProperty property,
            string value)
        {
            // Uses the same controller method as the date setter; here the value argument is a
            // string.
            _organizationController.AddOrUpdateOrganizationUserProperty(accountId, property, value);
        }

        /// <summary>
        /// Takes the new office and the old office together, so the controller has both values for
        /// the organization given by itemId.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public void SetUsersOffice(
            [OrgItemId] int itemId,
            string office,
            string oldOffice)
        {
            // Neither an account id nor a list of accounts is passed, so which users change is
            // decided by the controller from the item id and the old office value.
            _organizationController.SetUsersOffice(itemId, office, oldOffice);
        }

        /// <summary>
        /// Changes only the service level, without sending the full settings payload that
        /// SetUserGeneralSettings needs.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public int SetUserServiceLevel(
            [OrgItemId] int itemId,
            int accountId,
            int levelId)
        {
            // Returns the controller's int result directly to the caller.
            return _organizationController.SetUserServiceLevel(itemId, accountId, levelId);
        }

        /// <summary>
        /// A read-only companion to SetUserServiceLevel that takes the same three arguments.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public ESBHS.ServiceLevelMissingLicense[] GetUserServiceLevelMissingLicenses(
            [OrgItemId] int itemId,
            int accountId,
            int levelId)
        {
            // Returns an array of ServiceLevelMissingLicense entries for the given account and
            // level.
            return _organizationController.GetUserServiceLevelMissingLicenses(itemId, accountId, levelId);
        }

        /// <summary>
        /// Assigns one manager account to many accounts in a single request.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public async Task<int> SetUsersManager(
            [OrgItemId] int itemId,
            int[] accountIds,
            int managerAccountId)
        {
            // The accountIds array is passed on as received, including a null array, unlike
            // GetUsersGeneralSettings, which replaces null with an empty list.
            return await _organizationController.SetUsersManager(itemId, accountIds, managerAccountId);
        }

        /// <summary>
        /// The inherit argument is an InheritUPN enum value sent together with the new principal
        /// name.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public int SetUserPrincipalName(
            [OrgItemId] int itemId,
            int accountId,
            string userPrincipalName,
            ESBHS.InheritUPN inherit)
        {
            // Returns the controller's int result directly to the caller.
            return _organizationController.SetUserPrincipalName(itemId, accountId, userPrincipalName, inherit);
        }

        /// <summary>
        /// The only setter in this file that returns a ResultObject rather than an int or nothing.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public ResultObject SetUserThumbnailPhoto(
            [OrgItemId] int itemId,
            int accountId,
            byte[] photo)
        {
            // The photo bytes are forwarded as received, with no size or format check here.
            return _organizationController.SetUserThumbnailPhoto(itemId, accountId, photo);
        }

        /// <summary>
        /// Guarded by the reset-user-password permission rather than the general user-settings
        /// permission.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_ResetUserPassword | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public int SetUserPassword(
            [OrgItemId] int itemId,
            int accountId,
            string password)
        {
            // The two boolean arguments are fixed at true, so callers of this route cannot change
            // them.
            return _organizationController.SetUserPassword(itemId, accountId, password, true, true);
        }

        /// <summary>
        /// Returns a List rather than an array, unlike the other multi-user reads in this class.
        /// </summary>
        [AiExposed("Hosted organization users (control panel) — Returns user accounts in the organization (itemId) whose filterColumn matches filterValue, optionally including mailboxes. filterColumn is one of DisplayName, PrimaryEmailAddress, UserPrincipalName, AccountName, SamAccountName, SubscriberNumber (Email maps to PrimaryEmailAddress, Upn to UserPrincipalName, Name/FirstName/LastName to DisplayName); leave it empty for all accounts. filterValue is a SQL LIKE pattern: a value without % matches anywhere in the column. sortColumn takes the same names (default DisplayName). Use this to search a tenant's accounts by name or address.")]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public List<OrganizationUser> SearchAccounts([OrgItemId] int itemId, string filterColumn, string filterValue, string sortColumn, bool includeMailboxes)
        {
            // Normalize receives the filter column, filter value and sort column together, and
            // this action keeps its combined result.
            var search = Code.HostedSolution.OrganizationAccountSearch.Normalize(filterColumn, filterValue, sortColumn);
            // Only the normalized filter column, filter value and sort column reach the
            // controller; the raw request strings are not passed on. includeMailboxes is forwarded
            // untouched.
            return _organizationController.SearchAccounts(itemId, search.FilterColumn, search.FilterValue, search.SortColumn, includeMailboxes);
        }

        /// <summary>
        /// The only route here with a CheckRead flag, under the domains-settings permission, and it
        /// has no OrgItemId parameter.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_DomainsSettings | PeerPerm.CheckRead, PeerRoles.RoleAccessType.List)]
        [AiExposed("Hosted organizations — Returns the organization a domain (example.com) or an email address belongs to: its itemId, name and hosting space (packageId), all of its domains, and whether inbound mail for the domain passes the SpamExperts email security gateway. A subdomain is found under its parent domain. When no organization lists the domain among its own, it returns the organizations of the hosting space that holds the domain. Only hosting spaces the caller can see are searched, so 'not found' can also mean another customer's domain. Use this FIRST when a ticket names a recipient or sender address and you need the organization's itemId for the email triage, mailbox or user tools (one organization often owns several domains, for example a brand domain beside its main one).")]
        public EnterpriseServer.Base.EmailTriage.OrganizationByDomainResult GetOrganizationByDomain(string domainOrAddress)
        {
            // One string holds either a domain or an email address, and it is forwarded as is.
            return _organizationController.GetOrganizationByDomain(domainOrAddress);
        }

        /// <summary>
        /// Takes a whole DeleteUserTaskExecuteDataModel object rather than separate ids, and is
        /// guarded by the mailboxes permission.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_Mailboxes | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public int SetDeletedUser(EnterpriseServer.Base.Scheduling.Models.DeleteUserTaskExecuteDataModel data)
        {
            // Returns the controller's int result directly to the caller.
            return _organizationController.SetDeletedUser(data);
        }

        /// <summary>
        /// The accountId here carries no parameter attribute, so this method checks access itself
        /// before the lookup.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public EnterpriseServer.Base.Tasks.BackgroundTask GetDeletedOrArchivedUserTask(int accountId)
        {
            // Uses _securityContext to decide whether the caller may see this Exchange account
            // before any task is read.
            if (!_securityContext.HasAccessToExchangeAccount(accountId))
            {
                // A caller without access gets null instead of an error, so the task lookup never
                // runs for that account.
                return null;
            }

            // Reached only after the access check above succeeds.
            return _organizationController.GetDeletedOrArchivedUserTask(accountId);
        }

        /// <summary>
        /// Needs Manage access rather than Update; the admin is named by principal name rather than
        /// by account id.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Manage)]
        public void DeleteTenantAdmin([OrgItemId] int itemId, string adminPrincipalName)
        {
            // Forwards the item id and the principal name unchanged, and returns nothing.
            _organizationController.DeleteTenantAdmin(itemId, adminPrincipalName);
        }

        /// <summary>
        /// Carries two Access attributes, one for the user-settings permission and one for the
        /// mailboxes permission, both at List access.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_Mailboxes | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public byte[] GetArchiveFileBinaryChunkById([PackageId(false)] int packageId, [OrgItemId] int itemId, int deleteAccountId, int archiveId, long offset, int length)
        {
            // offset is a long, so positions beyond the int range can be addressed, while length
            // stays an int; the bytes for that range are returned as the controller reads them.
            return _organizationController.GetArchiveFileBinaryChunkById(packageId, itemId, deleteAccountId, archiveId, offset, length);
        }

        /// <summary>
        /// Has the same pair of Access attributes as the chunk reader above, but takes no package
        /// id.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_Mailboxes | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public Uri GetArchiveFileSasUri([OrgItemId] int itemId, int deleteAccountId, int archiveId)
        {
            // Returns a Uri to the archive file instead of its bytes.
            return _organizationController.GetArchiveFileSasUri(itemId, deleteAccountId, archiveId);
        }

        /// <summary>
        /// Needs Manage access because it removes an archive rather than reading it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Manage)]
        public void DeleteMailboxArchive([PackageId(false)] int packageId, [OrgItemId] int itemId, int deleteAccountId, int archiveId)
        {
            // Calls the controller method RemoveExchangeAccountArchive with the same four ids this
            // action receives.
            _organizationController.RemoveExchangeAccountArchive(packageId, itemId, deleteAccountId, archiveId);
        }

        /// <summary>
        /// The only archive route that is AiExposed. It returns file information for the archive,
        /// not its content.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]        
        public SystemFile GetMailboxArchiveFileInfo([PackageId(false)] int packageId, [OrgItemId] int itemId, int deleteAccountId, int archiveId)
        {
            // Forwards the package id, item id, deleted account id and archive id in that order.
            return _organizationController.GetMailboxArchiveFileInfo(packageId, itemId, deleteAccountId, archiveId);
        }

        /// <summary>
        /// Needs Manage access. The two booleans, leaveUserInO365 and deleteFromRemoteAd, are
        /// passed to the controller unchanged.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Manage)]
        public int DeleteUser([OrgItemId] int itemId, int accountId, bool leaveUserInO365, bool deleteFromRemoteAd)
        {
            // Returns the controller's int result directly to the caller.
            return _organizationController.DeleteUser(itemId, accountId, leaveUserInO365, deleteFromRemoteAd);
        }

        /// <summary>
        /// Guarded by security and view-password-policy flags combined in a single Access
        /// attribute.
        /// </summary>
        [AiExposed("Hosted organization (Exchange) password policy — Returns the effective password policy (complexity, length, expiration) for the organization (itemId). Use this to see the password rules enforced on a tenant.")]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_Security | PeerPerm.Organization_ViewUserAccountPasswordPolicy | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.List)]
        public PasswordPolicyResult GetPasswordPolicy([OrgItemId] int itemId)
        {
            // Returns a PasswordPolicyResult, a type imported under an alias from the providers'
            // result objects.
            return _organizationController.GetPasswordPolicy(itemId);
        }

        /// <summary>
        /// Two Access attributes guard this route, one for the user-settings permission and one for
        /// the send-reset-password-email permission.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        [PeerRolesSecurity.Access(PeerPerm.Organization_SendResetPasswordEmail | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public void SendResetUserPasswordEmail([OrgItemId] int itemId, int accountId, string reason, string mailTo)
        {
            // The reason and mailTo strings reach the controller unchanged.
            _organizationController.SendResetUserPasswordEmail(itemId, accountId, reason, mailTo);
        }

        /// <summary>
        /// allowVerifiedId defaults to false, so callers that leave it out get that value.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public void SendUserVerificationEmail([OrgItemId] int itemId, int accountId, string reason, string mailTo, bool enableSmsVerification, bool allowVerifiedId = false)
        {
            // All five values after the item id are forwarded in declaration order.
            _organizationController.SendUserVerificationEmail(itemId, accountId, reason, mailTo, enableSmsVerification, allowVerifiedId);
        }

        /// <summary>
        /// Guarded only by the send-new-O365-user-email permission.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organization_SendNewO365UserEmail | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public void SendNewO365UserEmail([OrgItemId] int itemId, int accountId, bool showPasswordResetLink)
        {
            // showPasswordResetLink is passed through unchanged.
            _organizationController.SendNewO365UserEmail(itemId, accountId, showPasswordResetLink);
        }

        /// <summary>
        /// Besides the Access attribute, checks directly that the account belongs to the
        /// organization before creating a token.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public ESBHS.AccessToken CreatePasswordResetAccessToken([OrgItemId] int itemId, int accountId)
        {
            // This check runs first, so no token is created for an account that fails it.
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);

            // The third argument is always an empty string here, so callers of this route cannot
            // supply it.
            return _organizationController.CreatePasswordResetAccessToken(itemId, accountId, string.Empty);
        }

        /// <summary>
        /// Changes only the country field, without the full settings payload.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public int SetUserCountry([OrgItemId] int itemId, int accountId, string country)
        {
            // Returns the controller's int result directly to the caller.
            return _organizationController.SetUserCountry(itemId, accountId, country);
        }

        /// <summary>
        /// Accepts a complete PasswordResetState object and has no separate OrgItemId parameter.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Organizations_UserSettings | PeerPerm.CheckWrite, PeerRoles.RoleAccessType.Update)]
        public void AddAccountPasswordResetState(PasswordResetState passwordResetState)
        {
            // The object is passed on as received, with no check in this action.
            _organizationController.AddAccountPasswordResetState(passwordResetState);
        }
    }
}
