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
    public interface IInternetProxySettingsApi : IApiAccessor
    {
        /// <returns>RESTInternetProxy</returns>
        RESTInternetProxy InternetProxySettingsGet();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTInternetProxy</returns>
        ApiResponse<RESTInternetProxy> InternetProxySettingsGetWithHttpInfo();
        /// <summary>
        /// Sends new proxy settings and returns nothing. The body is RESTInternetProxyFromClient,
        /// not the RESTInternetProxy that InternetProxySettingsGet returns, so a fetched value must
        /// be mapped into this type before it is sent. Use the WithHttpInfo form when the status
        /// code or headers are needed.
        /// </summary>
        void InternetProxySettingsUpdate(RESTInternetProxyFromClient body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> InternetProxySettingsUpdateWithHttpInfo(RESTInternetProxyFromClient body);
        /// <returns>Task of RESTInternetProxy</returns>
        System.Threading.Tasks.Task<RESTInternetProxy> InternetProxySettingsGetAsync();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTInternetProxy)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTInternetProxy>> InternetProxySettingsGetAsyncWithHttpInfo();
        /// <returns>Task</returns>
        System.Threading.Tasks.Task InternetProxySettingsUpdateAsync(RESTInternetProxyFromClient body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> InternetProxySettingsUpdateAsyncWithHttpInfo(RESTInternetProxyFromClient body);
    }
}
