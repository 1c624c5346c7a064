/*
 * Declares access to the OneDrives of one user in an organization: a paged listing and a single
 * fetch, both keyed first by organizationId and userId. Each comes in synchronous and Task forms,
 * plain or wrapped in an ApiResponse.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationUserOneDriveApi : IApiAccessor
    {
        /// <summary>
        /// Three identifiers narrow the lookup in order: the organization Guid, then the user
        /// string, then the OneDrive string; the last two share a type, so swapping them still
        /// compiles.
        /// </summary>
        RESTOneDrive OrganizationUserOneDriveGetOne(Guid? organizationId, string userId, string onedriveId);
        ApiResponse<RESTOneDrive> OrganizationUserOneDriveGetOneWithHttpInfo(Guid? organizationId, string userId, string onedriveId);
        /// <summary>
        /// Paging uses optional limit and offset plus an optional setId, and all three default to
        /// null.
        /// </summary>
        PageOfRESTOneDrive OrganizationUserOneDriveGetPage(Guid? organizationId, string userId, int? limit = null, int? offset = null, Guid? setId = null);
        ApiResponse<PageOfRESTOneDrive> OrganizationUserOneDriveGetPageWithHttpInfo(Guid? organizationId, string userId, int? limit = null, int? offset = null, Guid? setId = null);
        System.Threading.Tasks.Task<RESTOneDrive> OrganizationUserOneDriveGetOneAsync(Guid? organizationId, string userId, string onedriveId);
        System.Threading.Tasks.Task<ApiResponse<RESTOneDrive>> OrganizationUserOneDriveGetOneAsyncWithHttpInfo(Guid? organizationId, string userId, string onedriveId);
        System.Threading.Tasks.Task<PageOfRESTOneDrive> OrganizationUserOneDriveGetPageAsync(Guid? organizationId, string userId, int? limit = null, int? offset = null, Guid? setId = null);
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTOneDrive>> OrganizationUserOneDriveGetPageAsyncWithHttpInfo(Guid? organizationId, string userId, int? limit = null, int? offset = null, Guid? setId = null);
    }
}
