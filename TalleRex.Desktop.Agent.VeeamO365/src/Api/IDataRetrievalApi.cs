using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IDataRetrievalApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Create a data retrieval
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="body">Use this parameter to provide general settings for the data retrieval.</param>
        /// <returns>RESTDataRetrievalComposed</returns>
        RESTDataRetrievalComposed DataRetrievalCreate(RESTDataRetrievalFromClient body);

        /// <summary>
        /// Create a data retrieval
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="body">Use this parameter to provide general settings for the data retrieval.</param>
        /// <returns>ApiResponse of RESTDataRetrievalComposed</returns>
        ApiResponse<RESTDataRetrievalComposed> DataRetrievalCreateWithHttpInfo(RESTDataRetrievalFromClient body);
        /// <summary>
        /// Delete a data retrieval
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns></returns>
        void DataRetrievalDeleteDataRetrieval(System.Guid? dataRetrievalId);

        /// <summary>
        /// Delete a data retrieval
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> DataRetrievalDeleteDataRetrievalWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Explore data in the latest restore window
        /// </summary>
        /// <remarks>
        /// Explore the latest data available for the restore window in the Microsoft 365 organization. Before the explore operation is performed, Veeam Backup for Microsoft 365 must refresh data in the backup repository and in the production environment, and data in the Microsoft 365 organization must be obtained.
        /// </remarks>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>RESTRestoreSession</returns>
        RESTRestoreSession DataRetrievalExploreAction(System.Guid? dataRetrievalId);

        /// <summary>
        /// Explore data in the latest restore window
        /// </summary>
        /// <remarks>
        /// Explore the latest data available for the restore window in the Microsoft 365 organization. Before the explore operation is performed, Veeam Backup for Microsoft 365 must refresh data in the backup repository and in the production environment, and data in the Microsoft 365 organization must be obtained.
        /// </remarks>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>ApiResponse of RESTRestoreSession</returns>
        ApiResponse<RESTRestoreSession> DataRetrievalExploreActionWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get a data retrieval
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>RESTDataRetrievalComposed</returns>
        RESTDataRetrievalComposed DataRetrievalGetDataRetrieval(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get a data retrieval
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>ApiResponse of RESTDataRetrievalComposed</returns>
        ApiResponse<RESTDataRetrievalComposed> DataRetrievalGetDataRetrievalWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get created data retrievals
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="organizationId">Use this parameter to get data retrievals for data from a particular Microsoft 365 organization. (optional)</param>
        /// <param name="repositoryId">Use this parameter to get data retrievals for data from a particular backup repository. (optional)</param>
        /// <param name="dataState">Use this parameter to filter the results in accordance with the data availability. You can specify one of the following values / any combination of the following values: * &#x60;OnlineData&#x60; * &#x60;ArchiveData&#x60; * &#x60;OnlyOrphanedData&#x60;(default: [&#x60;OnlineData&#x60;, &#x60;ArchiveData&#x60;]) (optional)</param>
        /// <returns>List&lt;RESTDataRetrievalComposed&gt;</returns>
        System.Collections.Generic.List<RESTDataRetrievalComposed> DataRetrievalGetDataRetrievals(System.Guid? organizationId = null, System.Guid? repositoryId = null, string dataState = null);

        /// <summary>
        /// Get created data retrievals
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="organizationId">Use this parameter to get data retrievals for data from a particular Microsoft 365 organization. (optional)</param>
        /// <param name="repositoryId">Use this parameter to get data retrievals for data from a particular backup repository. (optional)</param>
        /// <param name="dataState">Use this parameter to filter the results in accordance with the data availability. You can specify one of the following values / any combination of the following values: * &#x60;OnlineData&#x60; * &#x60;ArchiveData&#x60; * &#x60;OnlyOrphanedData&#x60;(default: [&#x60;OnlineData&#x60;, &#x60;ArchiveData&#x60;]) (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTDataRetrievalComposed&gt;</returns>
        ApiResponse<System.Collections.Generic.List<RESTDataRetrievalComposed>> DataRetrievalGetDataRetrievalsWithHttpInfo(System.Guid? organizationId = null, System.Guid? repositoryId = null, string dataState = null);
        /// <summary>
        /// Get data retrieval Exchange Online organizations
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>List&lt;RESTDataRetrievalMailbox&gt;</returns>
        System.Collections.Generic.List<RESTDataRetrievalMailbox> DataRetrievalGetMailboxes(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get data retrieval Exchange Online organizations
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>ApiResponse of List&lt;RESTDataRetrievalMailbox&gt;</returns>
        ApiResponse<System.Collections.Generic.List<RESTDataRetrievalMailbox>> DataRetrievalGetMailboxesWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get data retrieval OneDrives
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>List&lt;RESTDataRetrievalOneDrive&gt;</returns>
        System.Collections.Generic.List<RESTDataRetrievalOneDrive> DataRetrievalGetOneDrives(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get data retrieval OneDrives
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>ApiResponse of List&lt;RESTDataRetrievalOneDrive&gt;</returns>
        ApiResponse<System.Collections.Generic.List<RESTDataRetrievalOneDrive>> DataRetrievalGetOneDrivesWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get data retrieval SharePoint organizations
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>List&lt;RESTDataRetrievalTeam&gt;</returns>
        System.Collections.Generic.List<RESTDataRetrievalTeam> DataRetrievalGetTeams(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get data retrieval SharePoint organizations
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>ApiResponse of List&lt;RESTDataRetrievalTeam&gt;</returns>
        ApiResponse<System.Collections.Generic.List<RESTDataRetrievalTeam>> DataRetrievalGetTeamsWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get data retrieval SharePoint Online sites
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>List&lt;RESTDataRetrievalWeb&gt;</returns>
        System.Collections.Generic.List<RESTDataRetrievalWeb> DataRetrievalGetWebs(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get data retrieval SharePoint Online sites
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>ApiResponse of List&lt;RESTDataRetrievalWeb&gt;</returns>
        ApiResponse<System.Collections.Generic.List<RESTDataRetrievalWeb>> DataRetrievalGetWebsWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Update a data retrieval
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="body">Use this parameter to provide general settings for the data retrieval.</param>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns></returns>
        void DataRetrievalUpdate(RESTDataRetrievalUpdateFromClient body, System.Guid? dataRetrievalId);

        /// <summary>
        /// Update a data retrieval
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="body">Use this parameter to provide general settings for the data retrieval.</param>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> DataRetrievalUpdateWithHttpInfo(RESTDataRetrievalUpdateFromClient body, System.Guid? dataRetrievalId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Create a data retrieval
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="body">Use this parameter to provide general settings for the data retrieval.</param>
        /// <returns>Task of RESTDataRetrievalComposed</returns>
        System.Threading.Tasks.Task<RESTDataRetrievalComposed> DataRetrievalCreateAsync(RESTDataRetrievalFromClient body);

        /// <summary>
        /// Create a data retrieval
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="body">Use this parameter to provide general settings for the data retrieval.</param>
        /// <returns>Task of ApiResponse (RESTDataRetrievalComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTDataRetrievalComposed>> DataRetrievalCreateAsyncWithHttpInfo(RESTDataRetrievalFromClient body);
        /// <summary>
        /// Delete a data retrieval
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task DataRetrievalDeleteDataRetrievalAsync(System.Guid? dataRetrievalId);

        /// <summary>
        /// Delete a data retrieval
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> DataRetrievalDeleteDataRetrievalAsyncWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Explore data in the latest restore window
        /// </summary>
        /// <remarks>
        /// Explore the latest data available for the restore window in the Microsoft 365 organization. Before the explore operation is performed, Veeam Backup for Microsoft 365 must refresh data in the backup repository and in the production environment, and data in the Microsoft 365 organization must be obtained.
        /// </remarks>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of RESTRestoreSession</returns>
        System.Threading.Tasks.Task<RESTRestoreSession> DataRetrievalExploreActionAsync(System.Guid? dataRetrievalId);

        /// <summary>
        /// Explore data in the latest restore window
        /// </summary>
        /// <remarks>
        /// Explore the latest data available for the restore window in the Microsoft 365 organization. Before the explore operation is performed, Veeam Backup for Microsoft 365 must refresh data in the backup repository and in the production environment, and data in the Microsoft 365 organization must be obtained.
        /// </remarks>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of ApiResponse (RESTRestoreSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestoreSession>> DataRetrievalExploreActionAsyncWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get a data retrieval
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of RESTDataRetrievalComposed</returns>
        System.Threading.Tasks.Task<RESTDataRetrievalComposed> DataRetrievalGetDataRetrievalAsync(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get a data retrieval
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of ApiResponse (RESTDataRetrievalComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTDataRetrievalComposed>> DataRetrievalGetDataRetrievalAsyncWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get created data retrievals
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="organizationId">Use this parameter to get data retrievals for data from a particular Microsoft 365 organization. (optional)</param>
        /// <param name="repositoryId">Use this parameter to get data retrievals for data from a particular backup repository. (optional)</param>
        /// <param name="dataState">Use this parameter to filter the results in accordance with the data availability. You can specify one of the following values / any combination of the following values: * &#x60;OnlineData&#x60; * &#x60;ArchiveData&#x60; * &#x60;OnlyOrphanedData&#x60;(default: [&#x60;OnlineData&#x60;, &#x60;ArchiveData&#x60;]) (optional)</param>
        /// <returns>Task of List&lt;RESTDataRetrievalComposed&gt;</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.List<RESTDataRetrievalComposed>> DataRetrievalGetDataRetrievalsAsync(System.Guid? organizationId = null, System.Guid? repositoryId = null, string dataState = null);

        /// <summary>
        /// Get created data retrievals
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="organizationId">Use this parameter to get data retrievals for data from a particular Microsoft 365 organization. (optional)</param>
        /// <param name="repositoryId">Use this parameter to get data retrievals for data from a particular backup repository. (optional)</param>
        /// <param name="dataState">Use this parameter to filter the results in accordance with the data availability. You can specify one of the following values / any combination of the following values: * &#x60;OnlineData&#x60; * &#x60;ArchiveData&#x60; * &#x60;OnlyOrphanedData&#x60;(default: [&#x60;OnlineData&#x60;, &#x60;ArchiveData&#x60;]) (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTDataRetrievalComposed&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<System.Collections.Generic.List<RESTDataRetrievalComposed>>> DataRetrievalGetDataRetrievalsAsyncWithHttpInfo(System.Guid? organizationId = null, System.Guid? repositoryId = null, string dataState = null);
        /// <summary>
        /// Get data retrieval Exchange Online organizations
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of List&lt;RESTDataRetrievalMailbox&gt;</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.List<RESTDataRetrievalMailbox>> DataRetrievalGetMailboxesAsync(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get data retrieval Exchange Online organizations
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of ApiResponse (List&lt;RESTDataRetrievalMailbox&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<System.Collections.Generic.List<RESTDataRetrievalMailbox>>> DataRetrievalGetMailboxesAsyncWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get data retrieval OneDrives
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of List&lt;RESTDataRetrievalOneDrive&gt;</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.List<RESTDataRetrievalOneDrive>> DataRetrievalGetOneDrivesAsync(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get data retrieval OneDrives
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of ApiResponse (List&lt;RESTDataRetrievalOneDrive&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<System.Collections.Generic.List<RESTDataRetrievalOneDrive>>> DataRetrievalGetOneDrivesAsyncWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get data retrieval SharePoint organizations
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of List&lt;RESTDataRetrievalTeam&gt;</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.List<RESTDataRetrievalTeam>> DataRetrievalGetTeamsAsync(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get data retrieval SharePoint organizations
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of ApiResponse (List&lt;RESTDataRetrievalTeam&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<System.Collections.Generic.List<RESTDataRetrievalTeam>>> DataRetrievalGetTeamsAsyncWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Get data retrieval SharePoint Online sites
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of List&lt;RESTDataRetrievalWeb&gt;</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.List<RESTDataRetrievalWeb>> DataRetrievalGetWebsAsync(System.Guid? dataRetrievalId);

        /// <summary>
        /// Get data retrieval SharePoint Online sites
        /// </summary>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of ApiResponse (List&lt;RESTDataRetrievalWeb&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<System.Collections.Generic.List<RESTDataRetrievalWeb>>> DataRetrievalGetWebsAsyncWithHttpInfo(System.Guid? dataRetrievalId);
        /// <summary>
        /// Update a data retrieval
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="body">Use this parameter to provide general settings for the data retrieval.</param>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task DataRetrievalUpdateAsync(RESTDataRetrievalUpdateFromClient body, System.Guid? dataRetrievalId);

        /// <summary>
        /// Update a data retrieval
        /// </summary>
        /// <remarks>
        /// You can specify either the organizationId or repositoryId parameters. If both parameters are specified, they must have the same values.
        /// </remarks>
        /// <param name="body">Use this parameter to provide general settings for the data retrieval.</param>
        /// <param name="dataRetrievalId">Use this parameter to identify the data retrieval.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> DataRetrievalUpdateAsyncWithHttpInfo(RESTDataRetrievalUpdateFromClient body, System.Guid? dataRetrievalId);
        #endregion Asynchronous Operations
    }
}
