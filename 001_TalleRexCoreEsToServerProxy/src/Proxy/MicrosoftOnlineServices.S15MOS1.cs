using System;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// IMicrosoftOnlineServices' application-catalog calls that 015's AzureApplicationsController makes: each posts the
    /// tenant id under the provider method's parameter name and throws when the server agent reports failure.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public ApplicationExpiration[] GetApplicationsExpirations(string tenantId) => PostTenant<ApplicationExpiration[]>(EnviromentHelper.GetApplicationsExpirations, tenantId);

        public AppRegistrationHygieneItem[] GetAppRegistrationsHygiene(string tenantId) => PostTenant<AppRegistrationHygieneItem[]>(EnviromentHelper.GetAppRegistrationsHygiene, tenantId);

        public ConsentedAppReportItem[] GetConsentedAppsReport(string tenantId) => PostTenant<ConsentedAppReportItem[]>(EnviromentHelper.GetConsentedAppsReport, tenantId);

        public AppConsentAuditItem[] GetConsentedAppsAudit(string tenantId) => PostTenant<AppConsentAuditItem[]>(EnviromentHelper.GetConsentedAppsAudit, tenantId);

        public AppConsentSignalItem[] GetAppConsentSignals(string tenantId) => PostTenant<AppConsentSignalItem[]>(EnviromentHelper.GetAppConsentSignals, tenantId);

        public AppSignInActivityItem[] GetServicePrincipalSignInActivities(string tenantId) => PostTenant<AppSignInActivityItem[]>(EnviromentHelper.GetServicePrincipalSignInActivities, tenantId);

        private T PostTenant<T>(Uri route, string tenantId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(route, new { tenantId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }
    }
}
