using System;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IRestoreSessionApi : IApiAccessor
    {
        /// <summary>
        /// Start device code authentication flow.
        /// </summary>
        /// <remarks>
        /// User must open verification URI in the browser and enter user code there.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>RESTDeviceCodeResponse</returns>
        RESTDeviceCodeResponse RestoreSessionDeviceCodeAction (RESTDeviceCodeRequestOptions body, Guid? restoreSessionId);

        /// <summary>
        /// Start device code authentication flow.
        /// </summary>
        /// <remarks>
        /// User must open verification URI in the browser and enter user code there.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>ApiResponse of RESTDeviceCodeResponse</returns>
        ApiResponse<RESTDeviceCodeResponse> RestoreSessionDeviceCodeActionWithHttpInfo (RESTDeviceCodeRequestOptions body, Guid? restoreSessionId);
        /// <summary>
        /// Restore individual/explore items
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTRestoreSession</returns>
        RESTRestoreSession RestoreSessionExploreAction (RESTExploreOptions body);

        /// <summary>
        /// Restore individual/explore items
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRestoreSession</returns>
        ApiResponse<RESTRestoreSession> RestoreSessionExploreActionWithHttpInfo (RESTExploreOptions body);
        /// <summary>
        /// Get restore session
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>RESTRestoreSession</returns>
        RESTRestoreSession RestoreSessionGetByRestoreSessionId (Guid? restoreSessionId);

        /// <summary>
        /// Get restore session
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>ApiResponse of RESTRestoreSession</returns>
        ApiResponse<RESTRestoreSession> RestoreSessionGetByRestoreSessionIdWithHttpInfo (Guid? restoreSessionId);
        /// <summary>
        /// Get restore sessions
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <param name="startTimeFrom">From time (optional)</param>
        /// <param name="startTimeTo">To time (optional)</param>
        /// <returns>PageOfRESTRestoreSession</returns>
        PageOfRESTRestoreSession RestoreSessionGetPage (int? limit = null, int? offset = null, string startTimeFrom = null, string startTimeTo = null);

        /// <summary>
        /// Get restore sessions
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <param name="startTimeFrom">From time (optional)</param>
        /// <param name="startTimeTo">To time (optional)</param>
        /// <returns>ApiResponse of PageOfRESTRestoreSession</returns>
        ApiResponse<PageOfRESTRestoreSession> RestoreSessionGetPageWithHttpInfo (int? limit = null, int? offset = null, string startTimeFrom = null, string startTimeTo = null);
        /// <summary>
        /// Restore individual/explore items (operator)
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTRestoreSession</returns>
        RESTRestoreSession RestoreSessionOperatorExploreAction (RESTOperatorExploreOptions body);

        /// <summary>
        /// Restore individual/explore items (operator)
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRestoreSession</returns>
        ApiResponse<RESTRestoreSession> RestoreSessionOperatorExploreActionWithHttpInfo (RESTOperatorExploreOptions body);
        /// <summary>
        /// Restore session stop
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        void RestoreSessionStopAction (Guid? restoreSessionId);

        /// <summary>
        /// Restore session stop
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RestoreSessionStopActionWithHttpInfo (Guid? restoreSessionId);
        /// <summary>
        /// Start device code authentication flow.
        /// </summary>
        /// <remarks>
        /// User must open verification URI in the browser and enter user code there.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>Task of RESTDeviceCodeResponse</returns>
        System.Threading.Tasks.Task<RESTDeviceCodeResponse> RestoreSessionDeviceCodeActionAsync (RESTDeviceCodeRequestOptions body, Guid? restoreSessionId);

        /// <summary>
        /// Start device code authentication flow.
        /// </summary>
        /// <remarks>
        /// User must open verification URI in the browser and enter user code there.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>Task of ApiResponse (RESTDeviceCodeResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTDeviceCodeResponse>> RestoreSessionDeviceCodeActionAsyncWithHttpInfo (RESTDeviceCodeRequestOptions body, Guid? restoreSessionId);
        /// <summary>
        /// Restore individual/explore items
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTRestoreSession</returns>
        System.Threading.Tasks.Task<RESTRestoreSession> RestoreSessionExploreActionAsync (RESTExploreOptions body);

        /// <summary>
        /// Restore individual/explore items
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRestoreSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestoreSession>> RestoreSessionExploreActionAsyncWithHttpInfo (RESTExploreOptions body);
        /// <summary>
        /// Get restore session
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>Task of RESTRestoreSession</returns>
        System.Threading.Tasks.Task<RESTRestoreSession> RestoreSessionGetByRestoreSessionIdAsync (Guid? restoreSessionId);

        /// <summary>
        /// Get restore session
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>Task of ApiResponse (RESTRestoreSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestoreSession>> RestoreSessionGetByRestoreSessionIdAsyncWithHttpInfo (Guid? restoreSessionId);
        /// <summary>
        /// Get restore sessions
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <param name="startTimeFrom">From time (optional)</param>
        /// <param name="startTimeTo">To time (optional)</param>
        /// <returns>Task of PageOfRESTRestoreSession</returns>
        System.Threading.Tasks.Task<PageOfRESTRestoreSession> RestoreSessionGetPageAsync (int? limit = null, int? offset = null, string startTimeFrom = null, string startTimeTo = null);

        /// <summary>
        /// Get restore sessions
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <param name="startTimeFrom">From time (optional)</param>
        /// <param name="startTimeTo">To time (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTRestoreSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTRestoreSession>> RestoreSessionGetPageAsyncWithHttpInfo (int? limit = null, int? offset = null, string startTimeFrom = null, string startTimeTo = null);
        /// <summary>
        /// Restore individual/explore items (operator)
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTRestoreSession</returns>
        System.Threading.Tasks.Task<RESTRestoreSession> RestoreSessionOperatorExploreActionAsync (RESTOperatorExploreOptions body);

        /// <summary>
        /// Restore individual/explore items (operator)
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRestoreSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestoreSession>> RestoreSessionOperatorExploreActionAsyncWithHttpInfo (RESTOperatorExploreOptions body);
        /// <summary>
        /// Restore session stop
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RestoreSessionStopActionAsync (Guid? restoreSessionId);

        /// <summary>
        /// Restore session stop
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RestoreSessionStopActionAsyncWithHttpInfo (Guid? restoreSessionId);
    }
}
