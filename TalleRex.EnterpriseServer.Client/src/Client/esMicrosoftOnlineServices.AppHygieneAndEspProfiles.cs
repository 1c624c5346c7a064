/*
 * Adds typed request methods to the esMicrosoftOnlineServices proxy. The methods read Azure AD
 * risk, application, consent and sign-in reports, and read and write Intune ESP profiles. Each
 * operation comes as a pair, one blocking and one awaitable, and both members of a pair post the
 * same payload to the same route. A route string is resolved to a full address by
 * EnviromentHelper.GetUri, and the request goes through the inherited SendPostRequestAsync. The
 * returned ApiResponse is then checked: an unsuccessful response is turned into a thrown
 * exception, and a successful one yields its Data. The methods keep no state of their own, so they
 * can be called in any order.
 */
using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client {
    public partial class esMicrosoftOnlineServices : ServiceProxy {

        /// <summary>
        /// Returns the risk detections for one account within the item identified by itemId,
        /// blocking the caller until the server answers.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskDetection[] GetRiskDetectionsForUser(int itemId, int accountId) {
        // AsyncHelpers.RunSync takes a lambda that returns the task and hands back the task's
        // result, which lets the blocking signature return the ApiResponse directly. The anonymous
        // object takes its property names from the variable names, so itemId 5 and accountId 12
        // are sent as members itemId = 5 and accountId = 12. Renaming a parameter renames the
        // payload member too.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskDetection[]> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskDetection[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRiskDetectionsForUser"), new { itemId, accountId }));
                // A failed response is never returned to the caller; the exception supplied by the
                // response object is thrown in its place, so callers only ever see Data from a
                // successful call.
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                // Data is returned exactly as the response holds it, with no null check or copy,
                // so whatever the server sent for an empty result reaches the caller unchanged.
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable twin of the method above: the route and payload are the same, but the request
        /// is awaited instead of run through RunSync, so the calling thread is not held while it
        /// waits.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskDetection[]> GetRiskDetectionsForUserAsync(int itemId, int accountId) {
        // The anonymous payload has to stay identical to the blocking version's, because both
        // variants address the same server route.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskDetection[]> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskDetection[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRiskDetectionsForUser"), new { itemId, accountId });
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Returns application expiration entries for the tenant behind itemId, blocking until the
        /// reply arrives.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ApplicationExpiration[] GetTenantApplicationExpirations(int itemId) {
        // Unlike the multi-argument calls, the bare int is posted as the whole payload and is not
        // wrapped in an object with an itemId member. Switching to new { itemId } would change the
        // shape the route receives.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ApplicationExpiration[]> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ApplicationExpiration[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantApplicationExpirations"), itemId));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable version of the expiration lookup; it keeps the same bare-int payload and the
        /// same throw-on-failure check.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ApplicationExpiration[]> GetTenantApplicationExpirationsAsync(int itemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ApplicationExpiration[]> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ApplicationExpiration[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantApplicationExpirations"), itemId);
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Returns consented-application report items for the tenant behind itemId through the
        /// blocking path.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ConsentedAppReportItem[] GetTenantConsentedApps(int itemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ConsentedAppReportItem[]> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ConsentedAppReportItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantConsentedApps"), itemId));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable version of the consented-apps lookup, posting the same single itemId value.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ConsentedAppReportItem[]> GetTenantConsentedAppsAsync(int itemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ConsentedAppReportItem[]> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ConsentedAppReportItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantConsentedApps"), itemId);
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Returns app-registration hygiene items for itemId, waiting synchronously on the POST.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppRegistrationHygieneItem[] GetTenantAppRegistrationHygiene(int itemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppRegistrationHygieneItem[]> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppRegistrationHygieneItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAppRegistrationHygiene"), itemId));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable counterpart of the hygiene lookup, with identical route and payload.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppRegistrationHygieneItem[]> GetTenantAppRegistrationHygieneAsync(int itemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppRegistrationHygieneItem[]> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppRegistrationHygieneItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAppRegistrationHygiene"), itemId);
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Returns consent audit items for itemId. The route name differs from
        /// GetTenantConsentedApps, and so does the element type, AppConsentAuditItem.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppConsentAuditItem[] GetTenantConsentedAppsAudit(int itemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppConsentAuditItem[]> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppConsentAuditItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantConsentedAppsAudit"), itemId));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable form of the consent audit request, following the same success check before
        /// Data is returned.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppConsentAuditItem[]> GetTenantConsentedAppsAuditAsync(int itemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppConsentAuditItem[]> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppConsentAuditItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantConsentedAppsAudit"), itemId);
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Returns every service-principal sign-in activity item for itemId in one array; the Page
        /// method below asks for a single page instead.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivityItem[] GetTenantServicePrincipalSignInActivities(int itemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivityItem[]> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivityItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantServicePrincipalSignInActivities"), itemId));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable form of the full sign-in activity request, again sending itemId as a bare
        /// value.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivityItem[]> GetTenantServicePrincipalSignInActivitiesAsync(int itemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivityItem[]> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivityItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantServicePrincipalSignInActivities"), itemId);
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Requests one page of service-principal sign-in activity, forwarding pageSize and
        /// pageToken exactly as the caller gives them.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivitiesPage GetTenantServicePrincipalSignInActivitiesPage(int itemId, int pageSize, string pageToken) {
        // pageToken is a string, so a null token is placed into the anonymous object as null
        // rather than being left out. The method itself does no range check on pageSize, so a zero
        // or negative value reaches the server unchanged.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivitiesPage> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivitiesPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantServicePrincipalSignInActivitiesPage"), new { itemId, pageSize, pageToken }));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable form of the paged activity request, using the same three-member payload.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivitiesPage> GetTenantServicePrincipalSignInActivitiesPageAsync(int itemId, int pageSize, string pageToken) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivitiesPage> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AppSignInActivitiesPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantServicePrincipalSignInActivitiesPage"), new { itemId, pageSize, pageToken });
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Returns sign-in log entries for a single user principal name within itemId, covering the
        /// number of days given.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogModel[] GetUserSignInLogs(int itemId, string userPrincipalName, int days) {
        // days is forwarded as an int without validation. For example, itemId 3, userPrincipalName
        // "a@b" and days 7 become members itemId, userPrincipalName and days with those exact
        // values.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogModel[]> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogModel[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserSignInLogs"), new { itemId, userPrincipalName, days }));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable form of the per-user sign-in log request, using the same three-member payload.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogModel[]> GetUserSignInLogsAsync(int itemId, string userPrincipalName, int days) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogModel[]> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogModel[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserSignInLogs"), new { itemId, userPrincipalName, days });
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Requests a filtered page of tenant sign-in logs. Every filter is forwarded unchanged,
        /// and any of them can be null, including the Nullable&lt;DateTime&gt; bounds and the
        /// eventTypes array.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogsPage GetTenantSignInLogsPage(int itemId, System.Nullable<System.DateTime> fromUtc, System.Nullable<System.DateTime> toUtc, string userPrincipalName, string ipAddress, string appDisplayName, string result, string[] eventTypes, int pageSize, string pageToken) {
        // All ten arguments go into one anonymous object whose member names match the parameters.
        // Adding a filter means adding it both here and in the async twin, or the two variants
        // will post different payloads to the same route.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogsPage> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogsPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSignInLogsPage"), new { itemId, fromUtc, toUtc, userPrincipalName, ipAddress, appDisplayName, result, eventTypes, pageSize, pageToken }));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable form of the filtered sign-in log page request; the ten members must stay in
        /// line with the blocking version above.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogsPage> GetTenantSignInLogsPageAsync(int itemId, System.Nullable<System.DateTime> fromUtc, System.Nullable<System.DateTime> toUtc, string userPrincipalName, string ipAddress, string appDisplayName, string result, string[] eventTypes, int pageSize, string pageToken) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogsPage> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogsPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSignInLogsPage"), new { itemId, fromUtc, toUtc, userPrincipalName, ipAddress, appDisplayName, result, eventTypes, pageSize, pageToken });
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Returns legacy-authentication sign-in summary items for itemId over the given number of
        /// days.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.LegacyAuthSignInSummaryItem[] GetTenantLegacyAuthSignInSummary(int itemId, int days) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.LegacyAuthSignInSummaryItem[]> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.LegacyAuthSignInSummaryItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantLegacyAuthSignInSummary"), new { itemId, days }));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable form of the legacy-auth summary, posting itemId and days as named members.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.LegacyAuthSignInSummaryItem[]> GetTenantLegacyAuthSignInSummaryAsync(int itemId, int days) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.LegacyAuthSignInSummaryItem[]> x = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.LegacyAuthSignInSummaryItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantLegacyAuthSignInSummary"), new { itemId, days });
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Returns one page of Intune ESP profiles wrapped in PagedData. orgItemId is nullable, so
        /// a call can pass null for it instead of an organization id.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile> GetEspProfiles(string filterValue, string orderBy, int pageSize, int pageIndex, System.Nullable<int> orgItemId) {
        // filterValue and orderBy are strings passed through as given, with pageSize and pageIndex
        // beside them. This proxy does not turn pageIndex into an offset; that happens, if at all,
        // on the server.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile>> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile>, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetEspProfiles"), new { filterValue, orderBy, pageSize, pageIndex, orgItemId }));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable form of the ESP profile listing, posting the same five named members.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile>> GetEspProfilesAsync(string filterValue, string orderBy, int pageSize, int pageIndex, System.Nullable<int> orgItemId) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile>> x = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile>, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetEspProfiles"), new { filterValue, orderBy, pageSize, pageIndex, orgItemId });
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Fetches a single ESP profile by id, sending the id as a bare int payload.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile GetEspProfile(int id) {
        // The reply is typed directly as IntuneEspProfile, not PagedData, so this route returns
        // one object and not a page.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetEspProfile"), id));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable form of the single-profile fetch.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile> GetEspProfileAsync(int id) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile> x = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetEspProfile"), id);
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Posts a new ESP profile and returns the int that the server places in Data, exactly as
        /// received.
        /// </summary>
        public int CreateEspProfile(TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile profile) {
        // The profile object itself is the payload, with no wrapper, so the server receives its
        // serialized members at the top level.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<int> x = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateEspProfile"), profile));
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Awaitable form of profile creation, which also returns the int carried in Data.
        /// </summary>
        public async Task<int> CreateEspProfileAsync(TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile profile) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse<int> x = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateEspProfile"), profile);
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
                return x.Data;
            }
        
        /// <summary>
        /// Sends changes to an existing ESP profile. There is no return value because the route
        /// answers with the non-generic ApiResponse.
        /// </summary>
        public void UpdateEspProfile(TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile profile) {
        // This uses the non-generic SendPostRequestAsync overload, whose response carries only a
        // success state and no Data, so nothing comes back to the caller beyond success or an
        // exception.
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse x = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateEspProfile"), profile));
                // On this void path the exception is the only way a failed update surfaces;
                // without the throw, an update rejected by the server would pass silently.
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
            }
        
        /// <summary>
        /// Awaitable form of the profile update, returning a plain Task that faults with the
        /// response's exception when the call is unsuccessful.
        /// </summary>
        public async Task UpdateEspProfileAsync(TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfile profile) {
        TalleRex.Base.BaseProxy.Base.Models.ApiResponse x = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateEspProfile"), profile);
                if (!x.IsSuccess) {
                    throw x.GetException();
                }
            }
        
    }
}
