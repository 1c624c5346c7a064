using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Assignments;
using TalleRex.Providers.Base.Intune.Configs;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.SharePointOnlineServices;
using O365Profile = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Profile;
using CreateO365UserResult = TalleRex.Providers.HostedSolution.CreateO365UserResult;
using MosSubscription = TalleRex.Providers.MicrosoftOnlineServices.MosSubscription;
using MsolUserPasswordExpiryInfo = TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo;
using O365CreateCustomer = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer;
using O365DomainInfo = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo;
using User = TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User;
using UtilizationRecordAzurePlan = TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecordAzurePlan;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Network;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Compute;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Copilot;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Databases;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.RecoveryServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ResourceManagement;
using TalleRex.Providers.Base.MicrosoftOnlineServices.KeyVault;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Web;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ServicesHealth;
using TalleRex.Providers.Base.MicrosoftOnlineServices.VerifiedId;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.LogAnalytics;
using System.Threading.Tasks;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// TalleRex.EnterpriseServer.Code MicrosoftOnlineServicesController's calls made under another name than the IMicrosoftOnlineServices member they
    /// reach (same arguments, same server agent route as that member); and the two calls no contract member serves, which
    /// refuse as the proxy's other calls without an agent endpoint do.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public AzureAdvisorRecommendationItem[] GetAdvisorRecommendationsByCategory(OrganizationO365Settings o365Settings, string category) =>
            Post<AzureAdvisorRecommendationItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAdvisorRecommendations"), new { o365Settings, category });

        public DataCollectionRuleAssociationModel[] GetDataCollectionRuleAssociationsRead(OrganizationO365Settings o365Settings, string resourceGroupName) =>
            Post<DataCollectionRuleAssociationModel[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDataCollectionRuleAssociations"), new { o365Settings, resourceGroupName });

        public IntuneAndroidManagedStoreSettings GetIntuneAndroidStoreSettings(OrganizationO365Settings settings) =>
            Post<IntuneAndroidManagedStoreSettings>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetIntuneAndroidManagedStoreSettings"), new { settings });

        public MfaExpandedTenantModel GetMFAExpandedTenantModel(OrganizationO365Settings settings) =>
            Post<MfaExpandedTenantModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMfaExpandedTenantModel"), new { settings });

        public MicrosoftDefenderIncident GetMicrosoftDefenderIncident(OrganizationO365Settings o365Settings, long incidentId) =>
            Post<MicrosoftDefenderIncident>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMicrosoftDefenderIncidentById"), new { o365Settings, incidentId });

        public PartnerInvoice[] GetPartnerInvoices(int daysBefore) =>
            Post<PartnerInvoice[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetPartnerInvoices"), new { daysBefore });

        public EntraRoleAssignment[] GetRoleEligibilityInstancesSimple(OrganizationO365Settings settings, string userPrincipalId) =>
            GetRoleEligibilityInstances(settings, userPrincipalId, true);

        public void UpdateGroupAssignmentWithDuration(OrganizationO365Settings settings, string userPrincipalId, string groupId, string justification, int durationInMinutes) =>
            UpdateGroupAssignment(settings, userPrincipalId, groupId, justification, durationInMinutes);

        public void UpdateRoleAssignmentWithDuration(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, int durationInMinutes) =>
            UpdateRoleAssignment(settings, userPrincipalId, roleDefinitionId, justification, durationInMinutes);

        public M365AppUserDetail[] GetM365AppUsages(OrganizationO365Settings settings) =>
            Post<M365AppUserDetail[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetM365AppUsages"), new { settings, period = (M365AppUsagePeriod)null });

        public EntraRoleAssignment[] GetRoleEligibilityInstances(OrganizationO365Settings settings, string userPrincipalId) =>
            GetRoleEligibilityInstances(settings, userPrincipalId, false);

        // The group's device ids as an array, as .21/.23 read them (the contract's List<string> in the same JSON).
        public Task<string[]> GetGroupDevicesIdsAsync(OrganizationO365Settings settings, string groupName) =>
            PostAsync<string[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetGroupDevicesIds"), new { settings, groupName });

        /// <summary>Refuses: no IMicrosoftOnlineServices member lists Defender for Cloud assessments, so no agent route answers it.</summary>
        public AzureDefenderAssessmentItem[] GetDefenderAssessments(OrganizationO365Settings o365Settings) =>
            throw new NotSupportedException("GetDefenderAssessments: the server agent has no Defender for Cloud assessments call.");

        /// <summary>Refuses: no IMicrosoftOnlineServices member renames a devices group, so no agent route answers it.</summary>
        public Task RenameDevicesGroupAsync(OrganizationO365Settings settings, string oldGroupName, string newGroupName) =>
            throw new NotSupportedException("RenameDevicesGroup: the server agent has no call that renames a devices group.");
    }
}
