using System;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IRestorePointApi : IApiAccessor
    {
        /// <summary>
        /// Get changes between restore points
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="from">From date (e.g. 2020-01-01)</param>
        /// <param name="limit">Number of results to retrieve (optional)</param>
        /// <returns>RestorePointGetChangesResponse</returns>
        RestorePointGetChangesResponse RestorePointGetChanges (string from, int? limit = null);

        /// <summary>
        /// Get changes between restore points
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="from">From date (e.g. 2020-01-01)</param>
        /// <param name="limit">Number of results to retrieve (optional)</param>
        /// <returns>ApiResponse of RestorePointGetChangesResponse</returns>
        ApiResponse<RestorePointGetChangesResponse> RestorePointGetChangesWithHttpInfo (string from, int? limit = null);
        /// <summary>
        /// Get restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <returns>RESTRestorePoint</returns>
        RESTRestorePoint RestorePointGetRestorePoint (string restorePointId);

        /// <summary>
        /// Get restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <returns>ApiResponse of RESTRestorePoint</returns>
        ApiResponse<RESTRestorePoint> RestorePointGetRestorePointWithHttpInfo (string restorePointId);
        /// <summary>
        /// Get groups from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>PageOfRESTRestorePointGroup</returns>
        PageOfRESTRestorePointGroup RestorePointGetRestorePointGroups (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get groups from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>ApiResponse of PageOfRESTRestorePointGroup</returns>
        ApiResponse<PageOfRESTRestorePointGroup> RestorePointGetRestorePointGroupsWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get mailboxes from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>PageOfRESTRestorePointMailbox</returns>
        PageOfRESTRestorePointMailbox RestorePointGetRestorePointMailboxes (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get mailboxes from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>ApiResponse of PageOfRESTRestorePointMailbox</returns>
        ApiResponse<PageOfRESTRestorePointMailbox> RestorePointGetRestorePointMailboxesWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get OneDrives from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>PageOfRESTRestorePointOneDrive</returns>
        PageOfRESTRestorePointOneDrive RestorePointGetRestorePointOneDrives (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get OneDrives from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>ApiResponse of PageOfRESTRestorePointOneDrive</returns>
        ApiResponse<PageOfRESTRestorePointOneDrive> RestorePointGetRestorePointOneDrivesWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get teams from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>PageOfRESTRestorePointTeam</returns>
        PageOfRESTRestorePointTeam RestorePointGetRestorePointTeams (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get teams from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>ApiResponse of PageOfRESTRestorePointTeam</returns>
        ApiResponse<PageOfRESTRestorePointTeam> RestorePointGetRestorePointTeamsWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get users from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>PageOfRESTRestorePointUser</returns>
        PageOfRESTRestorePointUser RestorePointGetRestorePointUsers (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get users from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>ApiResponse of PageOfRESTRestorePointUser</returns>
        ApiResponse<PageOfRESTRestorePointUser> RestorePointGetRestorePointUsersWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get sites from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>PageOfRESTRestorePointSite</returns>
        PageOfRESTRestorePointSite RestorePointGetRestorePointWebs (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get sites from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>ApiResponse of PageOfRESTRestorePointSite</returns>
        ApiResponse<PageOfRESTRestorePointSite> RestorePointGetRestorePointWebsWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get restore points
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="organizationId">Organization ID (optional)</param>
        /// <param name="jobId">Backup job ID (optional)</param>
        /// <param name="repositoryId">Backup repository ID (optional)</param>
        /// <param name="from">From date (format yyyy-MM-dd, optional)</param>
        /// <param name="to">To date (format yyyy-MM-dd, optional)</param>
        /// <param name="orderAsc">Sort ascending (optional)</param>
        /// <param name="isLongTermCopy">Is long-term restore point (optional)</param>
        /// <param name="isCopy">Is copy of restore point (optional)</param>
        /// <param name="isRetrieved">Restore point is retrieved from LTR (optional)</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>PageOfRESTRestorePoint</returns>
        PageOfRESTRestorePoint RestorePointGetRestorePointsV7 (Guid? organizationId = null, Guid? jobId = null, Guid? repositoryId = null, DateTime? from = null, DateTime? to = null, bool? orderAsc = null, bool? isLongTermCopy = null, bool? isCopy = null, bool? isRetrieved = null, int? limit = null, int? offset = null);

        /// <summary>
        /// Get restore points
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="organizationId">Organization ID (optional)</param>
        /// <param name="jobId">Backup job ID (optional)</param>
        /// <param name="repositoryId">Backup repository ID (optional)</param>
        /// <param name="from">From date (format yyyy-MM-dd, optional)</param>
        /// <param name="to">To date (format yyyy-MM-dd, optional)</param>
        /// <param name="orderAsc">Sort ascending (optional)</param>
        /// <param name="isLongTermCopy">Is long-term restore point (optional)</param>
        /// <param name="isCopy">Is copy of restore point (optional)</param>
        /// <param name="isRetrieved">Restore point is retrieved from LTR (optional)</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>ApiResponse of PageOfRESTRestorePoint</returns>
        ApiResponse<PageOfRESTRestorePoint> RestorePointGetRestorePointsV7WithHttpInfo (Guid? organizationId = null, Guid? jobId = null, Guid? repositoryId = null, DateTime? from = null, DateTime? to = null, bool? orderAsc = null, bool? isLongTermCopy = null, bool? isCopy = null, bool? isRetrieved = null, int? limit = null, int? offset = null);
        /// <summary>
        /// Get changes between restore points
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="from">From date (e.g. 2020-01-01)</param>
        /// <param name="limit">Number of results to retrieve (optional)</param>
        /// <returns>Task of RestorePointGetChangesResponse</returns>
        System.Threading.Tasks.Task<RestorePointGetChangesResponse> RestorePointGetChangesAsync (string from, int? limit = null);

        /// <summary>
        /// Get changes between restore points
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="from">From date (e.g. 2020-01-01)</param>
        /// <param name="limit">Number of results to retrieve (optional)</param>
        /// <returns>Task of ApiResponse (RestorePointGetChangesResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<RestorePointGetChangesResponse>> RestorePointGetChangesAsyncWithHttpInfo (string from, int? limit = null);
        /// <summary>
        /// Get restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <returns>Task of RESTRestorePoint</returns>
        System.Threading.Tasks.Task<RESTRestorePoint> RestorePointGetRestorePointAsync (string restorePointId);

        /// <summary>
        /// Get restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <returns>Task of ApiResponse (RESTRestorePoint)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestorePoint>> RestorePointGetRestorePointAsyncWithHttpInfo (string restorePointId);
        /// <summary>
        /// Get groups from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of PageOfRESTRestorePointGroup</returns>
        System.Threading.Tasks.Task<PageOfRESTRestorePointGroup> RestorePointGetRestorePointGroupsAsync (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get groups from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTRestorePointGroup)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTRestorePointGroup>> RestorePointGetRestorePointGroupsAsyncWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get mailboxes from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of PageOfRESTRestorePointMailbox</returns>
        System.Threading.Tasks.Task<PageOfRESTRestorePointMailbox> RestorePointGetRestorePointMailboxesAsync (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get mailboxes from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTRestorePointMailbox)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTRestorePointMailbox>> RestorePointGetRestorePointMailboxesAsyncWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get OneDrives from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of PageOfRESTRestorePointOneDrive</returns>
        System.Threading.Tasks.Task<PageOfRESTRestorePointOneDrive> RestorePointGetRestorePointOneDrivesAsync (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get OneDrives from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTRestorePointOneDrive)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTRestorePointOneDrive>> RestorePointGetRestorePointOneDrivesAsyncWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get teams from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of PageOfRESTRestorePointTeam</returns>
        System.Threading.Tasks.Task<PageOfRESTRestorePointTeam> RestorePointGetRestorePointTeamsAsync (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get teams from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTRestorePointTeam)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTRestorePointTeam>> RestorePointGetRestorePointTeamsAsyncWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get users from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of PageOfRESTRestorePointUser</returns>
        System.Threading.Tasks.Task<PageOfRESTRestorePointUser> RestorePointGetRestorePointUsersAsync (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get users from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTRestorePointUser)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTRestorePointUser>> RestorePointGetRestorePointUsersAsyncWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get sites from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of PageOfRESTRestorePointSite</returns>
        System.Threading.Tasks.Task<PageOfRESTRestorePointSite> RestorePointGetRestorePointWebsAsync (string restorePointId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get sites from restore point
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restorePointId">RestorePoint identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTRestorePointSite)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTRestorePointSite>> RestorePointGetRestorePointWebsAsyncWithHttpInfo (string restorePointId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get restore points
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="organizationId">Organization ID (optional)</param>
        /// <param name="jobId">Backup job ID (optional)</param>
        /// <param name="repositoryId">Backup repository ID (optional)</param>
        /// <param name="from">From date (format yyyy-MM-dd, optional)</param>
        /// <param name="to">To date (format yyyy-MM-dd, optional)</param>
        /// <param name="orderAsc">Sort ascending (optional)</param>
        /// <param name="isLongTermCopy">Is long-term restore point (optional)</param>
        /// <param name="isCopy">Is copy of restore point (optional)</param>
        /// <param name="isRetrieved">Restore point is retrieved from LTR (optional)</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of PageOfRESTRestorePoint</returns>
        System.Threading.Tasks.Task<PageOfRESTRestorePoint> RestorePointGetRestorePointsV7Async (Guid? organizationId = null, Guid? jobId = null, Guid? repositoryId = null, DateTime? from = null, DateTime? to = null, bool? orderAsc = null, bool? isLongTermCopy = null, bool? isCopy = null, bool? isRetrieved = null, int? limit = null, int? offset = null);

        /// <summary>
        /// Get restore points
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="organizationId">Organization ID (optional)</param>
        /// <param name="jobId">Backup job ID (optional)</param>
        /// <param name="repositoryId">Backup repository ID (optional)</param>
        /// <param name="from">From date (format yyyy-MM-dd, optional)</param>
        /// <param name="to">To date (format yyyy-MM-dd, optional)</param>
        /// <param name="orderAsc">Sort ascending (optional)</param>
        /// <param name="isLongTermCopy">Is long-term restore point (optional)</param>
        /// <param name="isCopy">Is copy of restore point (optional)</param>
        /// <param name="isRetrieved">Restore point is retrieved from LTR (optional)</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTRestorePoint)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTRestorePoint>> RestorePointGetRestorePointsV7AsyncWithHttpInfo (Guid? organizationId = null, Guid? jobId = null, Guid? repositoryId = null, DateTime? from = null, DateTime? to = null, bool? orderAsc = null, bool? isLongTermCopy = null, bool? isCopy = null, bool? isRetrieved = null, int? limit = null, int? offset = null);
    }
}
