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
    public interface IExclusionSettingsApi : IApiAccessor
    {
        /// <returns>RESTExclusionSettingsToClient</returns>
        RESTExclusionSettingsToClient ExclusionSettingsGet();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTExclusionSettingsToClient</returns>
        ApiResponse<RESTExclusionSettingsToClient> ExclusionSettingsGetWithHttpInfo();
        /// <summary>
        /// Sends the given exclusion settings to the server and returns nothing. The body type
        /// differs from the one read back by ExclusionSettingsGet, so a fetched
        /// RESTExclusionSettingsToClient cannot be passed here unchanged. Failures surface as
        /// ApiException, as on the WithHttpInfo form; use that form when the status code or headers
        /// are needed.
        /// </summary>
        void ExclusionSettingsUpdate(RESTExclusionSettings body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> ExclusionSettingsUpdateWithHttpInfo(RESTExclusionSettings body);
        /// <returns>Task of RESTExclusionSettingsToClient</returns>
        System.Threading.Tasks.Task<RESTExclusionSettingsToClient> ExclusionSettingsGetAsync();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTExclusionSettingsToClient)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTExclusionSettingsToClient>> ExclusionSettingsGetAsyncWithHttpInfo();
        /// <returns>Task</returns>
        System.Threading.Tasks.Task ExclusionSettingsUpdateAsync(RESTExclusionSettings body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExclusionSettingsUpdateAsyncWithHttpInfo(RESTExclusionSettings body);
    }
}
