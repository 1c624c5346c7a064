using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IServiceInstanceApi : IApiAccessor
    {
        /// <summary>
        /// Get service instance
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTServiceInstance</returns>
        RESTServiceInstance ServiceInstanceGet ();

        /// <summary>
        /// Get service instance
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTServiceInstance</returns>
        ApiResponse<RESTServiceInstance> ServiceInstanceGetWithHttpInfo ();
        /// <summary>
        /// Get service instance
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTServiceInstance</returns>
        System.Threading.Tasks.Task<RESTServiceInstance> ServiceInstanceGetAsync ();

        /// <summary>
        /// Get service instance
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTServiceInstance)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTServiceInstance>> ServiceInstanceGetAsyncWithHttpInfo ();
    }
}
