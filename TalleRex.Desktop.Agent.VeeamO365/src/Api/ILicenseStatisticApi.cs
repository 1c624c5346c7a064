using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ILicenseStatisticApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void LicenseStatisticApproveReport (RESTLicensingApproveReportOptions body, int? reportId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> LicenseStatisticApproveReportWithHttpInfo (RESTLicensingApproveReportOptions body, int? reportId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTLicensingMonthlyReport</returns>
        RESTLicensingMonthlyReport LicenseStatisticGetLatestReport ();

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTLicensingMonthlyReport</returns>
        ApiResponse<RESTLicensingMonthlyReport> LicenseStatisticGetLatestReportWithHttpInfo ();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTLicensingPlatformInfo</returns>
        RESTLicensingPlatformInfo LicenseStatisticGetLicensingPlatformInfo ();

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTLicensingPlatformInfo</returns>
        ApiResponse<RESTLicensingPlatformInfo> LicenseStatisticGetLicensingPlatformInfoWithHttpInfo ();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="platformId"> (optional)</param>
        /// <param name="organizationId"> (optional)</param>
        /// <returns>RESTLicenseUsage</returns>
        RESTLicenseUsage LicenseStatisticGetUsage (Guid? platformId = null, string organizationId = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="platformId"> (optional)</param>
        /// <param name="organizationId"> (optional)</param>
        /// <returns>ApiResponse of RESTLicenseUsage</returns>
        ApiResponse<RESTLicenseUsage> LicenseStatisticGetUsageWithHttpInfo (Guid? platformId = null, string organizationId = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task LicenseStatisticApproveReportAsync (RESTLicensingApproveReportOptions body, int? reportId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> LicenseStatisticApproveReportAsyncWithHttpInfo (RESTLicensingApproveReportOptions body, int? reportId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTLicensingMonthlyReport</returns>
        System.Threading.Tasks.Task<RESTLicensingMonthlyReport> LicenseStatisticGetLatestReportAsync ();

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTLicensingMonthlyReport)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTLicensingMonthlyReport>> LicenseStatisticGetLatestReportAsyncWithHttpInfo ();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTLicensingPlatformInfo</returns>
        System.Threading.Tasks.Task<RESTLicensingPlatformInfo> LicenseStatisticGetLicensingPlatformInfoAsync ();

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTLicensingPlatformInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTLicensingPlatformInfo>> LicenseStatisticGetLicensingPlatformInfoAsyncWithHttpInfo ();
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="platformId"> (optional)</param>
        /// <param name="organizationId"> (optional)</param>
        /// <returns>Task of RESTLicenseUsage</returns>
        System.Threading.Tasks.Task<RESTLicenseUsage> LicenseStatisticGetUsageAsync (Guid? platformId = null, string organizationId = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="platformId"> (optional)</param>
        /// <param name="organizationId"> (optional)</param>
        /// <returns>Task of ApiResponse (RESTLicenseUsage)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTLicenseUsage>> LicenseStatisticGetUsageAsyncWithHttpInfo (Guid? platformId = null, string organizationId = null);
        #endregion Asynchronous Operations
    }
}
