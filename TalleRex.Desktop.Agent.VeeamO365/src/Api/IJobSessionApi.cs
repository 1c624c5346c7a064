using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IJobSessionApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get changes to job sessions
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobType"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <param name="from"> (optional)</param>
        /// <returns>JobSessionChangesGetResponse</returns>
        JobSessionChangesGetResponse JobSessionChangesGet (string jobType = null, int? limit = null, string from = null);

        /// <summary>
        /// Get changes to job sessions
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobType"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <param name="from"> (optional)</param>
        /// <returns>ApiResponse of JobSessionChangesGetResponse</returns>
        ApiResponse<JobSessionChangesGetResponse> JobSessionChangesGetWithHttpInfo (string jobType = null, int? limit = null, string from = null);
        /// <summary>
        /// Get job session history
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId"> (optional)</param>
        /// <param name="jobType"> (optional)</param>
        /// <param name="endTimeLowerBound"> (optional)</param>
        /// <param name="endTimeUpperBound"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <param name="offset"> (optional)</param>
        /// <returns>PageOfRESTJobSession</returns>
        PageOfRESTJobSession JobSessionGet (Guid? jobId = null, string jobType = null, DateTime? endTimeLowerBound = null, DateTime? endTimeUpperBound = null, int? limit = null, int? offset = null);

        /// <summary>
        /// Get job session history
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId"> (optional)</param>
        /// <param name="jobType"> (optional)</param>
        /// <param name="endTimeLowerBound"> (optional)</param>
        /// <param name="endTimeUpperBound"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <param name="offset"> (optional)</param>
        /// <returns>ApiResponse of PageOfRESTJobSession</returns>
        ApiResponse<PageOfRESTJobSession> JobSessionGetWithHttpInfo (Guid? jobId = null, string jobType = null, DateTime? endTimeLowerBound = null, DateTime? endTimeUpperBound = null, int? limit = null, int? offset = null);
        /// <summary>
        /// Get job session by identifier
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobSessionsId">Job session identifier</param>
        /// <returns>RESTJobSession</returns>
        RESTJobSession JobSessionGetById (Guid? jobSessionsId);

        /// <summary>
        /// Get job session by identifier
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobSessionsId">Job session identifier</param>
        /// <returns>ApiResponse of RESTJobSession</returns>
        ApiResponse<RESTJobSession> JobSessionGetByIdWithHttpInfo (Guid? jobSessionsId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get changes to job sessions
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobType"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <param name="from"> (optional)</param>
        /// <returns>Task of JobSessionChangesGetResponse</returns>
        System.Threading.Tasks.Task<JobSessionChangesGetResponse> JobSessionChangesGetAsync (string jobType = null, int? limit = null, string from = null);

        /// <summary>
        /// Get changes to job sessions
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobType"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <param name="from"> (optional)</param>
        /// <returns>Task of ApiResponse (JobSessionChangesGetResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<JobSessionChangesGetResponse>> JobSessionChangesGetAsyncWithHttpInfo (string jobType = null, int? limit = null, string from = null);
        /// <summary>
        /// Get job session history
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId"> (optional)</param>
        /// <param name="jobType"> (optional)</param>
        /// <param name="endTimeLowerBound"> (optional)</param>
        /// <param name="endTimeUpperBound"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <param name="offset"> (optional)</param>
        /// <returns>Task of PageOfRESTJobSession</returns>
        System.Threading.Tasks.Task<PageOfRESTJobSession> JobSessionGetAsync (Guid? jobId = null, string jobType = null, DateTime? endTimeLowerBound = null, DateTime? endTimeUpperBound = null, int? limit = null, int? offset = null);

        /// <summary>
        /// Get job session history
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId"> (optional)</param>
        /// <param name="jobType"> (optional)</param>
        /// <param name="endTimeLowerBound"> (optional)</param>
        /// <param name="endTimeUpperBound"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <param name="offset"> (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTJobSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTJobSession>> JobSessionGetAsyncWithHttpInfo (Guid? jobId = null, string jobType = null, DateTime? endTimeLowerBound = null, DateTime? endTimeUpperBound = null, int? limit = null, int? offset = null);
        /// <summary>
        /// Get job session by identifier
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobSessionsId">Job session identifier</param>
        /// <returns>Task of RESTJobSession</returns>
        System.Threading.Tasks.Task<RESTJobSession> JobSessionGetByIdAsync (Guid? jobSessionsId);

        /// <summary>
        /// Get job session by identifier
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobSessionsId">Job session identifier</param>
        /// <returns>Task of ApiResponse (RESTJobSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTJobSession>> JobSessionGetByIdAsyncWithHttpInfo (Guid? jobSessionsId);
        #endregion Asynchronous Operations
    }
}
