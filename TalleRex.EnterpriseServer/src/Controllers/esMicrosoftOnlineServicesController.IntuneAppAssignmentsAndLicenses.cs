using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Contains methods to handle Microsoft Online Services
    /// API endpoints
    /// </summary>
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        /// <summary>
        /// Needs write on both MicrosoftOrganization and Intune. A null orgItemId is accepted only
        /// for admins, per NullRequiresAdmin on the parameter attribute.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOrganization, RoleAccessType.Write)]
        [Access(PeerPerm.Intune, RoleAccessType.Write)]
        public async Task SaveIntuneAppsForAccount([OrgItemId(PeerPerm.Intune, RoleAccessType.Write, NullRequiresAdmin = true)] int? orgItemId, int accountId, List<int> appIds)
        {
            await _microsoftOnlineServicesController.SaveIntuneAppsForAccount(orgItemId, accountId, appIds);
        }

        /// <summary>
        /// Gets a list of policy assignment IDs for a given multi-tenancy Intune app
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOrganization, RoleAccessType.Read)]
        [Access(PeerPerm.IntuneSettings, RoleAccessType.Read)]
        [AiExposed]
        public async Task<List<int>> GetPolicyIdsByIntuneAppId([OrgItemId(PeerPerm.IntuneSettings, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId)
        {
            return await _microsoftOnlineServicesController.GetPolicyIdsByIntuneAppId(orgItemId, intuneAppId);
        }

        /// <summary>
        /// Sets the policy assignment IDs for a given multi-tenancy Intune app
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOrganization, RoleAccessType.Write)]
        [Access(PeerPerm.IntuneSettings, RoleAccessType.Write)]
        public async Task SetIntuneAppPolicyIds([OrgItemId(PeerPerm.IntuneSettings, RoleAccessType.Write, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId, List<int> policyIds)
        {
            await _microsoftOnlineServicesController.SetIntuneAppPolicyIds(orgItemId, intuneAppId, policyIds);
        }

        /// <summary>
        /// Same permissions as SetIntuneAppPolicyIds and the same arguments, but it calls a
        /// different service method, so the two are not interchangeable without checking the
        /// service layer.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOrganization, RoleAccessType.Write)]
        [Access(PeerPerm.IntuneSettings, RoleAccessType.Write)]
        public async Task SaveIntuneAppPolicies([OrgItemId(PeerPerm.IntuneSettings, RoleAccessType.Write, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId, List<int> policyIds)
        {
            await _microsoftOnlineServicesController.SaveIntuneAppPolicies(orgItemId, intuneAppId, policyIds);
        }

        /// <summary>
        /// Links apps to a policy. The profileId is the policy side, and appIds is the list of apps
        /// to attach to it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOrganization, RoleAccessType.Write)]
        [Access(PeerPerm.IntuneSettings, RoleAccessType.Write)]
        public async Task SaveIntuneAppsForPolicy([OrgItemId(PeerPerm.IntuneSettings, RoleAccessType.Write, NullRequiresAdmin = true)] int? orgItemId, int profileId, List<int> appIds)
        {
            await _microsoftOnlineServicesController.SaveIntuneAppsForPolicy(orgItemId, profileId, appIds);
        }

        /// <summary>
        /// Gets a list of intune apps for a given device settings id
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.IntuneDeviceSettings, RoleAccessType.Read)]
        [AiExposed]
        public async Task<List<IntuneAppOrg>> GetOrgIntuneAppsByDeviceSettingId([OrgItemId(PeerPerm.IntuneDeviceSettings, NullRequiresAdmin = true)] int? orgItemId, int settingId)
        {
            return await _microsoftOnlineServicesController.GetOrgIntuneAppsByDeviceSettingId(orgItemId, settingId);
        }

        /// <summary>
        /// Gets a list of device setting ids for a given intune app id
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOrganization, RoleAccessType.Read)]
        [Access(PeerPerm.IntuneDeviceSettings, RoleAccessType.Read)]
        [AiExposed]
        public async Task<List<int>> GetDeviceSettingIdsByIntuneAppId([OrgItemId(PeerPerm.IntuneDeviceSettings, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId)
        {
            return await _microsoftOnlineServicesController.GetDeviceSettingIdsByIntuneAppId(orgItemId, intuneAppId);
        }

        /// <summary>
        /// Sets a list of device setting ids to an Intune App
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOrganization, RoleAccessType.Write)]
        [Access(PeerPerm.IntuneDeviceSettings, RoleAccessType.Write)]
        public async Task SaveIntuneAppDeviceSettings([OrgItemId(PeerPerm.IntuneDeviceSettings, RoleAccessType.Write, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId, List<int> settingIds)
        {
            await _microsoftOnlineServicesController.SaveIntuneAppDeviceSettings(orgItemId, intuneAppId, settingIds);
        }

        /// <summary>
        /// Sets a list of intune apps to a device settings profile
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOrganization, RoleAccessType.Write)]
        [Access(PeerPerm.IntuneDeviceSettings, RoleAccessType.Write)]
        public async Task SaveIntuneAppsForDeviceSetting([OrgItemId(PeerPerm.IntuneDeviceSettings, RoleAccessType.Write, NullRequiresAdmin = true)] int? orgItemId, int settingId, List<int> appIds)
        {
            await _microsoftOnlineServicesController.SaveIntuneAppsForDeviceSetting(orgItemId, settingId, appIds);
        }

        /// <summary>
        /// Gets a list of device settings membership statuses
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.IntuneDeviceSettings, RoleAccessType.Read)]
        [AiExposed]
        public async Task<List<IntuneAppMembershipStatus>> GetDeviceSettingIntuneAppMembershipStatuses(int settingId)
        {
            return await _microsoftOnlineServicesController.GetDeviceSettingIntuneAppMembershipStatuses(settingId);
        }

        /// <summary>
        /// Gets a list of device settings membership statuses
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOrganization, RoleAccessType.Read)]
        [AiExposed]
        public async Task<List<IntuneAppMembershipStatus>> GetIntuneAppDeviceSettingMembershipStatuses([OrgItemId(PeerPerm.MicrosoftOrganization, RoleAccessType.Read, NullRequiresAdmin = true)]int? orgItemId, int intuneAppId)
        {
            return await _microsoftOnlineServicesController.GetIntuneAppDeviceSettingMembershipStatuses(orgItemId, intuneAppId);
        }

        /// <summary>
        /// Adds an Office 365 license to user.
        /// </summary>
        /// <param name="license">The O365UserLicense that contains the data to be put on the user.</param>
        /// <param name="isUserNew">Determine if the user was existing or was created new.</param>
        /// <returns>Returns a ResultObject.</returns>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Write)]
        public ResultObject AddO365LicenseToUser(O365UserLicense license, bool isUserNew)
        {
            return _office365LicensesController.AddO365LicenseToUser(license, isUserNew);
        }

        /// <summary>
        /// Adds an Office 365 External License to user.
        /// </summary>
        /// <param name="license">The O365UserLicense that contains the data to be put on the user.</param>
        /// <returns>Returns a ResultObject.</returns>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Write)]
        public ResultObject AddO365ExternalLicenseToUser(O365UserLicense license)
        {
            return _office365LicensesController.AddO365ExternalLicenseToUser(license);
        }

        /// <summary>
        /// Gets the External license offers for a Tenant
        /// </summary>
        /// <param name="itemId">The itemid of the organization whose External licenses are to be returned.</param>
        /// <returns>The external license offers and subscriptions.</returns>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Read)]
        [AiExposed]
        public O365OffersAndSubscriptions GetExternalLicensesOffersForTenant([OrgItemId] int itemId)
        {
            return _office365LicensesController.GetExternalLicensesOffersForTenant(itemId);
        }

        /// <summary>
        /// Adds an Office 365 License to users.
        /// </summary>
        /// <param name="license">The O365UserLicense containing the data to put on the license.</param>
        /// <param name="accountIds">The AccountIds representing the O365 User IDs.</param>
        /// <returns>Returns a multiple user result.</returns>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Write)]
        public BulkAssignResultItem[] AddO365LicenseToUsers(TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense license, int[] accountIds)
        {
            return _office365LicensesController.AddO365LicenseToUsers(license, accountIds);
        }

        /// <summary>
        /// Returns an int from the service layer after starting a task. The selectedUser object
        /// comes from the request body as given.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Write)]
        public int RunAssignO365LicenseTask([OrgItemId] int itemId, O365UserLicense license, int[] accountIds, UserInfo selectedUser)
        {
            return _office365LicensesController.RunAssignO365LicenseTask(itemId, license, accountIds, selectedUser);
        }

        /// <summary>
        /// Each string in actionsData is handed over unparsed. Their format is defined by the
        /// service layer and is shared with ValidateO365LicenseChangePlan.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Write)]
        public int RunChangeO365ServicePlansTask([OrgItemId] int itemId, string[] actionsData)
        {
            return _office365LicensesController.RunChangeO365ServicePlansTask(itemId, actionsData);
        }

        /// <summary>
        /// Validation needs only MicrosoftLicenseAssignment read, so a caller can preview a plan
        /// they lack MicrosoftLicenses write to run.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenseAssignment, RoleAccessType.Read)]
        [AiExposed]
        public O365LicenseChangePlanValidation ValidateO365LicenseChangePlan([OrgItemId] int itemId, string[] actionsData)
        {
            return _office365LicensesController.ValidateO365LicenseChangePlan(itemId, actionsData);
        }

        /// <summary>
        /// The statistics are read live from the tenant, without the task log. Callers need read
        /// access on both MicrosoftLicenses and MicrosoftLicenseAssignment, since each Access
        /// attribute is listed separately.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Read)]
        [Access(PeerPerm.MicrosoftLicenseAssignment, RoleAccessType.Read)]
        [AiExposed]
        public O365LicenseStatistics GetO365LicenseStatistics([OrgItemId] int itemId)
        {
            return _office365LicensesController.GetO365LicenseStatistics(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Read)]
        [Access(PeerPerm.MicrosoftLicenseAssignment, RoleAccessType.Read)]
        [AiExposed]
        public OrganizationLicenseReconciliation GetOrganizationLicenseReconciliation([OrgItemId] int itemId)
        {
            return _office365LicensesController.GetOrganizationLicenseReconciliation(itemId);
        }

        /// <summary>
        /// Paging is by cursor, not by offset. Both the cursor and pageSize are passed on
        /// unchanged, so empty-cursor and range handling happen downstream.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Read)]
        [Access(PeerPerm.MicrosoftLicenseAssignment, RoleAccessType.Read)]
        [AiExposed]
        public async Task<OrganizationLicenseRowsPaged> GetOrganizationLicensesPaged(
            [OrgItemId] int itemId,
            string skuId,
            string offerId,
            bool onlyUnmatched,
            string cursor,
            int pageSize)
        {
            var result = await _office365LicensesController.GetOrganizationLicensesPaged(
                itemId,
                skuId,
                offerId,
                onlyUnmatched,
                cursor,
                pageSize);
            return result;
        }

        /// <summary>
        /// The organizations are given as a plain array with no OrgItemId attribute, so the only
        /// check made here is the MicrosoftLicenses read permission, not a check on each
        /// organization.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftLicenses, RoleAccessType.Read)]
        [AiExposed]
        public LicenseMismatchOrganization[] GetLicenseMismatchesAcrossOrgs(int[] orgItemIds, bool includeMicrosoftCounts)
        {
            return _office365LicensesController.GetLicenseMismatchesAcrossOrgs(orgItemIds, includeMicrosoftCounts);
        }

        /// <summary>
        /// This sits under the Office365 permission, not MicrosoftLicenses, and needs write access.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365, RoleAccessType.Write)]
        public ResultObject CleanUpO365LocalOnly([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.CleanUpO365LocalOnly(itemId);
        }

        /// <summary>
        /// Creates the azure oms workspace.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="resourceGroupName">Name of the resource group.</param>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <param name="azureLocation">The azure location.</param>
        /// <param name="retentionInDays">The retention in days.</param>
        [HttpPost]
        [Access(PeerPerm.AdvancedAzureAutomation, RoleAccessType.Create)]
        public ResultObject CreateOrUpdateAzureOMSWorkspace([OrgItemId] int itemId, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.SkuNameEnum sku)
        {
            return _azureSubscriptionsController.CreateOrUpdateAzureOMSWorkspace(itemId, resourceGroupName, workspaceName, azureLocation, retentionInDays, windowsEventLogNames, sku);
        }

        /// <summary>
        /// Removes the azure oms workspace.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="resourceGroupName">Name of the resource group.</param>
        /// <param name="workspaceName">Name of the workspace.</param>
        [HttpPost]
        [Access(PeerPerm.AdvancedAzureAutomation, RoleAccessType.FullControl)]
        public ResultObject RemoveAzureOMSWorkspace([OrgItemId] int itemId, string resourceGroupName, string workspaceName)
        {
            return _azureSubscriptionsController.RemoveAzureOMSWorkspace(itemId, resourceGroupName, workspaceName);
        }

        /// <summary>
        /// Gets the azure oms workspace.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        [HttpPost]
        [Access(PeerPerm.AdvancedAzureAutomation, RoleAccessType.Read)]
        [AiExposed]
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace GetAzureOMSWorkspace([OrgItemId] int itemId)
        {
            return _azureSubscriptionsController.GetAzureOMSWorkspace(itemId);
        }

        /// <summary>
        /// Gets the azure oms workspaces.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        [HttpPost]
        [Access(PeerPerm.AdvancedAzureAutomation, RoleAccessType.Read)]
        [AiExposed]
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace[] GetAzureOMSWorkspaces([OrgItemId] int itemId)
        {
            return _azureSubscriptionsController.GetAzureOMSWorkspaces(itemId);
        }

        /// <summary>
        /// Queries the azure activity alerts.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="resourceGroupName">Name of the resource group.</param>
        /// <param name="workspaceName">Name of the workspace.</param>
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.AdvancedAzureAutomation, RoleAccessType.Read)]
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureActivityItem[] QueryAzureActivityAlerts([OrgItemId] int itemId, string resourceGroupName, string workspaceName)
        {
            return _azureSubscriptionsController.QueryAzureActivityAlerts(itemId, resourceGroupName, workspaceName);
        }

        /// <summary>
        /// The plain overview and the WithUnits variant share the same permission and call separate
        /// service methods.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.M365BackupProtection, RoleAccessType.Read)]
        [AiExposed]
        public M365BackupProtectionOverview GetM365BackupProtectionOverview([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetM365BackupProtectionOverview(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.M365BackupProtection, RoleAccessType.Read)]
        [AiExposed]
        public M365BackupProtectionOverview GetM365BackupProtectionOverviewWithUnits([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetM365BackupProtectionOverviewWithUnits(itemId);
        }

        /// <summary>
        /// The workloadName and policyId are passed as raw strings. How null or empty values are
        /// filtered is decided by the service layer.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.M365BackupProtection, RoleAccessType.Read)]
        [AiExposed]
        public M365BackupProtectionUnitList GetM365BackupProtectionUnits([OrgItemId] int itemId, string workloadName, string policyId)
        {
            return _microsoftOnlineServicesController.GetM365BackupProtectionUnits(itemId, workloadName, policyId);
        }

        /// <summary>
        /// The regression permission is separate from M365BackupProtection, so holding read access
        /// to the protection overview does not grant this check, and the reverse holds too.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.M365BackupProtectionRegression, RoleAccessType.Read)]
        public M365BackupRegressionReport CheckM365BackupProtection([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.CheckM365BackupProtection(itemId);
        }

        /// <summary>
        /// Requires write on the regression permission, not on M365BackupProtection. The auth code,
        /// redirect URI and confirmTakeover flag are passed through unchanged; whether a takeover
        /// proceeds without confirmation is decided by the service layer.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.M365BackupProtectionRegression, RoleAccessType.Write)]
        public M365BackupTakeoverResult RunM365BackupTakeover(
            [OrgItemId] int itemId,
            string authCode,
            string redirectUri,
            bool confirmTakeover,
            string subscriptionId,
            string resourceGroup,
            string region)
        {
            return _microsoftOnlineServicesController.RunM365BackupTakeover(
                itemId,
                authCode,
                redirectUri,
                confirmTakeover,
                subscriptionId,
                resourceGroup,
                region);
        }

        /// <summary>
        /// Needs Create on the regression permission, so callers allowed to run a takeover with
        /// Write are not by that alone allowed to create policies.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.M365BackupProtectionRegression, RoleAccessType.Create)]
        public M365BackupPolicyChangeResult CreateM365BackupPolicy(
            [OrgItemId] int itemId,
            string workloadName,
            string displayName,
            string[] resourceIds)
        {
            return _microsoftOnlineServicesController.CreateM365BackupPolicy(
                itemId,
                workloadName,
                displayName,
                resourceIds);
        }
    }
}
