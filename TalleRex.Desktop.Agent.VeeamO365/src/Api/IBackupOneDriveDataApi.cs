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
    public interface IBackupOneDriveDataApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Gets backed-up OneDrive for Business instance Returns a OneDrive for Business instances that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="oneDriveId">OneDrive for Business identifier</param>
        /// <returns>RESTBackupOneDriveData</returns>
        RESTBackupOneDriveData BackupOneDriveDataGetOneDriveData(Guid? repositoryId, string oneDriveId);

        /// <summary>
        /// Gets backed-up OneDrive for Business instance Returns a OneDrive for Business instances that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="oneDriveId">OneDrive for Business identifier</param>
        /// <returns>ApiResponse of RESTBackupOneDriveData</returns>
        ApiResponse<RESTBackupOneDriveData> BackupOneDriveDataGetOneDriveDataWithHttpInfo(Guid? repositoryId, string oneDriveId);
        /// <summary>
        /// Gets backed-up OneDrive for Business instances Returns OneDrive for Business instances that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="limit">Maximum number of OneDrive for Business instances to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="filter">OneDrive for Business filter (optional)</param>
        /// <param name="organizationId">Organization identifier (optional)</param>
        /// <param name="pointInTime">Point in time (optional)</param>
        /// <returns>PageOfRESTBackupOneDriveData</returns>
        PageOfRESTBackupOneDriveData BackupOneDriveDataGetOneDrivesData(Guid? repositoryId, int? limit = null, int? offset = null, string filter = null, string organizationId = null, DateTime? pointInTime = null);

        /// <summary>
        /// Gets backed-up OneDrive for Business instances Returns OneDrive for Business instances that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="limit">Maximum number of OneDrive for Business instances to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="filter">OneDrive for Business filter (optional)</param>
        /// <param name="organizationId">Organization identifier (optional)</param>
        /// <param name="pointInTime">Point in time (optional)</param>
        /// <returns>ApiResponse of PageOfRESTBackupOneDriveData</returns>
        ApiResponse<PageOfRESTBackupOneDriveData> BackupOneDriveDataGetOneDrivesDataWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null, string filter = null, string organizationId = null, DateTime? pointInTime = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Gets backed-up OneDrive for Business instance Returns a OneDrive for Business instances that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="oneDriveId">OneDrive for Business identifier</param>
        /// <returns>Task of RESTBackupOneDriveData</returns>
        System.Threading.Tasks.Task<RESTBackupOneDriveData> BackupOneDriveDataGetOneDriveDataAsync(Guid? repositoryId, string oneDriveId);

        /// <summary>
        /// Gets backed-up OneDrive for Business instance Returns a OneDrive for Business instances that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="oneDriveId">OneDrive for Business identifier</param>
        /// <returns>Task of ApiResponse (RESTBackupOneDriveData)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTBackupOneDriveData>> BackupOneDriveDataGetOneDriveDataAsyncWithHttpInfo(Guid? repositoryId, string oneDriveId);
        /// <summary>
        /// Gets backed-up OneDrive for Business instances Returns OneDrive for Business instances that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="limit">Maximum number of OneDrive for Business instances to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="filter">OneDrive for Business filter (optional)</param>
        /// <param name="organizationId">Organization identifier (optional)</param>
        /// <param name="pointInTime">Point in time (optional)</param>
        /// <returns>Task of PageOfRESTBackupOneDriveData</returns>
        System.Threading.Tasks.Task<PageOfRESTBackupOneDriveData> BackupOneDriveDataGetOneDrivesDataAsync(Guid? repositoryId, int? limit = null, int? offset = null, string filter = null, string organizationId = null, DateTime? pointInTime = null);

        /// <summary>
        /// Gets backed-up OneDrive for Business instances Returns OneDrive for Business instances that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="limit">Maximum number of OneDrive for Business instances to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="filter">OneDrive for Business filter (optional)</param>
        /// <param name="organizationId">Organization identifier (optional)</param>
        /// <param name="pointInTime">Point in time (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTBackupOneDriveData)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTBackupOneDriveData>> BackupOneDriveDataGetOneDrivesDataAsyncWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null, string filter = null, string organizationId = null, DateTime? pointInTime = null);
        #endregion Asynchronous Operations
    }
}
