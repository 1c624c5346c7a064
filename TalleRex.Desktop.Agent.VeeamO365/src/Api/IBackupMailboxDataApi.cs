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
    public interface IBackupMailboxDataApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Gets backed-up mailbox Returns a mailbox that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="mailboxId">Mailbox identifier</param>
        /// <returns>RESTBackupMailboxData</returns>
        RESTBackupMailboxData BackupMailboxDataGetMailboxData(Guid? repositoryId, Guid? mailboxId);

        /// <summary>
        /// Gets backed-up mailbox Returns a mailbox that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="mailboxId">Mailbox identifier</param>
        /// <returns>ApiResponse of RESTBackupMailboxData</returns>
        ApiResponse<RESTBackupMailboxData> BackupMailboxDataGetMailboxDataWithHttpInfo(Guid? repositoryId, Guid? mailboxId);
        /// <summary>
        /// Gets backed-up Microsoft 365 mailboxes Returns backed-up Microsoft 365 mailboxes.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="limit">Maximum number of mailboxes to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="filter">Mailbox filter (optional)</param>
        /// <param name="organizationId">Organization identifier (optional)</param>
        /// <param name="pointInTime">Point in time (optional)</param>
        /// <returns>PageOfRESTBackupMailboxData</returns>
        PageOfRESTBackupMailboxData BackupMailboxDataGetMailboxesData(Guid? repositoryId, int? limit = null, int? offset = null, string filter = null, string organizationId = null, DateTime? pointInTime = null);

        /// <summary>
        /// Gets backed-up Microsoft 365 mailboxes Returns backed-up Microsoft 365 mailboxes.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="limit">Maximum number of mailboxes to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="filter">Mailbox filter (optional)</param>
        /// <param name="organizationId">Organization identifier (optional)</param>
        /// <param name="pointInTime">Point in time (optional)</param>
        /// <returns>ApiResponse of PageOfRESTBackupMailboxData</returns>
        ApiResponse<PageOfRESTBackupMailboxData> BackupMailboxDataGetMailboxesDataWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null, string filter = null, string organizationId = null, DateTime? pointInTime = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Gets backed-up mailbox Returns a mailbox that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="mailboxId">Mailbox identifier</param>
        /// <returns>Task of RESTBackupMailboxData</returns>
        System.Threading.Tasks.Task<RESTBackupMailboxData> BackupMailboxDataGetMailboxDataAsync(Guid? repositoryId, Guid? mailboxId);

        /// <summary>
        /// Gets backed-up mailbox Returns a mailbox that has been backed-up with Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="mailboxId">Mailbox identifier</param>
        /// <returns>Task of ApiResponse (RESTBackupMailboxData)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTBackupMailboxData>> BackupMailboxDataGetMailboxDataAsyncWithHttpInfo(Guid? repositoryId, Guid? mailboxId);
        /// <summary>
        /// Gets backed-up Microsoft 365 mailboxes Returns backed-up Microsoft 365 mailboxes.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="limit">Maximum number of mailboxes to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="filter">Mailbox filter (optional)</param>
        /// <param name="organizationId">Organization identifier (optional)</param>
        /// <param name="pointInTime">Point in time (optional)</param>
        /// <returns>Task of PageOfRESTBackupMailboxData</returns>
        System.Threading.Tasks.Task<PageOfRESTBackupMailboxData> BackupMailboxDataGetMailboxesDataAsync(Guid? repositoryId, int? limit = null, int? offset = null, string filter = null, string organizationId = null, DateTime? pointInTime = null);

        /// <summary>
        /// Gets backed-up Microsoft 365 mailboxes Returns backed-up Microsoft 365 mailboxes.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="limit">Maximum number of mailboxes to return (optional)</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="filter">Mailbox filter (optional)</param>
        /// <param name="organizationId">Organization identifier (optional)</param>
        /// <param name="pointInTime">Point in time (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTBackupMailboxData)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTBackupMailboxData>> BackupMailboxDataGetMailboxesDataAsyncWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null, string filter = null, string organizationId = null, DateTime? pointInTime = null);
        #endregion Asynchronous Operations
    }
}
