using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
/// <summary>
/// REST: SharePoint items of a restore session.
/// </summary>
public interface ISharePointItemApi : Client.IApiAccessor
{
    /// <summary>
    /// REST: Gets a page of SharePoint items. You can filter the list of items by parent id using &#x60;parentId&#x60; query parameter. You can also request folders only using &#x60;includeFolders&#x60; query parameter.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <param name="parentId">Parent item identifier. (optional)</param>
    /// <param name="includeFolders">&#x60;True&#x60; to include folders into response only. You cannot set this parameter to &#x60;false&#x60;. (optional, default to true)</param>
    /// <returns>Page: SharePoint item. Get a page of SharePoint items. You can filter the list of items by parent id using &gt;parentId&lt; query parameter. You can also request folders only using &gt;includeFolders&lt; query parameter.</returns>
    PageOfRESTSharePointItem SharePointItemGet(Guid? restoreSessionId, string siteId, int? offset = default, int? limit = default, string parentId = default, bool? includeFolders = default);

    /// <summary>
    /// REST: Gets a page of SharePoint items. You can filter the list of items by parent id using &#x60;parentId&#x60; query parameter. You can also request folders only using &#x60;includeFolders&#x60; query parameter.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <param name="parentId">Parent item identifier. (optional)</param>
    /// <param name="includeFolders">&#x60;True&#x60; to include folders into response only. You cannot set this parameter to &#x60;false&#x60;. (optional, default to true)</param>
    /// <returns>ApiResponse of PageOfRESTSharePointItem</returns>
    Client.ApiResponse<PageOfRESTSharePointItem> SharePointItemGetWithHttpInfo(Guid? restoreSessionId, string siteId, int? offset = default, int? limit = default, string parentId = default, bool? includeFolders = default);
    /// <summary>
    /// REST: Gets a SharePoint item by its unique identifier.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>SharePoint item. Get a SharePoint item by its unique identifier.</returns>
    RESTSharePointItem SharePointItemGetById(Guid? restoreSessionId, string siteId, string itemId);

    /// <summary>
    /// REST: Gets a SharePoint item by its unique identifier.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>ApiResponse of RESTSharePointItem</returns>
    Client.ApiResponse<RESTSharePointItem> SharePointItemGetByIdWithHttpInfo(Guid? restoreSessionId, string siteId, string itemId);
    /// <summary>
    /// REST: Gets a SharePoint item by its unique identifier.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier.</param>
    /// <returns>SharePoint item. Get a SharePoint item by its unique identifier.</returns>
    RESTSharePointItem SharePointItemGetByIdByVersionId(Guid? restoreSessionId, string siteId, string itemId, int? versionId);

    /// <summary>
    /// REST: Gets a SharePoint item by its unique identifier.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier.</param>
    /// <returns>ApiResponse of RESTSharePointItem</returns>
    Client.ApiResponse<RESTSharePointItem> SharePointItemGetByIdByVersionIdWithHttpInfo(Guid? restoreSessionId, string siteId, string itemId, int? versionId);
    /// <summary>
    /// REST: Gets a page of SharePoint item versions.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <returns>Page: SharePoint item. Get a page of SharePoint item versions.</returns>
    PageOfRESTSharePointItem SharePointItemGetVersions(Guid? restoreSessionId, string siteId, string itemId, int? offset = default, int? limit = default);

    /// <summary>
    /// REST: Gets a page of SharePoint item versions.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <returns>ApiResponse of PageOfRESTSharePointItem</returns>
    Client.ApiResponse<PageOfRESTSharePointItem> SharePointItemGetVersionsWithHttpInfo(Guid? restoreSessionId, string siteId, string itemId, int? offset = default, int? limit = default);
    /// <summary>
    /// REST: Creates and starts a SharePoint operator restore session.  This operation is available starting from API v4.1.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint operator restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <returns>Operator restore session. Create and start a SharePoint operator restore session.</returns>
    RESTOperatorRestoreSessionResponse SharePointItemOperatorRestore(RESTOperatorRestoreSharePointItemsConfig body, Guid? restoreSessionId, string siteId);

    /// <summary>
    /// REST: Creates and starts a SharePoint operator restore session.  This operation is available starting from API v4.1.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint operator restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <returns>ApiResponse of RESTOperatorRestoreSessionResponse</returns>
    Client.ApiResponse<RESTOperatorRestoreSessionResponse> SharePointItemOperatorRestoreWithHttpInfo(RESTOperatorRestoreSharePointItemsConfig body, Guid? restoreSessionId, string siteId);
    /// <summary>
    /// REST: Sends restore commands for a SharePoint item.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>Item restore statistics. Containts statistics about SharePoint item restore.</returns>
    RESTItemRestoreStatistics SharePointItemRestoreItemAction(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string itemId);

