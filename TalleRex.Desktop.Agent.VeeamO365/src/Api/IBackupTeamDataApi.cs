/*
 * Reads team data stored in a backup repository, either one entry chosen by teamId or a page of
 * entries. Each operation has synchronous, WithHttpInfo, async and async WithHttpInfo forms that
 * share the same parameters.
 */
using System;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IBackupTeamDataApi : IApiAccessor
    {

        /// <summary>
        /// teamId is passed as a string, while repositoryId is a nullable Guid that always comes
        /// first.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupTeamData BackupTeamDataGetTeamData(Guid? repositoryId, string teamId);

        ApiResponse<RESTBackupTeamData> BackupTeamDataGetTeamDataWithHttpInfo(Guid? repositoryId, string teamId);

        /// <summary>
        /// The listing accepts optional limit and offset, both null by default, and returns a page
        /// type instead of a list.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupTeamData BackupTeamDataGetTeamsData(Guid? repositoryId, int? limit = null, int? offset = null);

        ApiResponse<PageOfRESTBackupTeamData> BackupTeamDataGetTeamsDataWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupTeamData> BackupTeamDataGetTeamDataAsync(Guid? repositoryId, string teamId);

        System.Threading.Tasks.Task<ApiResponse<RESTBackupTeamData>> BackupTeamDataGetTeamDataAsyncWithHttpInfo(Guid? repositoryId, string teamId);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupTeamData> BackupTeamDataGetTeamsDataAsync(Guid? repositoryId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<ApiResponse<PageOfRESTBackupTeamData>> BackupTeamDataGetTeamsDataAsyncWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

    }
}
