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
    public interface IHistorySettingsApi : IApiAccessor
    {
        /// <returns>RESTHistorySettings</returns>
        RESTHistorySettings HistorySettingsGet();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTHistorySettings</returns>
        ApiResponse<RESTHistorySettings> HistorySettingsGetWithHttpInfo();
        /// <summary>
        /// Writes the history settings and returns nothing. The body is the same
        /// RESTHistorySettings type that HistorySettingsGet returns, so a fetched value can be
        /// edited and sent back unchanged. The WithHttpInfo and async forms do the same call; they
        /// only expose the response details or return a Task.
        /// </summary>
        void HistorySettingsUpdate(RESTHistorySettings body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> HistorySettingsUpdateWithHttpInfo(RESTHistorySettings body);
        /// <returns>Task of RESTHistorySettings</returns>
        System.Threading.Tasks.Task<RESTHistorySettings> HistorySettingsGetAsync();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTHistorySettings)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTHistorySettings>> HistorySettingsGetAsyncWithHttpInfo();
        /// <returns>Task</returns>
        System.Threading.Tasks.Task HistorySettingsUpdateAsync(RESTHistorySettings body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> HistorySettingsUpdateAsyncWithHttpInfo(RESTHistorySettings body);
    }
}
