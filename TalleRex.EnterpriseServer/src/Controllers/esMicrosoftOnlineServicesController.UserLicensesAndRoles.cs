/*
 * Exposes the Microsoft 365 and Azure AD user operations of an organization as HTTP POST actions.
 * These cover licenses and service plans, directory roles, user attributes and photos, user
 * import, account enabling and Verified ID credentials. Each action hands its arguments to one of
 * four service fields of this partial class and returns that service's result unchanged; only the
 * license lookup by id adds its own logic. Every action carries an Access attribute that pairs a
 * peer permission with ROLE_ACCESS_READ for queries or ROLE_ACCESS_ACTION for changes. No action
 * keeps state of its own or relies on another having been called first.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Microsoft.AspNetCore.Authorization;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Base.Access; using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity; using TalleRex.Base.MvcWebApi.Attributes; using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes; using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        //++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++
        //+++++++++++++++++++++++++++++++++++AZURE ACTIVE DIRECTORY++++++++++++++++++++++++++++++++++++++
        //++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++

        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public O365ResourceGroup[] GetOrgUsersO365ResourceGroups([OrgItemId]int itemId)
        {
            // The organization is passed as itemId and tagged [OrgItemId], as in most actions
            // below; the resource groups come straight from the service.
            return _microsoftOnlineServicesController.GetOrgUsersO365ResourceGroups(itemId);
        }

        //***************************************************************
        //AzureAD Licenses management
        //***************************************************************

        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public ResultObject DeleteUserO365License([OrgItemId]int itemId, int licenseId)
        {
            // The three trailing false arguments are fixed, so callers of this endpoint can never
            // switch on whatever those flags control. This action is gated on the view permission,
            // with ACTION access, rather than on the manage permission used by the attribute and
            // role actions.
            return _office365LicensesController.DeleteUserO365License(itemId, licenseId, false, false, false);
        }

        /// <summary>
        /// Same shape as the license delete above, but it goes to the external-license method and
        /// passes a single fixed false flag.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public ResultObject DeleteUserO365ExternalLicense([OrgItemId]int itemId, int licenseId)
        {
            return _office365LicensesController.DeleteUserO365ExternalLicense(itemId, licenseId, false);
        }

        /// <summary>
        /// orgUser carries the new attribute values; managerAccountName is passed separately and is
        /// not read from orgUser here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public ResultObject UpdateO365UserAttributes(OrganizationUser orgUser, [OrgItemId]int itemId, int accountId, string managerAccountName)
        {
            return _microsoftOnlineServicesController.UpdateO365UserAttributes(orgUser, itemId, accountId, managerAccountName);
        }

        /// <summary>
        /// This action takes no organization id, so the organization becomes known only after the
        /// license is loaded, and access is checked against license.ItemId below.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public O365UserLicense GetUserO365LicenseById(int licenseId)
        {
            // The lookup runs before any organization check because it is the only source of the
            // owning organization.
            O365UserLicense license = _microsoftOnlineServicesController.GetUserO365LicenseById(licenseId);
            // A missing license and a license in an organization the caller cannot access both
            // produce null. The caller therefore cannot tell "not found" from "not allowed", and
            // no license data leaves the method in the second case. The null test must come first,
            // because reading license.ItemId on a null license would throw.
            if (license == null || !_securityContext.HasAccessToOrganization(license.ItemId))
            {
                return null;
            }
            return license;
        }

        /// <summary>
        /// The photo bytes are forwarded as they are; this action checks neither their size nor
        /// their format.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)] //SET THUMBNAIL
        public ResultObject UpdateUserThumbnailPhoto([OrgItemId]int itemId, int accountId, byte[] photo)
        {
            return _microsoftOnlineServicesController.UpdateUserThumbnailPhoto(itemId, accountId, photo);
        }

        /// <summary>
        /// This read action returns the raw photo bytes from the service rather than a
        /// ResultObject, so the outcome is whatever array, or null, the service returns.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        public byte[] GetUserThumbnailPhoto([OrgItemId]int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.GetUserThumbnailPhoto(itemId, accountId);
        }

        /// <summary>
        /// This is the only action routed to the sync service; it updates one attribute, the mobile
        /// phone, for the account.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public ResultObject UpdateAzureADUserMobilePhone([OrgItemId]int itemId, int accountId, string mobilePhone)
        {
            return _office365SyncController.UpdateAzureADUserMobilePhone(itemId, accountId, mobilePhone);
        }

        /// <summary>
        /// The license to add arrives as a whole O365UserLicense, while the license to remove is
        /// named only by its id. No organization id is passed, so the service works out the
        /// organization from these arguments.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public ResultObject ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId)
        {
            return _office365LicensesController.ChangeUserO365License(licenseToAdd, licenseToRemoveId);
        }

        /// <summary>
        /// The endpoint is named for licenses, but it calls the service-plan update method, so the
        /// list is applied at service-plan level for the account.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public ResultObject UpdateUserO365Licenses([OrgItemId]int itemId, int accountId, List<O365UserLicense> licenses)
        {
            return _microsoftOnlineServicesController.UpdateUserO365LicensesServicePlans(itemId, accountId, licenses);
        }

        /// <summary>
        /// The false and null arguments are fixed here, so every sync started from this endpoint
        /// uses the same options.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public ResultObject SyncUserO365Licenses([OrgItemId]int itemId, int accountId)
        {
            return _office365LicensesController.SyncUserO365Licenses(itemId, accountId, false, null);
        }

        /// <summary>
        /// Local and remote license lists are exposed separately; comparing the two is up to the
        /// caller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public O365UserLicense[] GetLocalO365UserLicenses([OrgItemId]int itemId, int accountId)
        {
            return _office365LicensesController.GetLocalO365UserLicenses(itemId, accountId);
        }

        /// <summary>
        /// Same inputs as the local query above, but it calls the remote variant of the license
        /// service.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public O365UserLicense[] GetRemoteO365UserLicenses([OrgItemId]int itemId, int accountId)
        {
            return _office365LicensesController.GetRemoteO365UserLicenses(itemId, accountId);
        }

        /// <summary>
        /// Calls the userPrincipalName overload of the same remote-license method. This allows a
        /// lookup for a user who may have no local account id, for example one not yet imported.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public O365UserLicense[] GetRemoteO365UserLicensesByUpn([OrgItemId] int itemId, string userPrincipalName)
        {
            return _office365LicensesController.GetRemoteO365UserLicenses(itemId, userPrincipalName);
        }

        /// <summary>
        /// Returns void, so the caller gets no result object; any failure in the service can reach
        /// the caller only as an exception.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public void SetUserO365Roles([OrgItemId]int itemId, int accountId, O365UserRoles roles)
        {
            _microsoftOnlineServicesController.SetUserO365Roles(itemId, accountId, roles);
        }

        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public O365UserRoles GetUserO365Roles([OrgItemId]int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.GetUserO365Roles(itemId, accountId);
        }

        /// <summary>
        /// Unlike SetUserO365Roles, this action returns an O365UserRolesResult, so the outcome of
        /// the sync is reported back to the caller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public O365UserRolesResult SyncUserO365Roles([OrgItemId]int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.SyncUserO365Roles(itemId, accountId);
        }

        /// <summary>
        /// The candidates come back as ExchangeAccount objects, the same type ImportO365Users and
        /// RunImportAADUsersTask accept.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public List<ExchangeAccount> GetO365UsersForImport([OrgItemId]int itemId)
        {
            return _microsoftOnlineServicesController.GetO365UsersForImport(itemId);
        }

        /// <summary>
        /// The dictionary is built by the service and returned as is; this action neither shapes
        /// nor filters it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public Dictionary<string, string> GetAlternateEmailsForAllUsers([OrgItemId]int itemId)
        {
            return _microsoftOnlineServicesController.GetAlternateEmailsForAllUsers(itemId);
        }

        /// <summary>
        /// tenantId is passed alongside itemId, so the tenant to query is chosen by the caller
        /// rather than fixed here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public List<string> GetO365Users([OrgItemId]int itemId, string tenantId)
        {
            return _microsoftOnlineServicesController.GetO365Users(itemId, tenantId);
        }

        /// <summary>
        /// locationId, serviceLevelId, selectedUser and forceResetPassword apply to every account
        /// in the list. The service reports its outcome as an IntResult.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public IntResult ImportO365Users([OrgItemId]int itemId, List<ExchangeAccount> accounts, int locationId, int serviceLevelId, UserInfo selectedUser, bool forceResetPassword)
        {
            return _microsoftOnlineServicesController.ImportO365Users(itemId, accounts, locationId, serviceLevelId, selectedUser, forceResetPassword);
        }

        /// <summary>
        /// Takes the same arguments as ImportO365Users but calls RunImportAADUsersTask and returns
        /// a bare int rather than a result object.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public int RunImportAADUsersTask([OrgItemId]int itemId, List<ExchangeAccount> accounts, int locationId, int serviceLevelId, UserInfo selectedUser, bool forceResetPassword)
        {
            return _microsoftOnlineServicesController.RunImportAADUsersTask(itemId, accounts, locationId, serviceLevelId, selectedUser, forceResetPassword);
        }

        /// <summary>
        /// The service receives both the accountId and the userPrincipalName; this action does not
        /// check that they refer to the same user.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public void SetExternalEmail([OrgItemId]int itemId, int accountId, string userPrincipalName, string primaryEmailAddress)
        {
            _microsoftOnlineServicesController.SetExternalEmail(itemId, accountId, userPrincipalName, primaryEmailAddress);
        }

        /// <summary>
        /// Answers for a user identified by userPrincipalName rather than by a local account id.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed]
        public bool O365UserHasMailbox([OrgItemId]int itemId, string userPrincipalName)
        {
            return _microsoftOnlineServicesController.O365UserHasMailbox(itemId, userPrincipalName);
        }

        /// <summary>
        /// Only accountId and the new object id are passed; there is no organization parameter, so
        /// the service works from the account alone.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId)
        {
            _microsoftOnlineServicesController.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
        }

        /// <summary>
        /// The same enabled flag drives both directions: true enables the user and false disables
        /// it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public void SetO365UserEnabling([OrgItemId]int itemId, int accountId, bool enabled)
        {
            _microsoftOnlineServicesController.SetO365UserEnabling(itemId, accountId, enabled);
        }

        /// <summary>
        /// Calls the overload that identifies the user by userPrincipalName and azureObjectId
        /// instead of a local accountId.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public void SetO365UserEnablingByUpn([OrgItemId]int itemId, string userPrincipalName, string azureObjectId, bool enabled)
        {
            _microsoftOnlineServicesController.SetO365UserEnabling(itemId, userPrincipalName, azureObjectId, enabled);
        }

        /// <summary>
        /// actionsData is an array of strings that the license service parses, and selectedUser is
        /// passed with it. The service returns one ChangeO365LicenseResultObject per change.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public ChangeO365LicenseResultObject[] ChangeO365UsersLicenses(string[] actionsData, UserInfo selectedUser)
        {
            return _office365LicensesController.ChangeO365UsersLicenses(actionsData, selectedUser);
        }

        /// <summary>
        /// Accepts the same actionsData and selectedUser as ChangeO365UsersLicenses, plus itemId,
        /// and returns a bare int from RunChangeO365LicensesTask.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public int RunChangeO365LicensesTask([OrgItemId]int itemId, string[] actionsData, UserInfo selectedUser)
        {
            return _office365LicensesController.RunChangeO365LicensesTask(itemId, actionsData, selectedUser);
        }

        /// <summary>
        /// The fixed 0 is the service method's second argument. The service returns a sequence,
        /// which is copied into an array for the response.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermViewAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public ChangeO365LicenseResultObject[] ChangeO365UsersServicePlans(string[] actionsData)
        {
            return _office365LicensesController.ChangeO365UsersServicePlans(actionsData, 0).ToArray();
        }

        /// <summary>
        /// Starts an issuance request for one account and returns the resulting credential info.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public VerifiedIdCredentialInfo CreateVerifiedIdIssuanceRequest([OrgItemId] int itemId, int accountId)
        {
            return _verifiedIdService.CreateIssuanceRequest(itemId, accountId);
        }

        /// <summary>
        /// The AiExposed attribute carries its own description text here, unlike the plain
        /// [AiExposed] tags above.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed("Microsoft 365 — Returns the Verified ID credential status for a user (accountId) in the organization (itemId). Use this to check whether a user's verified credential has been issued.")]
        public VerifiedIdCredentialInfo GetVerifiedIdStatus([OrgItemId] int itemId, int accountId)
        {
            return _verifiedIdService.GetStatus(itemId, accountId);
        }

        /// <summary>
        /// Returns void, so the outcome of the reset is not reported to the caller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_ACTION)]
        public void ResetVerifiedId([OrgItemId] int itemId, int accountId)
        {
            _verifiedIdService.Reset(itemId, accountId);
        }

        /// <summary>
        /// Checks configuration at organization level only; no account is involved.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PermManageAzureLicensesAndUsers, RoleAccessType.ROLE_ACCESS_READ)]
        [AiExposed("Microsoft 365 — Checks whether Verified ID is configured for the organization (itemId). Use this before suggesting Verified ID actions.")]
        public bool IsVerifiedIdConfigured([OrgItemId] int itemId)
        {
            return _verifiedIdService.IsConfigured(itemId);
        }
    }
}
