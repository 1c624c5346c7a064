using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IOneDriveApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveCopyToOneDriveAction (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveCopyToOneDriveActionWithHttpInfo (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <returns>PageOfRESTOneDrive</returns>
        PageOfRESTOneDrive OneDriveGet (Guid? restoreSessionId, int? offset = null, int? limit = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <returns>ApiResponse of PageOfRESTOneDrive</returns>
        ApiResponse<PageOfRESTOneDrive> OneDriveGetWithHttpInfo (Guid? restoreSessionId, int? offset = null, int? limit = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTOneDrive</returns>
        RESTOneDrive OneDriveGetById (Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTOneDrive</returns>
        ApiResponse<RESTOneDrive> OneDriveGetByIdWithHttpInfo (Guid? restoreSessionId, string oneDriveId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveRestoreOneDriveAction (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveRestoreOneDriveActionWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTSharePointBulkRestoreStatistics</returns>
        RESTSharePointBulkRestoreStatistics OneDriveRestoreOneDrivesAction (RESTBulkRestoreConfig body, Guid? restoreSessionId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTSharePointBulkRestoreStatistics</returns>
        ApiResponse<RESTSharePointBulkRestoreStatistics> OneDriveRestoreOneDrivesActionWithHttpInfo (RESTBulkRestoreConfig body, Guid? restoreSessionId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        object OneDriveSaveOneDriveAction (Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(Object)</returns>
        ApiResponse<object> OneDriveSaveOneDriveActionWithHttpInfo (Guid? restoreSessionId, string oneDriveId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="setId"> (optional)</param>
        /// <param name="itemType"> (optional)</param>
        /// <returns>PageOfRESTItemComposed</returns>
        PageOfRESTItemComposed OneDriveSearchOneDriveByOptions (RESTVESPSearchOptions body, Guid? restoreSessionId, string oneDriveId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="setId"> (optional)</param>
        /// <param name="itemType"> (optional)</param>
        /// <returns>ApiResponse of PageOfRESTItemComposed</returns>
        ApiResponse<PageOfRESTItemComposed> OneDriveSearchOneDriveByOptionsWithHttpInfo (RESTVESPSearchOptions body, Guid? restoreSessionId, string oneDriveId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="setId"> (optional)</param>
        /// <param name="itemType"> (optional)</param>
        /// <returns>PageOfRESTItemComposed</returns>
        PageOfRESTItemComposed OneDriveSearchOneDrivesByOptions (RESTVESPSearchOptions body, Guid? restoreSessionId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="setId"> (optional)</param>
        /// <param name="itemType"> (optional)</param>
        /// <returns>ApiResponse of PageOfRESTItemComposed</returns>
        ApiResponse<PageOfRESTItemComposed> OneDriveSearchOneDrivesByOptionsWithHttpInfo (RESTVESPSearchOptions body, Guid? restoreSessionId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void OneDriveSendOneDriveAction (RESTSharePointSendAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> OneDriveSendOneDriveActionWithHttpInfo (RESTSharePointSendAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveCopyToOneDriveActionAsync (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveCopyToOneDriveActionAsyncWithHttpInfo (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <returns>Task of PageOfRESTOneDrive</returns>
        System.Threading.Tasks.Task<PageOfRESTOneDrive> OneDriveGetAsync (Guid? restoreSessionId, int? offset = null, int? limit = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTOneDrive)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTOneDrive>> OneDriveGetAsyncWithHttpInfo (Guid? restoreSessionId, int? offset = null, int? limit = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTOneDrive</returns>
        System.Threading.Tasks.Task<RESTOneDrive> OneDriveGetByIdAsync (Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTOneDrive)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTOneDrive>> OneDriveGetByIdAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveRestoreOneDriveActionAsync (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveRestoreOneDriveActionAsyncWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTSharePointBulkRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTSharePointBulkRestoreStatistics> OneDriveRestoreOneDrivesActionAsync (RESTBulkRestoreConfig body, Guid? restoreSessionId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTSharePointBulkRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTSharePointBulkRestoreStatistics>> OneDriveRestoreOneDrivesActionAsyncWithHttpInfo (RESTBulkRestoreConfig body, Guid? restoreSessionId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<object> OneDriveSaveOneDriveActionAsync (Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> OneDriveSaveOneDriveActionAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="setId"> (optional)</param>
        /// <param name="itemType"> (optional)</param>
        /// <returns>Task of PageOfRESTItemComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTItemComposed> OneDriveSearchOneDriveByOptionsAsync (RESTVESPSearchOptions body, Guid? restoreSessionId, string oneDriveId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="setId"> (optional)</param>
        /// <param name="itemType"> (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTItemComposed>> OneDriveSearchOneDriveByOptionsAsyncWithHttpInfo (RESTVESPSearchOptions body, Guid? restoreSessionId, string oneDriveId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="setId"> (optional)</param>
        /// <param name="itemType"> (optional)</param>
        /// <returns>Task of PageOfRESTItemComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTItemComposed> OneDriveSearchOneDrivesByOptionsAsync (RESTVESPSearchOptions body, Guid? restoreSessionId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="setId"> (optional)</param>
        /// <param name="itemType"> (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTItemComposed>> OneDriveSearchOneDrivesByOptionsAsyncWithHttpInfo (RESTVESPSearchOptions body, Guid? restoreSessionId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task OneDriveSendOneDriveActionAsync (RESTSharePointSendAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> OneDriveSendOneDriveActionAsyncWithHttpInfo (RESTSharePointSendAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);
        #endregion Asynchronous Operations
    }
}
