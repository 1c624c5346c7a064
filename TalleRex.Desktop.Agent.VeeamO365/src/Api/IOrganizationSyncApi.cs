/*
 * Declares the two organization sync operations: reading the current RESTOrganizationSyncState and
 * starting a sync with RESTOrganizationSyncOptions. Each comes in synchronous and Task forms,
 * plain or wrapped in an ApiResponse.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationSyncApi : IApiAccessor
    {
        RESTOrganizationSyncState OrganizationSyncGetState(Guid? organizationId);
        ApiResponse<RESTOrganizationSyncState> OrganizationSyncGetStateWithHttpInfo(Guid? organizationId);
        /// <summary>
        /// Starting returns no payload, so a caller who wants the resulting state reads it
        /// separately through OrganizationSyncGetState; the options body comes before the
        /// organization id.
        /// </summary>
        void OrganizationSyncStart(RESTOrganizationSyncOptions body, Guid? organizationId);
        ApiResponse<Object> OrganizationSyncStartWithHttpInfo(RESTOrganizationSyncOptions body, Guid? organizationId);
        System.Threading.Tasks.Task<RESTOrganizationSyncState> OrganizationSyncGetStateAsync(Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<RESTOrganizationSyncState>> OrganizationSyncGetStateAsyncWithHttpInfo(Guid? organizationId);
        System.Threading.Tasks.Task OrganizationSyncStartAsync(RESTOrganizationSyncOptions body, Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<Object>> OrganizationSyncStartAsyncWithHttpInfo(RESTOrganizationSyncOptions body, Guid? organizationId);
    }
}
