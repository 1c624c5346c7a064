using System;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IExchangeItemApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Export an Exchange item to PST file
        /// </summary>
        /// <remarks>
        /// Export an Exchange item to PST file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Object</returns>
        object ExchangeItemExportItemToPstAction(RESTExportToPstOptions body, Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Export an Exchange item to PST file
        /// </summary>
        /// <remarks>
        /// Export an Exchange item to PST file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<object> ExchangeItemExportItemToPstActionWithHttpInfo(RESTExportToPstOptions body, Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Export selected Exchange items to PST file
        /// </summary>
        /// <remarks>
        /// Export selected Exchange items to PST file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Object</returns>
        object ExchangeItemExportItemsToPstAction(RESTSeveralItemsExportOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Export selected Exchange items to PST file
        /// </summary>
        /// <remarks>
        /// Export selected Exchange items to PST file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<object> ExchangeItemExportItemsToPstActionWithHttpInfo(RESTSeveralItemsExportOptions body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Get list of Exchange items
        /// </summary>
        /// <remarks>
        /// Get list of Exchange items
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Parent ID</param>
        /// <param name="offset">Number of records that must be skipped (optional)</param>
        /// <param name="limit">Maximum number of entities that must be returned (optional)</param>
        /// <param name="parentId">Parent ID (folder) (optional)</param>
        /// <returns>PageOfRESTExchangeItemsComposed</returns>
        PageOfRESTExchangeItemsComposed ExchangeItemGet(Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, string parentId = null);

        /// <summary>
        /// Get list of Exchange items
        /// </summary>
        /// <remarks>
        /// Get list of Exchange items
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Parent ID</param>
        /// <param name="offset">Number of records that must be skipped (optional)</param>
        /// <param name="limit">Maximum number of entities that must be returned (optional)</param>
        /// <param name="parentId">Parent ID (folder) (optional)</param>
        /// <returns>ApiResponse of PageOfRESTExchangeItemsComposed</returns>
        ApiResponse<PageOfRESTExchangeItemsComposed> ExchangeItemGetWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, string parentId = null);
        /// <summary>
        /// Get Exchange item by ID
        /// </summary>
        /// <remarks>
        /// Get Exchange item by ID
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>RESTExchangeItemsComposed</returns>
        RESTExchangeItemsComposed ExchangeItemGetById(Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Get Exchange item by ID
        /// </summary>
        /// <remarks>
        /// Get Exchange item by ID
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>ApiResponse of RESTExchangeItemsComposed</returns>
        ApiResponse<RESTExchangeItemsComposed> ExchangeItemGetByIdWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Run operator restore for provided database
        /// </summary>
        /// <remarks>
        /// Run operator restore for provided database
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>RESTOperatorRestoreResponse</returns>
        RESTOperatorRestoreResponse ExchangeItemOperatorRestore(RESTOperatorRestoreOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Run operator restore for provided database
        /// </summary>
        /// <remarks>
        /// Run operator restore for provided database
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>ApiResponse of RESTOperatorRestoreResponse</returns>
        ApiResponse<RESTOperatorRestoreResponse> ExchangeItemOperatorRestoreWithHttpInfo(RESTOperatorRestoreOptions body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Restore Exchange item to its original location
        /// </summary>
        /// <remarks>
        /// Restore Exchange item to its original location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>RESTItemsRestoreStatistics</returns>
        RESTItemsRestoreStatistics ExchangeItemRestoreItemAction(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Restore Exchange item to its original location
        /// </summary>
        /// <remarks>
        /// Restore Exchange item to its original location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>ApiResponse of RESTItemsRestoreStatistics</returns>
        ApiResponse<RESTItemsRestoreStatistics> ExchangeItemRestoreItemActionWithHttpInfo(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Restore Exchange item to different location
        /// </summary>
        /// <remarks>
        /// Restore Exchange item to different location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Related restore session ID</param>
        /// <param name="mailboxId">Related mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>RESTItemsRestoreStatistics</returns>
        RESTItemsRestoreStatistics ExchangeItemRestoreItemToAction(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Restore Exchange item to different location
        /// </summary>
        /// <remarks>
        /// Restore Exchange item to different location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Related restore session ID</param>
        /// <param name="mailboxId">Related mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>ApiResponse of RESTItemsRestoreStatistics</returns>
        ApiResponse<RESTItemsRestoreStatistics> ExchangeItemRestoreItemToActionWithHttpInfo(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Restore selected Exchange items to their original location
        /// </summary>
        /// <remarks>
        /// Restore selected Exchange items to their original location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>RESTItemsRestoreStatistics</returns>
        RESTItemsRestoreStatistics ExchangeItemRestoreItemsAction(RESTRestoreToOriginalLocationSelectedItems body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Restore selected Exchange items to their original location
        /// </summary>
        /// <remarks>
        /// Restore selected Exchange items to their original location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>ApiResponse of RESTItemsRestoreStatistics</returns>
        ApiResponse<RESTItemsRestoreStatistics> ExchangeItemRestoreItemsActionWithHttpInfo(RESTRestoreToOriginalLocationSelectedItems body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Restore selected Exchange items to different location
        /// </summary>
        /// <remarks>
        /// Restore selected Exchange items to different location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>RESTItemsRestoreStatistics</returns>
        RESTItemsRestoreStatistics ExchangeItemRestoreItemsToAction(RESTRestoreToDifferentLocationSelectedItems body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Restore selected Exchange items to different location
        /// </summary>
        /// <remarks>
        /// Restore selected Exchange items to different location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>ApiResponse of RESTItemsRestoreStatistics</returns>
        ApiResponse<RESTItemsRestoreStatistics> ExchangeItemRestoreItemsToActionWithHttpInfo(RESTRestoreToDifferentLocationSelectedItems body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Save Exchange item as Outlook MSG
        /// </summary>
        /// <remarks>
        /// Save Exchange item as Outlook MSG
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Object</returns>
        object ExchangeItemSaveItemAction(Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Save Exchange item as Outlook MSG
        /// </summary>
        /// <remarks>
        /// Save Exchange item as Outlook MSG
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<object> ExchangeItemSaveItemActionWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Save selected Exchange items as Outlook MSG
        /// </summary>
        /// <remarks>
        /// Save selected Exchange items as Outlook MSG
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Object</returns>
        object ExchangeItemSaveItems(RESTSaveToMsgOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Save selected Exchange items as Outlook MSG
        /// </summary>
        /// <remarks>
        /// Save selected Exchange items as Outlook MSG
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<object> ExchangeItemSaveItemsWithHttpInfo(RESTSaveToMsgOptions body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Send Exchange item to default mailbox address as email
        /// </summary>
        /// <remarks>
        /// Send Exchange item to default mailbox address as email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns></returns>
        void ExchangeItemSendItemToDefaultAddressAction(Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Send Exchange item to default mailbox address as email
        /// </summary>
        /// <remarks>
        /// Send Exchange item to default mailbox address as email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> ExchangeItemSendItemToDefaultAddressActionWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Send selected Exchange item to email
        /// </summary>
        /// <remarks>
        /// Send selected Exchange item to email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns></returns>
        void ExchangeItemSendItemToDifferentAddressAction(RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Send selected Exchange item to email
        /// </summary>
        /// <remarks>
        /// Send selected Exchange item to email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> ExchangeItemSendItemToDifferentAddressActionWithHttpInfo(RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Send selected Exchange items to default mailbox address
        /// </summary>
        /// <remarks>
        /// Send selected Exchange items to default mailbox address
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns></returns>
        void ExchangeItemSendItemsToDefaultAddressAction(RESTSendToDefaultAddressOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Send selected Exchange items to default mailbox address
        /// </summary>
        /// <remarks>
        /// Send selected Exchange items to default mailbox address
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> ExchangeItemSendItemsToDefaultAddressActionWithHttpInfo(RESTSendToDefaultAddressOptions body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Send selected Exchange items to email
        /// </summary>
        /// <remarks>
        /// Send selected Exchange items to email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns></returns>
        void ExchangeItemSendItemsToDifferentAddressAction(RESTSendToDifferentAddressOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Send selected Exchange items to email
        /// </summary>
        /// <remarks>
        /// Send selected Exchange items to email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> ExchangeItemSendItemsToDifferentAddressActionWithHttpInfo(RESTSendToDifferentAddressOptions body, Guid? restoreSessionId, Guid? mailboxId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Export an Exchange item to PST file
        /// </summary>
        /// <remarks>
        /// Export an Exchange item to PST file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<object> ExchangeItemExportItemToPstActionAsync(RESTExportToPstOptions body, Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Export an Exchange item to PST file
        /// </summary>
        /// <remarks>
        /// Export an Exchange item to PST file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExchangeItemExportItemToPstActionAsyncWithHttpInfo(RESTExportToPstOptions body, Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Export selected Exchange items to PST file
        /// </summary>
        /// <remarks>
        /// Export selected Exchange items to PST file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<object> ExchangeItemExportItemsToPstActionAsync(RESTSeveralItemsExportOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Export selected Exchange items to PST file
        /// </summary>
        /// <remarks>
        /// Export selected Exchange items to PST file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExchangeItemExportItemsToPstActionAsyncWithHttpInfo(RESTSeveralItemsExportOptions body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Get list of Exchange items
        /// </summary>
        /// <remarks>
        /// Get list of Exchange items
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Parent ID</param>
        /// <param name="offset">Number of records that must be skipped (optional)</param>
        /// <param name="limit">Maximum number of entities that must be returned (optional)</param>
        /// <param name="parentId">Parent ID (folder) (optional)</param>
        /// <returns>Task of PageOfRESTExchangeItemsComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTExchangeItemsComposed> ExchangeItemGetAsync(Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, string parentId = null);

        /// <summary>
        /// Get list of Exchange items
        /// </summary>
        /// <remarks>
        /// Get list of Exchange items
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Parent ID</param>
        /// <param name="offset">Number of records that must be skipped (optional)</param>
        /// <param name="limit">Maximum number of entities that must be returned (optional)</param>
        /// <param name="parentId">Parent ID (folder) (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTExchangeItemsComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTExchangeItemsComposed>> ExchangeItemGetAsyncWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, int? offset = null, int? limit = null, string parentId = null);
        /// <summary>
        /// Get Exchange item by ID
        /// </summary>
        /// <remarks>
        /// Get Exchange item by ID
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of RESTExchangeItemsComposed</returns>
        System.Threading.Tasks.Task<RESTExchangeItemsComposed> ExchangeItemGetByIdAsync(Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Get Exchange item by ID
        /// </summary>
        /// <remarks>
        /// Get Exchange item by ID
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of ApiResponse (RESTExchangeItemsComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTExchangeItemsComposed>> ExchangeItemGetByIdAsyncWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Run operator restore for provided database
        /// </summary>
        /// <remarks>
        /// Run operator restore for provided database
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of RESTOperatorRestoreResponse</returns>
        System.Threading.Tasks.Task<RESTOperatorRestoreResponse> ExchangeItemOperatorRestoreAsync(RESTOperatorRestoreOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Run operator restore for provided database
        /// </summary>
        /// <remarks>
        /// Run operator restore for provided database
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of ApiResponse (RESTOperatorRestoreResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTOperatorRestoreResponse>> ExchangeItemOperatorRestoreAsyncWithHttpInfo(RESTOperatorRestoreOptions body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Restore Exchange item to its original location
        /// </summary>
        /// <remarks>
        /// Restore Exchange item to its original location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of RESTItemsRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemsRestoreStatistics> ExchangeItemRestoreItemActionAsync(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Restore Exchange item to its original location
        /// </summary>
        /// <remarks>
        /// Restore Exchange item to its original location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of ApiResponse (RESTItemsRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemsRestoreStatistics>> ExchangeItemRestoreItemActionAsyncWithHttpInfo(RESTRestoreToOriginalLocation body, Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Restore Exchange item to different location
        /// </summary>
        /// <remarks>
        /// Restore Exchange item to different location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Related restore session ID</param>
        /// <param name="mailboxId">Related mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of RESTItemsRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemsRestoreStatistics> ExchangeItemRestoreItemToActionAsync(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Restore Exchange item to different location
        /// </summary>
        /// <remarks>
        /// Restore Exchange item to different location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Related restore session ID</param>
        /// <param name="mailboxId">Related mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of ApiResponse (RESTItemsRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemsRestoreStatistics>> ExchangeItemRestoreItemToActionAsyncWithHttpInfo(RESTRestoreToDifferentLocation body, Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Restore selected Exchange items to their original location
        /// </summary>
        /// <remarks>
        /// Restore selected Exchange items to their original location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of RESTItemsRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemsRestoreStatistics> ExchangeItemRestoreItemsActionAsync(RESTRestoreToOriginalLocationSelectedItems body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Restore selected Exchange items to their original location
        /// </summary>
        /// <remarks>
        /// Restore selected Exchange items to their original location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of ApiResponse (RESTItemsRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemsRestoreStatistics>> ExchangeItemRestoreItemsActionAsyncWithHttpInfo(RESTRestoreToOriginalLocationSelectedItems body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Restore selected Exchange items to different location
        /// </summary>
        /// <remarks>
        /// Restore selected Exchange items to different location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of RESTItemsRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemsRestoreStatistics> ExchangeItemRestoreItemsToActionAsync(RESTRestoreToDifferentLocationSelectedItems body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Restore selected Exchange items to different location
        /// </summary>
        /// <remarks>
        /// Restore selected Exchange items to different location
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of ApiResponse (RESTItemsRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemsRestoreStatistics>> ExchangeItemRestoreItemsToActionAsyncWithHttpInfo(RESTRestoreToDifferentLocationSelectedItems body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Save Exchange item as Outlook MSG
        /// </summary>
        /// <remarks>
        /// Save Exchange item as Outlook MSG
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<object> ExchangeItemSaveItemActionAsync(Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Save Exchange item as Outlook MSG
        /// </summary>
        /// <remarks>
        /// Save Exchange item as Outlook MSG
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExchangeItemSaveItemActionAsyncWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Save selected Exchange items as Outlook MSG
        /// </summary>
        /// <remarks>
        /// Save selected Exchange items as Outlook MSG
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<object> ExchangeItemSaveItemsAsync(RESTSaveToMsgOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Save selected Exchange items as Outlook MSG
        /// </summary>
        /// <remarks>
        /// Save selected Exchange items as Outlook MSG
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExchangeItemSaveItemsAsyncWithHttpInfo(RESTSaveToMsgOptions body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Send Exchange item to default mailbox address as email
        /// </summary>
        /// <remarks>
        /// Send Exchange item to default mailbox address as email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task ExchangeItemSendItemToDefaultAddressActionAsync(Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Send Exchange item to default mailbox address as email
        /// </summary>
        /// <remarks>
        /// Send Exchange item to default mailbox address as email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExchangeItemSendItemToDefaultAddressActionAsyncWithHttpInfo(Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Send selected Exchange item to email
        /// </summary>
        /// <remarks>
        /// Send selected Exchange item to email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task ExchangeItemSendItemToDifferentAddressActionAsync(RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? mailboxId, string itemId);

        /// <summary>
        /// Send selected Exchange item to email
        /// </summary>
        /// <remarks>
        /// Send selected Exchange item to email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <param name="itemId">Exchange item ID</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExchangeItemSendItemToDifferentAddressActionAsyncWithHttpInfo(RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? mailboxId, string itemId);
        /// <summary>
        /// Send selected Exchange items to default mailbox address
        /// </summary>
        /// <remarks>
        /// Send selected Exchange items to default mailbox address
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task ExchangeItemSendItemsToDefaultAddressActionAsync(RESTSendToDefaultAddressOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Send selected Exchange items to default mailbox address
        /// </summary>
        /// <remarks>
        /// Send selected Exchange items to default mailbox address
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExchangeItemSendItemsToDefaultAddressActionAsyncWithHttpInfo(RESTSendToDefaultAddressOptions body, Guid? restoreSessionId, Guid? mailboxId);
        /// <summary>
        /// Send selected Exchange items to email
        /// </summary>
        /// <remarks>
        /// Send selected Exchange items to email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task ExchangeItemSendItemsToDifferentAddressActionAsync(RESTSendToDifferentAddressOptions body, Guid? restoreSessionId, Guid? mailboxId);

        /// <summary>
        /// Send selected Exchange items to email
        /// </summary>
        /// <remarks>
        /// Send selected Exchange items to email
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session ID</param>
        /// <param name="mailboxId">Mailbox ID</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ExchangeItemSendItemsToDifferentAddressActionAsyncWithHttpInfo(RESTSendToDifferentAddressOptions body, Guid? restoreSessionId, Guid? mailboxId);
        #endregion Asynchronous Operations
    }
}
