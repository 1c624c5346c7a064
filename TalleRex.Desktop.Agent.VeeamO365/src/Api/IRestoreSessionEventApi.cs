using System;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IRestoreSessionEventApi : IApiAccessor
    {
        /// <summary>
        /// Get restore session events
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>PageOfRESTRestoreSessionEvent</returns>
        PageOfRESTRestoreSessionEvent RestoreSessionEventGet (Guid? restoreSessionId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get restore session events
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>ApiResponse of PageOfRESTRestoreSessionEvent</returns>
        ApiResponse<PageOfRESTRestoreSessionEvent> RestoreSessionEventGetWithHttpInfo (Guid? restoreSessionId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get an event from restore session by identifier
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="eventId">Event identifier</param>
        /// <returns>RESTRestoreSessionEvent</returns>
        RESTRestoreSessionEvent RestoreSessionEventGetById (Guid? restoreSessionId, Guid? eventId);

        /// <summary>
        /// Get an event from restore session by identifier
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="eventId">Event identifier</param>
        /// <returns>ApiResponse of RESTRestoreSessionEvent</returns>
        ApiResponse<RESTRestoreSessionEvent> RestoreSessionEventGetByIdWithHttpInfo (Guid? restoreSessionId, Guid? eventId);
        /// <summary>
        /// Get restore session events
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of PageOfRESTRestoreSessionEvent</returns>
        System.Threading.Tasks.Task<PageOfRESTRestoreSessionEvent> RestoreSessionEventGetAsync (Guid? restoreSessionId, int? limit = null, int? offset = null);

        /// <summary>
        /// Get restore session events
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="limit">Number or records to retrieve (optional)</param>
        /// <param name="offset">Number or records to skip (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTRestoreSessionEvent)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTRestoreSessionEvent>> RestoreSessionEventGetAsyncWithHttpInfo (Guid? restoreSessionId, int? limit = null, int? offset = null);
        /// <summary>
        /// Get an event from restore session by identifier
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="eventId">Event identifier</param>
        /// <returns>Task of RESTRestoreSessionEvent</returns>
        System.Threading.Tasks.Task<RESTRestoreSessionEvent> RestoreSessionEventGetByIdAsync (Guid? restoreSessionId, Guid? eventId);

        /// <summary>
        /// Get an event from restore session by identifier
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="eventId">Event identifier</param>
        /// <returns>Task of ApiResponse (RESTRestoreSessionEvent)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestoreSessionEvent>> RestoreSessionEventGetByIdAsyncWithHttpInfo (Guid? restoreSessionId, Guid? eventId);
    }
}
