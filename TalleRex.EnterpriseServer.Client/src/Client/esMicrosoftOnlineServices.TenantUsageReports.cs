/*
 * Sends tenant reporting requests to the enterprise server through the inherited
 * SendPostRequestAsync and returns the decoded result. Operations come in pairs: a blocking method
 * that runs the asynchronous send through AsyncHelpers.RunSync, and an Async method that awaits
 * the same send directly. Both methods of a pair post to the same relative path, which is
 * "esMicrosoftOnlineServices/" followed by the operation name and is resolved by
 * EnviromentHelper.GetUri. No state is kept between calls. An unsuccessful response is turned into
 * an exception, and a successful one yields its Data unchanged.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Blocking counterpart of GetTenantLogAnalyticsWorkspaceTablesAsync. RunSync returns the
        /// finished response rather than a task, so the calling thread waits for the whole round
        /// trip. In code that is already asynchronous, the Async method avoids tying up that
        /// thread.
        /// </summary>
        public Providers.Base.MicrosoftOnlineServices.LogAnalytics.AzureLogAnalyticsTableItem[] GetTenantLogAnalyticsWorkspaceTables(int itemId, string resourceGroupName, string workspaceName)
        {
            // The anonymous object takes its property names from the three parameters. Renaming a
            // parameter therefore also renames the matching property in the body handed to
            // SendPostRequestAsync, so keep the names stable or set them explicitly.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.LogAnalytics.AzureLogAnalyticsTableItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantLogAnalyticsWorkspaceTables"), new
            {
                itemId,
                resourceGroupName,
                workspaceName
            }));

            // A failed response never reaches the return statement. Callers get either Data or an
            // exception, never a status flag to check.
            if (!response.IsSuccess)
            {
                // The exception comes from the response itself, so whatever GetException builds
                // from the failed call is what callers must be prepared to catch.
                throw response.GetException();
            }

            // Data is passed back as received. No null or empty check happens here, so an empty or
            // missing result reaches the caller unchanged.
            return response.Data;
        }

        /// <summary>
        /// Awaits the same send as the blocking version and posts to the same path. If the path
        /// string or the body shape changes, both methods must be changed together or they will
        /// send different requests.
        /// </summary>
        public async Task<Providers.Base.MicrosoftOnlineServices.LogAnalytics.AzureLogAnalyticsTableItem[]> GetTenantLogAnalyticsWorkspaceTablesAsync(int itemId, string resourceGroupName, string workspaceName)
        {
            // Same three-property body as the blocking method. Here the task is awaited rather
            // than wrapped in RunSync, so no thread is held while the request is in flight.
            var response = await SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.LogAnalytics.AzureLogAnalyticsTableItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantLogAnalyticsWorkspaceTables"), new
            {
                itemId,
                resourceGroupName,
                workspaceName
            });

            // Same failure rule as the blocking form: the exception surfaces from the await, so
            // callers catch it around their own await.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Takes only itemId and sends it as the whole request body, not inside an anonymous
        /// object. The shape therefore differs from the multi-argument methods: for example, 42 is
        /// sent as the bare value rather than as a property named itemId.
        /// </summary>
        public Providers.Base.MicrosoftOnlineServices.DataCollectionRules.AzureDataCollectionEndpointItem[] GetTenantDataCollectionEndpoints(int itemId)
        {
            // The int is boxed to object to fit the second type argument of SendPostRequestAsync;
            // nothing else is added to the body.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.DataCollectionRules.AzureDataCollectionEndpointItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDataCollectionEndpoints"), itemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async twin of GetTenantDataCollectionEndpoints, with the same bare-int body and the same
        /// path.
        /// </summary>
        public async Task<Providers.Base.MicrosoftOnlineServices.DataCollectionRules.AzureDataCollectionEndpointItem[]> GetTenantDataCollectionEndpointsAsync(int itemId)
        {
            // Keep the body as the plain itemId here too, so both forms send identical requests.
            var response = await SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.DataCollectionRules.AzureDataCollectionEndpointItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDataCollectionEndpoints"), itemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Sends itemId together with resourceGroupName. Neither value is checked on this side, so
        /// a null or empty group name is forwarded as given.
        /// </summary>
        public Providers.Base.MicrosoftOnlineServices.DataCollectionRules.DataCollectionRuleAssociationModel[] GetTenantDataCollectionRuleAssociations(int itemId, string resourceGroupName)
        {
            // Two-property body. Its property names follow the parameter names, just as in the
            // three-property request above.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.DataCollectionRules.DataCollectionRuleAssociationModel[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDataCollectionRuleAssociations"), new
            {
                itemId,
                resourceGroupName
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async form of the association lookup; the path and body must stay in step with the
        /// blocking version.
        /// </summary>
        public async Task<Providers.Base.MicrosoftOnlineServices.DataCollectionRules.DataCollectionRuleAssociationModel[]> GetTenantDataCollectionRuleAssociationsAsync(int itemId, string resourceGroupName)
        {
            var response = await SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.DataCollectionRules.DataCollectionRuleAssociationModel[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDataCollectionRuleAssociations"), new
            {
                itemId,
                resourceGroupName
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Returns typed items. Most report methods below instead return Data as a plain string
        /// that the caller has to interpret.
        /// </summary>
        public Providers.Base.MicrosoftOnlineServices.Copilot.CopilotUsageUserDetailItem[] GetTenantCopilotUsageUserDetail(int itemId, string period)
        {
            // period is forwarded as given. No validation or default applies here, so an
            // unexpected value only shows up as a failed response or as whatever the server
            // returns.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.Copilot.CopilotUsageUserDetailItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCopilotUsageUserDetail"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of the Copilot user detail call; it posts the same itemId and period body.
        /// </summary>
        public async Task<Providers.Base.MicrosoftOnlineServices.Copilot.CopilotUsageUserDetailItem[]> GetTenantCopilotUsageUserDetailAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.Copilot.CopilotUsageUserDetailItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCopilotUsageUserDetail"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The report comes back as a string and is returned without parsing, so any structure
        /// inside it is for the caller to decode.
        /// </summary>
        public string GetTenantOffice365ActiveUserDetail(int itemId, string period)
        {
            // Same itemId and period body as the other string reports. Only the final path segment
            // tells these requests apart.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOffice365ActiveUserDetail"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async version of the active user detail report. It awaits the same path with the same
        /// body.
        /// </summary>
        public async Task<string> GetTenantOffice365ActiveUserDetailAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOffice365ActiveUserDetail"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Another string report keyed by itemId and period. The result is passed through exactly
        /// as Data holds it.
        /// </summary>
        public string GetTenantEmailActivityUserDetail(int itemId, string period)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantEmailActivityUserDetail"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair; keep its path identical to the blocking method's path.
        /// </summary>
        public async Task<string> GetTenantEmailActivityUserDetailAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantEmailActivityUserDetail"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// String report with the same request shape as the other per-user detail reports.
        /// </summary>
        public string GetTenantTeamsUserActivityUserDetail(int itemId, string period)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantTeamsUserActivityUserDetail"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of the Teams activity report.
        /// </summary>
        public async Task<string> GetTenantTeamsUserActivityUserDetailAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantTeamsUserActivityUserDetail"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// String report. Apart from the path, the request and the error handling are the same as
        /// the other period-based reports.
        /// </summary>
        public string GetTenantOneDriveActivityUserDetail(int itemId, string period)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOneDriveActivityUserDetail"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of the OneDrive activity report.
        /// </summary>
        public async Task<string> GetTenantOneDriveActivityUserDetailAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOneDriveActivityUserDetail"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// String report on the same period-based pattern. Only the path segment differs.
        /// </summary>
        public string GetTenantSharePointActivityUserDetail(int itemId, string period)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSharePointActivityUserDetail"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of the SharePoint activity report.
        /// </summary>
        public async Task<string> GetTenantSharePointActivityUserDetailAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSharePointActivityUserDetail"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Returns the user counts as an unparsed string; it is not converted to numbers on this
        /// side.
        /// </summary>
        public string GetTenantOffice365ServicesUserCounts(int itemId, string period)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOffice365ServicesUserCounts"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of the services user counts report.
        /// </summary>
        public async Task<string> GetTenantOffice365ServicesUserCountsAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOffice365ServicesUserCounts"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Mailbox usage report, returned as a raw string from the same itemId and period body.
        /// </summary>
        public string GetTenantMailboxUsageDetail(int itemId, string period)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantMailboxUsageDetail"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of the mailbox usage report.
        /// </summary>
        public async Task<string> GetTenantMailboxUsageDetailAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantMailboxUsageDetail"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Returns a bool taken straight from Data. Failed requests throw instead of returning
        /// false, so a false result always comes from a successful response.
        /// </summary>
        public bool GetTenantReportNamesConcealed(int itemId)
        {
            // Bare itemId body, the same shape as the other single-argument calls in this class.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantReportNamesConcealed"), itemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair. An awaited false likewise means the server answered successfully with false.
        /// </summary>
        public async Task<bool> GetTenantReportNamesConcealedAsync(int itemId)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantReportNamesConcealed"), itemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Copilot summary returned as a string, sent with the usual itemId and period body.
        /// </summary>
        public string GetTenantCopilotUserCountSummary(int itemId, string period)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCopilotUserCountSummary"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of the Copilot summary.
        /// </summary>
        public async Task<string> GetTenantCopilotUserCountSummaryAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCopilotUserCountSummary"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Copilot trend data returned as an unparsed string, so any series inside must be read by
        /// the caller.
        /// </summary>
        public string GetTenantCopilotUserCountTrend(int itemId, string period)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCopilotUserCountTrend"), new
            {
                itemId,
                period
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of the Copilot trend report.
        /// </summary>
        public async Task<string> GetTenantCopilotUserCountTrendAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCopilotUserCountTrend"), new
            {
                itemId,
                period
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Returns the permission grants as one array, with no paging parameters. For the paged
        /// variant, see GetTenantOAuth2PermissionGrantsPage below.
        /// </summary>
        public Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantReportItem[] GetTenantOAuth2PermissionGrants(int itemId)
        {
            // Bare itemId body, with no anonymous wrapper.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantReportItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOAuth2PermissionGrants"), itemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantReportItem[]> GetTenantOAuth2PermissionGrantsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantReportItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOAuth2PermissionGrants"), itemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Paged fetch. pageSize and pageToken are forwarded untouched, and no cursor is kept
        /// between calls, so the caller chooses the token for each request.
        /// </summary>
        public Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantsPage GetTenantOAuth2PermissionGrantsPage(int itemId, int pageSize, string pageToken)
        {
            // The three-property body carries the paging values next to itemId. A null pageToken
            // is sent as null rather than replaced.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantsPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOAuth2PermissionGrantsPage"), new
            {
                itemId,
                pageSize,
                pageToken
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of the paged grants call. It sends the same three values, with no range check
        /// on pageSize here, so zero or negative sizes reach the server as given.
        /// </summary>
        public async Task<Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantsPage> GetTenantOAuth2PermissionGrantsPageAsync(int itemId, int pageSize, string pageToken)
        {
            var response = await SendPostRequestAsync<Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantsPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantOAuth2PermissionGrantsPage"), new
            {
                itemId,
                pageSize,
                pageToken
            });

            // As elsewhere, a failed page request throws, and no partial page is returned.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
    }
}
