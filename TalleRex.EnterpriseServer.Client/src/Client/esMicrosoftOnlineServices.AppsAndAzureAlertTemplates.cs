/*
 * Forwards enterprise-server operations for organization applications, the app dashboard, Azure
 * app report files and Azure alert templates as POST requests, each to its own route under
 * esMicrosoftOnlineServices. Most operations come as a pair: a blocking method that runs the
 * shared SendPostRequestAsync call through AsyncHelpers.RunSync, and an Async method that awaits
 * the same request with the same route and payload. Every method checks IsSuccess on the response
 * and throws the exception from GetException when it is false, so a caller either gets Data or an
 * exception. The methods keep no state of their own between calls.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Returns one page of application-to-tenant links for an organization. The paging, search
        /// and ordering arguments go to the server unchanged, with no client-side checks, so zero,
        /// negative or null values reach the server exactly as given. The server decides how they
        /// are applied.
        /// </summary>
        public PagedData<AzureApplicationTenantLinkInfo> GetOrganizationApplicationsPaged(int orgItemId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
        {
            // The anonymous object takes its property names from the parameter names through
            // projection initializers. Renaming a parameter therefore also renames that property
            // in the posted object, and the blocking and Async versions must stay in step.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<AzureApplicationTenantLinkInfo>>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationApplicationsPaged"),
                new
                {
                    orgItemId,
                    pageSize,
                    pageIndex,
                    searchColumn,
                    searchInput,
                    orderBy,
                }));

            // Returning Data without this check would hand back an empty or default result after a
            // failed call. Throwing here makes a failure impossible to miss for the caller.
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Awaits the same request as GetOrganizationApplicationsPaged without blocking the calling
        /// thread. Failure handling is the same: an unsuccessful response is turned into a thrown
        /// exception rather than a returned value.
        /// </summary>
        public async Task<PagedData<AzureApplicationTenantLinkInfo>> GetOrganizationApplicationsPagedAsync(int orgItemId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
        {
            var response = await SendPostRequestAsync<PagedData<AzureApplicationTenantLinkInfo>>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationApplicationsPaged"),
                new
                {
                    orgItemId,
                    pageSize,
                    pageIndex,
                    searchColumn,
                    searchInput,
                    orderBy,
                });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Posts a link id and an integer status. The client does not restrict the status to any
        /// range, so the server alone decides which values are valid. Because there is no result to
        /// return, the only sign of failure is the exception thrown after the IsSuccess check.
        /// </summary>
        public void SetApplicationLinkStatus(int linkId, int status)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetApplicationLinkStatus"),
                new
                {
                    linkId,
                    status,
                }));

            if (!response.IsSuccess)
                throw response.GetException();

        }

        /// <summary>
        /// Async counterpart of SetApplicationLinkStatus. It posts the same two properties to the
        /// same route.
        /// </summary>
        public async Task SetApplicationLinkStatusAsync(int linkId, int status)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetApplicationLinkStatus"),
                new
                {
                    linkId,
                    status,
                });

            if (!response.IsSuccess)
                throw response.GetException();

        }

        /// <summary>
        /// Sends the justification text as given, with no trimming, length check or null check on
        /// the client. An empty or null string therefore reaches the server unchanged.
        /// </summary>
        public void SetApplicationLinkJustification(int linkId, string justification)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetApplicationLinkJustification"),
                new
                {
                    linkId,
                    justification,
                }));

            if (!response.IsSuccess)
                throw response.GetException();

        }

        /// <summary>
        /// Async counterpart of SetApplicationLinkJustification, with the same payload and the same
        /// failure rule.
        /// </summary>
        public async Task SetApplicationLinkJustificationAsync(int linkId, string justification)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetApplicationLinkJustification"),
                new
                {
                    linkId,
                    justification,
                });

            if (!response.IsSuccess)
                throw response.GetException();

        }

        /// <summary>
        /// Takes no arguments but still posts a body. The request carries an empty anonymous object
        /// rather than no body, which keeps it in the same shape as the other POST calls.
        /// </summary>
        public AzureAppDashboardInfo GetAppDashboard()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureAppDashboardInfo>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAppDashboard"),
                new
                {
                }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<AzureAppDashboardInfo> GetAppDashboardAsync()
        {
            var response = await SendPostRequestAsync<AzureAppDashboardInfo>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAppDashboard"),
                new
                {
                });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets the apps report as a raw byte array. The client does not parse or check the bytes;
        /// whatever the server returns in Data is passed straight to the caller.
        /// </summary>
        public byte[] GetAzureAppsReportFile()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[]>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAppsReportFile"),
                new
                {
                }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<byte[]> GetAzureAppsReportFileAsync()
        {
            var response = await SendPostRequestAsync<byte[]>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAppsReportFile"),
                new
                {
                });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Unlike the methods that build anonymous objects, this one posts the bare orgItemId
        /// integer as the whole request body. The server side must therefore read a plain number
        /// here, not an object with a named property.
        /// </summary>
        public byte[] GetOrganizationAzureAppsReportFile(int orgItemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[]>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationAzureAppsReportFile"),
                orgItemId));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Async counterpart of GetOrganizationAzureAppsReportFile. It also posts the bare integer
        /// as the body.
        /// </summary>
        public async Task<byte[]> GetOrganizationAzureAppsReportFileAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<byte[]>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationAzureAppsReportFile"),
                orgItemId);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets the alert templates for one user. The userId is posted as a bare integer body, and
        /// the array in Data is returned as the server sent it.
        /// </summary>
        public AlertTemplate[] GetAzureAlertTemplates(int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AlertTemplate[]>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAlertTemplates"),
                userId));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Async counterpart of GetAzureAlertTemplates, with the same bare-integer body and the
        /// same failure rule.
        /// </summary>
        public async Task<AlertTemplate[]> GetAzureAlertTemplatesAsync(int userId)
        {
            var response = await SendPostRequestAsync<AlertTemplate[]>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAlertTemplates"),
                userId);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets a single alert template by its id, which is posted as a bare integer body. What a
        /// missing id yields, whether a failure or an empty Data, depends on the server's response.
        /// </summary>
        public AlertTemplate GetAzureAlertTemplate(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AlertTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAlertTemplate"),
                id));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<AlertTemplate> GetAzureAlertTemplateAsync(int id)
        {
            var response = await SendPostRequestAsync<AlertTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAlertTemplate"),
                id);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Posts both the user id and the template id, so the server receives the acting user along
        /// with the template to delete. Apart from any exception, the caller gets no confirmation.
        /// </summary>
        public void DeleteAzureAlertTemplate(int userId, int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteAzureAlertTemplate"),
                new
                {
                    userId,
                    id,
                }));

            if (!response.IsSuccess)
                throw response.GetException();

        }

        /// <summary>
        /// Async counterpart of DeleteAzureAlertTemplate, with the same two-property payload.
        /// </summary>
        public async Task DeleteAzureAlertTemplateAsync(int userId, int id)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteAzureAlertTemplate"),
                new
                {
                    userId,
                    id,
                });

            if (!response.IsSuccess)
                throw response.GetException();

        }

        /// <summary>
        /// Looks up a template by user id and name. The name is sent exactly as given, so any case
        /// or whitespace matching is left to the server.
        /// </summary>
        public AlertTemplate GetAzureAlertTemplateByName(int userId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AlertTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAlertTemplateByName"),
                new
                {
                    userId,
                    name,
                }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<AlertTemplate> GetAzureAlertTemplateByNameAsync(int userId, string name)
        {
            var response = await SendPostRequestAsync<AlertTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAlertTemplateByName"),
                new
                {
                    userId,
                    name,
                });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// GetAzureActivityLogAlertTemplate, GetAzureMetricAlertTemplate and
        /// GetAzureLogAlertActionTemplate all take only an id and post it as a bare integer body.
        /// They differ only in the route used and in the type that Data is read back as.
        /// </summary>
        public ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ActivityLogAlertTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureActivityLogAlertTemplate"),
                id));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<ActivityLogAlertTemplate> GetAzureActivityLogAlertTemplateAsync(int id)
        {
            var response = await SendPostRequestAsync<ActivityLogAlertTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureActivityLogAlertTemplate"),
                id);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Reads the response as MetricAlertTemplate. The route must match the template kind the
        /// server returns for that route, or Data will not hold the values the caller expects.
        /// </summary>
        public MetricAlertTemplate GetAzureMetricAlertTemplate(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<MetricAlertTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureMetricAlertTemplate"),
                id));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<MetricAlertTemplate> GetAzureMetricAlertTemplateAsync(int id)
        {
            var response = await SendPostRequestAsync<MetricAlertTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureMetricAlertTemplate"),
                id);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Same pattern as the other typed template getters, using the log-alert-action route and
        /// result type.
        /// </summary>
        public LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<LogAlertActionTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureLogAlertActionTemplate"),
                id));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<LogAlertActionTemplate> GetAzureLogAlertActionTemplateAsync(int id)
        {
            var response = await SendPostRequestAsync<LogAlertActionTemplate>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureLogAlertActionTemplate"),
                id);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Paged list of alert templates. This method pages by startRow and maximumRows, while
        /// GetOrganizationApplicationsPaged pages by pageSize and pageIndex, so callers must
        /// convert their values to the style each method uses. All seven values are posted
        /// unchanged under the parameter names.
        /// </summary>
        public AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged(int userId, int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureAlertTemplatesPaged>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAlertTemplatesPaged"),
                new
                {
                    userId,
                    itemId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Async counterpart of GetAzureAlertTemplatesPaged, posting the same seven properties.
        /// </summary>
        public async Task<AzureAlertTemplatesPaged> GetAzureAlertTemplatesPagedAsync(int userId, int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = await SendPostRequestAsync<AzureAlertTemplatesPaged>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureAlertTemplatesPaged"),
                new
                {
                    userId,
                    itemId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Posts the user, item and template ids together with the onlyActiveUsers flag, and
        /// returns the server's PublishingResult. The flag is sent as a boolean property; the
        /// client does not interpret it.
        /// </summary>
        public PublishingResult CheckPublishingOfAzureAlertTemplate(int userId, int itemId, int templateId, bool onlyActiveUsers)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PublishingResult>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckPublishingOfAzureAlertTemplate"),
                new
                {
                    userId,
                    itemId,
                    templateId,
                    onlyActiveUsers,
                }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Async counterpart of CheckPublishingOfAzureAlertTemplate, with the same four-property
        /// payload.
        /// </summary>
        public async Task<PublishingResult> CheckPublishingOfAzureAlertTemplateAsync(int userId, int itemId, int templateId, bool onlyActiveUsers)
        {
            var response = await SendPostRequestAsync<PublishingResult>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckPublishingOfAzureAlertTemplate"),
                new
                {
                    userId,
                    itemId,
                    templateId,
                    onlyActiveUsers,
                });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Posts a user id and an item id and returns the string array from Data as the server sent
        /// it. This operation is exposed here only as a blocking call made through
        /// AsyncHelpers.RunSync.
        /// </summary>
        public string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[]>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllAzureResourcesTypesOfTenants"),
                new
                {
                    userId,
                    itemId,
                }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

    }
}
