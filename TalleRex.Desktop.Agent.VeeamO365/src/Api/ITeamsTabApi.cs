using System;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ITeamsTabApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get tabs
        /// </summary>
        /// <remarks>
        /// Get a list of tabs from the specified Microsoft Teams sessions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>PageOfRestTeamsTab</returns>
        PageOfRestTeamsTab TeamsTabGet (Guid? restoreSessionId, Guid? teamId, string channelId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get tabs
        /// </summary>
        /// <remarks>
        /// Get a list of tabs from the specified Microsoft Teams sessions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>ApiResponse of PageOfRestTeamsTab</returns>
        ApiResponse<PageOfRestTeamsTab> TeamsTabGetWithHttpInfo (Guid? restoreSessionId, Guid? teamId, string channelId, int? offset = null, int? limit = null);
        /// <summary>
        /// Get tab
        /// </summary>
        /// <remarks>
        /// Get a tab by its ID from the specified Microsoft Teams sessions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="tabId">Microsoft Teams tab ID</param>
        /// <returns>RestTeamsTab</returns>
        RestTeamsTab TeamsTabGetTab (Guid? restoreSessionId, Guid? teamId, string channelId, Guid? tabId);

        /// <summary>
        /// Get tab
        /// </summary>
        /// <remarks>
        /// Get a tab by its ID from the specified Microsoft Teams sessions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="tabId">Microsoft Teams tab ID</param>
        /// <returns>ApiResponse of RestTeamsTab</returns>
        ApiResponse<RestTeamsTab> TeamsTabGetTabWithHttpInfo (Guid? restoreSessionId, Guid? teamId, string channelId, Guid? tabId);
        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body"> (optional)</param>
        /// <returns>RESTTeamsOperatorRestoreSessionResponse</returns>
        RESTTeamsOperatorRestoreSessionResponse TeamsTabOperatorRestore (RESTOperatorRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId, string channelId);

        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of RESTTeamsOperatorRestoreSessionResponse</returns>
        ApiResponse<RESTTeamsOperatorRestoreSessionResponse> TeamsTabOperatorRestoreWithHttpInfo (RESTOperatorRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId, string channelId);
        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>RESTTeamsOperatorRestoreSessionResponse</returns>
        RESTTeamsOperatorRestoreSessionResponse TeamsTabOperatorRestoreByMultipleChannels (RESTOperatorRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of RESTTeamsOperatorRestoreSessionResponse</returns>
        ApiResponse<RESTTeamsOperatorRestoreSessionResponse> TeamsTabOperatorRestoreByMultipleChannelsWithHttpInfo (RESTOperatorRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Restore tabs
        /// </summary>
        /// <remarks>
        /// Restore tab.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Restore tab options. (optional)</param>
        /// <returns>RESTRestoreStatistics</returns>
        RESTRestoreStatistics TeamsTabRestore (RESTRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId, string channelId);

        /// <summary>
        /// Restore tabs
        /// </summary>
        /// <remarks>
        /// Restore tab.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Restore tab options. (optional)</param>
        /// <returns>ApiResponse of RESTRestoreStatistics</returns>
        ApiResponse<RESTRestoreStatistics> TeamsTabRestoreWithHttpInfo (RESTRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId, string channelId);
        /// <summary>
        /// Restore tabs
        /// </summary>
        /// <remarks>
        /// Restore tab.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Restore tab options. (optional)</param>
        /// <param name="tabId">Microsoft Teams tab ID</param>
        /// <returns>RESTRestoreStatistics</returns>
        RESTRestoreStatistics TeamsTabRestoreById (RESTRestoreTabOptions body, Guid? restoreSessionId, Guid? teamId, string channelId, Guid? tabId);

        /// <summary>
        /// Restore tabs
        /// </summary>
        /// <remarks>
        /// Restore tab.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Restore tab options. (optional)</param>
        /// <param name="tabId">Microsoft Teams tab ID</param>
        /// <returns>ApiResponse of RESTRestoreStatistics</returns>
        ApiResponse<RESTRestoreStatistics> TeamsTabRestoreByIdWithHttpInfo (RESTRestoreTabOptions body, Guid? restoreSessionId, Guid? teamId, string channelId, Guid? tabId);
        /// <summary>
        /// Search for tabs
        /// </summary>
        /// <remarks>
        /// Search for tabs by tab names.   You can search for tabs using wildcards as follows:   - &#x60;Tab_*&#x60; - to search tabs with names beginning with &#x60;Tab_&#x60;. - &#x60;*Tab1&#x60; - to search for tabs with names ending with &#x60;Tab1&#x60;. - &#x60;*Tab*&#x60; – to search for tabs with names that contain &#x60;Tab&#x60;.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Search options. (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>PageOfRestTeamsTab</returns>
        PageOfRestTeamsTab TeamsTabSearch (RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, string channelId, int? offset = null, int? limit = null);

        /// <summary>
        /// Search for tabs
        /// </summary>
        /// <remarks>
        /// Search for tabs by tab names.   You can search for tabs using wildcards as follows:   - &#x60;Tab_*&#x60; - to search tabs with names beginning with &#x60;Tab_&#x60;. - &#x60;*Tab1&#x60; - to search for tabs with names ending with &#x60;Tab1&#x60;. - &#x60;*Tab*&#x60; – to search for tabs with names that contain &#x60;Tab&#x60;.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Search options. (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>ApiResponse of PageOfRestTeamsTab</returns>
        ApiResponse<PageOfRestTeamsTab> TeamsTabSearchWithHttpInfo (RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, string channelId, int? offset = null, int? limit = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get tabs
        /// </summary>
        /// <remarks>
        /// Get a list of tabs from the specified Microsoft Teams sessions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>Task of PageOfRestTeamsTab</returns>
        Task<PageOfRestTeamsTab> TeamsTabGetAsync (Guid? restoreSessionId, Guid? teamId, string channelId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get tabs
        /// </summary>
        /// <remarks>
        /// Get a list of tabs from the specified Microsoft Teams sessions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRestTeamsTab)</returns>
        Task<ApiResponse<PageOfRestTeamsTab>> TeamsTabGetAsyncWithHttpInfo (Guid? restoreSessionId, Guid? teamId, string channelId, int? offset = null, int? limit = null);
        /// <summary>
        /// Get tab
        /// </summary>
        /// <remarks>
        /// Get a tab by its ID from the specified Microsoft Teams sessions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="tabId">Microsoft Teams tab ID</param>
        /// <returns>Task of RestTeamsTab</returns>
        Task<RestTeamsTab> TeamsTabGetTabAsync (Guid? restoreSessionId, Guid? teamId, string channelId, Guid? tabId);

        /// <summary>
        /// Get tab
        /// </summary>
        /// <remarks>
        /// Get a tab by its ID from the specified Microsoft Teams sessions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="tabId">Microsoft Teams tab ID</param>
        /// <returns>Task of ApiResponse (RestTeamsTab)</returns>
        Task<ApiResponse<RestTeamsTab>> TeamsTabGetTabAsyncWithHttpInfo (Guid? restoreSessionId, Guid? teamId, string channelId, Guid? tabId);
        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of RESTTeamsOperatorRestoreSessionResponse</returns>
        Task<RESTTeamsOperatorRestoreSessionResponse> TeamsTabOperatorRestoreAsync (RESTOperatorRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId, string channelId);

        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (RESTTeamsOperatorRestoreSessionResponse)</returns>
        Task<ApiResponse<RESTTeamsOperatorRestoreSessionResponse>> TeamsTabOperatorRestoreAsyncWithHttpInfo (RESTOperatorRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId, string channelId);
        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of RESTTeamsOperatorRestoreSessionResponse</returns>
        Task<RESTTeamsOperatorRestoreSessionResponse> TeamsTabOperatorRestoreByMultipleChannelsAsync (RESTOperatorRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (RESTTeamsOperatorRestoreSessionResponse)</returns>
        Task<ApiResponse<RESTTeamsOperatorRestoreSessionResponse>> TeamsTabOperatorRestoreByMultipleChannelsAsyncWithHttpInfo (RESTOperatorRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Restore tabs
        /// </summary>
        /// <remarks>
        /// Restore tab.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Restore tab options. (optional)</param>
        /// <returns>Task of RESTRestoreStatistics</returns>
        Task<RESTRestoreStatistics> TeamsTabRestoreAsync (RESTRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId, string channelId);

        /// <summary>
        /// Restore tabs
        /// </summary>
        /// <remarks>
        /// Restore tab.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Restore tab options. (optional)</param>
        /// <returns>Task of ApiResponse (RESTRestoreStatistics)</returns>
        Task<ApiResponse<RESTRestoreStatistics>> TeamsTabRestoreAsyncWithHttpInfo (RESTRestoreTabsOptions body, Guid? restoreSessionId, Guid? teamId, string channelId);
        /// <summary>
        /// Restore tabs
        /// </summary>
        /// <remarks>
        /// Restore tab.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Restore tab options. (optional)</param>
        /// <param name="tabId">Microsoft Teams tab ID</param>
        /// <returns>Task of RESTRestoreStatistics</returns>
        Task<RESTRestoreStatistics> TeamsTabRestoreByIdAsync (RESTRestoreTabOptions body, Guid? restoreSessionId, Guid? teamId, string channelId, Guid? tabId);

        /// <summary>
        /// Restore tabs
        /// </summary>
        /// <remarks>
        /// Restore tab.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Restore tab options. (optional)</param>
        /// <param name="tabId">Microsoft Teams tab ID</param>
        /// <returns>Task of ApiResponse (RESTRestoreStatistics)</returns>
        Task<ApiResponse<RESTRestoreStatistics>> TeamsTabRestoreByIdAsyncWithHttpInfo (RESTRestoreTabOptions body, Guid? restoreSessionId, Guid? teamId, string channelId, Guid? tabId);
        /// <summary>
        /// Search for tabs
        /// </summary>
        /// <remarks>
        /// Search for tabs by tab names.   You can search for tabs using wildcards as follows:   - &#x60;Tab_*&#x60; - to search tabs with names beginning with &#x60;Tab_&#x60;. - &#x60;*Tab1&#x60; - to search for tabs with names ending with &#x60;Tab1&#x60;. - &#x60;*Tab*&#x60; – to search for tabs with names that contain &#x60;Tab&#x60;.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Search options. (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>Task of PageOfRestTeamsTab</returns>
        Task<PageOfRestTeamsTab> TeamsTabSearchAsync (RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, string channelId, int? offset = null, int? limit = null);

        /// <summary>
        /// Search for tabs
        /// </summary>
        /// <remarks>
        /// Search for tabs by tab names.   You can search for tabs using wildcards as follows:   - &#x60;Tab_*&#x60; - to search tabs with names beginning with &#x60;Tab_&#x60;. - &#x60;*Tab1&#x60; - to search for tabs with names ending with &#x60;Tab1&#x60;. - &#x60;*Tab*&#x60; – to search for tabs with names that contain &#x60;Tab&#x60;.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Microsoft Teams chat / channel ID</param>
        /// <param name="body">Search options. (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRestTeamsTab)</returns>
        Task<ApiResponse<PageOfRestTeamsTab>> TeamsTabSearchAsyncWithHttpInfo (RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, string channelId, int? offset = null, int? limit = null);
        #endregion Asynchronous Operations
    }
}
