/*
 * Declares backup application operations for one organization: adding applications from
 * client-side descriptions, reading them as a page, and requesting a device code. Every operation
 * takes organizationId as a nullable Guid and appears in sync, async and WithHttpInfo forms, with
 * the void add returning ApiResponse<Object> in its WithHttpInfo variants.
 */
using System;
using System.Collections.Generic;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationBackupApplicationsApi : IApiAccessor
    {
        /// <summary>
        /// The body is a list of RESTBackupApplicationFromClient, a different type from the
        /// PageOfRESTBackupApplication read back, so add and get do not share one model.
        /// </summary>
        void OrganizationBackupApplicationsAddBackupApplications(List<RESTBackupApplicationFromClient> body, Guid? organizationId);
        ApiResponse<Object> OrganizationBackupApplicationsAddBackupApplicationsWithHttpInfo(List<RESTBackupApplicationFromClient> body, Guid? organizationId);
        /// <summary>
        /// limit and offset default to null, so a call that omits them leaves paging to whatever
        /// the implementation applies.
        /// </summary>
        PageOfRESTBackupApplication OrganizationBackupApplicationsGetBackupApplications(Guid? organizationId, int? limit = default(int?), int? offset = default(int?));
        ApiResponse<PageOfRESTBackupApplication> OrganizationBackupApplicationsGetBackupApplicationsWithHttpInfo(Guid? organizationId, int? limit = default(int?), int? offset = default(int?));
        /// <summary>
        /// Unlike the device-code call on IOrganizationApi, which takes a
        /// RESTCommonDeviceCodeRequestOptions body, this one takes only the organization id, yet it
        /// returns the same RESTDeviceCodeResponse type.
        /// </summary>
        RESTDeviceCodeResponse OrganizationBackupApplicationsOrganizationDeviceCode(Guid? organizationId);
        ApiResponse<RESTDeviceCodeResponse> OrganizationBackupApplicationsOrganizationDeviceCodeWithHttpInfo(Guid? organizationId);
        System.Threading.Tasks.Task OrganizationBackupApplicationsAddBackupApplicationsAsync(List<RESTBackupApplicationFromClient> body, Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<Object>> OrganizationBackupApplicationsAddBackupApplicationsAsyncWithHttpInfo(List<RESTBackupApplicationFromClient> body, Guid? organizationId);
        System.Threading.Tasks.Task<PageOfRESTBackupApplication> OrganizationBackupApplicationsGetBackupApplicationsAsync(Guid? organizationId, int? limit = default(int?), int? offset = default(int?));
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTBackupApplication>> OrganizationBackupApplicationsGetBackupApplicationsAsyncWithHttpInfo(Guid? organizationId, int? limit = default(int?), int? offset = default(int?));
        System.Threading.Tasks.Task<RESTDeviceCodeResponse> OrganizationBackupApplicationsOrganizationDeviceCodeAsync(Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<RESTDeviceCodeResponse>> OrganizationBackupApplicationsOrganizationDeviceCodeAsyncWithHttpInfo(Guid? organizationId);
    }
}
