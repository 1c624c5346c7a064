using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IDataRetrievalSessionApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get data retrieval sessions
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval. (optional)</param>
        /// <param name="limit">Maximum number of entities that should be returned by the response. (optional)</param>
        /// <param name="offset">Effective offset for the request. (optional)</param>
        /// <returns>PageOfRESTDataRetrievalSession</returns>
        PageOfRESTDataRetrievalSession DataRetrievalSessionGet(System.Guid? dataRetrievalId = null, System.Nullable<int> limit = null, System.Nullable<int> offset = null);

        /// <summary>
        /// Get data retrieval sessions
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval. (optional)</param>
        /// <param name="limit">Maximum number of entities that should be returned by the response. (optional)</param>
        /// <param name="offset">Effective offset for the request. (optional)</param>
        /// <returns>ApiResponse of PageOfRESTDataRetrievalSession</returns>
        ApiResponse<PageOfRESTDataRetrievalSession> DataRetrievalSessionGetWithHttpInfo(System.Guid? dataRetrievalId = null, System.Nullable<int> limit = null, System.Nullable<int> offset = null);
        /// <summary>
        /// Get a data retrieval session
        /// </summary>
        /// <param name="dataRetrievalSessionId">Use this parameter to identify the data retrieval session.</param>
        /// <returns>RESTDataRetrievalSession</returns>
        RESTDataRetrievalSession DataRetrievalSessionGetById(System.Guid? dataRetrievalSessionId);

        /// <summary>
        /// Get a data retrieval session
        /// </summary>
        /// <param name="dataRetrievalSessionId">Use this parameter to identify the data retrieval session.</param>
        /// <returns>ApiResponse of RESTDataRetrievalSession</returns>
        ApiResponse<RESTDataRetrievalSession> DataRetrievalSessionGetByIdWithHttpInfo(System.Guid? dataRetrievalSessionId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get data retrieval sessions
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval. (optional)</param>
        /// <param name="limit">Maximum number of entities that should be returned by the response. (optional)</param>
        /// <param name="offset">Effective offset for the request. (optional)</param>
        /// <returns>Task of PageOfRESTDataRetrievalSession</returns>
        System.Threading.Tasks.Task<PageOfRESTDataRetrievalSession> DataRetrievalSessionGetAsync(System.Guid? dataRetrievalId = null, System.Nullable<int> limit = null, System.Nullable<int> offset = null);

        /// <summary>
        /// Get data retrieval sessions
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval. (optional)</param>
        /// <param name="limit">Maximum number of entities that should be returned by the response. (optional)</param>
        /// <param name="offset">Effective offset for the request. (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTDataRetrievalSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTDataRetrievalSession>> DataRetrievalSessionGetAsyncWithHttpInfo(System.Guid? dataRetrievalId = null, System.Nullable<int> limit = null, System.Nullable<int> offset = null);
        /// <summary>
        /// Get a data retrieval session
        /// </summary>
        /// <param name="dataRetrievalSessionId">Use this parameter to identify the data retrieval session.</param>
        /// <returns>Task of RESTDataRetrievalSession</returns>
        System.Threading.Tasks.Task<RESTDataRetrievalSession> DataRetrievalSessionGetByIdAsync(System.Guid? dataRetrievalSessionId);

        /// <summary>
        /// Get a data retrieval session
        /// </summary>
        /// <param name="dataRetrievalSessionId">Use this parameter to identify the data retrieval session.</param>
        /// <returns>Task of ApiResponse (RESTDataRetrievalSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTDataRetrievalSession>> DataRetrievalSessionGetByIdAsyncWithHttpInfo(System.Guid? dataRetrievalSessionId);
        #endregion Asynchronous Operations
    }
}
