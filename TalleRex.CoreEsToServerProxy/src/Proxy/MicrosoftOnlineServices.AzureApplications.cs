using System.Threading.Tasks;
using System;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using MosSubscription = TalleRex.Providers.MicrosoftOnlineServices.MosSubscription;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using UtilizationRecordAzurePlan = TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecordAzurePlan;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// IMicrosoftOnlineServices' calls that TalleRex.EnterpriseServer.Code's AzureApplicationsController (application catalog) and
    /// AzureSubscriptionsController (Azure plan) make in the provider's form: each posts its arguments under the provider
    /// method's parameter names and throws when the server agent reports failure.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public ApplicationExpiration[] GetApplicationsExpirations(string tenantId) => PostTenant<ApplicationExpiration[]>(EnviromentHelper.GetApplicationsExpirations, tenantId);

        public AppRegistrationHygieneItem[] GetAppRegistrationsHygiene(string tenantId) => PostTenant<AppRegistrationHygieneItem[]>(EnviromentHelper.GetAppRegistrationsHygiene, tenantId);

        public ConsentedAppReportItem[] GetConsentedAppsReport(string tenantId) => PostTenant<ConsentedAppReportItem[]>(EnviromentHelper.GetConsentedAppsReport, tenantId);

        public AppConsentAuditItem[] GetConsentedAppsAudit(string tenantId) => PostTenant<AppConsentAuditItem[]>(EnviromentHelper.GetConsentedAppsAudit, tenantId);

        public AppConsentSignalItem[] GetAppConsentSignals(string tenantId) => PostTenant<AppConsentSignalItem[]>(EnviromentHelper.GetAppConsentSignals, tenantId);

        public AppSignInActivityItem[] GetServicePrincipalSignInActivities(string tenantId) => PostTenant<AppSignInActivityItem[]>(EnviromentHelper.GetServicePrincipalSignInActivities, tenantId);

        public PartnerSubscription[] GetAzurePlanSubscriptionsFullInfo(string customerId, string azurePlanSubscriptionId) =>
            Post<PartnerSubscription[]>(EnviromentHelper.GetAzurePlanSubscriptionsFullInfo, new { customerId, azurePlanSubscriptionId });

        public PartnerSubscription CancelAzurePlanEntitlement(string customerId, string azurePlanSubscriptionId, string entitlementId) =>
            Post<PartnerSubscription>(EnviromentHelper.CancelAzurePlanEntitlement, new { customerId, azurePlanSubscriptionId, entitlementId });

        public UtilizationRecordAzurePlan[] GetAzurePlanUtilizationRecordsV2(string currency, AzurePlanInvoicePeriod period) =>
            Post<UtilizationRecordAzurePlan[]>(EnviromentHelper.GetAzurePlanUtilizationRecordsV2, new { currency, period });

        public void AssignRequiredAzureSubscriptionsRolesIfNotExists(OrganizationO365Settings o365Settings) =>
            Post<object>(EnviromentHelper.AssignRequiredAzureSubscriptionsRolesIfNotExists, new { o365Settings });

        public void SuspendSubscription(Guid tenantId, string subscriptionId) =>
            Post<object>(EnviromentHelper.SuspendSubscription, new { tenantId, subscriptionId });

        public void UnsuspendSubscription(Guid tenantId, string subscriptionId) =>
            Post<object>(EnviromentHelper.UnsuspendSubscription, new { tenantId, subscriptionId });

        /// <summary>The provider's name of UpdateOfferLicenseQuantity (same arguments, same route).</summary>
        public Guid? UpdateOfferSubscriptionsQuantity(OrganizationO365Settings settings, O365Offer offer, int quantity, SubscriptionStateAction subscriptionAction) =>
            UpdateOfferLicenseQuantity(settings, offer, quantity, subscriptionAction);

        /// <summary>The provider's two-argument form: no parent offers.</summary>
        public MosSubscription[] GetMosSubscriptions(OrganizationO365Settings settings, O365Offer offer) => GetMosSubscriptions(settings, offer, null);

        /// <summary>The provider's one-argument form: the server agent takes the Azure plan subscription of the settings.</summary>
        public SecurityPolicy GetSecurityPolicy(OrganizationO365Settings orgSettings) => GetSecurityPolicy(orgSettings, null);

        // The role calls in the provider's form, with the Azure subscription they apply to.
        public void AssignAzureRoleToUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName, string subscriptionId) =>
            Post<object>(EnviromentHelper.AssignAzureRoleToUser, new { o365Settings, userPrincipalName, objectId, roleName, subscriptionId });

        public void DeleteAzureRoleFromUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName, string subscriptionId) =>
            Post<object>(EnviromentHelper.DeleteAzureRoleFromUser, new { o365Settings, userPrincipalName, objectId, roleName, subscriptionId });

        public AzureRoleDefinition[] GetAzureRoleDefinitions(OrganizationO365Settings o365Settings, string subscriptionId) =>
            Post<AzureRoleDefinition[]>(EnviromentHelper.GetAzureRoleDefinitions, new { o365Settings, subscriptionId });

        public AzureUserRoleAssignment[] GetAzureUserRoleAssignments(OrganizationO365Settings o365Settings, string subscriptionId) =>
            Post<AzureUserRoleAssignment[]>(EnviromentHelper.GetAzureUserRoleAssignments, new { o365Settings, subscriptionId });

        private T Post<T>(Uri route, object request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(route, request));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        private void Post(Uri route, object request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(route, request));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        private async Task<T> PostAsync<T>(Uri route, object request)
        {
            var response = await SendPostRequestAsync<T, object>(route, request);
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        private async Task PostAsync(Uri route, object request)
        {
            var response = await SendPostRequestAsync(route, request);
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        private T PostTenant<T>(Uri route, string tenantId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(route, new { tenantId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }
    }
}
