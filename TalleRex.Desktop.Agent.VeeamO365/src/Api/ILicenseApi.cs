using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ILicenseApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get license
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTLicense</returns>
        RESTLicense LicenseGet ();

        /// <summary>
        /// Get license
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTLicense</returns>
        ApiResponse<RESTLicense> LicenseGetWithHttpInfo ();
        /// <summary>
        /// Get license auto-update settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTLicenseAutoUpdate</returns>
        RESTLicenseAutoUpdate LicenseGetAutoUpdate ();

        /// <summary>
        /// Get license auto-update settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTLicenseAutoUpdate</returns>
        ApiResponse<RESTLicenseAutoUpdate> LicenseGetAutoUpdateWithHttpInfo ();
        /// <summary>
        /// Install manually downloaded license file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">License file content.</param>
        /// <returns>RESTLicense</returns>
        RESTLicense LicenseInstallAction (RESTInstallLicenseOptions body);

        /// <summary>
        /// Install manually downloaded license file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">License file content.</param>
        /// <returns>ApiResponse of RESTLicense</returns>
        ApiResponse<RESTLicense> LicenseInstallActionWithHttpInfo (RESTInstallLicenseOptions body);
        /// <summary>
        /// Change license auto-update settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Auto-update settings</param>
        void LicenseUpdate (RESTLicenseAutoUpdate body);

        /// <summary>
        /// Change license auto-update settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Auto-update settings</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> LicenseUpdateWithHttpInfo (RESTLicenseAutoUpdate body);
        /// <summary>
        /// Install downloaded license file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTLicense</returns>
        RESTLicense LicenseUpdateAction ();

        /// <summary>
        /// Install downloaded license file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTLicense</returns>
        ApiResponse<RESTLicense> LicenseUpdateActionWithHttpInfo ();
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get license
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTLicense</returns>
        System.Threading.Tasks.Task<RESTLicense> LicenseGetAsync ();

        /// <summary>
        /// Get license
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTLicense)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTLicense>> LicenseGetAsyncWithHttpInfo ();
        /// <summary>
        /// Get license auto-update settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTLicenseAutoUpdate</returns>
        System.Threading.Tasks.Task<RESTLicenseAutoUpdate> LicenseGetAutoUpdateAsync ();

        /// <summary>
        /// Get license auto-update settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTLicenseAutoUpdate)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTLicenseAutoUpdate>> LicenseGetAutoUpdateAsyncWithHttpInfo ();
        /// <summary>
        /// Install manually downloaded license file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">License file content.</param>
        /// <returns>Task of RESTLicense</returns>
        System.Threading.Tasks.Task<RESTLicense> LicenseInstallActionAsync (RESTInstallLicenseOptions body);

        /// <summary>
        /// Install manually downloaded license file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">License file content.</param>
        /// <returns>Task of ApiResponse (RESTLicense)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTLicense>> LicenseInstallActionAsyncWithHttpInfo (RESTInstallLicenseOptions body);
        /// <summary>
        /// Change license auto-update settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Auto-update settings</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task LicenseUpdateAsync (RESTLicenseAutoUpdate body);

        /// <summary>
        /// Change license auto-update settings
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Auto-update settings</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> LicenseUpdateAsyncWithHttpInfo (RESTLicenseAutoUpdate body);
        /// <summary>
        /// Install downloaded license file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTLicense</returns>
        System.Threading.Tasks.Task<RESTLicense> LicenseUpdateActionAsync ();

        /// <summary>
        /// Install downloaded license file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTLicense)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTLicense>> LicenseUpdateActionAsyncWithHttpInfo ();
        #endregion Asynchronous Operations
    }
}