    /// <summary>
    /// REST: Sends restore commands for a SharePoint item.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
    Client.ApiResponse<RESTItemRestoreStatistics> SharePointItemRestoreItemActionWithHttpInfo(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string itemId);
    /// <summary>
    /// REST: Sends restore commands for a SharePoint item.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier. (optional)</param>
    /// <returns>Item restore statistics. Containts statistics about SharePoint item restore.</returns>
    RESTItemRestoreStatistics SharePointItemRestoreItemActionByVersionId(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string itemId, int? versionId);

    /// <summary>
    /// REST: Sends restore commands for a SharePoint item.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier. (optional)</param>
    /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
    Client.ApiResponse<RESTItemRestoreStatistics> SharePointItemRestoreItemActionByVersionIdWithHttpInfo(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string itemId, int? versionId);
    /// <summary>
    /// REST: Sends restore commands for a SharePoint item to a different site. If you want to restore a SharePoint item to its original location, use [Restore SharePoint item](#operation/SharePointItemRestoreItemAction).
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier. (optional)</param>
    /// <returns>Item restore statistics. Containts statistics about SharePoint item restore.</returns>
    RESTItemRestoreStatistics SharePointItemRestoreItemActionByVersionIdTo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string itemId, int? versionId);

    /// <summary>
    /// REST: Sends restore commands for a SharePoint item to a different site. If you want to restore a SharePoint item to its original location, use [Restore SharePoint item](#operation/SharePointItemRestoreItemAction).  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier. (optional)</param>
    /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
    Client.ApiResponse<RESTItemRestoreStatistics> SharePointItemRestoreItemActionByVersionIdToWithHttpInfo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string itemId, int? versionId);
    /// <summary>
    /// REST: Sends restore commands for a SharePoint item to a different site. If you want to restore a SharePoint item to its original location, use [Restore SharePoint item](#operation/SharePointItemRestoreItemAction).
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>Item restore statistics. Containts statistics about SharePoint item restore.</returns>
    RESTItemRestoreStatistics SharePointItemRestoreItemActionTo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string itemId);

    /// <summary>
    /// REST: Sends restore commands for a SharePoint item to a different site. If you want to restore a SharePoint item to its original location, use [Restore SharePoint item](#operation/SharePointItemRestoreItemAction).  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
    Client.ApiResponse<RESTItemRestoreStatistics> SharePointItemRestoreItemActionToWithHttpInfo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string itemId);
    /// <summary>
    /// REST: Recovers multiple SharePoint items to their original location. If you want to restore a SharePoint item to a different site, use [Restore SharePoint item to site](#operation/SharePointItemRestoreItemsActionTo).
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <returns>Item restore statistics. Containts statistics about SharePoint item restore.</returns>
    RESTItemRestoreStatistics SharePointItemRestoreItemsAction(RESTRestoreItemsConfig body, Guid? restoreSessionId, string siteId);

    /// <summary>
    /// REST: Recovers multiple SharePoint items to their original location. If you want to restore a SharePoint item to a different site, use [Restore SharePoint item to site](#operation/SharePointItemRestoreItemsActionTo).  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
    Client.ApiResponse<RESTItemRestoreStatistics> SharePointItemRestoreItemsActionWithHttpInfo(RESTRestoreItemsConfig body, Guid? restoreSessionId, string siteId);
    /// <summary>
    /// REST: Recovers multiple SharePoint items to a different site. If you want to restore a SharePoint item to its original location, use [Restore SharePoint items](#operation/SharePointItemRestoreItemsAction).
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <returns>Item restore statistics. Containts statistics about SharePoint item restore.</returns>
    RESTItemRestoreStatistics SharePointItemRestoreItemsActionTo(RESTRestoreToItemsConfig body, Guid? restoreSessionId, string siteId);

    /// <summary>
    /// REST: Recovers multiple SharePoint items to a different site. If you want to restore a SharePoint item to its original location, use [Restore SharePoint items](#operation/SharePointItemRestoreItemsAction).  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
    Client.ApiResponse<RESTItemRestoreStatistics> SharePointItemRestoreItemsActionToWithHttpInfo(RESTRestoreToItemsConfig body, Guid? restoreSessionId, string siteId);
    /// <summary>
    /// REST: Gets a page of SharePoint items asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <param name="parentId">Parent item identifier. (optional)</param>
    /// <param name="includeFolders">&#x60;True&#x60; to include folders into response only. (optional, default to true)</param>
    /// <returns>Task of PageOfRESTSharePointItem</returns>
    Task<PageOfRESTSharePointItem> SharePointItemGetAsync(Guid? restoreSessionId, string siteId, int? offset = default, int? limit = default, string parentId = default, bool? includeFolders = default);

    /// <summary>
    /// REST: Gets a page of SharePoint items asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <param name="parentId">Parent item identifier. (optional)</param>
    /// <param name="includeFolders">&#x60;True&#x60; to include folders into response only. (optional, default to true)</param>
    /// <returns>Task of ApiResponse (PageOfRESTSharePointItem)</returns>
    Task<Client.ApiResponse<PageOfRESTSharePointItem>> SharePointItemGetAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, int? offset = default, int? limit = default, string parentId = default, bool? includeFolders = default);
    /// <summary>
    /// REST: Gets a SharePoint item by its unique identifier asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>Task of RESTSharePointItem</returns>
    Task<RESTSharePointItem> SharePointItemGetByIdAsync(Guid? restoreSessionId, string siteId, string itemId);

    /// <summary>
    /// REST: Gets a SharePoint item by its unique identifier asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>Task of ApiResponse (RESTSharePointItem)</returns>
    Task<Client.ApiResponse<RESTSharePointItem>> SharePointItemGetByIdAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string itemId);
    /// <summary>
    /// REST: Gets a version of a SharePoint item by its unique identifier asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier.</param>
    /// <returns>Task of RESTSharePointItem</returns>
    Task<RESTSharePointItem> SharePointItemGetByIdByVersionIdAsync(Guid? restoreSessionId, string siteId, string itemId, int? versionId);

    /// <summary>
    /// REST: Gets a version of a SharePoint item by its unique identifier asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier.</param>
    /// <returns>Task of ApiResponse (RESTSharePointItem)</returns>
    Task<Client.ApiResponse<RESTSharePointItem>> SharePointItemGetByIdByVersionIdAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string itemId, int? versionId);
    /// <summary>
    /// REST: Gets a page of SharePoint item versions asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <returns>Task of PageOfRESTSharePointItem</returns>
    Task<PageOfRESTSharePointItem> SharePointItemGetVersionsAsync(Guid? restoreSessionId, string siteId, string itemId, int? offset = default, int? limit = default);

    /// <summary>
    /// REST: Gets a page of SharePoint item versions asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <returns>Task of ApiResponse (PageOfRESTSharePointItem)</returns>
    Task<Client.ApiResponse<PageOfRESTSharePointItem>> SharePointItemGetVersionsAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string itemId, int? offset = default, int? limit = default);
    /// <summary>
    /// REST: Creates and starts a SharePoint operator restore session asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint operator restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <returns>Task of RESTOperatorRestoreSessionResponse</returns>
    Task<RESTOperatorRestoreSessionResponse> SharePointItemOperatorRestoreAsync(RESTOperatorRestoreSharePointItemsConfig body, Guid? restoreSessionId, string siteId);

    /// <summary>
    /// REST: Creates and starts a SharePoint operator restore session asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint operator restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <returns>Task of ApiResponse (RESTOperatorRestoreSessionResponse)</returns>
    Task<Client.ApiResponse<RESTOperatorRestoreSessionResponse>> SharePointItemOperatorRestoreAsyncWithHttpInfo(RESTOperatorRestoreSharePointItemsConfig body, Guid? restoreSessionId, string siteId);
    /// <summary>
    /// REST: Sends restore commands for a SharePoint item asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>Task of RESTItemRestoreStatistics</returns>
    Task<RESTItemRestoreStatistics> SharePointItemRestoreItemActionAsync(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string itemId);

    /// <summary>
    /// REST: Sends restore commands for a SharePoint item asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
    Task<Client.ApiResponse<RESTItemRestoreStatistics>> SharePointItemRestoreItemActionAsyncWithHttpInfo(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string itemId);
    /// <summary>
    /// REST: Sends restore commands for a version of a SharePoint item asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier.</param>
    /// <returns>Task of RESTItemRestoreStatistics</returns>
    Task<RESTItemRestoreStatistics> SharePointItemRestoreItemActionByVersionIdAsync(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string itemId, int? versionId);

    /// <summary>
    /// REST: Sends restore commands for a version of a SharePoint item asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier.</param>
    /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
    Task<Client.ApiResponse<RESTItemRestoreStatistics>> SharePointItemRestoreItemActionByVersionIdAsyncWithHttpInfo(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string itemId, int? versionId);
    /// <summary>
    /// REST: Sends restore commands for a version of a SharePoint item to a different site asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier.</param>
    /// <returns>Task of RESTItemRestoreStatistics</returns>
    Task<RESTItemRestoreStatistics> SharePointItemRestoreItemActionByVersionIdToAsync(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string itemId, int? versionId);

    /// <summary>
    /// REST: Sends restore commands for a version of a SharePoint item to a different site asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <param name="versionId">Item version identifier.</param>
    /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
    Task<Client.ApiResponse<RESTItemRestoreStatistics>> SharePointItemRestoreItemActionByVersionIdToAsyncWithHttpInfo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string itemId, int? versionId);
    /// <summary>
    /// REST: Sends restore commands for a SharePoint item to a different site asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>Task of RESTItemRestoreStatistics</returns>
    Task<RESTItemRestoreStatistics> SharePointItemRestoreItemActionToAsync(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string itemId);

    /// <summary>
    /// REST: Sends restore commands for a SharePoint item to a different site asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint item restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">SharePoint site identifier.</param>
    /// <param name="itemId">SharePoint item identifer.</param>
    /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
    Task<Client.ApiResponse<RESTItemRestoreStatistics>> SharePointItemRestoreItemActionToAsyncWithHttpInfo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string itemId);
    /// <summary>
    /// REST: Recovers multiple SharePoint items to their original location asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <returns>Task of RESTItemRestoreStatistics</returns>
    Task<RESTItemRestoreStatistics> SharePointItemRestoreItemsActionAsync(RESTRestoreItemsConfig body, Guid? restoreSessionId, string siteId);

    /// <summary>
    /// REST: Recovers multiple SharePoint items to their original location asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
    Task<Client.ApiResponse<RESTItemRestoreStatistics>> SharePointItemRestoreItemsActionAsyncWithHttpInfo(RESTRestoreItemsConfig body, Guid? restoreSessionId, string siteId);
    /// <summary>
    /// REST: Recovers multiple SharePoint items to a different site asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <returns>Task of RESTItemRestoreStatistics</returns>
    Task<RESTItemRestoreStatistics> SharePointItemRestoreItemsActionToAsync(RESTRestoreToItemsConfig body, Guid? restoreSessionId, string siteId);

    /// <summary>
    /// REST: Recovers multiple SharePoint items to a different site asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">SharePoint restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
    Task<Client.ApiResponse<RESTItemRestoreStatistics>> SharePointItemRestoreItemsActionToAsyncWithHttpInfo(RESTRestoreToItemsConfig body, Guid? restoreSessionId, string siteId);
}

