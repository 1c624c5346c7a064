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
    public interface IBackupGroupDataApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Gets backed-up Microsoft Teams groups Returns groups that have been backed up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Existing backup repository</param>
        /// <param name="limit">Maximum number of groups to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <returns>PageOfRESTBackupGroupData</returns>
        PageOfRESTBackupGroupData BackupGroupDataGetGroupsData(Guid? repositoryId, int? limit = null, int? offset = null);

        /// <summary>
        /// Gets backed-up Microsoft Teams groups Returns groups that have been backed up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Existing backup repository</param>
        /// <param name="limit">Maximum number of groups to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <returns>ApiResponse of PageOfRESTBackupGroupData</returns>
        ApiResponse<PageOfRESTBackupGroupData> BackupGroupDataGetGroupsDataWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);
        /// <summary>
        /// Gets backed-up Microsoft Teams group Returns a group that has been backed up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Existing backup repository</param>
        /// <param name="groupId">Group identifier</param>
        /// <returns>RESTBackupGroupData</returns>
        RESTBackupGroupData BackupGroupDataGetSingleGroupData(Guid? repositoryId, string groupId);

        /// <summary>
        /// Gets backed-up Microsoft Teams group Returns a group that has been backed up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Existing backup repository</param>
        /// <param name="groupId">Group identifier</param>
        /// <returns>ApiResponse of RESTBackupGroupData</returns>
        ApiResponse<RESTBackupGroupData> BackupGroupDataGetSingleGroupDataWithHttpInfo(Guid? repositoryId, string groupId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Gets backed-up Microsoft Teams groups Returns groups that have been backed up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Existing backup repository</param>
        /// <param name="limit">Maximum number of groups to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <returns>Task of PageOfRESTBackupGroupData</returns>
        System.Threading.Tasks.Task<PageOfRESTBackupGroupData> BackupGroupDataGetGroupsDataAsync(Guid? repositoryId, int? limit = null, int? offset = null);

        /// <summary>
        /// Gets backed-up Microsoft Teams groups Returns groups that have been backed up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Existing backup repository</param>
        /// <param name="limit">Maximum number of groups to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTBackupGroupData)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTBackupGroupData>> BackupGroupDataGetGroupsDataAsyncWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);
        /// <summary>
        /// Gets backed-up Microsoft Teams group Returns a group that has been backed up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Existing backup repository</param>
        /// <param name="groupId">Group identifier</param>
        /// <returns>Task of RESTBackupGroupData</returns>
        System.Threading.Tasks.Task<RESTBackupGroupData> BackupGroupDataGetSingleGroupDataAsync(Guid? repositoryId, string groupId);

        /// <summary>
        /// Gets backed-up Microsoft Teams group Returns a group that has been backed up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Existing backup repository</param>
        /// <param name="groupId">Group identifier</param>
        /// <returns>Task of ApiResponse (RESTBackupGroupData)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTBackupGroupData>> BackupGroupDataGetSingleGroupDataAsyncWithHttpInfo(Guid? repositoryId, string groupId);
        #endregion Asynchronous Operations
    }
}
