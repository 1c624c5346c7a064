/*
 * Declares the contract for one organization's retention exclusion: read it, replace it, or delete
 * it, with each call keyed by a nullable organization Guid. Every operation has four forms: a
 * plain synchronous call, a synchronous call that returns an ApiResponse, and a Task-returning
 * counterpart of each. Callers can therefore take just the payload or the wrapped response, and
 * can block or await. The interface extends IApiAccessor, so any implementation can also be
 * handled through that type.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationRetentionExclusionApi : IApiAccessor
    {
        void OrganizationRetentionExclusionOrganizationRetentionPolicyDelete(Guid? organizationId);
        /// <summary>
        /// Delete returns no payload, so its WithHttpInfo forms are typed ApiResponse&lt;Object&gt;
        /// rather than carrying a model type.
        /// </summary>
        ApiResponse<Object> OrganizationRetentionExclusionOrganizationRetentionPolicyDeleteWithHttpInfo(Guid? organizationId);
        RESTRetentionExclusion OrganizationRetentionExclusionOrganizationRetentionPolicyGet(Guid? organizationId);
        ApiResponse<RESTRetentionExclusion> OrganizationRetentionExclusionOrganizationRetentionPolicyGetWithHttpInfo(Guid? organizationId);
        /// <summary>
        /// The replacement takes a whole RESTRetentionExclusion body as its first argument and the
        /// organization second, and its synchronous and async overloads use the same order.
        /// </summary>
        void OrganizationRetentionExclusionOrganizationRetentionPolicyPut(RESTRetentionExclusion body, Guid? organizationId);
        ApiResponse<Object> OrganizationRetentionExclusionOrganizationRetentionPolicyPutWithHttpInfo(RESTRetentionExclusion body, Guid? organizationId);
        System.Threading.Tasks.Task OrganizationRetentionExclusionOrganizationRetentionPolicyDeleteAsync(Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<Object>> OrganizationRetentionExclusionOrganizationRetentionPolicyDeleteAsyncWithHttpInfo(Guid? organizationId);
        System.Threading.Tasks.Task<RESTRetentionExclusion> OrganizationRetentionExclusionOrganizationRetentionPolicyGetAsync(Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<RESTRetentionExclusion>> OrganizationRetentionExclusionOrganizationRetentionPolicyGetAsyncWithHttpInfo(Guid? organizationId);
        System.Threading.Tasks.Task OrganizationRetentionExclusionOrganizationRetentionPolicyPutAsync(RESTRetentionExclusion body, Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<Object>> OrganizationRetentionExclusionOrganizationRetentionPolicyPutAsyncWithHttpInfo(RESTRetentionExclusion body, Guid? organizationId);
    }
}
