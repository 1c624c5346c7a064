using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ServicesHealth;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        #region SPAAD reporting

        /// <summary>
        /// Returns one page of service-principal sign-in activity from the tenant sign-in logs (service principals, managed identities, other non-interactive identities), across all applications.
        /// - itemId: the organization item id
        /// - pageSize: page size
        /// - pageToken: the token returned by the previous page, null for the first page
        /// Returns: AppSignInActivitiesPage holding the page's rows
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SignInLogsView, RoleAccessType.Read)]
        [AiExposed]
        public AppSignInActivitiesPage GetTenantServicePrincipalSignInActivitiesPage(
            [OrgItemId]Int32 itemId, Int32 pageSize, String pageToken)
        {
            // The pageToken from the previous page is passed through unchanged; null asks for the
            // first page.
            return _microsoftOnlineServicesController.GetTenantServicePrincipalSignInActivitiesPage(itemId, pageSize, pageToken);
        }

        /// <summary>
        /// Returns the sign-in log of a specific user from the tenant audit log sign-in reports.
        /// - itemId: the organization item id
        /// - userPrincipalName: UPN of the user to report
        /// - days: number of days back to look for logs
        /// Returns: User sign-in logs with GeoCoordinates, LocationDetails, IpAddress, WasInteractiveLogOn and Status
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SignInLogsView, RoleAccessType.Read)]
        [AiExposed]
        public SignInLogModel[] GetUserSignInLogs(
            [OrgItemId]Int32 itemId, String userPrincipalName, Int32 days)
        {
            return _microsoftOnlineServicesController.GetUserSignInLogs(itemId, userPrincipalName, days);
        }

        /// <summary>
        /// Searches the sign-in log of the whole organization tenant. Answers cross-user sign-in questions (e.g. who signed in from a specific IP address) for an AI assistant.
        /// - itemId: the organization item id
        /// - fromUtc: start of the wanted range, a time without an offset is UTC; null starts 24 hours before toUtc
        /// - toUtc: end of the wanted range, a time without an offset is UTC; null means now; a future time is cut at now
        /// - userPrincipalName: exact UPN filter, null for any user
        /// - ipAddress: exact IP address (IPv4 or IPv6) filter, null for any address
        /// - appDisplayName: exact application name filter, null for any application (e.g. Office 365 Exchange Online, Microsoft Teams, Azure Portal)
        /// - result: result filter, "success" or "failure", null for both
        /// - eventTypes: log types to include - interactiveUser, nonInteractiveUser, servicePrincipal, managedIdentity; null or empty includes interactive sign-ins only, which is how the Entra portal shows them
        /// - pageSize: rows per page, 1 to 500 (default 200)
        /// - pageToken: NextPageToken returned by the previous page, null for the first page
        /// Returns: SignInLogsPage holding the page's rows, newest first; when NextPageToken is not null fetch the next page with it
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SignInLogsView, RoleAccessType.Read)]
        [AiExposed("Entra ID sign-in logs - Searches the sign-in log of the organization's (itemId) whole Microsoft 365 tenant, across all users, and returns one page of sign-ins, newest first: time, user, app, IP address and location, client app, device, Conditional Access result, and status (errorCode 0 = success, with the failure reason otherwise). Range: fromUtc defaults to 24 hours ago, toUtc to now (a future end is cut at now); a time without an offset is UTC; the start must be before the end and no earlier than 30 days ago (Entra keeps sign-ins 30 days with P1/P2, 7 days without). Optional filters, combined with AND: userPrincipalName (exact), ipAddress (exact; must be an IPv4 or IPv6 address), appDisplayName (exact, e.g. Office 365 Exchange Online, Microsoft Teams, Azure Portal), result (\"success\" or \"failure\"), eventTypes (any of interactiveUser, nonInteractiveUser, servicePrincipal, managedIdentity; without it only interactive sign-ins are returned, as in the Entra portal - add nonInteractiveUser to include token refreshes and background sign-ins). Paging: pageSize 1-500 (default 200); pass the returned NextPageToken back as pageToken with the same filters, until it is null. Use this for questions about many users: who signed in from an IP, all failed sign-ins in a window, every sign-in to an app. For one user's history GetUserSignInLogs is simpler. Requires Entra ID P1 or P2 on the tenant; an unlicensed tenant has no sign-in log to read.")]
        public SignInLogsPage GetTenantSignInLogsPage(
            [OrgItemId]Int32 itemId, DateTime? fromUtc, DateTime? toUtc,
            String userPrincipalName, String ipAddress, String appDisplayName,
            String result, String[] eventTypes, Int32 pageSize, String pageToken)
        {
            // Every filter is forwarded unchanged and in the same order. A NextPageToken from one
            // page is meant to be passed back with the same filters; changing a filter between
            // pages while reusing the token is outside the documented paging rule.
            return _microsoftOnlineServicesController.GetTenantSignInLogsPage(itemId, fromUtc, toUtc,
                userPrincipalName, ipAddress, appDisplayName, result, eventTypes, pageSize, pageToken);
        }
        /// <summary>
        /// Returns the organization tenant legacy-authentication (basic auth) sign-in summary for the last days.
        /// - itemId: the organization item id
        /// - days: number of days back to look for logs
        /// Returns: LegacyAuthSignInSummaryItem array
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SignInLogsView, RoleAccessType.Read)]
        [AiExposed]
        public LegacyAuthSignInSummaryItem[] GetTenantLegacyAuthSignInSummary(
            [OrgItemId]Int32 itemId, Int32 days)
        {
            return _microsoftOnlineServicesController.GetTenantLegacyAuthSignInSummary(itemId, days);
        }

        #endregion

        #region Intune
        /// <summary>
        /// AllowZero lets an orgItemId of 0 pass the organization check, unlike the plain
        /// [OrgItemId] used by the other endpoints. The id may also be null.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.EnrollmentProgram, RoleAccessType.Read)]
        [AiExposed]
        public async Task<PagedData<IntuneEspProfile>> GetEspProfiles(
            String filterValue, String orderBy, Int32 pageSize, Int32 pageIndex, [OrgItemId(AllowZero = true)] Int32? orgItemId)
        {
            // Paging, filtering and ordering values are forwarded as given; their ranges are
            // applied downstream.
            return await _microsoftOnlineServicesController.GetEspProfiles(filterValue, orderBy, pageSize,pageIndex, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.EnrollmentProgram, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IntuneEspProfile> GetEspProfile(Int32 id)
        {
            return await _microsoftOnlineServicesController.GetEspProfile(id);
        }

        [HttpPost]
        [Access(PeerPerm.EnrollmentProgram, RoleAccessType.Create)]
        public async Task<Int32> CreateEspProfile(IntuneEspProfile profile)
        {
            // Returns the new profile's numeric id, which the other ESP profile endpoints take as
            // id.
            return await _microsoftOnlineServicesController.CreateEspProfile(profile);
        }

        [HttpPost]
        [Access(PeerPerm.EnrollmentProgram, RoleAccessType.Update)]
        public async Task UpdateEspProfile(IntuneEspProfile profile)
        {
            await _microsoftOnlineServicesController.UpdateEspProfile(profile);
        }

        [HttpPost]
        [Access(PeerPerm.EnrollmentProgram, RoleAccessType.Delete)]
        public async Task DeleteEspProfile(Int32 id)
        {
            await _microsoftOnlineServicesController.DeleteEspProfile(id);
        }

        [HttpPost]
        [Access(PeerPerm.EnrollmentProgram, RoleAccessType.Update)]
        public async Task ResetEspProfileToDefault(Int32 id)
        {
            await _microsoftOnlineServicesController.ResetEspProfileToDefault(id);
        }

        [HttpPost]
        [Access(PeerPerm.EnrollmentProgram, RoleAccessType.Update)]
        public async Task SetDefaultEspProfile(Int32 id)
        {
            // Marks the profile with this id as the default.
            await _microsoftOnlineServicesController.SetDefaultEspProfile(id);
        }

        [HttpPost]
        [Access(PeerPerm.IntuneEnrollmentStatusPageView, RoleAccessType.Create)]
        public async Task<IntuneEspOrganizationProfile> DeployEspProfile([OrgItemId]Int32 orgItemId, Int32 espProfileId)
        {
            // Returns the organization-level profile created from the ESP profile. Its id is the
            // espOrgProfileId that undeploy and the assignment endpoints expect.
            return await _microsoftOnlineServicesController.DeployEspProfile(orgItemId, espProfileId);
        }

        [HttpPost]
        [Access(PeerPerm.IntuneEnrollmentStatusPageView, RoleAccessType.Delete)]
        public async Task UndeployEspProfile([OrgItemId]Int32 orgItemId, Int32 espOrgProfileId)
        {
            // Takes the organization-level profile id returned by DeployEspProfile, not the id of
            // the ESP profile it came from.
            await _microsoftOnlineServicesController.UndeployEspProfile(orgItemId, espOrgProfileId);
        }

        [HttpPost]
        [Access(PeerPerm.IntuneEnrollmentStatusPageView, RoleAccessType.Update)]
        public async Task<IntuneEspProfileAssignment> CreateEspAssignment([OrgItemId] Int32 orgItemId, Int32 espOrgProfileId, String groupId)
        {
            // The group is named by its directory group id string, while the profile is named by
            // the numeric organization-level profile id.
            return await _microsoftOnlineServicesController.CreateEspAssignment(orgItemId, espOrgProfileId, groupId);
        }

        [HttpPost]
        [Access(PeerPerm.IntuneEnrollmentStatusPageView, RoleAccessType.Update)]
        public async Task DeleteEspAssignment([OrgItemId] Int32 orgItemId, Int32 espOrgProfileId, Int32 assignmentId)
        {
            // An assignment is addressed by the organization, the organization-level profile and
            // the assignment id together.
            await _microsoftOnlineServicesController.DeleteEspAssignment(orgItemId, espOrgProfileId, assignmentId);
        }

        #endregion

        #region Intune Enrollment Status Page

        /// <summary>
        /// Retrieves a list of intune enrollment status page
        /// informations for all organization devices and users
        /// </summary>
        /// <param name="orgItemId">The organization item id</param>
        /// <returns>Array of IntuneEnrollmentStatusPage</returns>
        [HttpPost]
        [Access(PeerPerm.IntuneDevicesView, RoleAccessType.Read)]
        [AiExposed]
        public IntuneEnrollmentStatusPage[] GetEnrollmentStatusPages([OrgItemId]Int32 orgItemId)
        {
            return _microsoftOnlineServicesController.GetEnrollmentStatusPages(orgItemId);
        }
        #endregion

        #region Office365 Syncronization
        /// <summary>
        /// Retrieves unimported Office 365 security groups
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <returns>List of Office 365 security groups</returns>
        [HttpPost]
        [Access(PeerPerm.OrganizationSecurityView, RoleAccessType.Read)]
        [AiExposed]
        public List<OrganizationSecurityGroup> GetO365GroupsForImport(
            [OrgItemId]Int32 itemId)
        {
            // The as cast yields null, not an exception, when the sync controller's result is not
            // a List<OrganizationSecurityGroup>, so a caller may receive null here instead of an
            // empty list.
            return _office365SyncController
                .GetO365GroupsForImport(itemId) as List<OrganizationSecurityGroup>;
        }

        /// <summary>
        /// Performs Office 365 security groups import
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="accounts">Office 365 security groups accounts</param>
        /// <param name="locationId">Account location Id, ej: Base Organization Bussiness Unit</param>
        [HttpPost]
        [Access(PeerPerm.OrganizationSecurityView, RoleAccessType.Update)]
        public IntResult ImportO365Groups(
            [OrgItemId]Int32 itemId, List<ExchangeAccount> accounts, Int32 locationId)
        {
            return _office365SyncController.ImportO365Groups(
                itemId, accounts, locationId);
        }

        /// <summary>
        /// Synchronizes the group with Office 365
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="accountId">TalleRex group account item id</param>
        /// <param name="usersToDelete">The users that should left the group.All of the filed in the ExchangeAccount should be filled. Can be null</param>
        /// <param name="guestUsers">Guest users that are going to be added to the group. Pass empty array not to add guests</param>
        /// <param name="memberAccountIdentitiesOverride">Overrides default semantics of computing members to add. If null, add all non-guest and non-admin users that are not in the group on AAD. Otherwise none of those users are added to the group and instead each of the members whose account identities are in the given array are added to the group</param>
        [HttpPost]
        [Access(PeerPerm.OrganizationSecurityView, RoleAccessType.Update)]
        public ResultObject SyncGroupWithO365(
            [OrgItemId]Int32 itemId, Int32 accountId, List<ExchangeAccount> usersToDelete,ExchangeAccount[] guestUsers, string[] memberAccountIdentitiesOverride = null)
        {
            // The fifth argument is always false from this endpoint, so no caller can set it. When
            // memberAccountIdentitiesOverride is omitted it stays null, and the default rule for
            // picking members to add applies.
            return _microsoftOnlineServicesController.SyncGroupWithO365(itemId, accountId, usersToDelete, guestUsers, false, memberAccountIdentitiesOverride);
        }
        #endregion

        #region Microsoft 365 Group
        /// <summary>
        /// Gets all organizaiton Microsoft 365 groups
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <returns>Array of Microsoft 365 groups</returns>
        [HttpPost]
        [Access(PeerPerm.Microsoft365GroupsView, RoleAccessType.Read)]
        [AiExposed]
        public Microsoft365Group[] GetAllMicrosoft365Groups([OrgItemId]Int32 itemId)
        {
            return _microsoftOnlineServicesController.GetAllMicrosoft365Groups(itemId);
        }

        /// <summary>
        /// Gets all organization Microsoft 365 groups from AzureAD
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <returns>Array of Microsoft 365 groups</returns>
        [HttpPost]
        [Access(PeerPerm.Microsoft365GroupsView, RoleAccessType.Read)]
        [AiExposed]
        public Microsoft365Group[] GetAllMicrosoft365GroupsFromAzure([OrgItemId]Int32 itemId)
        {
            return _microsoftOnlineServicesController.GetAllMicrosoft365GroupsFromAzure(itemId);
        }

        /// <summary>
        /// Obtains the organization security group from AzureAD
        /// by its identifier or displayName
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="groupDisplayNameOrId">Group's identifier or its displayName</param>
        /// <returns>Organization security group or null</returns>
        [HttpPost]
        [Access(PeerPerm.Microsoft365GroupsView, RoleAccessType.Read)]
        [AiExposed]
        public Microsoft365Group GetMicrosoft365Group(
            [OrgItemId]int itemId, String groupDisplayNameOrId)
        {
            return _microsoftOnlineServicesController.GetMicrosoft365Group(itemId, groupDisplayNameOrId);
        }
        #endregion
        /// <summary>
        /// Obtains the organization security group from AzureAD
        /// by its identifier or displayName and refreshes account in meta
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="groupId">Group's identifier</param>
        /// <returns>Organization security group or null</returns>
        [HttpPost]
        [Access(PeerPerm.Microsoft365GroupsView, RoleAccessType.Read)]
        public Microsoft365Group GetMicrosoft365GroupAndRefreshAccount(
            [OrgItemId]int itemId, String groupId)
        {
            // Unlike GetMicrosoft365Group, this lookup takes only the group id and also refreshes
            // the stored account, so it has side effects despite needing only Read access.
            return _microsoftOnlineServicesController.GetMicrosoft365GroupAndRefreshAccount(itemId, groupId);
        }

        /// <summary>
        /// Retrieves Office 365 security group members
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="groupId">Group's objectId</param>
        /// <returns>Array of group members</returns>
        [HttpPost]
        [Access(PeerPerm.OrganizationSecurityView, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeAccount[] GetGroupMembers(
            [OrgItemId]Int32 itemId, String groupId)
        {
            return _microsoftOnlineServicesController.GetGroupMembers(itemId, groupId);
        }

        /// <summary>
        /// Sets the 'member' and 'owner' fields for security group
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="groupId">Group's objectId</param>
        /// <param name="members">Group members</param>
        [HttpPost]
        [Access(PeerPerm.OrganizationSecurityView, RoleAccessType.Update)]
        public void SetGroupMembers(
            [OrgItemId]Int32 itemId, String groupId,
            ExchangeAccount[] members)
        {
            // The members array replaces the group's member and owner fields as a whole. It does
            // not add to the existing ones.
            _microsoftOnlineServicesController.SetGroupMembers(itemId, groupId, members);
        }

        /// <summary>
        /// Deletes the organization group
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="groupId">The group identifier</param>
        [HttpPost]
        [Access(PeerPerm.Microsoft365GroupsView, RoleAccessType.Delete)]
        public void DeleteMicrosoft365Group(
            [OrgItemId]Int32 itemId, String groupId)
        {
            _microsoftOnlineServicesController.DeleteMicrosoft365Group(itemId, groupId);
        }

        /// <summary>
        /// Updates the organization group
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="groupId">The group identifier</param>
        /// <param name="displayName">The display name</param>
        /// <param name="mailNickname">The mail prefix</param>
        /// <param name="description">The description</param>
        /// <param name="ownersUserPrincipalNames">UserPrincipalNames of the owners</param>
        [HttpPost]
        [Access(PeerPerm.Microsoft365GroupsView, RoleAccessType.Update)]
        public void UpdateMicrosoft365Group(
            [OrgItemId]Int32 itemId, String groupId, String displayName,
            String mailNickname, String description, String[] ownersUserPrincipalNames)
        {
            _microsoftOnlineServicesController.UpdateMicrosoft365Group(
                itemId, groupId, displayName, mailNickname, description, ownersUserPrincipalNames);
        }

        /// <summary>
        /// Creates a new Microsoft 365 group
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="displayName">The display name</param>
        /// <param name="mailNickname">The mail prefix</param>
        /// <param name="description">The description</param>
        /// <param name="ownersUserPrincipalNames">UserPrincipalNames of the owners</param>
        /// <returns>ObjectId of the new group</returns>
        [HttpPost]
        [Access(PeerPerm.Microsoft365GroupsView, RoleAccessType.Create)]
        public String CreateMicrosoft365Group(
            [OrgItemId]Int32 itemId, String displayName, String mailNickname,
            String description, String[] ownersUserPrincipalNames)
        {
            return _microsoftOnlineServicesController.CreateMicrosoft365Group(
                itemId, displayName, mailNickname, description, ownersUserPrincipalNames);
        }

        /// <summary>
        /// Retrieves Security Groups to place Office 365 users for GPO filtering using WMI
        /// </summary>
        /// <returns>Array of partner level organization security groups</returns>
        [HttpPost]
        [Access(PeerPerm.PartnerSecurityGroupsView, RoleAccessType.Read)]
        [AiExposed]
        public OrganizationSecurityGroup[] GetPartnerSecurityGroups()
        {
            // Takes no organization item id, because these groups are held at partner level rather
            // than per organization.
            return _microsoftOnlineServicesController.GetPartnerSecurityGroups();
        }

        /// <summary>
        /// Unsyncronizes the group with Office 365
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="accountId">TalleRex group account item id</param>
        [HttpPost]
        [Access(PeerPerm.OrganizationSecurityView, RoleAccessType.Update)]
        public ResultObject UnSyncGroupWithO365(
            [OrgItemId]Int32 itemId, Int32 accountId)
        {
            // Reverses SyncGroupWithO365 for the same TalleRex group account item id.
            return _microsoftOnlineServicesController.UnSyncGroupWithO365(itemId, accountId);
        }

        #region Guests
        /// <summary>
        /// Retrieves paginated guests
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="noLoginFilter">Filter value to control display logic</param>
        /// <param name="filterColumn">Filter column name</param>
        /// <param name="filterValue">Filter column value</param>
        /// <param name="sortColumn">Sort column name</param>
        /// <param name="startRow">Start row</param>
        /// <param name="maximumRows">Number of rows</param>
        [HttpPost]
        [Access(PeerPerm.AzureGuestUsersView, RoleAccessType.Read)]
        [AiExposed]
        public GuestUsersPaged GetGuestUsersPaged(
                [OrgItemId]Int32 itemId,
                TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.NoLoginFilter noLoginFilter,
                String filterColumn,
                String filterValue,
                String sortColumn,
                Int32 startRow,
                Int32 maximumRows)
        {
            // startRow and maximumRows page by row offset, unlike the token paging of the sign-in
            // log endpoints.
            return _guestUsersController.GetGuestUsersPaged(itemId, noLoginFilter, filterColumn, filterValue,
                sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Removes the guest from tenant AzureAD
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="userPrincipalName">The UPN of the guest</param>
        /// <param name="objectId">AzureAD objectId of the user</param>
        [HttpPost]
        [Access(PeerPerm.AzureGuestUsersView, RoleAccessType.Delete)]
        public void RemoveGuestUser(
            [OrgItemId]Int32 itemId,
            String userPrincipalName,
            String objectId)
        {
            _guestUsersController.RemoveGuestUser(itemId, userPrincipalName, objectId);
        }

        /// <summary>
        /// Gets Guest user from tenant AzureAD
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="objectId">AzureAD objectId of the user</param>
        /// <returns>GuestUser object</returns>
        [HttpPost]
        [Access(PeerPerm.AzureGuestUsersView, RoleAccessType.Read)]
        [AiExposed]
        public GuestUser GetGuestUser(
            [OrgItemId]Int32 itemId,
            String objectId)
        {
            return _guestUsersController.GetGuestUser(itemId, objectId);
        }

        /// <summary>
        /// Invites external user as guest to organization AzureAD
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="emailAddress">Email address of the external</param>
        /// <param name="inviteMessage">Invitation message</param>
        /// <param name="expirationTimeInDays">The invitation expiration time in days</param>
        /// <param name="redirectUrl">The URL user should be redirected to after authentication</param>
        /// <param name="displayName">The displayName of the guest in AzureAD</param>
        [HttpPost]
        [Access(PeerPerm.AzureGuestUsersView, RoleAccessType.Update)]
        public void InviteGuestUser(
            [OrgItemId]Int32 itemId,
            String emailAddress,
            String inviteMessage,
            Int32 expirationTimeInDays,
            String redirectUrl,
            String displayName)
        {
            // expirationTimeInDays sets how long the invitation stays valid. It is separate from
            // the stored guest expiration changed by UpdateGuestUserExpirationTime.
            _guestUsersController.InviteGuestUser(itemId, emailAddress, inviteMessage, expirationTimeInDays,
                redirectUrl, displayName);
        }

        /// <summary>
        /// Updates guest user expiration date time. This information is stored in provisioning database.
        /// If the expirationTimeInDays is less than zero expiration date is viewed as "never expires"
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="objectId">The user's objectId</param>
        /// <param name="expirationTimeInDays">The new expiration time in days</param>
        [HttpPost]
        [Access(PeerPerm.AzureGuestUsersView, RoleAccessType.Update)]
        public void UpdateGuestUserExpirationTime(
            [OrgItemId]Int32 itemId,
            String objectId,
            Int32 expirationTimeInDays)
        {
            // A negative expirationTimeInDays is stored as "never expires".
            _guestUsersController.UpdateGuestUserExpirationTime(itemId, objectId, expirationTimeInDays);
        }

        /// <summary>
        /// Retrieves all organization guest users
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <returns>Array of guest users</returns>
        [HttpPost]
        [Access(PeerPerm.AzureGuestUsersView, RoleAccessType.Read)]
        [AiExposed]
        public GuestUser[] GetGuestUsers(
            [OrgItemId]Int32 itemId)
        {
            return _guestUsersController.GetGuestUsers(itemId);
        }

        /// <summary>
        /// Updates displayName of guest user.
        /// </summary>
        /// <param name="itemId">Organization item id</param>
        /// <param name="objectId">GuestUser objectId</param>
        /// <param name="displayName">The new displayName</param>
        [HttpPost]
        [Access(PeerPerm.AzureGuestUsersView, RoleAccessType.Update)]
        public async Task SetGuestUserDisplayName(
            [OrgItemId]Int32 itemId,
            String objectId,
            String displayName)
        {
            // Awaited so that a failure in the directory update reaches the caller as a failed
            // request.
            await _guestUsersController.SetGuestUserDisplayName(itemId, objectId, displayName);
        }

        /// <summary>
        /// Retrieves the service health status overviews
        /// </summary>
        /// <returns>Service health status overviews</returns>
        [HttpPost]
        [Access(PeerPerm.Microsoft365HealthView, RoleAccessType.Read)]
        [AiExposed]
        public ServiceHealth[] GetHealthOverviews([OrgItemId]Int32 itemId)
        {
            // Health overviews are read for the tenant of the given organization item.
            return _microsoftOnlineServicesController.GetHealthOverviews(itemId);
        }
        #endregion

        [HttpPost]
        [Access(PeerPerm.IntuneDevicesView, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IntuneDevicesProfile[]> GetIntuneDevicesProfiles(
            [OrgItemId]Int32 orgItemId)
        {
            // Awaited so that a failure reading device profiles reaches the caller.
            return await _microsoftOnlineServicesController.GetIntuneDevicesProfiles(orgItemId);
        }
    }
}
