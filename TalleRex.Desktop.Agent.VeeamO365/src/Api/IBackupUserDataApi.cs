/*
 * Reads user data stored in a backup repository, either a single entry selected by userId or a
 * page of entries. Every operation is offered in synchronous, WithHttpInfo, async and async
 * WithHttpInfo forms with the same parameters.
 */
using System;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IBackupUserDataApi : IApiAccessor
    {

        /// <summary>
        /// userId is a string, unlike repositoryId, which is a nullable Guid placed first.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupUserData BackupUserDataGetUserData(Guid? repositoryId, string userId);

        ApiResponse<RESTBackupUserData> BackupUserDataGetUserDataWithHttpInfo(Guid? repositoryId, string userId);

        /// <summary>
        /// limit and offset are optional and default to null, so callers can pass only the
        /// repository, and the result comes back as a page type.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupUserData BackupUserDataGetUsersData(Guid? repositoryId, int? limit = null, int? offset = null);

        ApiResponse<PageOfRESTBackupUserData> BackupUserDataGetUsersDataWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupUserData> BackupUserDataGetUserDataAsync(Guid? repositoryId, string userId);

        System.Threading.Tasks.Task<ApiResponse<RESTBackupUserData>> BackupUserDataGetUserDataAsyncWithHttpInfo(Guid? repositoryId, string userId);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupUserData> BackupUserDataGetUsersDataAsync(Guid? repositoryId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<ApiResponse<PageOfRESTBackupUserData>> BackupUserDataGetUsersDataAsyncWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

    }
}
