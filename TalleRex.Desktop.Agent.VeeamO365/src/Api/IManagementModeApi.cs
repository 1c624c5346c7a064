using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IManagementModeApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTManagementMode</returns>
        RESTManagementMode ManagementModeGet ();

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTManagementMode</returns>
        ApiResponse<RESTManagementMode> ManagementModeGetWithHttpInfo ();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void ManagementModeUpdate (RESTManagementMode body);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> ManagementModeUpdateWithHttpInfo (RESTManagementMode body);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTManagementMode</returns>
        System.Threading.Tasks.Task<RESTManagementMode> ManagementModeGetAsync ();

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTManagementMode)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTManagementMode>> ManagementModeGetAsyncWithHttpInfo ();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task ManagementModeUpdateAsync (RESTManagementMode body);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> ManagementModeUpdateAsyncWithHttpInfo (RESTManagementMode body);
        #endregion Asynchronous Operations
    }
}
