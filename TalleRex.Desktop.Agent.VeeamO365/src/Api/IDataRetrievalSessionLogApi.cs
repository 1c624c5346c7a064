using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IDataRetrievalSessionLogApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get data retrieval session logs
        /// </summary>
        /// <param name="sessionId">Use this parameter to identify the data retrieval session.</param>
        /// <param name="offset">Effective offset for the request. (optional)</param>
        /// <param name="limit">Maximum number of entities that should be returned by the response. (optional)</param>
        /// <returns>PageOfRESTLogItem</returns>
        PageOfRESTLogItem DataRetrievalSessionLogGetBatchBySessionId(System.Guid? sessionId, System.Nullable<int> offset = null, System.Nullable<int> limit = null);

        /// <summary>
        /// Get data retrieval session logs
        /// </summary>
        /// <param name="sessionId">Use this parameter to identify the data retrieval session.</param>
        /// <param name="offset">Effective offset for the request. (optional)</param>
        /// <param name="limit">Maximum number of entities that should be returned by the response. (optional)</param>
        /// <returns>ApiResponse of PageOfRESTLogItem</returns>
        ApiResponse<PageOfRESTLogItem> DataRetrievalSessionLogGetBatchBySessionIdWithHttpInfo(System.Guid? sessionId, System.Nullable<int> offset = null, System.Nullable<int> limit = null);
        /// <summary>
        /// Get a data retrieval session log
        /// </summary>
        /// <param name="sessionId">Use this parameter to identify the data retrieval session.</param>
        /// <param name="logItemId">Use this parameter to identify the log item.</param>
        /// <returns>RESTLogItem</returns>
        RESTLogItem DataRetrievalSessionLogGetOneBySessionIdByLogItemId(System.Guid? sessionId, System.Guid? logItemId);

        /// <summary>
        /// Get a data retrieval session log
        /// </summary>
        /// <param name="sessionId">Use this parameter to identify the data retrieval session.</param>
        /// <param name="logItemId">Use this parameter to identify the log item.</param>
        /// <returns>ApiResponse of RESTLogItem</returns>
        ApiResponse<RESTLogItem> DataRetrievalSessionLogGetOneBySessionIdByLogItemIdWithHttpInfo(System.Guid? sessionId, System.Guid? logItemId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get data retrieval session logs
        /// </summary>
        /// <param name="sessionId">Use this parameter to identify the data retrieval session.</param>
        /// <param name="offset">Effective offset for the request. (optional)</param>
        /// <param name="limit">Maximum number of entities that should be returned by the response. (optional)</param>
        /// <returns>Task of PageOfRESTLogItem</returns>
        System.Threading.Tasks.Task<PageOfRESTLogItem> DataRetrievalSessionLogGetBatchBySessionIdAsync(System.Guid? sessionId, System.Nullable<int> offset = null, System.Nullable<int> limit = null);

        /// <summary>
        /// Get data retrieval session logs
        /// </summary>
        /// <param name="sessionId">Use this parameter to identify the data retrieval session.</param>
        /// <param name="offset">Effective offset for the request. (optional)</param>
        /// <param name="limit">Maximum number of entities that should be returned by the response. (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTLogItem)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTLogItem>> DataRetrievalSessionLogGetBatchBySessionIdAsyncWithHttpInfo(System.Guid? sessionId, System.Nullable<int> offset = null, System.Nullable<int> limit = null);
        /// <summary>
        /// Get a data retrieval session log
        /// </summary>
        /// <param name="sessionId">Use this parameter to identify the data retrieval session.</param>
        /// <param name="logItemId">Use this parameter to identify the log item.</param>
        /// <returns>Task of RESTLogItem</returns>
        System.Threading.Tasks.Task<RESTLogItem> DataRetrievalSessionLogGetOneBySessionIdByLogItemIdAsync(System.Guid? sessionId, System.Guid? logItemId);

        /// <summary>
        /// Get a data retrieval session log
        /// </summary>
        /// <param name="sessionId">Use this parameter to identify the data retrieval session.</param>
        /// <param name="logItemId">Use this parameter to identify the log item.</param>
        /// <returns>Task of ApiResponse (RESTLogItem)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTLogItem>> DataRetrievalSessionLogGetOneBySessionIdByLogItemIdAsyncWithHttpInfo(System.Guid? sessionId, System.Guid? logItemId);
        #endregion Asynchronous Operations
    }
}
