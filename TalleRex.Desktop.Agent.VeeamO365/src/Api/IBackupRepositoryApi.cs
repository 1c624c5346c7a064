/*
 * Manages backup repositories: add, look up, list, report storage usage, update, remove, start
 * synchronization, and explore an organization's data to obtain a restore session. Each operation
 * exists as a synchronous call, as a WithHttpInfo call that wraps its result in ApiResponse, and
 * as async counterparts of both, with the same parameters in every form.
 * RESTBackupRepositoryFromClient is the request body for both add and update, while the read calls
 * return RESTBackupRepository, so the type sent differs from the type received.
 */
using System;
using System.Collections.Generic;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IBackupRepositoryApi : IApiAccessor
    {

        /// <summary>
        /// Only the body is passed and no repository id is supplied, unlike update, which takes the
        /// same body type plus repositoryId.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepository BackupRepositoryAdd(TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepositoryFromClient body);

        ApiResponse<RESTBackupRepository> BackupRepositoryAddWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepositoryFromClient body);

        /// <summary>
        /// Explore needs an organization id and a repository id, both nullable Guids, plus an
        /// options body. It is the only operation in this document that returns RESTRestoreSession,
        /// and every IBackupOrganizationApi method takes a restoreSessionId.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.RESTRestoreSession BackupRepositoryExplore(TalleRex.Desktop.Agent.VeeamO365.Model.RESTExploreOptions body, Guid? organizationId, Guid? repositoryId);

        ApiResponse<RESTRestoreSession> BackupRepositoryExploreWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTExploreOptions body, Guid? organizationId, Guid? repositoryId);

        /// <summary>
        /// This returns a plain List rather than a page, and both filters default to null, so
        /// BackupRepositoryGetRepositories() with no arguments is a valid call. Because longTerm is
        /// a nullable bool, it has three states: true, false or omitted.
        /// </summary>
        List<RESTBackupRepository> BackupRepositoryGetRepositories(Guid? proxyId = null, bool? longTerm = null);

        ApiResponse<List<RESTBackupRepository>> BackupRepositoryGetRepositoriesWithHttpInfo(Guid? proxyId = null, bool? longTerm = null);

        TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepository BackupRepositoryGetRepositoriesById(Guid? repositoryId);

        ApiResponse<RESTBackupRepository> BackupRepositoryGetRepositoriesByIdWithHttpInfo(Guid? repositoryId);

        /// <summary>
        /// The storage usage listing takes the optional limit and offset, unlike the repository
        /// listing above.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupRepositoryStorageUsageInfo BackupRepositoryGetRepositoryStorageUsage(Guid? repositoryId, int? limit = null, int? offset = null);

        ApiResponse<PageOfRESTBackupRepositoryStorageUsageInfo> BackupRepositoryGetRepositoryStorageUsageWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

        /// <summary>
        /// The plain remove call returns nothing, while the WithHttpInfo form returns
        /// ApiResponse&lt;Object&gt;, so callers can still receive the wrapper.
        /// </summary>
        void BackupRepositoryRemove(Guid? repositoryId);

        ApiResponse<Object> BackupRepositoryRemoveWithHttpInfo(Guid? repositoryId);

        /// <summary>
        /// Starting synchronization returns a RESTRepositorySynchronizeSession, which is a
        /// different session type from the restore session that explore returns.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.RESTRepositorySynchronizeSession BackupRepositoryStartSynchronizeAction(Guid? repositoryId);

        ApiResponse<RESTRepositorySynchronizeSession> BackupRepositoryStartSynchronizeActionWithHttpInfo(Guid? repositoryId);

        /// <summary>
        /// The body comes before repositoryId here, the same order that explore and the
        /// restore-session calls use.
        /// </summary>
        void BackupRepositoryUpdateRepository(TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepositoryFromClient body, Guid? repositoryId);

        ApiResponse<Object> BackupRepositoryUpdateRepositoryWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepositoryFromClient body, Guid? repositoryId);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepository> BackupRepositoryAddAsync(TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepositoryFromClient body);

        System.Threading.Tasks.Task<ApiResponse<RESTBackupRepository>> BackupRepositoryAddAsyncWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepositoryFromClient body);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.RESTRestoreSession> BackupRepositoryExploreAsync(TalleRex.Desktop.Agent.VeeamO365.Model.RESTExploreOptions body, Guid? organizationId, Guid? repositoryId);

        System.Threading.Tasks.Task<ApiResponse<RESTRestoreSession>> BackupRepositoryExploreAsyncWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTExploreOptions body, Guid? organizationId, Guid? repositoryId);

        System.Threading.Tasks.Task<List<TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepository>> BackupRepositoryGetRepositoriesAsync(Guid? proxyId = null, bool? longTerm = null);

        System.Threading.Tasks.Task<ApiResponse<List<RESTBackupRepository>>> BackupRepositoryGetRepositoriesAsyncWithHttpInfo(Guid? proxyId = null, bool? longTerm = null);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepository> BackupRepositoryGetRepositoriesByIdAsync(Guid? repositoryId);

        System.Threading.Tasks.Task<ApiResponse<RESTBackupRepository>> BackupRepositoryGetRepositoriesByIdAsyncWithHttpInfo(Guid? repositoryId);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupRepositoryStorageUsageInfo> BackupRepositoryGetRepositoryStorageUsageAsync(Guid? repositoryId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<ApiResponse<PageOfRESTBackupRepositoryStorageUsageInfo>> BackupRepositoryGetRepositoryStorageUsageAsyncWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

        /// <summary>
        /// Void operations become a non-generic Task in their async form, while their WithHttpInfo
        /// versions return Task&lt;ApiResponse&lt;Object&gt;&gt;.
        /// </summary>
        System.Threading.Tasks.Task BackupRepositoryRemoveAsync(Guid? repositoryId);

        System.Threading.Tasks.Task<ApiResponse<Object>> BackupRepositoryRemoveAsyncWithHttpInfo(Guid? repositoryId);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.RESTRepositorySynchronizeSession> BackupRepositoryStartSynchronizeActionAsync(Guid? repositoryId);

        System.Threading.Tasks.Task<ApiResponse<RESTRepositorySynchronizeSession>> BackupRepositoryStartSynchronizeActionAsyncWithHttpInfo(Guid? repositoryId);

        System.Threading.Tasks.Task BackupRepositoryUpdateRepositoryAsync(TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepositoryFromClient body, Guid? repositoryId);

        System.Threading.Tasks.Task<ApiResponse<Object>> BackupRepositoryUpdateRepositoryAsyncWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupRepositoryFromClient body, Guid? repositoryId);

    }
}
