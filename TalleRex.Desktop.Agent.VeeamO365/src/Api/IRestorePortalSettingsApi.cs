using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IRestorePortalSettingsApi : IApiAccessor
    {
        /// <summary>
        /// Get restore portal settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTRestorePortalSettings</returns>
        RESTRestorePortalSettings RestorePortalSettingsGet ();

        /// <summary>
        /// Get restore portal settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRestorePortalSettings</returns>
        ApiResponse<RESTRestorePortalSettings> RestorePortalSettingsGetWithHttpInfo ();
        /// <summary>
        /// Get restore portal settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTRestorePortalSettings</returns>
        System.Threading.Tasks.Task<RESTRestorePortalSettings> RestorePortalSettingsGetAsync ();

        /// <summary>
        /// Get restore portal settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRestorePortalSettings)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestorePortalSettings>> RestorePortalSettingsGetAsyncWithHttpInfo ();
    }
}
