using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the application-catalog calls in Proxy/MicrosoftOnlineServices.S15MOS1.cs.
    public partial class ApiEnviromentHelper {
        public Uri GetApplicationsExpirations => new Uri(_baseUri, "MicrosoftOnlineServices/GetApplicationsExpirations");
        public Uri GetAppRegistrationsHygiene => new Uri(_baseUri, "MicrosoftOnlineServices/GetAppRegistrationsHygiene");
        public Uri GetConsentedAppsReport => new Uri(_baseUri, "MicrosoftOnlineServices/GetConsentedAppsReport");
        public Uri GetConsentedAppsAudit => new Uri(_baseUri, "MicrosoftOnlineServices/GetConsentedAppsAudit");
        public Uri GetAppConsentSignals => new Uri(_baseUri, "MicrosoftOnlineServices/GetAppConsentSignals");
        public Uri GetServicePrincipalSignInActivities => new Uri(_baseUri, "MicrosoftOnlineServices/GetServicePrincipalSignInActivities");
    }
}
