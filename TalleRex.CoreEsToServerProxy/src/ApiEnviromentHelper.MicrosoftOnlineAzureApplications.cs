using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the calls in Proxy/MicrosoftOnlineServices.AzureApplications.cs (application catalog, Azure plan).
    public partial class ApiEnviromentHelper {
        public Uri GetApplicationsExpirations => new Uri(_baseUri, "MicrosoftOnlineServices/GetApplicationsExpirations");
        public Uri GetAppRegistrationsHygiene => new Uri(_baseUri, "MicrosoftOnlineServices/GetAppRegistrationsHygiene");
        public Uri GetConsentedAppsReport => new Uri(_baseUri, "MicrosoftOnlineServices/GetConsentedAppsReport");
        public Uri GetConsentedAppsAudit => new Uri(_baseUri, "MicrosoftOnlineServices/GetConsentedAppsAudit");
        public Uri GetAppConsentSignals => new Uri(_baseUri, "MicrosoftOnlineServices/GetAppConsentSignals");
        public Uri GetServicePrincipalSignInActivities => new Uri(_baseUri, "MicrosoftOnlineServices/GetServicePrincipalSignInActivities");
        public Uri GetAzurePlanSubscriptionsFullInfo => new Uri(_baseUri, "MicrosoftOnlineServices/GetAzurePlanSubscriptionsFullInfo");
        public Uri CancelAzurePlanEntitlement => new Uri(_baseUri, "MicrosoftOnlineServices/CancelAzurePlanEntitlement");
        public Uri GetAzurePlanUtilizationRecordsV2 => new Uri(_baseUri, "MicrosoftOnlineServices/GetAzurePlanUtilizationRecordsV2");
        public Uri AssignRequiredAzureSubscriptionsRolesIfNotExists => new Uri(_baseUri, "MicrosoftOnlineServices/AssignRequiredAzureSubscriptionsRolesIfNotExists");
        public Uri SuspendSubscription => new Uri(_baseUri, "MicrosoftOnlineServices/SuspendSubscription");
        public Uri UnsuspendSubscription => new Uri(_baseUri, "MicrosoftOnlineServices/UnsuspendSubscription");
    }
}
