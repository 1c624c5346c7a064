using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IJobSessionObjectsApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get processed objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="offset"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <returns>PageOfRESTJobSessionObject</returns>
        PageOfRESTJobSessionObject JobSessionGetObjectsBySessionId (Guid? sessionId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get processed objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="offset"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <returns>ApiResponse of PageOfRESTJobSessionObject</returns>
        ApiResponse<PageOfRESTJobSessionObject> JobSessionGetObjectsBySessionIdWithHttpInfo (Guid? sessionId, int? offset = null, int? limit = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get processed objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="offset"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <returns>Task of PageOfRESTJobSessionObject</returns>
        System.Threading.Tasks.Task<PageOfRESTJobSessionObject> JobSessionGetObjectsBySessionIdAsync (Guid? sessionId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get processed objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="sessionId">Job session identifier</param>
        /// <param name="offset"> (optional)</param>
        /// <param name="limit"> (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTJobSessionObject)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTJobSessionObject>> JobSessionGetObjectsBySessionIdAsyncWithHttpInfo (Guid? sessionId, int? offset = null, int? limit = null);
        #endregion Asynchronous Operations
    }
}
