using System;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IExchangeMailboxApi : IApiAccessor
    {
        /// <returns>Object</returns>
        object ExchangeMailboxExportMailboxToPstAction(RESTExportFolderToPst body, Guid? restoreSessionId, Guid? mailboxId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<object> ExchangeMailboxExportMailboxToPstActionWithHttpInfo(RESTExportFolderToPst body, Guid? restoreSessionId, Guid? mailboxId);
        /// <returns>PageOfRESTExchangeMailbox</returns>
        PageOfRESTExchangeMailbox ExchangeMailboxGet(Guid? restoreSessionId, int? offset = null, int? limit = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of PageOfRESTExchangeMailbox</returns>
        ApiResponse<PageOfRESTExchangeMailbox> ExchangeMailboxGetWithHttpInfo(Guid? restoreSessionId, int? offset = null, int? limit = null);
        /// <returns>RESTExchangeMailbox</returns>
        RESTExchangeMailbox ExchangeMailboxGetById(Guid? restoreSessionId, Guid? mailboxId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTExchangeMailbox</returns>
        ApiResponse<RESTExchangeMailbox> ExchangeMailboxGetByIdWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId);
        /// <returns>RESTFoldersRestoreStatistics</returns>
        RESTFoldersRestoreStatistics ExchangeMailboxRestoreMailboxAction(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTFoldersRestoreStatistics</returns>
        ApiResponse<RESTFoldersRestoreStatistics> ExchangeMailboxRestoreMailboxActionWithHttpInfo(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId);
        /// <returns>RESTFoldersRestoreStatistics</returns>
        RESTFoldersRestoreStatistics ExchangeMailboxRestoreMailboxToAction(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTFoldersRestoreStatistics</returns>
        ApiResponse<RESTFoldersRestoreStatistics> ExchangeMailboxRestoreMailboxToActionWithHttpInfo(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId);
        /// <returns>RESTBulkRestoreStatistics</returns>
        RESTBulkRestoreStatistics ExchangeMailboxRestoreMailboxesAction(RestBulkRestoreOptions body, Guid? restoreSessionId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTBulkRestoreStatistics</returns>
        ApiResponse<RESTBulkRestoreStatistics> ExchangeMailboxRestoreMailboxesActionWithHttpInfo(RestBulkRestoreOptions body, Guid? restoreSessionId);
        /// <returns>PageOfRESTExchangeItemsComposed</returns>
        PageOfRESTExchangeItemsComposed ExchangeMailboxSearchByIdByOptions(RESTSearchOptions body, Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, Guid? setId = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of PageOfRESTExchangeItemsComposed</returns>
        ApiResponse<PageOfRESTExchangeItemsComposed> ExchangeMailboxSearchByIdByOptionsWithHttpInfo(RESTSearchOptions body, Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, Guid? setId = null);
        /// <returns>PageOfRESTExchangeItemsComposed</returns>
        PageOfRESTExchangeItemsComposed ExchangeMailboxSearchByOptions(RESTSearchOptions body, Guid? restoreSessionId, int? offset = null, int? limit = null, Guid? setId = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of PageOfRESTExchangeItemsComposed</returns>
        ApiResponse<PageOfRESTExchangeItemsComposed> ExchangeMailboxSearchByOptionsWithHttpInfo(RESTSearchOptions body, Guid? restoreSessionId, int? offset = null, int? limit = null, Guid? setId = null);
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<object> ExchangeMailboxExportMailboxToPstActionAsync(RESTExportFolderToPst body, Guid? restoreSessionId, Guid? mailboxId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExchangeMailboxExportMailboxToPstActionAsyncWithHttpInfo(RESTExportFolderToPst body, Guid? restoreSessionId, Guid? mailboxId);
        /// <returns>Task of PageOfRESTExchangeMailbox</returns>
        System.Threading.Tasks.Task<PageOfRESTExchangeMailbox> ExchangeMailboxGetAsync(Guid? restoreSessionId, int? offset = null, int? limit = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (PageOfRESTExchangeMailbox)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTExchangeMailbox>> ExchangeMailboxGetAsyncWithHttpInfo(Guid? restoreSessionId, int? offset = null, int? limit = null);
        /// <returns>Task of RESTExchangeMailbox</returns>
        System.Threading.Tasks.Task<RESTExchangeMailbox> ExchangeMailboxGetByIdAsync(Guid? restoreSessionId, Guid? mailboxId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTExchangeMailbox)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTExchangeMailbox>> ExchangeMailboxGetByIdAsyncWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId);
        /// <returns>Task of RESTFoldersRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTFoldersRestoreStatistics> ExchangeMailboxRestoreMailboxActionAsync(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTFoldersRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTFoldersRestoreStatistics>> ExchangeMailboxRestoreMailboxActionAsyncWithHttpInfo(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId);
        /// <returns>Task of RESTFoldersRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTFoldersRestoreStatistics> ExchangeMailboxRestoreMailboxToActionAsync(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTFoldersRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTFoldersRestoreStatistics>> ExchangeMailboxRestoreMailboxToActionAsyncWithHttpInfo(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId);
        /// <returns>Task of RESTBulkRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTBulkRestoreStatistics> ExchangeMailboxRestoreMailboxesActionAsync(RestBulkRestoreOptions body, Guid? restoreSessionId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTBulkRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTBulkRestoreStatistics>> ExchangeMailboxRestoreMailboxesActionAsyncWithHttpInfo(RestBulkRestoreOptions body, Guid? restoreSessionId);
        /// <returns>Task of PageOfRESTExchangeItemsComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTExchangeItemsComposed> ExchangeMailboxSearchByIdByOptionsAsync(RESTSearchOptions body, Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, Guid? setId = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (PageOfRESTExchangeItemsComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTExchangeItemsComposed>> ExchangeMailboxSearchByIdByOptionsAsyncWithHttpInfo(RESTSearchOptions body, Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, Guid? setId = null);
        /// <returns>Task of PageOfRESTExchangeItemsComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTExchangeItemsComposed> ExchangeMailboxSearchByOptionsAsync(RESTSearchOptions body, Guid? restoreSessionId, int? offset = null, int? limit = null, Guid? setId = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (PageOfRESTExchangeItemsComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTExchangeItemsComposed>> ExchangeMailboxSearchByOptionsAsyncWithHttpInfo(RESTSearchOptions body, Guid? restoreSessionId, int? offset = null, int? limit = null, Guid? setId = null);
    }
}
