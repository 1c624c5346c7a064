using System;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IGlobalRetentionExclusionSettingsApi : IApiAccessor
    {
        /// <returns>RESTRetentionExclusion</returns>
        RESTRetentionExclusion GlobalRetentionExclusionSettingsGlobalRetentionPolicyGet();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRetentionExclusion</returns>
        ApiResponse<RESTRetentionExclusion> GlobalRetentionExclusionSettingsGlobalRetentionPolicyGetWithHttpInfo();
        /// <summary>
        /// Replaces the global retention exclusion policy with the given body and returns nothing.
        /// It takes the same RESTRetentionExclusion type that
        /// GlobalRetentionExclusionSettingsGlobalRetentionPolicyGet returns, so a read, change and
        /// write round trip needs no conversion. Use the WithHttpInfo form when the status code or
        /// headers are needed; both forms surface failures as ApiException.
        /// </summary>
        void GlobalRetentionExclusionSettingsGlobalRetentionPolicyPut(RESTRetentionExclusion body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> GlobalRetentionExclusionSettingsGlobalRetentionPolicyPutWithHttpInfo(RESTRetentionExclusion body);
        /// <returns>Task of RESTRetentionExclusion</returns>
        System.Threading.Tasks.Task<RESTRetentionExclusion> GlobalRetentionExclusionSettingsGlobalRetentionPolicyGetAsync();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRetentionExclusion)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRetentionExclusion>> GlobalRetentionExclusionSettingsGlobalRetentionPolicyGetAsyncWithHttpInfo();
        /// <returns>Task</returns>
        System.Threading.Tasks.Task GlobalRetentionExclusionSettingsGlobalRetentionPolicyPutAsync(RESTRetentionExclusion body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> GlobalRetentionExclusionSettingsGlobalRetentionPolicyPutAsyncWithHttpInfo(RESTRetentionExclusion body);
    }
}
