using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IRepositorySynchronizeSessionsApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get repository synchronization session.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTRepositorySynchronizeSession</returns>
        RESTRepositorySynchronizeSession RepositorySynchronizeSessionsGetRepositoriesById(Guid? sessionId);
        
        /// <summary>
        /// Get repository synchronization session.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRepositorySynchronizeSession</returns>
        ApiResponse<RESTRepositorySynchronizeSession> RepositorySynchronizeSessionsGetRepositoriesByIdWithHttpInfo(Guid? sessionId);
        /// <summary>
        /// Get repository synchronization sessions.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;RESTRepositorySynchronizeSession&gt;</returns>
        List<RESTRepositorySynchronizeSession> RepositorySynchronizeSessionsGetSynchronizeSessions();
        
        /// <summary>
        /// Get repository synchronization sessions.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;RESTRepositorySynchronizeSession&gt;</returns>
        ApiResponse<List<RESTRepositorySynchronizeSession>> RepositorySynchronizeSessionsGetSynchronizeSessionsWithHttpInfo();
        /// <summary>
        /// Stop repository synchronization session.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void RepositorySynchronizeSessionsStopSynchronizeAction(Guid? sessionId);
        
        /// <summary>
        /// Stop repository synchronization session.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RepositorySynchronizeSessionsStopSynchronizeActionWithHttpInfo(Guid? sessionId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get repository synchronization session.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTRepositorySynchronizeSession</returns>
        System.Threading.Tasks.Task<RESTRepositorySynchronizeSession> RepositorySynchronizeSessionsGetRepositoriesByIdAsync(Guid? sessionId);
        
        /// <summary>
        /// Get repository synchronization session.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRepositorySynchronizeSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRepositorySynchronizeSession>> RepositorySynchronizeSessionsGetRepositoriesByIdAsyncWithHttpInfo(Guid? sessionId);
        /// <summary>
        /// Get repository synchronization sessions.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;RESTRepositorySynchronizeSession&gt;</returns>
        System.Threading.Tasks.Task<List<RESTRepositorySynchronizeSession>> RepositorySynchronizeSessionsGetSynchronizeSessionsAsync();
        
        /// <summary>
        /// Get repository synchronization sessions.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;RESTRepositorySynchronizeSession&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTRepositorySynchronizeSession>>> RepositorySynchronizeSessionsGetSynchronizeSessionsAsyncWithHttpInfo();
        /// <summary>
        /// Stop repository synchronization session.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RepositorySynchronizeSessionsStopSynchronizeActionAsync(Guid? sessionId);
        
        /// <summary>
        /// Stop repository synchronization session.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RepositorySynchronizeSessionsStopSynchronizeActionAsyncWithHttpInfo(Guid? sessionId);
        #endregion Asynchronous Operations
    }
}
