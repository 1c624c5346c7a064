/*
 * Reads site data stored in a backup repository, either one entry looked up by siteId or a page of
 * entries. Both operations come in synchronous, WithHttpInfo, async and async WithHttpInfo forms
 * with the same parameters.
 */
using System;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IBackupSiteDataApi : IApiAccessor
    {

        /// <summary>
        /// siteId is a string while repositoryId is a nullable Guid, so the two identifiers use
        /// different types, and the repository is always the first argument.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupSiteData BackupSiteDataGetSiteData(Guid? repositoryId, string siteId);

        ApiResponse<RESTBackupSiteData> BackupSiteDataGetSiteDataWithHttpInfo(Guid? repositoryId, string siteId);

        /// <summary>
        /// limit and offset default to null and may be omitted, and the result is a page type
        /// rather than a list.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupSiteData BackupSiteDataGetSitesData(Guid? repositoryId, int? limit = null, int? offset = null);

        ApiResponse<PageOfRESTBackupSiteData> BackupSiteDataGetSitesDataWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupSiteData> BackupSiteDataGetSiteDataAsync(Guid? repositoryId, string siteId);

        System.Threading.Tasks.Task<ApiResponse<RESTBackupSiteData>> BackupSiteDataGetSiteDataAsyncWithHttpInfo(Guid? repositoryId, string siteId);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupSiteData> BackupSiteDataGetSitesDataAsync(Guid? repositoryId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<ApiResponse<PageOfRESTBackupSiteData>> BackupSiteDataGetSitesDataAsyncWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

    }
}
