/*
 * Declares the contract for organization operations: adding, listing, fetching by id, updating and
 * removing organizations, plus device-code calls, explore sessions, storage space usage and the
 * current logged-in organization. Each operation appears four times: a synchronous call returning
 * the model, a synchronous WithHttpInfo call returning it wrapped in ApiResponse<T>, and
 * Task-returning async counterparts of both. Operations with no result are void or a bare Task,
 * and their WithHttpInfo forms carry ApiResponse<Object>. The interface extends IApiAccessor, so
 * any implementation must satisfy that contract as well.
 */
using System;
using System.Collections.Generic;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Code holding this interface also gets the members of IApiAccessor, so a mock or wrapper has
    /// to implement both sets of members.
    /// </summary>
    public interface IOrganizationApi : IApiAccessor
    {
        /// <summary>
        /// RestOrganizationComposed is the add body, the add result, the get result and the update
        /// body, so these operations all share one model shape.
        /// </summary>
        RestOrganizationComposed OrganizationAdd(RestOrganizationComposed body);
        ApiResponse<RestOrganizationComposed> OrganizationAddWithHttpInfo(RestOrganizationComposed body);
        RESTDeviceCodeCheckResponse OrganizationCheckDeviceCode(RESTCheckDeviceCode body);
        ApiResponse<RESTDeviceCodeCheckResponse> OrganizationCheckDeviceCodeWithHttpInfo(RESTCheckDeviceCode body);
        /// <summary>
        /// The explore options travel as the body and the organization id as a separate argument;
        /// organizationId is Guid?, so the compiler does not stop a null id from reaching the
        /// implementation.
        /// </summary>
        RESTRestoreSession OrganizationExploreAction(RESTExploreOptions body, Guid? organizationId);
        ApiResponse<RESTRestoreSession> OrganizationExploreActionWithHttpInfo(RESTExploreOptions body, Guid? organizationId);
        /// <summary>
        /// extendedView defaults to null rather than false, so omitting it passes null, which an
        /// implementation can treat differently from an explicit false.
        /// </summary>
        List<RestOrganizationComposed> OrganizationGet(bool? extendedView = default(bool?));
        ApiResponse<List<RestOrganizationComposed>> OrganizationGetWithHttpInfo(bool? extendedView = default(bool?));
        RestOrganizationComposed OrganizationGetById(Guid? organizationId, bool? extendedView = default(bool?));
        ApiResponse<RestOrganizationComposed> OrganizationGetByIdWithHttpInfo(Guid? organizationId, bool? extendedView = default(bool?));
        RESTLoggedInOrganization OrganizationGetCurrentOrganization();
        ApiResponse<RESTLoggedInOrganization> OrganizationGetCurrentOrganizationWithHttpInfo();
        /// <summary>
        /// limit and offset are optional nullable ints that default to null, so a call with only
        /// organizationId leaves both unset; the result is a page type rather than a plain list.
        /// </summary>
        PageOfRESTOrganizationStorageSpaceUsage OrganizationGetStorageSpaceUsage(Guid? organizationId, int? limit = default(int?), int? offset = default(int?));
        ApiResponse<PageOfRESTOrganizationStorageSpaceUsage> OrganizationGetStorageSpaceUsageWithHttpInfo(Guid? organizationId, int? limit = default(int?), int? offset = default(int?));
        RESTDeviceCodeResponse OrganizationOrganizationDeviceCode(RESTCommonDeviceCodeRequestOptions body);
        ApiResponse<RESTDeviceCodeResponse> OrganizationOrganizationDeviceCodeWithHttpInfo(RESTCommonDeviceCodeRequestOptions body);
        /// <summary>
        /// Remove and update return nothing in their plain forms, while their WithHttpInfo forms
        /// return ApiResponse&lt;Object&gt;, so the response wrapper is still available without a
        /// typed payload.
        /// </summary>
        void OrganizationRemove(Guid? organizationId);
        ApiResponse<Object> OrganizationRemoveWithHttpInfo(Guid? organizationId);
        void OrganizationUpdate(RestOrganizationComposed body, Guid? organizationId);
        ApiResponse<Object> OrganizationUpdateWithHttpInfo(RestOrganizationComposed body, Guid? organizationId);
        /// <summary>
        /// The async members mirror the synchronous ones one for one, with the same parameters and
        /// defaults, returning Task&lt;T&gt; or Task&lt;ApiResponse&lt;T&gt;&gt;; changing a
        /// signature above means changing its async pair here too.
        /// </summary>
        System.Threading.Tasks.Task<RestOrganizationComposed> OrganizationAddAsync(RestOrganizationComposed body);
        System.Threading.Tasks.Task<ApiResponse<RestOrganizationComposed>> OrganizationAddAsyncWithHttpInfo(RestOrganizationComposed body);
        System.Threading.Tasks.Task<RESTDeviceCodeCheckResponse> OrganizationCheckDeviceCodeAsync(RESTCheckDeviceCode body);
        System.Threading.Tasks.Task<ApiResponse<RESTDeviceCodeCheckResponse>> OrganizationCheckDeviceCodeAsyncWithHttpInfo(RESTCheckDeviceCode body);
        System.Threading.Tasks.Task<RESTRestoreSession> OrganizationExploreActionAsync(RESTExploreOptions body, Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<RESTRestoreSession>> OrganizationExploreActionAsyncWithHttpInfo(RESTExploreOptions body, Guid? organizationId);
        System.Threading.Tasks.Task<List<RestOrganizationComposed>> OrganizationGetAsync(bool? extendedView = default(bool?));
        System.Threading.Tasks.Task<ApiResponse<List<RestOrganizationComposed>>> OrganizationGetAsyncWithHttpInfo(bool? extendedView = default(bool?));
        System.Threading.Tasks.Task<RestOrganizationComposed> OrganizationGetByIdAsync(Guid? organizationId, bool? extendedView = default(bool?));
        System.Threading.Tasks.Task<ApiResponse<RestOrganizationComposed>> OrganizationGetByIdAsyncWithHttpInfo(Guid? organizationId, bool? extendedView = default(bool?));
        System.Threading.Tasks.Task<RESTLoggedInOrganization> OrganizationGetCurrentOrganizationAsync();
        System.Threading.Tasks.Task<ApiResponse<RESTLoggedInOrganization>> OrganizationGetCurrentOrganizationAsyncWithHttpInfo();
        System.Threading.Tasks.Task<PageOfRESTOrganizationStorageSpaceUsage> OrganizationGetStorageSpaceUsageAsync(Guid? organizationId, int? limit = default(int?), int? offset = default(int?));
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTOrganizationStorageSpaceUsage>> OrganizationGetStorageSpaceUsageAsyncWithHttpInfo(Guid? organizationId, int? limit = default(int?), int? offset = default(int?));
        System.Threading.Tasks.Task<RESTDeviceCodeResponse> OrganizationOrganizationDeviceCodeAsync(RESTCommonDeviceCodeRequestOptions body);
        System.Threading.Tasks.Task<ApiResponse<RESTDeviceCodeResponse>> OrganizationOrganizationDeviceCodeAsyncWithHttpInfo(RESTCommonDeviceCodeRequestOptions body);
        /// <summary>
        /// OrganizationRemoveAsync returns a bare Task, matching the void synchronous form.
        /// </summary>
        System.Threading.Tasks.Task OrganizationRemoveAsync(Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<Object>> OrganizationRemoveAsyncWithHttpInfo(Guid? organizationId);
        System.Threading.Tasks.Task OrganizationUpdateAsync(RestOrganizationComposed body, Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<Object>> OrganizationUpdateAsyncWithHttpInfo(RestOrganizationComposed body, Guid? organizationId);
    }
}
