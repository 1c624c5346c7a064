/*
 * Exposes Microsoft Online Services operations as HTTP POST actions, and each action only forwards
 * its arguments to one of four injected backend controllers and returns that result. The
 * application and API permission actions call _microsoftOnlineServicesController under the
 * Service_Tenant_View permission. Authentication method actions call
 * _entraAuthenticationController. Licence task checks call _office365LicensesController and user
 * sync actions call _office365SyncController, and these groups, along with the delta link and
 * account actions, use Service_Mailboxes_View. The Access attribute on each action sets whether a
 * plain User may call it or whether it needs EnterpriseAdministrator, and the [OrgItemId]
 * attribute marks which parameter names the organization item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        /// <summary>
        /// Read-only check that a plain User may call, and it is also tagged AiExposed. The backend
        /// decides existence for the item, and the bool is returned unchanged.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.User), TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public bool CheckApplicationExistence([OrgItemId] int itemId)
        {
            return this._microsoftOnlineServicesController.CheckApplicationExistence(itemId);
        }

        /// <summary>
        /// Uses the two-argument backend overload with no refresh token. Compare the
        /// OnBehalfOfTenantAdmin action below, which reaches the same backend method with a token
        /// added.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.EnterpriseAdministrator)]
        public void AddApplicationApiPermissions([OrgItemId] int itemId, TenantAppPermissionsScope permissionsScope)
        {
            this._microsoftOnlineServicesController.AddApplicationApiPermissions(itemId, permissionsScope);
        }

        /// <summary>
        /// Same backend method as AddApplicationApiPermissions, but with tenantAdminRefreshToken as
        /// a third argument, passed through as received. Every "OnBehalfOfTenantAdmin" action in
        /// this class follows this pattern of the plain action plus a trailing token.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.EnterpriseAdministrator)]
        public void AddApplicationApiPermissionsOnBehalfOfTenantAdmin([OrgItemId] int itemId, TenantAppPermissionsScope permissionsScope, string tenantAdminRefreshToken)
        {
            this._microsoftOnlineServicesController.AddApplicationApiPermissions(itemId, permissionsScope, tenantAdminRefreshToken);
        }

        /// <summary>
        /// Returns the backend's bool as is. This action adds no handling of its own for a false
        /// result.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.EnterpriseAdministrator)]
        public bool RemoveApplicationApiPermissions([OrgItemId] int itemId)
        {
            return this._microsoftOnlineServicesController.RemoveApplicationApiPermissions(itemId);
        }

        /// <summary>
        /// Token-carrying counterpart of RemoveApplicationApiPermissions, forwarding
        /// tenantAdminRefreshToken to the backend overload.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.EnterpriseAdministrator)]
        public bool RemoveApplicationApiPermissionsOnBehalfOfTenantAdmin([OrgItemId] int itemId, string tenantAdminRefreshToken)
        {
            return this._microsoftOnlineServicesController.RemoveApplicationApiPermissions(itemId, tenantAdminRefreshToken);
        }

        /// <summary>
        /// No result comes back to the caller, so the only way a failure can surface here is an
        /// exception from the backend.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.EnterpriseAdministrator)]
        public void RegenerateApplicationCredentials([OrgItemId] int itemId)
        {
            this._microsoftOnlineServicesController.RegenerateApplicationCredentials(itemId);
        }

        /// <summary>
        /// Checked under Service_Mailboxes_View rather than the tenant permission used by the other
        /// application actions, because it concerns mailbox archive export. It returns the
        /// backend's string array directly.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User), TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public string[] GetMissingMailboxArchiveExportPermissions([OrgItemId] int itemId)
        {
            return this._microsoftOnlineServicesController.GetMissingMailboxArchiveExportPermissions(itemId);
        }

        /// <summary>
        /// Read action open to User that returns the permissions scope the backend reports for the
        /// item.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.User), TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public TenantAppPermissionsScope GetApiPermissionsScope([OrgItemId] int itemId)
        {
            return this._microsoftOnlineServicesController.GetApiPermissionsScope(itemId);
        }

        /// <summary>
        /// Unlike the other OnBehalfOfTenantAdmin actions, which need EnterpriseAdministrator, this
        /// one is open to RoleAccessType.User, because it only reads the scope.
        /// </summary>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed, HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.User)]
        public TenantAppPermissionsScope GetApiPermissionsScopeOnBehalfOfTenantAdmin([OrgItemId] int itemId, string tenantAdminRefreshToken)
        {
            return this._microsoftOnlineServicesController.GetApiPermissionsScope(itemId, tenantAdminRefreshToken);
        }

        /// <summary>
        /// Role assignment with no token, which uses the backend's single-argument overload.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.EnterpriseAdministrator)]
        public void AssignRolesForTenantApplication([OrgItemId] int itemId)
        {
            this._microsoftOnlineServicesController.AssignRolesForTenantApplication(itemId);
        }

        /// <summary>
        /// Forwards tenantAdminRefreshToken to the assignment overload so the backend can act with
        /// the tenant admin's token.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.EnterpriseAdministrator)]
        public void AssignRolesForTenantApplicationOnBehalfOfTenantAdmin([OrgItemId] int itemId, string tenantAdminRefreshToken)
        {
            this._microsoftOnlineServicesController.AssignRolesForTenantApplication(itemId, tenantAdminRefreshToken);
        }

        /// <summary>
        /// Counterpart to AssignRolesForTenantApplication, and like it there is a plain variant and
        /// a token variant.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.EnterpriseAdministrator)]
        public void DeleteRolesForTenantApplication([OrgItemId] int itemId)
        {
            this._microsoftOnlineServicesController.DeleteRolesForTenantApplication(itemId);
        }

        /// <summary>
        /// Token-carrying delete, forwarding tenantAdminRefreshToken unchanged to the backend
        /// overload.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Tenant_View, RoleAccessType.EnterpriseAdministrator)]
        public void DeleteRolesForTenantApplicationOnBehalfOfTenantAdmin([OrgItemId] int itemId, string tenantAdminRefreshToken)
        {
            this._microsoftOnlineServicesController.DeleteRolesForTenantApplication(itemId, tenantAdminRefreshToken);
        }

        /// <summary>
        /// Entra authentication method actions take orgItemId plus the user's principal name. This
        /// one awaits the backend and returns the EmailAuthMethod it creates.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task<EmailAuthMethod> CreateEmailAuthMethod([OrgItemId] int orgItemId, string userPrincipalName, string emailAddress)
        {
            return await this._entraAuthenticationController.CreateEmailAuthMethod(orgItemId, userPrincipalName, emailAddress);
        }

        /// <summary>
        /// Removes the email method with the id passed in emailMethodId, which is typically the Id
        /// of an EmailAuthMethod returned by CreateEmailAuthMethod.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task DeleteEmailAuthMethod([OrgItemId] int orgItemId, string userPrincipalName, string emailMethodId)
        {
            await this._entraAuthenticationController.DeleteEmailAuthMethod(orgItemId, userPrincipalName, emailMethodId);
        }

        /// <summary>
        /// phoneNumber and the AuthPhoneType value go to the backend unchanged, and the created
        /// PhoneAuthMethod is returned.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task<PhoneAuthMethod> CreatePhoneAuthMethod([OrgItemId] int orgItemId, string userPrincipalName, string phoneNumber, AuthPhoneType phoneType)
        {
            return await this._entraAuthenticationController.CreatePhoneAuthMethod(orgItemId, userPrincipalName, phoneNumber, phoneType);
        }

        /// <summary>
        /// Deletes a phone method by its id, with the same argument shape as DeleteEmailAuthMethod.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task DeletePhoneAuthMethod([OrgItemId] int orgItemId, string userPrincipalName, string phoneMethodId)
        {
            await this._entraAuthenticationController.DeletePhoneAuthMethod(orgItemId, userPrincipalName, phoneMethodId);
        }

        /// <summary>
        /// SMS sign-in is switched per phone method, so the caller needs a phoneMethodId, such as
        /// one from CreatePhoneAuthMethod.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task PhoneAuthMethodEnableSmsSignIn([OrgItemId] int orgItemId, string userPrincipalName, string phoneMethodId)
        {
            await this._entraAuthenticationController.PhoneAuthMethodEnableSmsSignIn(orgItemId, userPrincipalName, phoneMethodId);
        }

        /// <summary>
        /// Reverse of PhoneAuthMethodEnableSmsSignIn, with the same three arguments, sent to the
        /// backend's disable method.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task PhoneAuthMethodDisableSmsSignIn([OrgItemId] int orgItemId, string userPrincipalName, string phoneMethodId)
        {
            await this._entraAuthenticationController.PhoneAuthMethodDisableSmsSignIn(orgItemId, userPrincipalName, phoneMethodId);
        }

        /// <summary>
        /// The lifetime, single-use flag and start time are all nullable, and they pass through as
        /// given, including null. Whatever defaults apply to omitted values come from the backend.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task<TemporaryAccessPassAuthMethod> CreateTemporaryAccessPassAuthMethod([OrgItemId] int orgItemId, string userPrincipalName, int? lifeTimeMinutes, bool? isUsableOnce, DateTimeOffset? startDateTime)
        {
            return await this._entraAuthenticationController.CreateTemporaryAccessPassAuthMethod(orgItemId, userPrincipalName, lifeTimeMinutes, isUsableOnce, startDateTime);
        }

        /// <summary>
        /// Removes a temporary access pass by its method id.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task DeleteTemporaryAccessPassAuthMethod([OrgItemId] int orgItemId, string userPrincipalName, string temporaryAccessPassMethodId)
        {
            await this._entraAuthenticationController.DeleteTemporaryAccessPassAuthMethod(orgItemId, userPrincipalName, temporaryAccessPassMethodId);
        }

        /// <summary>
        /// The delete actions from here through Windows Hello take a generic methodId and differ
        /// only in which backend delete method they call.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task DeleteFido2AuthMethod([OrgItemId] int orgItemId, string userPrincipalName, string methodId)
        {
            await this._entraAuthenticationController.DeleteFido2AuthMethod(orgItemId, userPrincipalName, methodId);
        }

        /// <summary>
        /// The action name ends in "AuthMethod", but the backend method it calls is named
        /// DeleteMicrosoftAuthenticatorMethod.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task DeleteMicrosoftAuthenticatorAuthMethod([OrgItemId] int orgItemId, string userPrincipalName, string methodId)
        {
            await this._entraAuthenticationController.DeleteMicrosoftAuthenticatorMethod(orgItemId, userPrincipalName, methodId);
        }

        /// <summary>
        /// Routes to the backend's DeleteSoftwareOathMethod, which drops the "Auth" from its name.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task DeleteSoftwareOathAuthMethod([OrgItemId] int orgItemId, string userPrincipalName, string methodId)
        {
            await this._entraAuthenticationController.DeleteSoftwareOathMethod(orgItemId, userPrincipalName, methodId);
        }

        /// <summary>
        /// Routes to the backend's DeleteWindowsHelloForBusinessMethod with the same three
        /// arguments.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task DeleteWindowsHelloForBusinessAuthMethod([OrgItemId] int orgItemId, string userPrincipalName, string methodId)
        {
            await this._entraAuthenticationController.DeleteWindowsHelloForBusinessMethod(orgItemId, userPrincipalName, methodId);
        }

        /// <summary>
        /// Account-level action identified by itemId and accountId. The ResultObject from the
        /// backend is returned as is.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public ResultObject SynchronizeAadUsersAdditionalAttributes([OrgItemId] int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.SynchronizeAadUsersAdditionalAttributes(itemId, accountId);
        }

        /// <summary>
        /// Read-only check open to User that returns the backend's answer for one account.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User), TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public bool IsO365AccountWithOnPremiseSyncDisabled([OrgItemId] int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.IsO365AccountWithOnPremiseSyncDisabled(itemId, accountId);
        }

        /// <summary>
        /// offerIdRegex is passed as a string to the licences controller, which does the matching.
        /// This action checks for an active task.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User), TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public bool CheckExistenceActiveTaskForProcessLicenses([OrgItemId] int itemId, string offerIdRegex)
        {
            return _office365LicensesController.CheckExistenceActiveTaskForProcessLicenses(itemId, offerIdRegex);
        }

        /// <summary>
        /// Same arguments as the previous action, but it asks the licences controller about an
        /// active scheduled task instead of a running one.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User), TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public bool CheckExistenceActiveScheduleTaskForProcessLicenses([OrgItemId] int itemId, string offerIdRegex)
        {
            return _office365LicensesController.CheckExistenceActiveScheduleTaskForProcessLicenses(itemId, offerIdRegex);
        }

        /// <summary>
        /// Awaits the backend's CheckDeltaLinkFailedAsync and returns its bool, so the caller can
        /// decide whether to call ResetDeltaLink.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User), TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public async Task<bool> CheckDeltaLinkFailed([OrgItemId] int orgItemId)
        {
            return await _microsoftOnlineServicesController.CheckDeltaLinkFailedAsync(orgItemId);
        }

        /// <summary>
        /// Only EnterpriseAdministrator may reset, while any User may check the delta link state.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public async Task ResetDeltaLink([OrgItemId] int orgItemId)
        {
            await _microsoftOnlineServicesController.ResetDeltaLink(orgItemId);
        }

        /// <summary>
        /// Open to User, but not tagged AiExposed, unlike the neighbouring read check.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User)]
        public async Task<bool> BeginTwoWayAuthentication([OrgItemId] int orgItemId, int accountId)
        {
            return await _entraAuthenticationController.BeginTwoWayAuthentication(orgItemId, accountId);
        }

        /// <summary>
        /// Awaits the Entra controller's check for the account and returns its bool.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User), TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public async Task<bool> CheckGetUserAuthenticatorMethod([OrgItemId] int orgItemId, int accountId)
        {
            return await _entraAuthenticationController.CheckGetUserAuthenticatorMethod(orgItemId, accountId);
        }

        /// <summary>
        /// Returns a UserVerificationInfo for one account, as computed by the Entra controller.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User)]
        public async Task<UserVerificationInfo> LastVerificationSecondsAgo([OrgItemId] int orgItemId, int accountId)
        {
            return await _entraAuthenticationController.LastVerificationSecondsAgo(orgItemId, accountId);
        }

        /// <summary>
        /// Batch form of LastVerificationSecondsAgo. The backend returns a dictionary keyed by
        /// account id, which is handed back unchanged.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User)]
        public async Task<Dictionary<int, UserVerificationInfo>> LastVerificationSecondsAgoBatch([OrgItemId] int orgItemId, int[] accountIds)
        {
            return await _entraAuthenticationController.LastVerificationSecondsAgoBatch(orgItemId, accountIds);
        }

        /// <summary>
        /// Only itemId, accountId and syncStatus come from the caller. The four trailing boolean
        /// arguments are fixed literals, so callers cannot change them.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public IntResult SetUserSynchronizationWithO365([OrgItemId] int itemId, int accountId, bool syncStatus)
        {
            return _office365SyncController.SetUserSynchronizationWithO365(itemId, accountId, syncStatus, false, false, true, false);
        }

        /// <summary>
        /// Returns the backend's IntResult unchanged.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public IntResult RecreateO365Account([OrgItemId] int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.RecreateO365Account(itemId, accountId);
        }

        /// <summary>
        /// The password string goes to the backend exactly as received.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public ResultObject SetO365UserPassword([OrgItemId] int itemId, int accountId, string password)
        {
            return _microsoftOnlineServicesController.SetO365UserPassword(itemId, accountId, password);
        }

        /// <summary>
        /// Batch sync over accountIds. The int returned is whatever the sync controller's
        /// RunSyncUsersWithO365Task gives back.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public int RunSyncUsersWithO365Task([OrgItemId] int itemId, int[] accountIds, bool syncStatus)
        {
            return _office365SyncController.RunSyncUsersWithO365Task(itemId, accountIds, syncStatus);
        }

        /// <summary>
        /// Read action open to User and tagged AiExposed. It returns the backend's list of licences
        /// for one account.
        /// </summary>
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User), TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public List<O365UserLicense> GetUserO365Licenses([OrgItemId] int itemId, int accountId, bool useExtraData, bool withFullOfferPath)
        {
            return _microsoftOnlineServicesController.GetUserO365Licenses(itemId, accountId, useExtraData, false);
        }

        /// <summary>
        /// Batch form that returns licence arrays keyed by account id. The text in the AiExposed
        /// attribute describes the action to AI callers.
        /// </summary>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Microsoft 365 — Returns Office 365 licences for a batch of organization users (accountIds), keyed by account ID. Use this to check licence assignment across many users in a single call.")]
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.User)]
        public Dictionary<int, O365UserLicense[]> GetUsersO365Licenses([OrgItemId] int itemId, int[] accountIds, bool withFullOfferPath)
        {
            return _microsoftOnlineServicesController.GetUsersO365Licenses(itemId, accountIds, false);
        }
    }
}
