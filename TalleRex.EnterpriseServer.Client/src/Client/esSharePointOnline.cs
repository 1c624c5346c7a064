/*
 * Exposes the enterprise server's SharePoint Online operations to client code as ordinary method
 * calls. These cover site collections, document libraries, list permissions, storage quotas and
 * OneDrive shortcuts. Each operation comes as a blocking method and an awaitable twin. Both build
 * the same endpoint URI under "esSharePointOnline/" through EnviromentHelper.GetUri, post their
 * arguments with the inherited SendPostRequestAsync, and turn an unsuccessful result into the
 * exception from GetException. Operations with a single integer post that integer as the body; the
 * rest bundle their arguments into an anonymous object. The blocking forms hand the awaitable call
 * to AsyncHelpers.RunSync and hold the calling thread until it finishes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using TalleRex.EnterpriseServer.Base.SharePointOnline;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.Common;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.SharePointOnlineServices;
using TalleRex.Providers.Base;
using TalleRex.Base.BaseProxy.Base;
using System.Net.Http;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.BaseProxy.Base.Models;


namespace TalleRex.EnterpriseServer.Client
{
    public partial class esSharePointOnline : ServiceProxy
    {

        /// <summary>
        /// Blocking form: RunSync runs the same post the async overload sends, so both forms reach
        /// one endpoint with one payload. The item id is posted as the bare body, not wrapped in an
        /// object with a named member.
        /// </summary>
        public bool CheckAccessToDefaultSite(int itemId)
        {
            // The text after "esSharePointOnline/" is the only thing that picks the endpoint. Each
            // pair of methods repeats the same string, so a change to one path must be made in
            // both the blocking and the awaitable form.
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esSharePointOnline/CheckAccessToDefaultSite"), itemId));
            // A failed request never yields a default value here. The exception from GetException
            // is thrown, so a caller either gets Data from a successful response or an exception,
            // never both.
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of CheckAccessToDefaultSite. Because the check and throw follow the await
        /// inside an async method, the exception is stored in the returned task and surfaces when
        /// the caller awaits it, not when the method is called.
        /// </summary>
        public async Task<bool> CheckAccessToDefaultSiteAsync(int itemId)
        {
            var resultRequest = await this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esSharePointOnline/CheckAccessToDefaultSite"), itemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Posts packageId, organizationId and dataQueryOptions together as one anonymous object.
        /// This method neither reads nor alters dataQueryOptions, so which rows land on the
        /// returned page rests wholly on what comes back in Data.
        /// </summary>
        public SharePointOnlineSiteCollectionListPaged GetSharePointOnlineSiteCollectionsPaged(int packageId, int organizationId, DataQueryOptions dataQueryOptions)
        {
            // The anonymous object's member names are what SendPostRequestAsync is given. Renaming
            // one, for example packageId to id, changes the object handed over even though the C#
            // parameter stays the same.
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SharePointOnlineSiteCollectionListPaged, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOnlineSiteCollectionsPaged"), new { packageId = packageId, organizationId = organizationId, dataQueryOptions = dataQueryOptions }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetSharePointOnlineSiteCollectionsPaged, with the same three-member
        /// body and the same throw on failure.
        /// </summary>
        public async Task<SharePointOnlineSiteCollectionListPaged> GetSharePointOnlineSiteCollectionsPagedAsync(int packageId, int organizationId, DataQueryOptions dataQueryOptions)
        {
            var resultRequest = await this.SendPostRequestAsync<SharePointOnlineSiteCollectionListPaged, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOnlineSiteCollectionsPaged"), new { packageId = packageId, organizationId = organizationId, dataQueryOptions = dataQueryOptions });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Fetches one site collection by the pair itemId and siteId. Both always travel in the
        /// same body, so there is no way from here to look one up by siteId alone.
        /// </summary>
        public SharePointOnlineSiteCollection GetSharePointOnlineSiteCollection(int itemId, int siteId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SharePointOnlineSiteCollection, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOnlineSiteCollection"), new { itemId = itemId, siteId = siteId }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetSharePointOnlineSiteCollection. A failure is rethrown from the
        /// awaited task with the exception GetException returns.
        /// </summary>
        public async Task<SharePointOnlineSiteCollection> GetSharePointOnlineSiteCollectionAsync(int itemId, int siteId)
        {
            var resultRequest = await this.SendPostRequestAsync<SharePointOnlineSiteCollection, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOnlineSiteCollection"), new { itemId = itemId, siteId = siteId });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Unlike the library and permission methods below, which take siteUrl as a string, this
        /// one takes a Uri. It places the Uri object itself in the body, so how that value is
        /// written out is left to SendPostRequestAsync.
        /// </summary>
        public string GetSiteOwnerTitle(int itemId, Uri siteUrl)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSiteOwnerTitle"), new { itemId = itemId, siteUrl = siteUrl }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetSiteOwnerTitle, posting the same itemId and Uri pair.
        /// </summary>
        public async Task<string> GetSiteOwnerTitleAsync(int itemId, Uri siteUrl)
        {
            var resultRequest = await this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSiteOwnerTitle"), new { itemId = itemId, siteUrl = siteUrl });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Sends the whole siteProps object along with itemId and returns the int found in Data.
        /// This method gives that number no meaning of its own; callers must read it by the
        /// server's convention.
        /// </summary>
        public int AddSharePointOnlineSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esSharePointOnline/AddSharePointOnlineSiteCollection"), new { itemId = itemId, siteProps = siteProps }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of AddSharePointOnlineSiteCollection; the int in Data is returned
        /// unchanged once IsSuccess is true.
        /// </summary>
        public async Task<int> AddSharePointOnlineSiteCollectionAsync(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            var resultRequest = await this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esSharePointOnline/AddSharePointOnlineSiteCollection"), new { itemId = itemId, siteProps = siteProps });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Removal takes a full SharePointOnlineSiteCollection rather than an id, so the caller
        /// must have the site object at hand. Usually that comes from one of the Get methods above.
        /// </summary>
        public int RemoveSharePointOnlineSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esSharePointOnline/RemoveSharePointOnlineSiteCollection"), new { itemId = itemId, siteProps = siteProps }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of RemoveSharePointOnlineSiteCollection, with the same itemId and
        /// siteProps body.
        /// </summary>
        public async Task<int> RemoveSharePointOnlineSiteCollectionAsync(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            var resultRequest = await this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esSharePointOnline/RemoveSharePointOnlineSiteCollection"), new { itemId = itemId, siteProps = siteProps });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Posts the bare item id and returns the SpoUser array from Data as it comes. No copy or
        /// filtering is done here.
        /// </summary>
        public SpoUser[] GetCompanyAdministrators(int itemId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SpoUser[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetCompanyAdministrators"), itemId));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetCompanyAdministrators.
        /// </summary>
        public async Task<SpoUser[]> GetCompanyAdministratorsAsync(int itemId)
        {
            var resultRequest = await this.SendPostRequestAsync<SpoUser[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetCompanyAdministrators"), itemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Returns the int array in Data unchanged; this method attaches no meaning to the
        /// individual values.
        /// </summary>
        public int[] GetSharePointOnlineSupportedLanguages(int itemId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOnlineSupportedLanguages"), itemId));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetSharePointOnlineSupportedLanguages.
        /// </summary>
        public async Task<int[]> GetSharePointOnlineSupportedLanguagesAsync(int itemId)
        {
            var resultRequest = await this.SendPostRequestAsync<int[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOnlineSupportedLanguages"), itemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// The withDetails flag is forwarded as given; this method shapes the request the same way
        /// whether it is true or false. Any difference in the returned array comes from the
        /// response.
        /// </summary>
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(int itemId, bool withDetails)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SharePointOnlineSiteCollection[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetAllSharePointOnlineSiteCollections"), new { itemId = itemId, withDetails = withDetails }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetAllSharePointOnlineSiteCollections, forwarding itemId and
        /// withDetails in one object.
        /// </summary>
        public async Task<SharePointOnlineSiteCollection[]> GetAllSharePointOnlineSiteCollectionsAsync(int itemId, bool withDetails)
        {
            var resultRequest = await this.SendPostRequestAsync<SharePointOnlineSiteCollection[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetAllSharePointOnlineSiteCollections"), new { itemId = itemId, withDetails = withDetails });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Takes only the item id, posted as the bare body. GetSiteDocumentsLibraries below narrows
        /// the same result type to one site by URL and title.
        /// </summary>
        public SiteListOfSite[] GetAllDocumentsLibraries(int itemId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SiteListOfSite[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetAllDocumentsLibraries"), itemId));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetAllDocumentsLibraries.
        /// </summary>
        public async Task<SiteListOfSite[]> GetAllDocumentsLibrariesAsync(int itemId)
        {
            var resultRequest = await this.SendPostRequestAsync<SiteListOfSite[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetAllDocumentsLibraries"), itemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Sends siteUrl and siteTitle as plain strings beside itemId. Neither is checked or
        /// normalised here, so an empty string is posted as it is.
        /// </summary>
        public SiteListOfSite[] GetSiteDocumentsLibraries(int itemId, string siteUrl, string siteTitle)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SiteListOfSite[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSiteDocumentsLibraries"), new { itemId = itemId, siteUrl = siteUrl, siteTitle = siteTitle }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetSiteDocumentsLibraries.
        /// </summary>
        public async Task<SiteListOfSite[]> GetSiteDocumentsLibrariesAsync(int itemId, string siteUrl, string siteTitle)
        {
            var resultRequest = await this.SendPostRequestAsync<SiteListOfSite[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSiteDocumentsLibraries"), new { itemId = itemId, siteUrl = siteUrl, siteTitle = siteTitle });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// The method name and the path segment share the same spelling. Renaming the method does
        /// not change the endpoint, but editing the string does. maxStorage and warningStorage are
        /// posted as given, and no relation between them is checked here.
        /// </summary>
        public int SetSharePpointOnlineStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections)
        {
            // All four values travel in one object, including applyToSiteCollections. Setting the
            // tenant values and choosing whether to apply them to site collections are therefore
            // one request, not two.
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esSharePointOnline/SetSharePpointOnlineStorageSettings"), new { itemId = itemId, maxStorage = maxStorage, warningStorage = warningStorage, applyToSiteCollections = applyToSiteCollections }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of SetSharePpointOnlineStorageSettings; the int in Data is returned
        /// unchanged.
        /// </summary>
        public async Task<int> SetSharePpointOnlineStorageSettingsAsync(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections)
        {
            var resultRequest = await this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esSharePointOnline/SetSharePpointOnlineStorageSettings"), new { itemId = itemId, maxStorage = maxStorage, warningStorage = warningStorage, applyToSiteCollections = applyToSiteCollections });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Posts the bare item id and returns the result object from Data. A successful request
        /// returns that object as is, and any status it carries inside is left for the caller to
        /// read.
        /// </summary>
        public SharePointOnlineSiteDiskSpacesResultObject GetSharePointOnlineSitesDiskSpace(int itemId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SharePointOnlineSiteDiskSpacesResultObject, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOnlineSitesDiskSpace"), itemId));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetSharePointOnlineSitesDiskSpace.
        /// </summary>
        public async Task<SharePointOnlineSiteDiskSpacesResultObject> GetSharePointOnlineSitesDiskSpaceAsync(int itemId)
        {
            var resultRequest = await this.SendPostRequestAsync<SharePointOnlineSiteDiskSpacesResultObject, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOnlineSitesDiskSpace"), itemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Has no return value, so it calls the non-generic SendPostRequestAsync overload. Only
        /// IsSuccess is read from its result, and success ends the method with nothing handed back.
        /// </summary>
        public void UpdateQuotas(int itemId, int siteCollectionId, int maxStorage, int warningStorage)
        {
            // itemId and siteCollectionId both go in the body, so the caller must supply the pair
            // that identifies one site collection. A zero or negative id is not rejected here.
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/UpdateQuotas"), new { itemId = itemId, siteCollectionId = siteCollectionId, maxStorage = maxStorage, warningStorage = warningStorage }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// Awaitable twin of UpdateQuotas. The returned Task completes without a value once the
        /// request succeeds, or faults with the exception from GetException.
        /// </summary>
        public async Task UpdateQuotasAsync(int itemId, int siteCollectionId, int maxStorage, int warningStorage)
        {
            var resultRequest = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/UpdateQuotas"), new { itemId = itemId, siteCollectionId = siteCollectionId, maxStorage = maxStorage, warningStorage = warningStorage });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// Returns the double in Data as given; this method does no unit conversion or rounding.
        /// </summary>
        public double GetAvailableUsage(int itemId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<double, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetAvailableUsage"), itemId));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetAvailableUsage.
        /// </summary>
        public async Task<double> GetAvailableUsageAsync(int itemId)
        {
            var resultRequest = await this.SendPostRequestAsync<double, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetAvailableUsage"), itemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Like GetAvailableUsage, it posts the bare item id and returns a raw double. Comparing
        /// the two values is left to the caller, with no scaling applied in this class.
        /// </summary>
        public double GetTenantStorageQuota(int itemId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<double, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetTenantStorageQuota"), itemId));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetTenantStorageQuota.
        /// </summary>
        public async Task<double> GetTenantStorageQuotaAsync(int itemId)
        {
            var resultRequest = await this.SendPostRequestAsync<double, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetTenantStorageQuota"), itemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Posts itemId with siteUrl as a string and returns the SiteList array from Data
        /// unchanged.
        /// </summary>
        public SiteList[] GetSiteContexts(int itemId, string siteUrl)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SiteList[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSiteContexts"), new { itemId = itemId, siteUrl = siteUrl }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetSiteContexts.
        /// </summary>
        public async Task<SiteList[]> GetSiteContextsAsync(int itemId, string siteUrl)
        {
            var resultRequest = await this.SendPostRequestAsync<SiteList[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSiteContexts"), new { itemId = itemId, siteUrl = siteUrl });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Looks up a list name from the site URL and the list's Guid. The Guid is placed in the
        /// body as a Guid value, not as text.
        /// </summary>
        public string GetSiteListName(int itemId, string siteUrl, Guid id)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSiteListName"), new { itemId = itemId, siteUrl = siteUrl, id = id }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetSiteListName.
        /// </summary>
        public async Task<string> GetSiteListNameAsync(int itemId, string siteUrl, Guid id)
        {
            var resultRequest = await this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSiteListName"), new { itemId = itemId, siteUrl = siteUrl, id = id });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Identifies the list by listName. GetListUserPermissionsRecursive below identifies it by
        /// Guid instead, and that is the main difference in how the two requests are formed.
        /// </summary>
        public LibraryUserPermission[] GetListUserPermissions(int itemId, string siteUrl, string listName)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<LibraryUserPermission[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetListUserPermissions"), new { itemId = itemId, siteUrl = siteUrl, listName = listName }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetListUserPermissions.
        /// </summary>
        public async Task<LibraryUserPermission[]> GetListUserPermissionsAsync(int itemId, string siteUrl, string listName)
        {
            var resultRequest = await this.SendPostRequestAsync<LibraryUserPermission[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetListUserPermissions"), new { itemId = itemId, siteUrl = siteUrl, listName = listName });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Same result type as GetListUserPermissions, but the list is named by its Guid. The body
        /// member is called id, not listId as in later methods.
        /// </summary>
        public LibraryUserPermission[] GetListUserPermissionsRecursive(int itemId, string siteUrl, Guid id)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<LibraryUserPermission[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetListUserPermissionsRecursive"), new { itemId = itemId, siteUrl = siteUrl, id = id }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetListUserPermissionsRecursive.
        /// </summary>
        public async Task<LibraryUserPermission[]> GetListUserPermissionsRecursiveAsync(int itemId, string siteUrl, Guid id)
        {
            var resultRequest = await this.SendPostRequestAsync<LibraryUserPermission[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetListUserPermissionsRecursive"), new { itemId = itemId, siteUrl = siteUrl, id = id });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Takes orgItemId rather than itemId. The body is still the bare integer, so only the
        /// parameter name differs from the single-integer methods above.
        /// </summary>
        public ExchangeAccount[] GetO365AccountsForPermissions(int orgItemId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ExchangeAccount[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetO365AccountsForPermissions"), orgItemId));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetO365AccountsForPermissions.
        /// </summary>
        public async Task<ExchangeAccount[]> GetO365AccountsForPermissionsAsync(int orgItemId)
        {
            var resultRequest = await this.SendPostRequestAsync<ExchangeAccount[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetO365AccountsForPermissions"), orgItemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// The body carries five members, including the whole permissionLevels array. The body
        /// member names must stay in step with the parameter names shown.
        /// </summary>
        public LibraryUserPermission[] GetGroupMembersWithOverrides(int orgItemId, string siteUrl, Guid listId, string groupDisplayName, RoleDefinition[] permissionLevels)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<LibraryUserPermission[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetGroupMembersWithOverrides"), new { orgItemId = orgItemId, siteUrl = siteUrl, listId = listId, groupDisplayName = groupDisplayName, permissionLevels = permissionLevels }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetGroupMembersWithOverrides.
        /// </summary>
        public async Task<LibraryUserPermission[]> GetGroupMembersWithOverridesAsync(int orgItemId, string siteUrl, Guid listId, string groupDisplayName, RoleDefinition[] permissionLevels)
        {
            var resultRequest = await this.SendPostRequestAsync<LibraryUserPermission[], object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetGroupMembersWithOverrides"), new { orgItemId = orgItemId, siteUrl = siteUrl, listId = listId, groupDisplayName = groupDisplayName, permissionLevels = permissionLevels });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Returns one LibraryUserPermission object rather than an array. The user is named by
        /// userPrincipalName inside the same body as the site URL and list Guid.
        /// </summary>
        public LibraryUserPermission GetListOneUserPermissions(int itemId, string userPrincipalName, string siteUrl, Guid listId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<LibraryUserPermission, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetListOneUserPermissions"), new { itemId = itemId, userPrincipalName = userPrincipalName, siteUrl = siteUrl, listId = listId }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetListOneUserPermissions.
        /// </summary>
        public async Task<LibraryUserPermission> GetListOneUserPermissionsAsync(int itemId, string userPrincipalName, string siteUrl, Guid listId)
        {
            var resultRequest = await this.SendPostRequestAsync<LibraryUserPermission, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetListOneUserPermissions"), new { itemId = itemId, userPrincipalName = userPrincipalName, siteUrl = siteUrl, listId = listId });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Has no return value: it uses the non-generic post and throws on failure. Success is
        /// known only by the absence of an exception.
        /// </summary>
        public void AddListUserPermissionLevel(int itemId, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/AddListUserPermissionLevel"), new { itemId = itemId, siteUrl = siteUrl, userPrincipalName = userPrincipalName, listId = listId, roleDefinition = roleDefinition }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        public async Task AddListUserPermissionLevelAsync(int itemId, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition)
        {
            var resultRequest = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/AddListUserPermissionLevel"), new { itemId = itemId, siteUrl = siteUrl, userPrincipalName = userPrincipalName, listId = listId, roleDefinition = roleDefinition });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// Mirrors AddListUserPermissionLevel with the same five body members and a different path.
        /// Only the path string separates adding a permission level from removing it.
        /// </summary>
        public void RemoveListUserPermissionLevel(int itemId, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/RemoveListUserPermissionLevel"), new { itemId = itemId, siteUrl = siteUrl, userPrincipalName = userPrincipalName, listId = listId, roleDefinition = roleDefinition }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// Awaitable twin of RemoveListUserPermissionLevel.
        /// </summary>
        public async Task RemoveListUserPermissionLevelAsync(int itemId, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition)
        {
            var resultRequest = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/RemoveListUserPermissionLevel"), new { itemId = itemId, siteUrl = siteUrl, userPrincipalName = userPrincipalName, listId = listId, roleDefinition = roleDefinition });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// Returns the string in Data as given, which may be null or empty if the response carries
        /// no name. No default is put in its place here.
        /// </summary>
        public string GetOneDriveShortcutName(int orgItemId, string siteUrl, Guid listId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetOneDriveShortcutName"), new { orgItemId = orgItemId, siteUrl = siteUrl, listId = listId }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetOneDriveShortcutName.
        /// </summary>
        public async Task<string> GetOneDriveShortcutNameAsync(int orgItemId, string siteUrl, Guid listId)
        {
            var resultRequest = await this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetOneDriveShortcutName"), new { orgItemId = orgItemId, siteUrl = siteUrl, listId = listId });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Sends both listId and listName alongside the shortcut name. This method does not check
        /// that they refer to the same list.
        /// </summary>
        public void SetOneDriveShortcut(int orgItemId, string siteUrl, Guid listId, string listName, string name)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/SetOneDriveShortcut"), new { orgItemId = orgItemId, siteUrl = siteUrl, listId = listId, listName = listName, name = name }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// Awaitable twin of SetOneDriveShortcut.
        /// </summary>
        public async Task SetOneDriveShortcutAsync(int orgItemId, string siteUrl, Guid listId, string listName, string name)
        {
            var resultRequest = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/SetOneDriveShortcut"), new { orgItemId = orgItemId, siteUrl = siteUrl, listId = listId, listName = listName, name = name });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// The method name and path segment share one spelling, so editing the string alone
        /// redirects the call. The collection is returned through the ICollection interface exactly
        /// as Data holds it.
        /// </summary>
        public ICollection<SharepointOnlineOneDriveShortcut> GetOneDriveShoutcuts(int orgItemId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ICollection<SharepointOnlineOneDriveShortcut>, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetOneDriveShoutcuts"), orgItemId));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetOneDriveShoutcuts.
        /// </summary>
        public async Task<ICollection<SharepointOnlineOneDriveShortcut>> GetOneDriveShoutcutsAsync(int orgItemId)
        {
            var resultRequest = await this.SendPostRequestAsync<ICollection<SharepointOnlineOneDriveShortcut>, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetOneDriveShoutcuts"), orgItemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Posts eight members in one body, including the userPrincipalNames array and the
        /// overriden flag. The array is passed by reference into the anonymous object, so changing
        /// it before the call completes alters what is sent.
        /// </summary>
        public void SetOneDriveShoutcutsOverride(int orgItemId, string siteUrl, Guid listId, string listName, string parentShourtcutName, string[] userPrincipalNames, bool overriden, string shourtcutName)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/SetOneDriveShoutcutsOverride"), new { orgItemId = orgItemId, siteUrl = siteUrl, listId = listId, listName = listName, parentShourtcutName = parentShourtcutName, userPrincipalNames = userPrincipalNames, overriden = overriden, shourtcutName = shourtcutName }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// Awaitable twin of SetOneDriveShoutcutsOverride.
        /// </summary>
        public async Task SetOneDriveShoutcutsOverrideAsync(int orgItemId, string siteUrl, Guid listId, string listName, string parentShourtcutName, string[] userPrincipalNames, bool overriden, string shourtcutName)
        {
            var resultRequest = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/SetOneDriveShoutcutsOverride"), new { orgItemId = orgItemId, siteUrl = siteUrl, listId = listId, listName = listName, parentShourtcutName = parentShourtcutName, userPrincipalNames = userPrincipalNames, overriden = overriden, shourtcutName = shourtcutName });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// Returns the int in Data as given; no range is enforced on the number of days.
        /// </summary>
        public int GetSharePointOneDriveRetentionDays(int itemId)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOneDriveRetentionDays"), itemId));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Awaitable twin of GetSharePointOneDriveRetentionDays.
        /// </summary>
        public async Task<int> GetSharePointOneDriveRetentionDaysAsync(int itemId)
        {
            var resultRequest = await this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esSharePointOnline/GetSharePointOneDriveRetentionDays"), itemId);
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();

            return resultRequest.Data;
        }

        /// <summary>
        /// Posts itemId and retentionDays together. A zero or negative day count is not rejected
        /// here, so any such value reaches the server.
        /// </summary>
        public void SetSharePointOneDriveRetentionDays(int itemId, int retentionDays)
        {
            var resultRequest = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/SetSharePointOneDriveRetentionDays"), new { itemId = itemId, retentionDays = retentionDays }));
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }

        /// <summary>
        /// Awaitable twin of SetSharePointOneDriveRetentionDays; the returned Task faults with the
        /// exception from GetException when IsSuccess is false.
        /// </summary>
        public async Task SetSharePointOneDriveRetentionDaysAsync(int itemId, int retentionDays)
        {
            var resultRequest = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esSharePointOnline/SetSharePointOneDriveRetentionDays"), new { itemId = itemId, retentionDays = retentionDays });
            if (!resultRequest.IsSuccess) throw resultRequest.GetException();
        }
    }
}
