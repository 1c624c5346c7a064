/*
 * Reads organization data held in a backup repository, either as a page of entries or as a single
 * entry. Both operations come in synchronous, WithHttpInfo, async and async WithHttpInfo forms,
 * and each one names the repository with a nullable Guid.
 */
using System;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IBackupOrganizationDataApi : IApiAccessor
    {

        /// <summary>
        /// limit and offset are optional and default to null, and the result is a page type rather
        /// than a list.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupOrganizationData BackupOrganizationDataGetOrganizationData(Guid? repositoryId, int? limit = null, int? offset = null);

        ApiResponse<PageOfRESTBackupOrganizationData> BackupOrganizationDataGetOrganizationDataWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

        /// <summary>
        /// Here organizationId is a string, whereas BackupRepositoryExplore takes organizationId as
        /// a Guid?, so the compiler will not let one be passed where the other is expected.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupOrganizationData BackupOrganizationDataGetSingleOrganizationData(Guid? repositoryId, string organizationId);

        ApiResponse<RESTBackupOrganizationData> BackupOrganizationDataGetSingleOrganizationDataWithHttpInfo(Guid? repositoryId, string organizationId);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTBackupOrganizationData> BackupOrganizationDataGetOrganizationDataAsync(Guid? repositoryId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<ApiResponse<PageOfRESTBackupOrganizationData>> BackupOrganizationDataGetOrganizationDataAsyncWithHttpInfo(Guid? repositoryId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupOrganizationData> BackupOrganizationDataGetSingleOrganizationDataAsync(Guid? repositoryId, string organizationId);

        System.Threading.Tasks.Task<ApiResponse<RESTBackupOrganizationData>> BackupOrganizationDataGetSingleOrganizationDataAsyncWithHttpInfo(Guid? repositoryId, string organizationId);

    }
}
