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
    public interface IReportsApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Generates License Overview report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Object</returns>
        Object ReportsGenerateLicenseOverviewAction(RESTLicenseOverviewOptions body);
        
        /// <summary>
        /// Generates License Overview report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> ReportsGenerateLicenseOverviewActionWithHttpInfo(RESTLicenseOverviewOptions body);
        /// <summary>
        /// Generates Mailbox Protection report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Object</returns>
        Object ReportsGenerateMailboxProtectionAction(RESTMailboxProtectionOptions body);
        
        /// <summary>
        /// Generates Mailbox Protection report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> ReportsGenerateMailboxProtectionActionWithHttpInfo(RESTMailboxProtectionOptions body);
        /// <summary>
        /// Generates Storage Consumption report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Object</returns>
        Object ReportsGenerateStorageConsumptionAction(RESTStorageConsumptionOptions body);
        
        /// <summary>
        /// Generates Storage Consumption report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> ReportsGenerateStorageConsumptionActionWithHttpInfo(RESTStorageConsumptionOptions body);
        /// <summary>
        /// Generates User Protection report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Object</returns>
        Object ReportsGenerateUserProtectionAction(RESTUserProtectionOptions body);
        
        /// <summary>
        /// Generates User Protection report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> ReportsGenerateUserProtectionActionWithHttpInfo(RESTUserProtectionOptions body);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Generates License Overview report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> ReportsGenerateLicenseOverviewActionAsync(RESTLicenseOverviewOptions body);
        
        /// <summary>
        /// Generates License Overview report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> ReportsGenerateLicenseOverviewActionAsyncWithHttpInfo(RESTLicenseOverviewOptions body);
        /// <summary>
        /// Generates Mailbox Protection report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> ReportsGenerateMailboxProtectionActionAsync(RESTMailboxProtectionOptions body);
        
        /// <summary>
        /// Generates Mailbox Protection report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> ReportsGenerateMailboxProtectionActionAsyncWithHttpInfo(RESTMailboxProtectionOptions body);
        /// <summary>
        /// Generates Storage Consumption report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> ReportsGenerateStorageConsumptionActionAsync(RESTStorageConsumptionOptions body);
        
        /// <summary>
        /// Generates Storage Consumption report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> ReportsGenerateStorageConsumptionActionAsyncWithHttpInfo(RESTStorageConsumptionOptions body);
        /// <summary>
        /// Generates User Protection report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> ReportsGenerateUserProtectionActionAsync(RESTUserProtectionOptions body);
        
        /// <summary>
        /// Generates User Protection report.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> ReportsGenerateUserProtectionActionAsyncWithHttpInfo(RESTUserProtectionOptions body);
        #endregion Asynchronous Operations
    }
}
