using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IJobSessionLogApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get log entries
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="offset"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <returns>PageOfRESTLogItem</returns>
        PageOfRESTLogItem JobSessionLogGetBatchBySessionId (Guid? sessionId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get log entries
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="offset"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <returns>ApiResponse of PageOfRESTLogItem</returns>
        ApiResponse<PageOfRESTLogItem> JobSessionLogGetBatchBySessionIdWithHttpInfo (Guid? sessionId, int? offset = null, int? limit = null);
        /// <summary>
        /// Get log entry
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="logItemId">Log entry identifier</param>
        /// <returns>RESTLogItem</returns>
        RESTLogItem JobSessionLogGetBatchBySessionIdByLogItemId (Guid? sessionId, Guid? logItemId);

        /// <summary>
        /// Get log entry
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="logItemId">Log entry identifier</param>
        /// <returns>ApiResponse of RESTLogItem</returns>
        ApiResponse<RESTLogItem> JobSessionLogGetBatchBySessionIdByLogItemIdWithHttpInfo (Guid? sessionId, Guid? logItemId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get log entries
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="offset"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <returns>Task of PageOfRESTLogItem</returns>
        System.Threading.Tasks.Task<PageOfRESTLogItem> JobSessionLogGetBatchBySessionIdAsync (Guid? sessionId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get log entries
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="offset"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTLogItem)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTLogItem>> JobSessionLogGetBatchBySessionIdAsyncWithHttpInfo (Guid? sessionId, int? offset = null, int? limit = null);
        /// <summary>
        /// Get log entry
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="logItemId">Log entry identifier</param>
        /// <returns>Task of RESTLogItem</returns>
        System.Threading.Tasks.Task<RESTLogItem> JobSessionLogGetBatchBySessionIdByLogItemIdAsync (Guid? sessionId, Guid? logItemId);

        /// <summary>
        /// Get log entry
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="logItemId">Log entry identifier</param>
        /// <returns>Task of ApiResponse (RESTLogItem)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTLogItem>> JobSessionLogGetBatchBySessionIdByLogItemIdAsyncWithHttpInfo (Guid? sessionId, Guid? logItemId);
        #endregion Asynchronous Operations
    }
}