/// <summary>
/// REST: SharePoint libraries of a restore session.
/// </summary>
public interface ISharePointLibraryApi : Client.IApiAccessor
{
    /// <summary>
    /// REST: Gets a page of SharePoint libraries.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <returns>Page: SharePoint library. Get a page of SharePoint libraries.</returns>
    PageOfRESTSharePointLibrary SharePointLibraryGet(Guid? restoreSessionId, string siteId, int? offset = default, int? limit = default);

    /// <summary>
    /// REST: Gets a page of SharePoint libraries.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <returns>ApiResponse of PageOfRESTSharePointLibrary</returns>
    Client.ApiResponse<PageOfRESTSharePointLibrary> SharePointLibraryGetWithHttpInfo(Guid? restoreSessionId, string siteId, int? offset = default, int? limit = default);
    /// <summary>
    /// REST: Gets a SharePoint library by its unique identifier.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <returns>SharePoint library. Get a SharePoint library by its unique identifier.</returns>
    RESTSharePointLibrary SharePointLibraryGetById(Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Gets a SharePoint library by its unique identifier.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <returns>ApiResponse of RESTSharePointLibrary</returns>
    Client.ApiResponse<RESTSharePointLibrary> SharePointLibraryGetByIdWithHttpInfo(Guid? restoreSessionId, string siteId, string libraryId);
    /// <summary>
    /// REST: Sends &#x60;Restore library&#x60; command for a SharePoint library.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">List restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>Restore statistics. Contains statistics about SharePoint library restore.</returns>
    RESTListRestoreStatistics SharePointLibraryRestoreLibraryAction(RESTRestoreListConfig body, Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Sends &#x60;Restore library&#x60; command for a SharePoint library.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">List restore configuration.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>ApiResponse of RESTListRestoreStatistics</returns>
    Client.ApiResponse<RESTListRestoreStatistics> SharePointLibraryRestoreLibraryActionWithHttpInfo(RESTRestoreListConfig body, Guid? restoreSessionId, string siteId, string libraryId);
    /// <summary>
    /// REST: Sends &#x60;Restore library&#x60; command for a SharePoint library.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">List restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>Restore statistics. Contains statistics about SharePoint library restore.</returns>
    RESTListRestoreStatistics SharePointLibraryRestoreLibraryActionTo(RESTRestoreToListConfig body, Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Sends &#x60;Restore library&#x60; command for a SharePoint library.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">List restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>ApiResponse of RESTListRestoreStatistics</returns>
    Client.ApiResponse<RESTListRestoreStatistics> SharePointLibraryRestoreLibraryActionToWithHttpInfo(RESTRestoreToListConfig body, Guid? restoreSessionId, string siteId, string libraryId);
    /// <summary>
    /// REST: Sends &#x60;Save library&#x60; command for a SharePoint library.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>List</returns>
    object SharePointLibrarySaveLibraryAction(Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Sends &#x60;Save library&#x60; command for a SharePoint library.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>ApiResponse of Object(void)</returns>
    Client.ApiResponse<object> SharePointLibrarySaveLibraryActionWithHttpInfo(Guid? restoreSessionId, string siteId, string libraryId);
    /// <summary>
    /// REST: Sends &#x60;Search library by options&#x60; command for a SharePoint library.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">Search options.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <param name="setId">A set containing information about removed items. (optional)</param>
    /// <param name="itemType">REST: Types of objects to be retrieved. (optional)</param>
    /// <returns>Composed item page: composed item. Get a page of files or folders of the SharePoint library that match search options.</returns>
    PageOfRESTItemComposed SharePointLibrarySearchLibraryByOptions(RESTVESPSearchOptions body, Guid? restoreSessionId, string siteId, string libraryId, int? offset = default, int? limit = default, Guid? setId = default, string itemType = default);

    /// <summary>
    /// REST: Sends &#x60;Search library by options&#x60; command for a SharePoint library.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">Search options.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <param name="setId">A set containing information about removed items. (optional)</param>
    /// <param name="itemType">REST: Types of objects to be retrieved. (optional)</param>
    /// <returns>ApiResponse of PageOfRESTItemComposed</returns>
    Client.ApiResponse<PageOfRESTItemComposed> SharePointLibrarySearchLibraryByOptionsWithHttpInfo(RESTVESPSearchOptions body, Guid? restoreSessionId, string siteId, string libraryId, int? offset = default, int? limit = default, Guid? setId = default, string itemType = default);
    /// <summary>
    /// REST: Sends &#x60;Send a copy of library by email&#x60; command for a SharePoint library.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">Send as message options.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <returns></returns>
    void SharePointLibrarySendLibraryAction(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Sends &#x60;Send a copy of library by email&#x60; command for a SharePoint library.  
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">Send as message options.</param>
    /// <param name="restoreSessionId">REST: Unique identifier of the restore session. This identifier is returned in response to successful [restore session creation request](#operation/RestoreSessionStartRestore).</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <returns>ApiResponse of Object(void)</returns>
    Client.ApiResponse<object> SharePointLibrarySendLibraryActionWithHttpInfo(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string libraryId);
    /// <summary>
    /// REST: Gets a page of SharePoint libraries asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <returns>Task of PageOfRESTSharePointLibrary</returns>
    Task<PageOfRESTSharePointLibrary> SharePointLibraryGetAsync(Guid? restoreSessionId, string siteId, int? offset = default, int? limit = default);

    /// <summary>
    /// REST: Gets a page of SharePoint libraries asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <returns>Task of ApiResponse (PageOfRESTSharePointLibrary)</returns>
    Task<Client.ApiResponse<PageOfRESTSharePointLibrary>> SharePointLibraryGetAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, int? offset = default, int? limit = default);
    /// <summary>
    /// REST: Gets a SharePoint library by its unique identifier asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <returns>Task of RESTSharePointLibrary</returns>
    Task<RESTSharePointLibrary> SharePointLibraryGetByIdAsync(Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Gets a SharePoint library by its unique identifier asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <returns>Task of ApiResponse (RESTSharePointLibrary)</returns>
    Task<Client.ApiResponse<RESTSharePointLibrary>> SharePointLibraryGetByIdAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string libraryId);
    /// <summary>
    /// REST: Sends &#x60;Restore library&#x60; command for a SharePoint library asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">List restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>Task of RESTListRestoreStatistics</returns>
    Task<RESTListRestoreStatistics> SharePointLibraryRestoreLibraryActionAsync(RESTRestoreListConfig body, Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Sends &#x60;Restore library&#x60; command for a SharePoint library asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">List restore configuration.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>Task of ApiResponse (RESTListRestoreStatistics)</returns>
    Task<Client.ApiResponse<RESTListRestoreStatistics>> SharePointLibraryRestoreLibraryActionAsyncWithHttpInfo(RESTRestoreListConfig body, Guid? restoreSessionId, string siteId, string libraryId);
    /// <summary>
    /// REST: Sends &#x60;Restore library&#x60; command for a SharePoint library to a different site asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">List restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>Task of RESTListRestoreStatistics</returns>
    Task<RESTListRestoreStatistics> SharePointLibraryRestoreLibraryActionToAsync(RESTRestoreToListConfig body, Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Sends &#x60;Restore library&#x60; command for a SharePoint library to a different site asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">List restore configuration, containing connection settings to the destination site.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>Task of ApiResponse (RESTListRestoreStatistics)</returns>
    Task<Client.ApiResponse<RESTListRestoreStatistics>> SharePointLibraryRestoreLibraryActionToAsyncWithHttpInfo(RESTRestoreToListConfig body, Guid? restoreSessionId, string siteId, string libraryId);
    /// <summary>
    /// REST: Sends &#x60;Save library&#x60; command for a SharePoint library asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>Task of Object</returns>
    Task<object> SharePointLibrarySaveLibraryActionAsync(Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Sends &#x60;Save library&#x60; command for a SharePoint library asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifer.</param>
    /// <returns>Task of ApiResponse (Object)</returns>
    Task<Client.ApiResponse<object>> SharePointLibrarySaveLibraryActionAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string libraryId);
    /// <summary>
    /// REST: Sends &#x60;Search library by options&#x60; command for a SharePoint library asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">Search options.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <param name="setId">A set containing information about removed items. (optional)</param>
    /// <param name="itemType">REST: Types of objects to be retrieved. (optional)</param>
    /// <returns>Task of PageOfRESTItemComposed</returns>
    Task<PageOfRESTItemComposed> SharePointLibrarySearchLibraryByOptionsAsync(RESTVESPSearchOptions body, Guid? restoreSessionId, string siteId, string libraryId, int? offset = default, int? limit = default, Guid? setId = default, string itemType = default);

    /// <summary>
    /// REST: Sends &#x60;Search library by options&#x60; command for a SharePoint library asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">Search options.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <param name="offset">Start page offset. (optional, default to 0)</param>
    /// <param name="limit">Page size limit. (optional, default to 0)</param>
    /// <param name="setId">A set containing information about removed items. (optional)</param>
    /// <param name="itemType">REST: Types of objects to be retrieved. (optional)</param>
    /// <returns>Task of ApiResponse (PageOfRESTItemComposed)</returns>
    Task<Client.ApiResponse<PageOfRESTItemComposed>> SharePointLibrarySearchLibraryByOptionsAsyncWithHttpInfo(RESTVESPSearchOptions body, Guid? restoreSessionId, string siteId, string libraryId, int? offset = default, int? limit = default, Guid? setId = default, string itemType = default);
    /// <summary>
    /// REST: Sends &#x60;Send a copy of library by email&#x60; command for a SharePoint library asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">Send as message options.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <returns>Task of void</returns>
    Task SharePointLibrarySendLibraryActionAsync(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string libraryId);

    /// <summary>
    /// REST: Sends &#x60;Send a copy of library by email&#x60; command for a SharePoint library asynchronously.
    /// </summary>
    /// <exception cref="Client.ApiException">Thrown when fails to make API call.</exception>
    /// <param name="body">Send as message options.</param>
    /// <param name="restoreSessionId">Unique identifier of the restore session.</param>
    /// <param name="siteId">KeyFormat: base64.  Format: uuid.</param>
    /// <param name="libraryId">SharePoint library identifier.</param>
    /// <returns>Task of ApiResponse</returns>
    Task<Client.ApiResponse<object>> SharePointLibrarySendLibraryActionAsyncWithHttpInfo(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string libraryId);
}
}
