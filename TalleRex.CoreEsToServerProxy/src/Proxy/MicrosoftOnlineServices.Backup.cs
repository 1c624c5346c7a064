using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Web;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// IMicrosoftOnlineServices' calls that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController makes in the provider's form
    /// (Microsoft 365 Backup, Azure web apps, Defender triage, Intune enrollment status pages, Azure plan
    /// entitlements): each posts its arguments under the provider method's parameter names to
    /// MicrosoftOnlineServices/&lt;method&gt; and throws when the server agent reports failure.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>The managed-server configuration the proxy was made with (its provider settings); null for another kind.</summary>
        public IRemoteServerProxyConfiguration Config => Configuration as IRemoteServerProxyConfiguration;

        // A provider setting changed through Config after the proxy was configured (the backup collection's tenant
        // application secret) is sent from the next call on.
        private void RefreshProviderSettings()
        {
            if (Config != null)
                Settings = ServerProxyConfigurator.Settings(Config).Settings;
        }

        public AzureBackupPackage GetAzureBackupPackage(OrganizationO365Settings o365Settings)
        {
            RefreshProviderSettings();
            return Post<AzureBackupPackage>(EnviromentHelper.GetAzureBackupPackage, new { o365Settings });
        }

        public AzureBackupPackage GetMicrosoft365BackupPackage(OrganizationO365Settings o365Settings)
        {
            RefreshProviderSettings();
            return Post<AzureBackupPackage>(EnviromentHelper.GetMicrosoft365BackupPackage, new { o365Settings });
        }

        public M365BackupServiceAppStatus GetM365BackupServiceAppStatus(OrganizationO365Settings o365Settings) =>
            Post<M365BackupServiceAppStatus>(EnviromentHelper.GetM365BackupServiceAppStatus, new { o365Settings });

        public M365BackupServiceAppStatus RegisterAndActivateM365BackupServiceApp(OrganizationO365Settings o365Settings, string authCode, string redirectUri, bool confirmTakeover) =>
            Post<M365BackupServiceAppStatus>(EnviromentHelper.RegisterAndActivateM365BackupServiceApp, new { o365Settings, authCode, redirectUri, confirmTakeover });

        public M365BackupServiceAppStatus CancelM365BackupServiceAppTakeover(OrganizationO365Settings o365Settings, string authCode, string redirectUri, string serviceAppId) =>
            Post<M365BackupServiceAppStatus>(EnviromentHelper.CancelM365BackupServiceAppTakeover, new { o365Settings, authCode, redirectUri, serviceAppId });

        public M365BackupNotificationEnrolmentResult EnrolM365BackupNotificationRecipient(OrganizationO365Settings o365Settings, string authCode, string redirectUri, string email) =>
            Post<M365BackupNotificationEnrolmentResult>(EnviromentHelper.EnrolM365BackupNotificationRecipient, new { o365Settings, authCode, redirectUri, email });

        public M365BackupServiceAppStatus RemoveM365BackupServiceApp(OrganizationO365Settings o365Settings, string serviceAppId) =>
            Post<M365BackupServiceAppStatus>(EnviromentHelper.RemoveM365BackupServiceApp, new { o365Settings, serviceAppId });

        public M365BackupBillingPolicyResult GetM365BackupBillingPolicies(OrganizationO365Settings o365Settings) =>
            Post<M365BackupBillingPolicyResult>(EnviromentHelper.GetM365BackupBillingPolicies, new { o365Settings });

        public M365BackupBillingPolicyResult EnsureM365BackupBillingPolicy(OrganizationO365Settings o365Settings, string subscriptionId, string resourceGroup, string region) =>
            Post<M365BackupBillingPolicyResult>(EnviromentHelper.EnsureM365BackupBillingPolicy, new { o365Settings, subscriptionId, resourceGroup, region });

        public M365BackupProtectionOverview GetM365BackupProtectionOverview(OrganizationO365Settings o365Settings) =>
            Post<M365BackupProtectionOverview>(EnviromentHelper.GetM365BackupProtectionOverview, new { o365Settings });

        public M365BackupProtectionOverview GetM365BackupProtectionOverviewWithUnits(OrganizationO365Settings o365Settings) =>
            Post<M365BackupProtectionOverview>(EnviromentHelper.GetM365BackupProtectionOverviewWithUnits, new { o365Settings });

        public M365BackupSiteListResult GetM365BackupSites(OrganizationO365Settings o365Settings) =>
            Post<M365BackupSiteListResult>(EnviromentHelper.GetM365BackupSites, new { o365Settings });

        public M365BackupOnboardingResult EnableM365BackupBilling(OrganizationO365Settings o365Settings) =>
            Post<M365BackupOnboardingResult>(EnviromentHelper.EnableM365BackupBilling, new { o365Settings });

        public M365BackupOnboardingResult ReactivateM365BackupPolicies(OrganizationO365Settings o365Settings) =>
            Post<M365BackupOnboardingResult>(EnviromentHelper.ReactivateM365BackupPolicies, new { o365Settings });

        public M365BackupPolicyChangeResult CreateM365BackupPolicy(OrganizationO365Settings o365Settings, string workloadName, string displayName, string[] resourceIds) =>
            Post<M365BackupPolicyChangeResult>(EnviromentHelper.CreateM365BackupPolicy, new { o365Settings, workloadName, displayName, resourceIds });

        public M365BackupPolicyChangeResult UpdateM365BackupPolicyUnits(OrganizationO365Settings o365Settings, string workloadName, string policyId, string[] addResourceIds, string[] removeUnitIds) =>
            Post<M365BackupPolicyChangeResult>(EnviromentHelper.UpdateM365BackupPolicyUnits, new { o365Settings, workloadName, policyId, addResourceIds, removeUnitIds });

        public M365BackupPolicyChangeResult BulkProtectM365BackupUnits(OrganizationO365Settings o365Settings, string workloadName, string policyId, string displayName, string[] resourceIds) =>
            Post<M365BackupPolicyChangeResult>(EnviromentHelper.BulkProtectM365BackupUnits, new { o365Settings, workloadName, policyId, displayName, resourceIds });

        public M365BackupPolicyChangeResult GetM365BackupBulkJobStatus(OrganizationO365Settings o365Settings, string workloadName, string policyId, string jobId) =>
            Post<M365BackupPolicyChangeResult>(EnviromentHelper.GetM365BackupBulkJobStatus, new { o365Settings, workloadName, policyId, jobId });

        public M365BackupRuleResult CreateM365BackupInclusionRule(OrganizationO365Settings o365Settings, string workloadName, string policyId, string expression) =>
            Post<M365BackupRuleResult>(EnviromentHelper.CreateM365BackupInclusionRule, new { o365Settings, workloadName, policyId, expression });

        public M365BackupPolicyChangeResult DeactivateM365BackupPolicy(OrganizationO365Settings o365Settings, string workloadName, string policyId) =>
            Post<M365BackupPolicyChangeResult>(EnviromentHelper.DeactivateM365BackupPolicy, new { o365Settings, workloadName, policyId });

        public M365BackupRuleResult UpdateM365BackupInclusionRule(OrganizationO365Settings o365Settings, string workloadName, string policyId, string ruleId, string expression) =>
            Post<M365BackupRuleResult>(EnviromentHelper.UpdateM365BackupInclusionRule, new { o365Settings, workloadName, policyId, ruleId, expression });

        public M365BackupRuleResult DeleteM365BackupInclusionRule(OrganizationO365Settings o365Settings, string workloadName, string policyId, string ruleId, bool unprotectEnrolledItems, bool confirmDeletion) =>
            Post<M365BackupRuleResult>(EnviromentHelper.DeleteM365BackupInclusionRule, new { o365Settings, workloadName, policyId, ruleId, unprotectEnrolledItems, confirmDeletion });

        public M365BackupPolicyChangeResult RenameM365BackupPolicy(OrganizationO365Settings o365Settings, string workloadName, string policyId, string displayName) =>
            Post<M365BackupPolicyChangeResult>(EnviromentHelper.RenameM365BackupPolicy, new { o365Settings, workloadName, policyId, displayName });

        public M365BackupPolicyChangeResult DeleteM365BackupPolicy(OrganizationO365Settings o365Settings, string workloadName, string policyId, bool confirmDeletion) =>
            Post<M365BackupPolicyChangeResult>(EnviromentHelper.DeleteM365BackupPolicy, new { o365Settings, workloadName, policyId, confirmDeletion });

        public M365BackupPolicyChangeResult ActivateM365BackupPolicy(OrganizationO365Settings o365Settings, string workloadName, string policyId) =>
            Post<M365BackupPolicyChangeResult>(EnviromentHelper.ActivateM365BackupPolicy, new { o365Settings, workloadName, policyId });

        public M365BackupPreflightResult CheckM365BackupPreflight(OrganizationO365Settings o365Settings) =>
            Post<M365BackupPreflightResult>(EnviromentHelper.CheckM365BackupPreflight, new { o365Settings });

        public M365BackupProtectionUnitList GetM365BackupProtectionUnits(OrganizationO365Settings o365Settings, string workloadName, string policyId) =>
            Post<M365BackupProtectionUnitList>(EnviromentHelper.GetM365BackupProtectionUnits, new { o365Settings, workloadName, policyId });

        public M365BackupRestorePointSearch SearchM365BackupRestorePoints(OrganizationO365Settings o365Settings, string[] protectionUnitIds, DateTime startDateTime, DateTime endDateTime, string preference) =>
            Post<M365BackupRestorePointSearch>(EnviromentHelper.SearchM365BackupRestorePoints, new { o365Settings, protectionUnitIds, startDateTime, endDateTime, preference });

        public M365BackupRestorePointSearch BrowseM365BackupRestorePoints(OrganizationO365Settings o365Settings, string protectionUnitId, DateTime startDateTime, DateTime endDateTime, string queryExpression) =>
            Post<M365BackupRestorePointSearch>(EnviromentHelper.BrowseM365BackupRestorePoints, new { o365Settings, protectionUnitId, startDateTime, endDateTime, queryExpression });

        public M365BackupRestoreSession StartM365BackupRestore(OrganizationO365Settings o365Settings, string workloadName, string[] restorePointIds, string destinationType, bool activate) =>
            Post<M365BackupRestoreSession>(EnviromentHelper.StartM365BackupRestore, new { o365Settings, workloadName, restorePointIds, destinationType, activate });

        public M365BackupRestoreSession StartM365BackupGranularRestore(OrganizationO365Settings o365Settings, string workloadName, string restorePointId, string searchResponseId, string destinationType, bool activate) =>
            Post<M365BackupRestoreSession>(EnviromentHelper.StartM365BackupGranularRestore, new { o365Settings, workloadName, restorePointId, searchResponseId, destinationType, activate });

        public M365BackupRestoreSession GetM365BackupRestoreSession(OrganizationO365Settings o365Settings, string workloadName, string restoreSessionId) =>
            Post<M365BackupRestoreSession>(EnviromentHelper.GetM365BackupRestoreSession, new { o365Settings, workloadName, restoreSessionId });

        public M365BackupRestoreSessionList GetM365BackupRestoreSessions(OrganizationO365Settings o365Settings) =>
            Post<M365BackupRestoreSessionList>(EnviromentHelper.GetM365BackupRestoreSessions, new { o365Settings });

        public AzureAppServiceItem[] GetAppServices(OrganizationO365Settings o365Settings) =>
            Post<AzureAppServiceItem[]>(EnviromentHelper.GetAppServices, new { o365Settings });

        public AzureAppServiceBackupItem[] GetAppServiceBackups(OrganizationO365Settings o365Settings, string resourceGroupName, string siteName) =>
            Post<AzureAppServiceBackupItem[]>(EnviromentHelper.GetAppServiceBackups, new { o365Settings, resourceGroupName, siteName });

        public AppSignInActivitiesPage GetServicePrincipalSignInActivitiesPage(string tenantId, int pageSize, string pageToken) =>
            Post<AppSignInActivitiesPage>(EnviromentHelper.GetServicePrincipalSignInActivitiesPage, new { tenantId, pageSize, pageToken });

        public PartnerSubscription ReactivateAzurePlanEntitlement(string customerId, string azurePlanSubscriptionId, string entitlementId) =>
            Post<PartnerSubscription>(EnviromentHelper.ReactivateAzurePlanEntitlement, new { customerId, azurePlanSubscriptionId, entitlementId });

        public DefenderApiResponse GetDefenderEndpointResource(OrganizationO365Settings o365Settings, string relativePath) =>
            Post<DefenderApiResponse>(EnviromentHelper.GetDefenderEndpointResource, new { o365Settings, relativePath });

        public Task<IntuneEnrollmentStatusPage> CreateEnrollmentStatusPageAsync(OrganizationO365Settings settings, IntuneEnrollmentStatusPage profile) =>
            PostAsync<IntuneEnrollmentStatusPage>(EnviromentHelper.CreateEnrollmentStatusPage, new { settings, profile });

        public Task DeleteEnrollmentStatusPageAsync(OrganizationO365Settings settings, string profileId) =>
            PostAsync(EnviromentHelper.DeleteEnrollmentStatusPage, new { settings, profileId });

        public void UpdateRoleEligibility(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime) =>
            Post<object>(EnviromentHelper.UpdateRoleEligibility, new { settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });

        public void ExtendRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset? endDateTime) =>
            Post<object>(EnviromentHelper.ExtendRoleAssignment, new { settings, userPrincipalId, roleDefinitionId, justification, endDateTime });
    }
}
