using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IExchangeFolderApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Export folder to a .PST file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Object</returns>
        object ExchangeFolderExportToPstAction(RESTExportFolderToPst body, Guid? restoreSessionId, Guid? mailboxId, string folderId);

        /// <summary>
        /// Export folder to a .PST file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> ExchangeFolderExportToPstActionWithHttpInfo(RESTExportFolderToPst body, Guid? restoreSessionId, Guid? mailboxId, string folderId);
        /// <summary>
        /// Get folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">offset relative to the start of query results (optional)</param>
        /// <param name="limit">limit indicating the number of results to return (optional, default to 50)</param>
        /// <param name="parentId">ID of the folder whose child folders are required (optional)</param>
        /// <param name="name">A specific folder name to return (optional)</param>
        /// <returns>PageOfRESTExchangeFolder</returns>
        PageOfRESTExchangeFolder ExchangeFolderGet(Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, string parentId = null, string name = null);

        /// <summary>
        /// Get folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">offset relative to the start of query results (optional)</param>
        /// <param name="limit">limit indicating the number of results to return (optional, default to 50)</param>
        /// <param name="parentId">ID of the folder whose child folders are required (optional)</param>
        /// <param name="name">A specific folder name to return (optional)</param>
        /// <returns>ApiResponse of PageOfRESTExchangeFolder</returns>
        ApiResponse<PageOfRESTExchangeFolder> ExchangeFolderGetWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, string parentId = null, string name = null);
        /// <summary>
        /// Get folder by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTExchangeFolder</returns>
        RESTExchangeFolder ExchangeFolderGetByFolderId(Guid? restoreSessionId, Guid? mailboxId, string folderId);

        /// <summary>
        /// Get folder by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTExchangeFolder</returns>
        ApiResponse<RESTExchangeFolder> ExchangeFolderGetByFolderIdWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, string folderId);
        /// <summary>
        /// Restore folders back to the original mailbox
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTFoldersRestoreStatistics</returns>
        RESTFoldersRestoreStatistics ExchangeFolderRestoreAction(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId, string folderId);

        /// <summary>
        /// Restore folders back to the original mailbox
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTFoldersRestoreStatistics</returns>
        ApiResponse<RESTFoldersRestoreStatistics> ExchangeFolderRestoreActionWithHttpInfo(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId, string folderId);
        /// <summary>
        /// Restore folders to a new mailbox
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTFoldersRestoreStatistics</returns>
        RESTFoldersRestoreStatistics ExchangeFolderRestoreToAction(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId, string folderId);

        /// <summary>
        /// Restore folders to a new mailbox
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTFoldersRestoreStatistics</returns>
        ApiResponse<RESTFoldersRestoreStatistics> ExchangeFolderRestoreToActionWithHttpInfo(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId, string folderId);
        /// <summary>
        /// Search for items by options
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">offset relative to the start of query results (optional)</param>
        /// <param name="limit">limit indicating the number of results to return (optional, default to 50)</param>
        /// <param name="setId"> (optional)</param>
        /// <returns>PageOfRESTExchangeItemsComposed</returns>
        PageOfRESTExchangeItemsComposed ExchangeFolderSearchByOptions(RESTSearchOptions body, Guid? restoreSessionId, Guid? mailboxId, string folderId, int? offset = null, int? limit = null, Guid? setId = null);

        /// <summary>
        /// Search for items by options
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">offset relative to the start of query results (optional)</param>
        /// <param name="limit">limit indicating the number of results to return (optional, default to 50)</param>
        /// <param name="setId"> (optional)</param>
        /// <returns>ApiResponse of PageOfRESTExchangeItemsComposed</returns>
        ApiResponse<PageOfRESTExchangeItemsComposed> ExchangeFolderSearchByOptionsWithHttpInfo(RESTSearchOptions body, Guid? restoreSessionId, Guid? mailboxId, string folderId, int? offset = null, int? limit = null, Guid? setId = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Export folder to a .PST file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<object> ExchangeFolderExportToPstActionAsync(RESTExportFolderToPst body, Guid? restoreSessionId, Guid? mailboxId, string folderId);

        /// <summary>
        /// Export folder to a .PST file
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> ExchangeFolderExportToPstActionAsyncWithHttpInfo(RESTExportFolderToPst body, Guid? restoreSessionId, Guid? mailboxId, string folderId);
        /// <summary>
        /// Get folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">offset relative to the start of query results (optional)</param>
        /// <param name="limit">limit indicating the number of results to return (optional, default to 50)</param>
        /// <param name="parentId">ID of the folder whose child folders are required (optional)</param>
        /// <param name="name">A specific folder name to return (optional)</param>
        /// <returns>Task of PageOfRESTExchangeFolder</returns>
        System.Threading.Tasks.Task<PageOfRESTExchangeFolder> ExchangeFolderGetAsync(Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, string parentId = null, string name = null);

        /// <summary>
        /// Get folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">offset relative to the start of query results (optional)</param>
        /// <param name="limit">limit indicating the number of results to return (optional, default to 50)</param>
        /// <param name="parentId">ID of the folder whose child folders are required (optional)</param>
        /// <param name="name">A specific folder name to return (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTExchangeFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTExchangeFolder>> ExchangeFolderGetAsyncWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, string parentId = null, string name = null);
        /// <summary>
        /// Get folder by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTExchangeFolder</returns>
        System.Threading.Tasks.Task<RESTExchangeFolder> ExchangeFolderGetByFolderIdAsync(Guid? restoreSessionId, Guid? mailboxId, string folderId);

        /// <summary>
        /// Get folder by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTExchangeFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTExchangeFolder>> ExchangeFolderGetByFolderIdAsyncWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, string folderId);
        /// <summary>
        /// Restore folders back to the original mailbox
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTFoldersRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTFoldersRestoreStatistics> ExchangeFolderRestoreActionAsync(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId, string folderId);

        /// <summary>
        /// Restore folders back to the original mailbox
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTFoldersRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTFoldersRestoreStatistics>> ExchangeFolderRestoreActionAsyncWithHttpInfo(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId, string folderId);
        /// <summary>
        /// Restore folders to a new mailbox
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTFoldersRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTFoldersRestoreStatistics> ExchangeFolderRestoreToActionAsync(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId, string folderId);

        /// <summary>
        /// Restore folders to a new mailbox
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTFoldersRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTFoldersRestoreStatistics>> ExchangeFolderRestoreToActionAsyncWithHttpInfo(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId, string folderId);
        /// <summary>
        /// Search for items by options
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">offset relative to the start of query results (optional)</param>
        /// <param name="limit">limit indicating the number of results to return (optional, default to 50)</param>
        /// <param name="setId"> (optional)</param>
        /// <returns>Task of PageOfRESTExchangeItemsComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTExchangeItemsComposed> ExchangeFolderSearchByOptionsAsync(RESTSearchOptions body, Guid? restoreSessionId, Guid? mailboxId, string folderId, int? offset = null, int? limit = null, Guid? setId = null);

        /// <summary>
        /// Search for items by options
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">offset relative to the start of query results (optional)</param>
        /// <param name="limit">limit indicating the number of results to return (optional, default to 50)</param>
        /// <param name="setId"> (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTExchangeItemsComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTExchangeItemsComposed>> ExchangeFolderSearchByOptionsAsyncWithHttpInfo(RESTSearchOptions body, Guid? restoreSessionId, Guid? mailboxId, string folderId, int? offset = null, int? limit = null, Guid? setId = null);
        #endregion Asynchronous Operations
    }
}
