/*
 * Exposes organization domain and user operations as HTTP POST actions on a partial controller,
 * each guarded by a PeerRolesSecurity.Access attribute that names a permission and an access
 * level. Most actions pass their arguments straight to _organizationController and return its
 * result, so the real work is done there. A few actions add their own check through
 * _securityContext or AccessibleOrgIds on ids that carry no [OrgItemId] or [ExchangeAccountId]
 * attribute. Domain actions use Org_123, user listing and editing use Org_Users20, and restore
 * actions use Org_Users30Restore. Every action marked [AiExposed] asks only for Read access.
 */
using Azure.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using LicenseRestoreMatch = TalleRex.EnterpriseServer.Base.HostedSolution.LicenseRestoreMatch;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esOrganizationsController : ControllerBase
    {
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_123, RoleAccessType.Read)]
        public OrganizationDomainName GetOrganizationDomainWithComparing(
            [OrgItemId]
            int itemId, int domainId)
        {
            // The stored domain record is loaded first because the compare step needs it as input
            // along with the two ids.
            OrganizationDomainName orgDomain = _organizationController.GetOrganizationDomain(itemId, domainId);
            _organizationController.CompareWithOnlineValuesAndFix(itemId, domainId, orgDomain);
            // The method returns the variable as it stands after the compare step and does not
            // read the domain again, so whatever state the compare step leaves in that object is
            // what the caller receives.
            return orgDomain;
        }

        /// <summary>
        /// This is the only action here that demands FullControl rather than Read or Write, which
        /// matches the fact that it removes a domain instead of changing one.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_123, RoleAccessType.FullControl)]
        public int DeleteOrganizationDomain(
            [OrgItemId]
            int itemId, int domainId)
        {
            return _organizationController.DeleteOrganizationDomain(itemId, domainId);
        }

        /// <summary>
        /// Needs only Write access, one level below the FullControl that deletion needs.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_123, RoleAccessType.Write)]
        public int SetOrganizationDefaultDomain(
            [OrgItemId]
            int itemId, int domainId)
        {
            return _organizationController.SetOrganizationDefaultDomain(itemId, domainId);
        }

        /// <summary>
        /// Unlike the neighbouring domain actions, this one selects the domain by its name string
        /// rather than by domainId, and returns the organization controller's DataSet as is.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_123, RoleAccessType.Read)]
        public DataSet GetOrganizationObjectsByDomain(
            [OrgItemId]
            int itemId, string domainName)
        {
            return _organizationController.GetOrganizationObjectsByDomain(itemId, domainName);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_123, RoleAccessType.Read)]
        public bool CheckDomainUsedByHostedOrganization(
            [OrgItemId]
            int itemId, int domainId)
        {
            return _organizationController.CheckDomainUsedByHostedOrganization(itemId, domainId);
        }

        /// <summary>
        /// This is the batch form of CheckDomainUsedByHostedOrganization. It takes domain names
        /// instead of one domainId and returns a string array rather than a bool.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_123, RoleAccessType.Read)]
        public string[] CheckDomainsUsedByHostedOrganization(
            [OrgItemId]
            int itemId, string[] domainNames)
        {
            return _organizationController.CheckDomainsUsedByHostedOrganization(itemId, domainNames);
        }

        /// <summary>
        /// CreateUpdate is used only by this action in this file. Every other user-changing action
        /// asks for Write.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.CreateUpdate)]
        public int CreateUser(
            [OrgItemId]
            int itemId, string displayName, string name, string domain, string password,
            string alternateEmail, string subscriberNumber,
            bool enabled, bool sendNotification, string to, bool isO365Account, string twoFactorProvider, int? deviceProfileOverride)
        {
            // Initialized because it is passed by ref. The callee's value replaces it.
            string userUpn = String.Empty;
            // The callee's parameter order differs from this action's: alternateEmail goes after
            // deviceProfileOverride, and three fixed trailing arguments (null, true, false) follow
            // it. Editing either signature means remapping by position. The UPN written back into
            // userUpn is not returned; only the int result reaches the caller.
            return _organizationController.CreateUser(itemId, displayName, name, domain, password, subscriberNumber,
                enabled, sendNotification, to, ref userUpn, isO365Account, twoFactorProvider, deviceProfileOverride,alternateEmail, null, true,false);
        }

        /// <summary>
        /// This setter and GetAccountBlockingExcluding below form a pair on the same accountId.
        /// Writing needs Write and reading needs only Read.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Write)]
        public void SetAccountBlockingExcluding(
            [ExchangeAccountId] int accountId, bool exclude)
        {
            _organizationController.SetAccountBlockingExcluding(accountId, exclude);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public bool GetAccountBlockingExcluding(
               [ExchangeAccountId] int accountId)
        {
            return _organizationController.GetAccountBlockingExcluding(accountId);
        }

        /// <summary>
        /// Both ids are tagged [ExchangeAccountId]. The destination is nullable and is forwarded
        /// unchanged, including when it is null.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Write)]
        public void SetMigrationDestinationAccountId([ExchangeAccountId] int accountId, [ExchangeAccountId] int? destinationAccountId)
        {
            _organizationController.SetMigrationDestinationAccountId(accountId, destinationAccountId);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public int? GetMigrationDestinationAccountId([ExchangeAccountId] int accountId)
        {
            return _organizationController.GetMigrationDestinationAccountId(accountId);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public string GetMigrationDestinationUpn([ExchangeAccountId] int accountId)
        {
            return _organizationController.GetMigrationDestinationUpn(accountId);
        }

        /// <summary>
        /// Parameter order here is accountId before itemId, the reverse of most actions in this
        /// file. Callers that bind by position must follow it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Write)]
        public void RenewPasswordForUser(int accountId, [OrgItemId] int itemId)
        {
            _organizationController.RenewPasswordForUser(accountId, itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Write)]
        public void SetUserPasswordAutorenewed(
                [OrgItemId]
        int itemId,
                string upn,
                string password)
        {
            _organizationController.SetUserPasswordAutorenewed(itemId, upn, password);
        }

        /// <summary>
        /// Both the source and the destination organization ids carry [OrgItemId], so each of them
        /// is subject to the same parameter tagging as single-organization actions.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Write)]
        public int MoveUserAnotherOrganization(
                [OrgItemId]
        int oldItemId,
                [OrgItemId]
        int destinationItemID,
                [ExchangeAccountId]
        int accountId,
                string displayName,
                string accountName,
                string domainName,
                string password)
        {
            return _organizationController.MoveUserAnotherOrganization(oldItemId, destinationItemID, accountId, displayName, accountName,
                    domainName, password);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Write)]
        public int ImportUser(
                [OrgItemId]
        int itemId, string accountName, string displayName, string name, string domain, string password, string subscriberNumber)
        {
            return _organizationController.ImportUser(itemId, accountName, displayName, name, domain, password, subscriberNumber);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public OrganizationDeletedUsersPaged GetOrganizationDeletedUsersPaged(
                [OrgItemId]
        int itemId, DataQueryOptions dataQueryOptions)
        {
            return _organizationController.GetOrganizationDeletedUsersPaged(itemId, dataQueryOptions);
        }

        /// <summary>
        /// Here accountId has no parameter attribute, so the method relies on the explicit check
        /// below to tie it to itemId.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public OrganizationDeletedUser GetOrganizationDeletedUser([OrgItemId] int itemId, int accountId)
        {
            // The membership check runs before the deleted-user record is fetched, so the account
            // is checked against the organization before any data is read.
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            return _organizationController.GetOrganizationDeletedUser(itemId, accountId);
        }

        /// <summary>
        /// Restore-related actions use the separate Org_Users30Restore permission. Read access
        /// covers the checks and Write access covers performing the restore.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users30Restore, RoleAccessType.Read)]
        public bool IsUserRestorableFromAzureRecycleBin([OrgItemId] int itemId, int accountId)
        {
            return _organizationController.IsUserRestorableFromAzureRecycleBin(itemId, accountId);
        }

        /// <summary>
        /// The whole restore request arrives as one RestoreUserTaskExecuteDataModel, and no
        /// parameter in the signature carries an [OrgItemId] or [ExchangeAccountId] attribute.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users30Restore, RoleAccessType.Write)]
        public int SetRestoredUser(RestoreUserTaskExecuteDataModel data)
        {
            return _organizationController.SetRestoredUser(data);
        }

        /// <summary>
        /// accountId has no parameter attribute, so access to it is checked by hand below.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users30Restore, RoleAccessType.Read)]
        public BackgroundTask GetRestoreUserTask(int accountId)
        {
            // When the caller lacks access to the account, the action returns null instead of
            // failing, and the task lookup is never reached.
            if (!_securityContext.HasAccessToExchangeAccount(accountId))
            {
                return null;
            }

            return _organizationController.GetRestoreUserTask(accountId);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users30Restore, RoleAccessType.Read)]
        public List<LicenseRestoreMatch> MatchLicensesForRestore([OrgItemId] int itemId, int accountId)
        {
            return _organizationController.MatchLicensesForRestore(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUsersPaged> GetOrganizationUsersPaged(
                [OrgItemId]
        int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers, string userStatusParam)
        {
            // The two literal false values are flags of the organization controller's method.
            // GetOrganizationUsersPagedWithOneDriveInfo calls the same method with the first flag
            // set to true.
            return await _organizationController.GetOrganizationUsersPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, false, false, userStatus, organizationUsers,userStatusParam);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUsersPaged> GetOrganizationUsersPagedSimple(
            [OrgItemId] int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUserIds, string userStatusParam, string jobTitle, string department)
        {
            // jobTitle and department are placed right after maximumRows in the callee's argument
            // list, ahead of organizationLocationId. This differs from their position in this
            // action's signature, so keep the order when editing. The two literal false flags
            // match those in GetOrganizationUsersPaged.
            return await _organizationController.GetOrganizationUsersPagedSimple(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, jobTitle, department, organizationLocationId, false, false, userStatus, organizationUserIds, userStatusParam);
        }

        /// <summary>
        /// Takes the same filter, sort, paging, location and status arguments as
        /// GetOrganizationUsersPaged, but returns summary records and omits the two literal flags.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesPaged(
            [OrgItemId]
            int itemId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows,
            int organizationLocationId,
            int userStatus,
            string[] organizationUsers,
            string userStatusParam)
        {
            // The result is awaited and returned without changes; all filtering and paging happen
            // in the organization controller.
            var result = await _organizationController.GetOrganizationUserSummariesPaged(
                itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId,
                userStatus, organizationUsers, userStatusParam);
            return result;
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUserFacets> GetUserFacets(
            [OrgItemId]
            int itemId, int organizationLocationId, string[] facets)
        {
            return await _organizationController.GetUserFacets(itemId, organizationLocationId, facets);
        }

        /// <summary>
        /// Looks users up by an explicit list of account ids within the one organization given by
        /// itemId, with no filter or paging arguments.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesByIds(
            [OrgItemId]
            int itemId, int[] accountIds)
        {
            return await _organizationController.GetOrganizationUserSummariesByIds(itemId, accountIds);
        }

        /// <summary>
        /// This action takes UPNs that may belong to several organizations, so there is no
        /// [OrgItemId] to scope it. Filtering happens after the lookup instead.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public OrganizationUserSummary[] GetOrganizationUserSummariesByUpns(string[] userPrincipalNames)
        {
            var result = _organizationController.GetOrganizationUserSummariesByUpns(userPrincipalNames);
            // Administrators receive the full lookup result without filtering.
            if (_securityContext.IsAdministrator) return result;

            // For everyone else a predicate is built once and then tested against each summary's
            // ItemId. For example, if the UPNs resolve to users in organizations 5 and 9 and the
            // caller may access only 5, only the organization 5 entries are returned.
            var canAccess = _securityContext.CreateOrgAccessFilter();
            return result.Where(s => canAccess(s.ItemId)).ToArray();
        }

        /// <summary>
        /// fields and expandManager are passed through unchanged; which columns come back is
        /// decided by the organization controller.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUserProjectionsPaged> GetOrganizationUserProjectionsPaged(
            [OrgItemId] int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int organizationLocationId, string[] fields, bool expandManager)
        {
            var result = await _organizationController.GetOrganizationUserProjectionsPaged(
                itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId,
                fields, expandManager);
            return result;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesByCriteria(
            [OrgItemId] int itemId, int organizationLocationId, UserAdvancedCriteria criteria,
            int startRow, int maximumRows)
        {
            var result = await _organizationController.GetOrganizationUserSummariesByCriteria(
                itemId, organizationLocationId, criteria, startRow, maximumRows);
            return result;
        }

        /// <summary>
        /// The organization ids arrive as a plain array with no [OrgItemId] tag, so they go through
        /// AccessibleOrgIds before the query rather than straight to the organization controller.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesAcrossOrgs(
            int[] orgItemIds, UserAdvancedCriteria criteria, int startRow, int maximumRows)
        {
            // Only the array produced by AccessibleOrgIds reaches the query; the caller's
            // orgItemIds are never passed on directly.
            var result = await _organizationController.GetOrganizationUserSummariesAcrossOrgs(
                AccessibleOrgIds(orgItemIds), criteria, startRow, maximumRows);
            return result;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUserIncludesPaged> GetOrganizationUserSummariesWithIncludes(
            [OrgItemId] int itemId, int organizationLocationId, string[] include, int startRow, int maximumRows)
        {
            var result = await _organizationController.GetOrganizationUserSummariesWithIncludes(
                itemId, organizationLocationId, include, startRow, maximumRows);
            return result;
        }

        /// <summary>
        /// Like GetOrganizationUserSummariesAcrossOrgs, this routes orgItemIds through
        /// AccessibleOrgIds. Paging here uses a cursor string and pageSize instead of startRow and
        /// maximumRows.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<UserSearchResult> SearchUsers(int[] orgItemIds, UserAdvancedCriteria criteria,
            string[] fields, string[] include, string sort, string cursor, int pageSize)
        {
            return await _organizationController.SearchUsers(AccessibleOrgIds(orgItemIds), criteria, fields, include, sort, cursor, pageSize);
        }

        /// <summary>
        /// Takes no arguments, so the returned catalog does not depend on any organization id
        /// passed by the caller.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public UserFieldInfo[] GetUserFieldCatalog()
        {
            return _organizationController.GetUserFieldCatalog();
        }

        /// <summary>
        /// This version combines the job title and department filters of
        /// GetOrganizationUsersPagedSimple with an include list. All thirteen arguments are
        /// forwarded in the order they are declared.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUsersPaged> GetOrganizationUsersPagedUnified(
            [OrgItemId] int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int organizationLocationId, int userStatus,
            string[] organizationUsers, string userStatusParam, string jobTitle, string department, string[] include)
        {
            var result = await _organizationController.GetOrganizationUsersPagedUnified(
                itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId,
                userStatus, organizationUsers, userStatusParam, jobTitle, department, include);
            return result;
        }

        /// <summary>
        /// The organization id is named orgItemId here, not itemId, but it still carries the
        /// [OrgItemId] attribute.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public string GetExchangeAccountDisplayName(
            [OrgItemId]
            int orgItemId, int accountId)
        {
            return _organizationController.GetExchangeAccountDisplayName(orgItemId, accountId);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public ExchangeAccount[] GetAllOrganizationAccounts(
            [OrgItemId]
            int orgItemId)
        {
            return _organizationController.GetAllOrganizationAccounts(orgItemId);
        }

        /// <summary>
        /// Calls the same method as GetOrganizationUsersPaged. The differences are that the first
        /// literal flag is true and userStatusParam is fixed to an empty string, because this
        /// action takes no such parameter.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Org_Users20, RoleAccessType.Read)]
        public async Task<OrganizationUsersPaged> GetOrganizationUsersPagedWithOneDriveInfo(
            [OrgItemId]
            int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers)
        {
            return await _organizationController.GetOrganizationUsersPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, true, false, userStatus, organizationUsers, "");
        }
    }
}
